/* Stand-in for the modem-control lines of a serial port, for a pseudo-terminal that stands in for
   the port (see README). Mono's SerialPort sets RTS/DTR (and a custom baud divisor) when it opens a
   port; a Linux pseudo-terminal refuses those requests with ENOTTY, so the port does not open.
   Preloaded (LD_PRELOAD), this answers them on a terminal as a line with no lines raised. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <unistd.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd)) {
        switch (request) {
        case TIOCMGET: memset(arg, 0, sizeof(int)); return 0;
        case TIOCGSERIAL: memset(arg, 0, sizeof(struct serial_struct)); return 0;
        case TIOCMSET: case TIOCMBIS: case TIOCMBIC: case TIOCSSERIAL: return 0;
        }
    }
    return result;
}
