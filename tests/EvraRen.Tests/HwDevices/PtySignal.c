/*
 * Test support for the serial-port tests (not shipped): Mono 6.8's SerialPort sets DTR and RTS
 * when it opens a port, through MonoPosixHelper's set_signal, which fails on a pseudo-terminal
 * (a pty has no modem lines: TIOCMGET gives ENOTTY), so no pty can be opened. This set_signal
 * does what later Mono releases do: a tty without modem lines reports success, any other tty has
 * the line set or cleared. The library links libMonoPosixHelper, so every other serial call that
 * PtyPair maps here is found there unchanged.
 */
#include <errno.h>
#include <sys/ioctl.h>

/* Mono's SerialSignal values: Cd 1, Cts 2, Dsr 4, Dtr 8, Rts 16. */
static int modem_line(int signal)
{
    switch (signal) {
    case 1: return TIOCM_CAR;
    case 2: return TIOCM_CTS;
    case 4: return TIOCM_DSR;
    case 8: return TIOCM_DTR;
    case 16: return TIOCM_RTS;
    default: return 0;
    }
}

int set_signal(int fd, int signal, int value)
{
    int lines;
    if (ioctl(fd, TIOCMGET, &lines) == -1)
        return (errno == ENOTTY || errno == EINVAL) ? 1 : -1;

    if (value)
        lines |= modem_line(signal);
    else
        lines &= ~modem_line(signal);
    return ioctl(fd, TIOCMSET, &lines) == -1 ? -1 : 1;
}
