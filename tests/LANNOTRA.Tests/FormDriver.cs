using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// Drives a program window as a user would: reads its controls, runs its handlers, and closes
    /// the message boxes a handler shows from a timer (which ticks inside the box's modal loop),
    /// keeping each box's caption and text (read from Mono's MessageBoxForm).
    /// </summary>
    public static class FormDriver
    {
        public class Box
        {
            public string Caption;
            public string Text;
        }

        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Shows the form and activates it. Without a window manager (xvfb-run) the window system
        /// raises no Activated event, so it is raised here as one would.
        /// </summary>
        public static void Show(Form form)
        {
            form.Show();
            Application.DoEvents();
            typeof(Form).GetMethod("OnActivated", Private).Invoke(form, new object[] { EventArgs.Empty });
        }

        public static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        /// <summary>Runs the named handler (a click) and returns the message boxes it showed.</summary>
        public static List<Box> Click(Form form, string handler)
        {
            List<Box> boxes = new List<Box>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", Private);
                    if (text == null)
                        continue;
                    boxes.Add(new Box { Caption = f.Text, Text = (string)text.GetValue(f) });
                    f.Close();
                }
            };
            timer.Start();
            try
            {
                form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { form, EventArgs.Empty });
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return boxes;
        }

        /// <summary>Closes the form and takes its handlers off EventCenter's events, which it never leaves itself.</summary>
        public static void Close(Form form)
        {
            form.Close();
            form.Dispose();
            foreach (FieldInfo field in typeof(EventCenter).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                Delegate handlers = field.GetValue(null) as Delegate;
                if (handlers == null)
                    continue;
                foreach (Delegate handler in handlers.GetInvocationList())
                    if (handler.Target == form)
                        handlers = Delegate.Remove(handlers, handler);
                field.SetValue(null, handlers);
            }
        }
    }
}
