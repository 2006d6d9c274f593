/*
 * Stand-in for plmodlop.dll, the vendor's native licence-key validator, which stands for the
 * vendor's licence server and cannot be had. It validates no key: ProcessDataEx and
 * ProcessDataExOld fill in nothing, so the caller keeps its result (not valid, expired,
 * evaluation), and report failure; Initialize refuses.
 * Built by Nagware/Nagware.csproj into bin/libplmodlop.so, where Mono finds plmodlop.dll.
 */

int ProcessDataEx(const char *serial, void *exData)
{
    return -1;
}

int ProcessDataExOld(const char *serial, void *exData)
{
    return -1;
}

int Initialize(int evaluationPeriod)
{
    return -1;
}

void Uninitialize(int handle)
{
}
