/*
 * Stand-in for Windows' wininet.dll, for running the crawler under Mono on Linux.
 * It holds only InternetGetConnectedState, the one function MainForm.checkInternetConnection
 * calls: true with INTERNET_CONNECTION_LAN when the machine has a network interface other than
 * loopback that is up and running, else false with INTERNET_CONNECTION_OFFLINE.
 * Built by src/Crawler.csproj into the program's folder as libwininet.so and mapped to
 * wininet.dll by the dllmap in src/App.config.
 */
#include <stddef.h>
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x2
#define INTERNET_CONNECTION_OFFLINE 0x20

int InternetGetConnectedState(int *lpdwFlags, int dwReserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;

    (void)dwReserved;
    if (getifaddrs(&list) == 0) {
        for (item = list; item != NULL; item = item->ifa_next) {
            unsigned int flags = item->ifa_flags;
            if ((flags & IFF_UP) && (flags & IFF_RUNNING) && !(flags & IFF_LOOPBACK)) {
                connected = 1;
                break;
            }
        }
        freeifaddrs(list);
    }
    if (lpdwFlags != NULL)
        *lpdwFlags = connected ? INTERNET_CONNECTION_LAN : INTERNET_CONNECTION_OFFLINE;
    return connected;
}
