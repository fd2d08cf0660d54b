/* Stand-in for shell32.dll's ShellExecute under Mono on Linux: it appends the command line
 * "operation|file|parameters|directory" to the file named by WIN32_SHELL_LOG (where set), then
 * starts the file with its parameters when it is a program this machine can run. It answers 42
 * when the program started, as ShellExecute answers a value over 32 on success, else 2
 * (file not found). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path ? path : ""), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

int ShellExecuteA(void *hwnd, const char *op, const char *file, const char *params, const char *dir, int show)
{
    const char *log = getenv("WIN32_SHELL_LOG");
    char *path = unix_path(file);
    int started = 0;
    (void)hwnd;
    (void)show;
    if (log) {
        FILE *f = fopen(log, "a");
        if (f) {
            fprintf(f, "%s|%s|%s|%s\n", op ? op : "", file ? file : "", params ? params : "", dir ? dir : "");
            fclose(f);
        }
    }
    if (access(path, X_OK) == 0) {
        pid_t pid = fork();
        if (pid == 0) {
            if (dir && *dir) {
                char *d = unix_path(dir);
                if (chdir(d) != 0)
                    _exit(127);
            }
            execl(path, path, params ? params : "", (char *)NULL);
            _exit(127);
        }
        started = pid > 0;
    }
    free(path);
    return started ? 42 : 2;
}
