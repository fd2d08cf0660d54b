/* Stand-in for the product's log DLL ACLog_x64.dll, which BelraRix loads by LoadLibrary beside
 * its exe (cdecl exports ClearLog(int) and WriteLog(wchar_t *)). WriteLog appends the line,
 * UTF-16 turned into UTF-8, to ACLog.log beside this library; ClearLog empties that file. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

static void log_path(char *out, size_t size)
{
    Dl_info info;
    const char *slash;
    if (!dladdr((void *)log_path, &info) || !(slash = strrchr(info.dli_fname, '/'))) {
        snprintf(out, size, "ACLog.log");
        return;
    }
    snprintf(out, size, "%.*s/ACLog.log", (int)(slash - info.dli_fname), info.dli_fname);
}

void ClearLog(int nDays)
{
    char path[4096];
    FILE *f;
    (void)nDays;
    log_path(path, sizeof path);
    if ((f = fopen(path, "w")))
        fclose(f);
}

void WriteLog(const uint16_t *text)
{
    char path[4096];
    FILE *f;
    log_path(path, sizeof path);
    if (!(f = fopen(path, "a")))
        return;
    for (; text && *text; text++) {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1]) {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[1] - 0xDC00);
            text++;
        }
        if (c < 0x80)
            fputc(c, f);
        else if (c < 0x800)
            fprintf(f, "%c%c", 0xC0 | (c >> 6), 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            fprintf(f, "%c%c%c", 0xE0 | (c >> 12), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
        else
            fprintf(f, "%c%c%c%c", 0xF0 | (c >> 18), 0x80 | ((c >> 12) & 0x3F), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
    }
    fputc('\n', f);
    fclose(f);
}
