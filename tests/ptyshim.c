/* Test helper, loaded with LD_PRELOAD by tests/run.sh: a pseudo-terminal has no modem lines, so
 * the kernel refuses TIOCMGET/TIOCMSET on it, and Mono's SerialPort then refuses to open it. Here
 * such a line reads as one with no signal set and setting signals succeeds, so RS485Basic can be
 * tested over the pseudo-terminal pair that socat makes. Every other ioctl is passed through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real) real = dlsym(RTLD_NEXT, "ioctl");
    int rc = real(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET) *(int *)arg = 0;
        rc = 0;
    }
    return rc;
}
