/*
 * Stand-in for mpr.dll, the Windows network connections API, which Linux lacks. A connection to
 * another computer's share (\\host\IPC$) cannot be made here: WNetAddConnection2 answers
 * ERROR_BAD_NETPATH (53, the network path was not found) and WNetCancelConnection
 * ERROR_NOT_CONNECTED (2250), so the callers take their failure path.
 * Built by 039_Computers/Computers.csproj into bin/libmpr.so, where Mono finds mpr.dll.
 */

int WNetAddConnection2(void *netResource, const void *password, const void *userName, int flags)
{
    return 53;
}

int WNetAddConnection2W(void *netResource, const void *password, const void *userName, int flags)
{
    return 53;
}

int WNetCancelConnection(const void *name, int force)
{
    return 2250;
}

int WNetCancelConnectionW(const void *name, int force)
{
    return 2250;
}
