/* Stand-in for the kernel32.dll entry points that the parts call under Mono on Linux:
 * GetPrivateProfileString / WritePrivateProfileString over real INI files, LoadLibrary /
 * GetProcAddress / FreeLibrary over dlopen, and OutputDebugString to stderr.
 * Mono looks a name up plain first, then with A (Ansi and Auto: UTF-8 strings) or W (Unicode:
 * UTF-16 strings), so the string functions come in those two forms. Backslashes in paths become
 * slashes. */
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_file(const char *path)
{
    char *upath = unix_path(path), *text = NULL;
    FILE *f = fopen(upath, "rb");
    free(upath);
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = calloc(n + 1, 1);
    if (fread(text, 1, n, f) != (size_t)n)
        n = 0;
    text[n] = 0;
    fclose(f);
    return text;
}

/* Trims the line [s, e) and tells whether it is "[section]" or "key=value". */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s))
        (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1]))
        (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Finds the key in the section: returns its value's span, and the span of its whole line, or
 * of the end of the section (where a new key goes) when only the section is there. */
struct place { const char *value, *value_end, *line, *line_end, *section_end; int has_section; };

static struct place find(const char *text, const char *section, const char *key)
{
    struct place pl = {0};
    int in_section = 0;
    const char *line = text;
    while (line && *line) {
        const char *next = strchr(line, '\n');
        const char *end = next ? next : line + strlen(line);
        const char *s = line, *e = end;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *ns = s + 1, *ne = e;
            if (ne > ns && ne[-1] == ']')
                ne--;
            trim(&ns, &ne);
            if (in_section)
                return pl;
            in_section = same(ns, ne, section);
            if (in_section) {
                pl.has_section = 1;
                pl.section_end = next ? next + 1 : end;
            }
        } else if (in_section) {
            const char *eq = s < e ? memchr(s, '=', e - s) : NULL;
            if (s < e)
                pl.section_end = next ? next + 1 : end;
            if (eq && key) {
                const char *ks = s, *ke = eq, *vs = eq + 1, *ve = e;
                trim(&ks, &ke);
                trim(&vs, &ve);
                if (same(ks, ke, key)) {
                    pl.value = vs;
                    pl.value_end = ve;
                    pl.line = line;
                    pl.line_end = next ? next + 1 : end;
                    return pl;
                }
            }
        }
        line = next ? next + 1 : NULL;
    }
    return pl;
}

static unsigned copy_out(char *out, unsigned size, const char *s, size_t n)
{
    if (size == 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(out, s, n);
    out[n] = 0;
    return (unsigned)n;
}

unsigned GetPrivateProfileStringA(const char *section, const char *key, const char *def,
                                  char *out, unsigned size, const char *path)
{
    char *text = read_file(path);
    unsigned n;
    struct place pl = {0};
    if (text && section && key)
        pl = find(text, section, key);
    if (pl.value)
        n = copy_out(out, size, pl.value, pl.value_end - pl.value);
    else
        n = copy_out(out, size, def ? def : "", def ? strlen(def) : 0);
    free(text);
    return n;
}

int WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_file(path), *upath;
    const char *t = text ? text : "";
    struct place pl;
    FILE *f;
    if (!section || !key)
        return 0;
    pl = find(t, section, key);
    upath = unix_path(path);
    f = fopen(upath, "wb");
    free(upath);
    if (!f) {
        free(text);
        return 0;
    }
    if (pl.value) {
        fwrite(t, 1, pl.line - t, f);
        if (value)
            fprintf(f, "%s=%s\r\n", key, value);
        fputs(pl.line_end, f);
    } else if (pl.has_section) {
        fwrite(t, 1, pl.section_end - t, f);
        if (pl.section_end > t && pl.section_end[-1] != '\n')
            fputs("\r\n", f);
        if (value)
            fprintf(f, "%s=%s\r\n", key, value);
        fputs(pl.section_end, f);
    } else {
        fputs(t, f);
        if (*t && t[strlen(t) - 1] != '\n')
            fputs("\r\n", f);
        if (value)
            fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    fclose(f);
    free(text);
    return 1;
}

/* UTF-16 <-> UTF-8 for the W forms. */
static char *to_utf8(const uint16_t *w)
{
    size_t n = 0, i = 0;
    char *s, *o;
    if (!w)
        return NULL;
    while (w[n])
        n++;
    s = o = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80)
            *o++ = (char)c;
        else if (c < 0x800) {
            *o++ = 0xC0 | (c >> 6);
            *o++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *o++ = 0xE0 | (c >> 12);
            *o++ = 0x80 | ((c >> 6) & 0x3F);
            *o++ = 0x80 | (c & 0x3F);
        } else {
            *o++ = 0xF0 | (c >> 18);
            *o++ = 0x80 | ((c >> 12) & 0x3F);
            *o++ = 0x80 | ((c >> 6) & 0x3F);
            *o++ = 0x80 | (c & 0x3F);
        }
    }
    *o = 0;
    return s;
}

