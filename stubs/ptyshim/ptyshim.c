/*
 * STAND-IN support for the simulated serial device (stubs/ModuleSim on a socat pty pair),
 * preloaded into the Mono process that opens the port (LD_PRELOAD=.../libptyshim.so).
 * - Mono 6.8's SerialPort reads and sets the DTR/RTS lines when it opens a port; a Linux
 *   pseudo-terminal has no modem lines and refuses those ioctls, so Open throws. Here they
 *   succeed on a pty and keep the line bits in memory.
 * - A pty clears the parity bit of the line settings (PARENB), and glibc's tcsetattr then fails
 *   with EINVAL, so Mono could not set a parity, and the simulator could not see the parity the
 *   program chose. On a pty tcsetattr succeeds here with what the kernel kept, and writes the
 *   c_cflag asked for, in decimal, to /dev/shm/ptyshim-pts-<N>, which the simulator reads.
 * Nothing else is changed.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && (errno == ENOTTY || errno == EINVAL) && ttyname(fd) != NULL
        && strncmp(ttyname(fd), "/dev/pts/", 9) == 0) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = modem_lines; return 0;
        case TIOCMSET: modem_lines = *bits; return 0;
        case TIOCMBIS: modem_lines |= *bits; return 0;
        case TIOCMBIC: modem_lines &= ~*bits; return 0;
        }
    }
    return ret;
}

int tcsetattr(int fd, int when, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    const char *name;
    int ret;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    ret = real_tcsetattr(fd, when, t);
    name = ttyname(fd);
    if (name != NULL && strncmp(name, "/dev/pts/", 9) == 0 && (ret == 0 || errno == EINVAL)) {
        ret = 0;
        char path[64];
        FILE *f;
        snprintf(path, sizeof path, "/dev/shm/ptyshim-pts-%s", name + 9);
        f = fopen(path, "w");
        if (f) {
            fprintf(f, "%u\n", (unsigned)t->c_cflag);
            fclose(f);
        }
    }
    return ret;
}
