/*
 * Stand-in for netapi32.dll, the Windows network management API (server information, the
 * browser's list of a domain's machines, its users), which Linux lacks. NetServerGetInfo,
 * NetQueryDisplayInformation and NetUserGetInfo answer
 * ERROR_BAD_NETPATH (53) and NetServerEnum ERROR_NO_BROWSER_SERVERS_FOUND (6118), with no buffer
 * to free; NetApiBufferFree accepts any pointer.
 * Built by Computers/Computers.csproj into bin/libnetapi32.so, where Mono finds netapi32.dll
 * (and, through bin/plcomputers.dll.config, the code's other spelling Netapi32.dll).
 */

int NetServerGetInfo(const void *serverName, int level, void **buffer)
{
    *buffer = 0;
    return 53;
}

int NetServerEnum(const void *serverName, int level, void **buffer, int prefMaxLen, int *entriesRead,
    int *totalEntries, int serverType, const void *domain, int *resumeHandle)
{
    *buffer = 0;
    *entriesRead = 0;
    *totalEntries = 0;
    return 6118;
}

int NetApiBufferFree(void *buffer)
{
    return 0;
}

/* The domain of a machine, the controller of a domain, the members of a machine's local group or
 * of a domain's group: none of them is reachable, ERROR_BAD_NETPATH (53) and NERR_DCNotFound
 * (2453), no buffer. Used by CheckAdmin. */
int NetWkstaGetInfo(const void *serverName, int level, void **buffer)
{
    *buffer = 0;
    return 53;
}

int NetGetDCName(const void *serverName, const void *domainName, void **buffer)
{
    *buffer = 0;
    return 2453;
}

int NetLocalGroupGetMembers(const void *serverName, const void *groupName, int level, void **buffer, int prefMaxLen,
    int *entriesRead, int *totalEntries, void *resumeHandle)
{
    *buffer = 0;
    *entriesRead = 0;
    *totalEntries = 0;
    return 53;
}

int NetGroupGetUsers(const void *serverName, const void *groupName, int level, void **buffer, int prefMaxLen,
    int *entriesRead, int *totalEntries, void *resumeHandle)
{
    *buffer = 0;
    *entriesRead = 0;
    *totalEntries = 0;
    return 53;
}

/* The user list and a user's information of a computer (034's inactive users check). */
int NetQueryDisplayInformation(const void *serverName, int level, int index, int entriesRequested,
                               int prefMaxLen, int *returnedEntryCount, void **buffer)
{
    *returnedEntryCount = 0;
    *buffer = 0;
    return 53;
}

int NetUserGetInfo(const void *serverName, const void *userName, int level, void **buffer)
{
    *buffer = 0;
    return 53;
}
