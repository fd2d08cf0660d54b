/* Stand-in for the fan-control DLL that part 003's Fan loads (the file that ends Fan's
 * m_strDllDir, under ProgramFiles(x86)): the cdecl exports Startup, LoadProfile, Cleanup,
 * EnterNormalMode and LeaveNormalMode, each taking a char* (which may be NULL). Each call is
 * appended as "Name argument" to a .log file of the same name beside this library, so the
 * loaded profile can be read. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

static void record(const char *name, const char *arg)
{
    Dl_info info;
    char path[4096];
    const char *slash;
    FILE *f;
    if (!dladdr((void *)record, &info) || !(slash = strrchr(info.dli_fname, '/')))
        return;
    snprintf(path, sizeof path, "%.*s/DIP4FanAction.log", (int)(slash - info.dli_fname), info.dli_fname);
    if ((f = fopen(path, "a"))) {
        fprintf(f, "%s %s\n", name, arg ? arg : "");
        fclose(f);
    }
}

void Startup(const char *path) { record("Startup", path); }
void LoadProfile(const char *name) { record("LoadProfile", name); }
void Cleanup(const char *path) { record("Cleanup", path); }
void EnterNormalMode(const char *path) { record("EnterNormalMode", path); }
void LeaveNormalMode(const char *path) { record("LeaveNormalMode", path); }
