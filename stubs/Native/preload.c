/*
 * Preloaded into the program (LD_PRELOAD, see Launcher/Properties/launchSettings.json); stands in
 * for two host parts that a Windows machine has and this one lacks:
 * - the wireless adapter as the network stack sees it: getifaddrs lists one more interface,
 *   WLAN_NAME, of 802.11 hardware type, up, with the loopback address 127.0.0.1/8, under an
 *   interface index of its own (if_nametoindex and if_indextoname know it), and the route table
 *   that the .NET runtime reads for gateways (/proc/net/route) gets its default route through
 *   127.0.0.1. The SimpleWifi stand-in joins its networks on loopback, so this is the address the
 *   program has on them and the gateway the UWB relay sits at.
 * - the modem lines of a pseudo-terminal: the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS,
 *   TIOCMBIC) that a pty refuses are kept per descriptor here, so System.IO.Ports can set RTS and
 *   DTR on the pty a device stand-in offers as its serial port.
 * Built by stubs/Native/Native.targets as libsolrador_preload.so.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <net/if_arp.h>
#include <netinet/in.h>
#include <netpacket/packet.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

#define WLAN_NAME "wlsolrador0"
#define WLAN_INDEX 0x7ffe
#define ROUTE_FILE "/proc/net/route"
#define MAX_FDS 4096

/* Wireless adapter */

typedef struct
{
    struct ifaddrs link;
    struct ifaddrs inet;
    struct sockaddr_ll linkAddress;
    struct sockaddr_in address;
    struct sockaddr_in netmask;
    struct ifaddrs *rest;
} WlanEntries;

static void *Real(const char *name)
{
    return dlsym(RTLD_NEXT, name);
}

int getifaddrs(struct ifaddrs **list)
{
    static int (*real)(struct ifaddrs **);
    if (real == NULL)
        real = (int (*)(struct ifaddrs **))Real("getifaddrs");
    int result = real(list);
    WlanEntries *wlan = calloc(1, sizeof(WlanEntries));
    if (result != 0 || wlan == NULL)
    {
        free(wlan);
        return result;
    }
    wlan->linkAddress.sll_family = AF_PACKET;
    wlan->linkAddress.sll_ifindex = WLAN_INDEX;
    wlan->linkAddress.sll_hatype = ARPHRD_IEEE80211;
    wlan->linkAddress.sll_halen = 6;
    memcpy(wlan->linkAddress.sll_addr, "\x02\x00\x7f\x00\x00\x01", 6);
    wlan->address.sin_family = AF_INET;
    wlan->address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    wlan->netmask.sin_family = AF_INET;
    wlan->netmask.sin_addr.s_addr = htonl(0xff000000);
    wlan->link.ifa_name = WLAN_NAME;
    wlan->link.ifa_flags = IFF_UP | IFF_RUNNING | IFF_BROADCAST | IFF_MULTICAST;
    wlan->link.ifa_addr = (struct sockaddr *)&wlan->linkAddress;
    wlan->link.ifa_next = &wlan->inet;
    wlan->inet = wlan->link;
    wlan->inet.ifa_addr = (struct sockaddr *)&wlan->address;
    wlan->inet.ifa_netmask = (struct sockaddr *)&wlan->netmask;
    wlan->inet.ifa_next = *list;
    wlan->rest = *list;
    *list = &wlan->link;
    return 0;
}

void freeifaddrs(struct ifaddrs *list)
{
    static void (*real)(struct ifaddrs *);
    if (real == NULL)
        real = (void (*)(struct ifaddrs *))Real("freeifaddrs");
    if (list != NULL && strcmp(list->ifa_name, WLAN_NAME) == 0)
    {
        struct ifaddrs *rest = ((WlanEntries *)list)->rest;
        free(list);
        list = rest;
    }
    if (list != NULL)
        real(list);
}

unsigned int if_nametoindex(const char *name)
{
    static unsigned int (*real)(const char *);
    if (real == NULL)
        real = (unsigned int (*)(const char *))Real("if_nametoindex");
    return name != NULL && strcmp(name, WLAN_NAME) == 0 ? WLAN_INDEX : real(name);
}

