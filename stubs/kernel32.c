/*
 * Stand-in for kernel32.dll, the Windows base API, for the one call the processor service makes
 * that Mono does not map itself: GetTickCount, the milliseconds since the system started (here
 * the monotonic clock, which counts from the boot), wrapping at 2^32 as on Windows.
 * Built by SelmProcessor/SelmProcessor.csproj into bin/libkernel32.so, where Mono finds
 * kernel32.dll.
 */
#include <time.h>

unsigned int GetTickCount(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (unsigned int)(now.tv_sec * 1000ULL + now.tv_nsec / 1000000);
}
