/*
 * Stand-in for the modem-control lines of the kiosk's microcontroller board cable: an LD_PRELOAD
 * library for the server when its MicroControllerCom is a pseudo-terminal (see start.sh). A pty has
 * no RTS/DTR/CTS lines, so TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail there with ENOTTY; here they
 * succeed and keep the line bits per descriptor. Every other call goes to the real ioctl.
 * start.sh builds it: gcc -shared -fPIC -O2 -o bin/ptymodem.so ptymodem.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = dlsym(RTLD_NEXT, "ioctl");

	int ret = real_ioctl(fd, request, arg);
	if (ret == 0 || errno != ENOTTY || fd < 0 || fd >= 4096 || !arg || !isatty(fd))
		return ret;

	int *bits = arg;
	switch (request)
	{
	case TIOCMGET: *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
	case TIOCMSET: lines[fd] = *bits; return 0;
	case TIOCMBIS: lines[fd] |= *bits; return 0;
	case TIOCMBIC: lines[fd] &= ~*bits; return 0;
	}
	return ret;
}
