/*
 * Stand-in for mpr.dll, the Windows network connections API, which Linux lacks. Windows serves a
 * computer's own disks as its administrative shares (\\host\C$\...); here a share can be connected
 * only when the path Mono makes of it (every '\' a '/', so \\host\c$\logs is the folder
 * /host/c$/logs) is an existing local folder: a try or test sets one up for a computer it names.
 * Any other connection (another computer's share, \\host\IPC$) answers ERROR_BAD_NETPATH (53, the
 * network path was not found), so the callers take their failure path; WNetCancelConnection(2)
 * answers ERROR_NOT_CONNECTED (2250).
 * WNetAddConnection2 takes the ANSI (UTF-8 under Mono) NETRESOURCE of 037, WNetAddConnection2W the
 * Unicode (UTF-16) one of 006 and 039.
 * Built by Computers/Computers.csproj into bin/libmpr.so, where Mono finds mpr.dll.
 */
#include <sys/stat.h>

struct NETRESOURCE
{
    int dwScope, dwType, dwDisplayType, dwUsage;
    const void *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
};

static int connect_local_folder(const char *path)
{
    struct stat st;
    if (path[0] != '/' || path[1] != '/' || path[2] == '/' || path[2] == 0)
        return 53;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode) ? 0 : 53;
}

int WNetAddConnection2(struct NETRESOURCE *netResource, const void *password, const void *userName, int flags)
{
    char path[4096];
    const char *name = netResource->lpRemoteName;
    int i;
    for (i = 0; name != 0 && name[i] != 0 && i < (int)sizeof(path) - 1; i++)
        path[i] = name[i] == '\\' ? '/' : name[i];
    path[i] = 0;
    return connect_local_folder(path);
}

int WNetAddConnection2W(struct NETRESOURCE *netResource, const void *password, const void *userName, int flags)
{
    char path[4096];
    const unsigned short *name = netResource->lpRemoteName;
    int i;
    for (i = 0; name != 0 && name[i] != 0 && i < (int)sizeof(path) - 1; i++)
    {
        if (name[i] > 127)
            return 53;
        path[i] = name[i] == '\\' ? '/' : (char)name[i];
    }
    path[i] = 0;
    return connect_local_folder(path);
}

int WNetCancelConnection(const void *name, int force)
{
    return 2250;
}

int WNetCancelConnectionW(const void *name, int force)
{
    return 2250;
}

int WNetCancelConnection2(const void *name, int flags, int force)
{
    return 2250;
}

int WNetCancelConnection2W(const void *name, int flags, int force)
{
    return 2250;
}
