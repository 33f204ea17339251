/*
 * Stand-in for a serial line's modem controls (not a driver): a pseudo-terminal has no modem
 * lines, so the kernel refuses TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC on it. Loaded with
 * LD_PRELOAD, this wraps ioctl and, only where the kernel refuses one of these on a terminal,
 * keeps the line state per descriptor and reports success, with CTS, DSR and CD set.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_DESCRIPTORS 4096

static int lines[MAX_DESCRIPTORS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == 0 || fd < 0 || fd >= MAX_DESCRIPTORS || arg == NULL)
        return rc;
    if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
        return rc;

    int saved = errno;
    if (!isatty(fd)) {
        errno = saved;
        return rc;
    }
    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET:
        *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        break;
    case TIOCMSET:
        lines[fd] = *bits;
        break;
    case TIOCMBIS:
        lines[fd] |= *bits;
        break;
    case TIOCMBIC:
        lines[fd] &= ~*bits;
        break;
    }
    errno = saved;
    return 0;
}
