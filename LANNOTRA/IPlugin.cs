/*
 * Declares a plugin contract built around CIO objects and exception and config callbacks, plus a
 * struct of short arrays and boolean flags.
 */
namespace LANNOTRA
{
    public interface IPlugin
    {
        void Execute(CIO io, bool ifOffline);
        void Update();
        bool CanShutDown();
        void Shutdown();
        void OnExceptionMessage(string exceptionSource, string msg);
        void OnConfigEvent(int grade, string title, string message);
        CIO GetIO();
        bool CanUpdate();
    }

    public struct SearchTrace
    {
        /// <summary>
        /// Copying this struct copies only the array references, so copies share these arrays.
        /// </summary>
        public short[] baud;
        public short[] protocol;
        public bool checksmDisable;
        public bool checkEnable;
        public bool n81;
        public bool e81;
        public bool o81;
        public bool n82;
    }

}
