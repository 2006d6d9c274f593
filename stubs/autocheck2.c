/*
 * Stand-in for autocheck2.dll, the vendor's native call-home client; the vendor's service
 * cannot be reached, so every call fails (a negative result).
 * Built by Nagware/Nagware.csproj into bin/libautocheck2.so, where Mono finds autocheck2.dll.
 */
#include <stdint.h>

int AdvancedAutoCheck(const uint16_t *url, const uint16_t *prodcode, const uint16_t *key, int eval,
                      const uint16_t *langid, int checktype, const uint16_t *value,
                      const uint16_t *installid, int evaldays, int timeout)
{
    return -1;
}
