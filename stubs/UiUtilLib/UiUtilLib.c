/* Stand-in for UiUtilLib.dll, the native library that hands the pen program's file keys out.
 * Only GetKeyByte, which the mail libraries (007) call: it fills a 16-byte AES key for key id nID.
 * The keys here are made up from the id, so files written here are readable only here. */
#include <stdint.h>

int GetKeyByte(int nID, uint8_t *outBuf)
{
    uint32_t state = 0x9E3779B9u ^ (uint32_t)nID;
    int i;
    if (outBuf == 0 || nID <= 0)
        return 0;
    for (i = 0; i < 16; i++) {
        /* xorshift32 */
        state ^= state << 13;
        state ^= state >> 17;
        state ^= state << 5;
        outBuf[i] = (uint8_t)(state >> 24);
    }
    return 1;
}