char *if_indextoname(unsigned int index, char name[IF_NAMESIZE])
{
    static char *(*real)(unsigned int, char *);
    if (real == NULL)
        real = (char *(*)(unsigned int, char *))Real("if_indextoname");
    return index == WLAN_INDEX ? strcpy(name, WLAN_NAME) : real(index, name);
}

/* The route table with the adapter's default route through 127.0.0.1 added, in a memory file. */
static int OpenRouteFile(int (*realOpen)(const char *, int, ...))
{
    char buffer[65536];
    ssize_t length = 0, got;
    int real = realOpen(ROUTE_FILE, O_RDONLY | O_CLOEXEC);
    if (real < 0)
        return real;
    while (length < (ssize_t)sizeof buffer && (got = read(real, buffer + length, sizeof buffer - (size_t)length)) > 0)
        length += got;
    close(real);
    int memory = memfd_create("route", MFD_CLOEXEC);
    if (memory < 0)
        return realOpen(ROUTE_FILE, O_RDONLY | O_CLOEXEC);
    char route[128];
    int routeLength = snprintf(route, sizeof route, "%s\t00000000\t0100007F\t0003\t0\t0\t0\t00000000\t0\t0\t0\n", WLAN_NAME);
    if (write(memory, buffer, (size_t)length) != length || write(memory, route, (size_t)routeLength) != routeLength)
    {
        close(memory);
        return realOpen(ROUTE_FILE, O_RDONLY | O_CLOEXEC);
    }
    lseek(memory, 0, SEEK_SET);
    return memory;
}

static int IsRouteFile(const char *path, int flags)
{
    return path != NULL && (flags & O_ACCMODE) == O_RDONLY && strcmp(path, ROUTE_FILE) == 0;
}

int open(const char *path, int flags, ...)
{
    static int (*real)(const char *, int, ...);
    if (real == NULL)
        real = (int (*)(const char *, int, ...))Real("open");
    va_list args;
    va_start(args, flags);
    mode_t mode = ((flags & O_CREAT) != 0 || (flags & O_TMPFILE) == O_TMPFILE) ? va_arg(args, mode_t) : 0;
    va_end(args);
    return IsRouteFile(path, flags) ? OpenRouteFile(real) : real(path, flags, mode);
}

int open64(const char *path, int flags, ...)
{
    static int (*real)(const char *, int, ...);
    if (real == NULL)
        real = (int (*)(const char *, int, ...))Real("open64");
    va_list args;
    va_start(args, flags);
    mode_t mode = ((flags & O_CREAT) != 0 || (flags & O_TMPFILE) == O_TMPFILE) ? va_arg(args, mode_t) : 0;
    va_end(args);
    return IsRouteFile(path, flags) ? OpenRouteFile(real) : real(path, flags, mode);
}


/* Modem lines of a pseudo-terminal */

static int s_modemLines[MAX_FDS];

/* A pty: a terminal whose slave side is a /dev/pts device or whose master side is /dev/ptmx. */
static int IsPseudoTerminal(int fd)
{
    struct stat status;
    if (fd < 0 || fd >= MAX_FDS || !isatty(fd) || fstat(fd, &status) != 0)
        return 0;
    int major = (int)(status.st_rdev >> 8) & 0xfff;
    return (major >= 136 && major <= 143) || (major == 5 && (status.st_rdev & 0xff) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    if (real == NULL)
        real = (int (*)(int, unsigned long, ...))Real("ioctl");
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    int result = real(fd, request, argument);
    int error = errno;
    if (result == 0 || (error != ENOTTY && error != EINVAL) || argument == NULL ||
        (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC) || !IsPseudoTerminal(fd))
    {
        errno = error;
        return result;
    }
    int *lines = (int *)argument;
    if (request == TIOCMGET)
        *lines = s_modemLines[fd];
    else if (request == TIOCMSET)
        s_modemLines[fd] = *lines;
    else if (request == TIOCMBIS)
        s_modemLines[fd] |= *lines;
    else
        s_modemLines[fd] &= ~*lines;
    return 0;
}