static unsigned to_utf16(uint16_t *out, unsigned size, const unsigned char *s)
{
    unsigned n = 0;
    while (*s && n + 1 < size) {
        uint32_t c = *s++;
        if (c >= 0xF0) {
            c = ((c & 0x07) << 18) | ((s[0] & 0x3F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F);
            s += 3;
        } else if (c >= 0xE0) {
            c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F);
            s += 2;
        } else if (c >= 0xC0) {
            c = ((c & 0x1F) << 6) | (s[0] & 0x3F);
            s += 1;
        }
        if (c >= 0x10000) {
            if (n + 2 >= size)
                break;
            c -= 0x10000;
            out[n++] = 0xD800 + (c >> 10);
            c = 0xDC00 + (c & 0x3FF);
        }
        out[n++] = (uint16_t)c;
    }
    if (size)
        out[n] = 0;
    return n;
}

unsigned GetPrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *def,
                                  uint16_t *out, unsigned size, const uint16_t *path)
{
    char *s = to_utf8(section), *k = to_utf8(key), *d = to_utf8(def), *p = to_utf8(path);
    unsigned cap = size * 4 + 1, n;
    char *buf = malloc(cap);
    GetPrivateProfileStringA(s, k, d, buf, cap, p ? p : "");
    n = to_utf16(out, size, (unsigned char *)buf);
    free(s); free(k); free(d); free(p); free(buf);
    return n;
}

int WritePrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *value, const uint16_t *path)
{
    char *s = to_utf8(section), *k = to_utf8(key), *v = to_utf8(value), *p = to_utf8(path);
    int r = p ? WritePrivateProfileStringA(s, k, v, p) : 0;
    free(s); free(k); free(v); free(p);
    return r;
}

void *LoadLibraryA(const char *name)
{
    char *upath = unix_path(name);
    void *h = dlopen(upath, RTLD_NOW);
    if (!h)
        fprintf(stderr, "LoadLibrary %s: %s\n", upath, dlerror());
    free(upath);
    return h;
}

void *LoadLibraryW(const uint16_t *name)
{
    char *s = to_utf8(name);
    void *h = LoadLibraryA(s);
    free(s);
    return h;
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

void OutputDebugStringA(const char *message)
{
    fprintf(stderr, "%s\n", message ? message : "");
}

/* GetSystemPowerStatus from the kernel's power-supply class (the folder WIN32_POWER_SUPPLY
 * names, else /sys/class/power_supply): a supply of type Battery gives the charge percent
 * (capacity) and the flags (8 charging, else 1 high / 2 low / 4 critical by the charge; 128 no
 * battery); one of type Mains gives ACLineStatus (online 0 or 1; 255 when there is none). */
#include <dirent.h>

struct SYSTEM_POWER_STATUS {
    unsigned char ACLineStatus, BatteryFlag, BatteryLifePercent, SystemStatusFlag;
    int BatteryLifeTime, BatteryFullLifeTime;
};

static int read_supply(const char *dir, const char *name, const char *file, char *out, size_t size)
{
    char path[4096];
    FILE *f;
    snprintf(path, sizeof path, "%s/%s/%s", dir, name, file);
    if (!(f = fopen(path, "r")))
        return 0;
    if (!fgets(out, (int)size, f))
        out[0] = 0;
    fclose(f);
    out[strcspn(out, "\n")] = 0;
    return 1;
}

int GetSystemPowerStatus(struct SYSTEM_POWER_STATUS *status)
{
    const char *dir = getenv("WIN32_POWER_SUPPLY") ? getenv("WIN32_POWER_SUPPLY") : "/sys/class/power_supply";
    DIR *d;
    struct dirent *e;
    char type[64], value[64];
    status->ACLineStatus = 255;
    status->BatteryFlag = 128;
    status->BatteryLifePercent = 255;
    status->SystemStatusFlag = 0;
    status->BatteryLifeTime = status->BatteryFullLifeTime = -1;
    if (!(d = opendir(dir)))
        return 1;
    while ((e = readdir(d))) {
        if (e->d_name[0] == '.' || !read_supply(dir, e->d_name, "type", type, sizeof type))
            continue;
        if (!strcmp(type, "Mains") && read_supply(dir, e->d_name, "online", value, sizeof value))
            status->ACLineStatus = atoi(value) ? 1 : 0;
        if (!strcmp(type, "Battery") && read_supply(dir, e->d_name, "capacity", value, sizeof value)) {
            int percent = atoi(value);
            status->BatteryLifePercent = (unsigned char)percent;
            status->BatteryFlag = percent > 66 ? 1 : percent >= 5 ? (percent < 33 ? 2 : 0) : 4;
            if (read_supply(dir, e->d_name, "status", value, sizeof value) && !strcmp(value, "Charging"))
                status->BatteryFlag |= 8;
        }
    }
    closedir(d);
    return 1;
}
