/*
 * Stand-in for the spap serial-port library: spapDeviceListAvailable and spapDeviceList as
 * src/SyriLia/Commun/CommunUtility.cs declares them. The list is this machine's USB serial ports
 * (the tty devices in /sys/class/tty whose device sits on a USB interface: vendor id, product id
 * and serial number of that USB device, as upper-case hex where they are ids, and the /dev port),
 * then the entries of the environment variable SOLRADOR_SERIAL_DEVICES
 * ("vendor,product,serial,port" separated by ';'), which device stand-ins use for their
 * pseudo-terminals. spapDeviceListAvailable takes a fresh list; spapDeviceList gives entry n as
 * "vendor,product,serial,port" and returns its bus type (SerialDeviceType: USB = 0).
 * Built by stubs/Native/Native.targets as libspap.so.
 */
#include <ctype.h>
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_DEVICES 64
#define SERIAL_DEVICE_USB 0

static char s_devices[MAX_DEVICES][512];
static int s_count;

static int ReadLine(const char *folder, const char *file, char *value, size_t size)
{
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s/%s", folder, file);
    FILE *stream = fopen(path, "r");
    if (stream == NULL)
        return 0;
    int found = fgets(value, (int)size, stream) != NULL;
    fclose(stream);
    value[strcspn(value, "\r\n")] = '\0';
    return found;
}

/* Adds the tty if its device is on USB: the nearest folder above it with idVendor is the USB device. */
static void AddUsbTty(const char *name)
{
    char link[PATH_MAX], folder[PATH_MAX], vendor[16], product[16], serial[256] = "";
    snprintf(link, sizeof link, "/sys/class/tty/%s/device", name);
    if (realpath(link, folder) == NULL)
        return;
    for (char *slash; (slash = strrchr(folder, '/')) != NULL && slash != folder; *slash = '\0')
    {
        if (!ReadLine(folder, "idVendor", vendor, sizeof vendor) || !ReadLine(folder, "idProduct", product, sizeof product))
            continue;
        ReadLine(folder, "serial", serial, sizeof serial);
        for (char *c = vendor; *c != '\0'; c++) *c = (char)toupper((unsigned char)*c);
        for (char *c = product; *c != '\0'; c++) *c = (char)toupper((unsigned char)*c);
        snprintf(s_devices[s_count++], sizeof s_devices[0], "%s,%s,%s,/dev/%s", vendor, product, serial, name);
        return;
    }
}

int spapDeviceListAvailable(void)
{
    s_count = 0;
    DIR *ttys = opendir("/sys/class/tty");
    if (ttys != NULL)
    {
        struct dirent *entry;
        while ((entry = readdir(ttys)) != NULL && s_count < MAX_DEVICES)
            if (entry->d_name[0] != '.')
                AddUsbTty(entry->d_name);
        closedir(ttys);
    }
    const char *named = getenv("SOLRADOR_SERIAL_DEVICES");
    while (named != NULL && *named != '\0' && s_count < MAX_DEVICES)
    {
        size_t length = strcspn(named, ";");
        if (length > 0 && length < sizeof s_devices[0])
        {
            memcpy(s_devices[s_count], named, length);
            s_devices[s_count++][length] = '\0';
        }
        named += length;
        if (*named == ';')
            named++;
    }
    return s_count;
}

int spapDeviceList(int deviceNum, char *deviceInfo, int bufferSize)
{
    if (deviceInfo == NULL || bufferSize <= 0)
        return -1;
    snprintf(deviceInfo, (size_t)bufferSize, "%s", deviceNum >= 0 && deviceNum < s_count ? s_devices[deviceNum] : "null");
    return SERIAL_DEVICE_USB;
}
