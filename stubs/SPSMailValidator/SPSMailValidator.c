/* Stand-in for SPSMailValidator.dll, the native encoder of the mail settings (smtp.bin / smtp.dat).
 * Only the two functions that 007's MailSettingsService calls. Under Mono the strings arrive as UTF-8.
 * Encode: every byte of the text is inverted (never 0, as 0xFF is no UTF-8 byte), then a 0 ends it and
 * the rest of the buffer is zeroed. Decode does the reverse and stops at the first 0. */
#include <stdint.h>

void ServerSettingsEncode(const char *input, uint8_t *output, unsigned int size)
{
    unsigned int i = 0;
    if (output == 0 || size == 0)
        return;
    if (input != 0)
        for (; input[i] != 0 && i + 1 < size; i++)
            output[i] = (uint8_t)~(uint8_t)input[i];
    for (; i < size; i++)
        output[i] = 0;
}

void ServerSettingsDecode(const uint8_t *input, char *output, unsigned int size)
{
    unsigned int i = 0;
    if (output == 0)
        return;
    if (input != 0)
        for (; i < size && input[i] != 0; i++)
            output[i] = (char)~input[i];
    output[i] = 0;
}
