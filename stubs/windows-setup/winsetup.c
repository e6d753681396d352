/* Stand-in for the Windows DLLs that DriverDetchor calls and Mono lacks (mapped by dllmap in
 * DriverDetchor.dll.config):
 * - advapi32.dll, the service control manager calls of ServiceHelper: OpenSCManager, OpenService,
 *   CreateService, StartService, QueryServiceStatus, DeleteService, CloseServiceHandle;
 * - newdev.dll, UpdateDriverForPlugAndPlayDevicesA (UsbInstaller on 32-bit Windows).
 * As on Windows, the service database is the registry key HKLM\SYSTEM\CurrentControlSet\Services, here
 * Mono's file registry under $MONO_REGISTRY_PATH: a service exists while its key folder does, and its
 * state (1 stopped, 4 running) is the number in the file "state" in that folder (prepare-registry.sh
 * and the install scripts beside this file write it too), and the name it was created with is in the file
 * "name" there, for the System.ServiceProcess stand-in beside this file. */
#define _XOPEN_SOURCE 700
#include <ctype.h>
#include <ftw.h>
#include <limits.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/wait.h>

#define MAX_HANDLES 1024

/* A handle is its slot number + 1; the slot holds the folder of the manager or of the service. */
static char *handles[MAX_HANDLES];

static void *new_handle(const char *dir)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i]) {
            handles[i] = strdup(dir);
            return handles[i] ? (void *)(intptr_t)(i + 1) : NULL;
        }
    return NULL;
}

static char *handle_dir(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    return (i >= 0 && i < MAX_HANDLES) ? handles[i] : NULL;
}

/* Mono keeps key names lower-cased. */
static int service_dir(void *manager, const char *name, char *dir)
{
    const char *services = handle_dir(manager);
    if (!services || !name || !*name)
        return 0;
    int n = snprintf(dir, PATH_MAX, "%s/", services);
    for (; *name && n < PATH_MAX - 1; name++)
        dir[n++] = tolower((unsigned char)*name);
    dir[n] = 0;
    return 1;
}

static int exists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0;
}

static int read_state(const char *dir)
{
    char path[PATH_MAX + 8];
    int state = 1;
    snprintf(path, sizeof path, "%s/state", dir);
    FILE *f = fopen(path, "r");
    if (f) {
        if (fscanf(f, "%d", &state) != 1)
            state = 1;
        fclose(f);
    }
    return state;
}

static int write_file(const char *dir, const char *file, const char *text)
{
    char path[PATH_MAX + 8];
    snprintf(path, sizeof path, "%s/%s", dir, file);
    FILE *f = fopen(path, "w");
    if (!f)
        return 0;
    fprintf(f, "%s\n", text);
    return fclose(f) == 0;
}

static int write_state(const char *dir, int state)
{
    char text[16];
    snprintf(text, sizeof text, "%d", state);
    return write_file(dir, "state", text);
}

static int make_dirs(const char *dir)
{
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s", dir);
    for (char *p = path + 1; *p; p++)
        if (*p == '/') {
            *p = 0;
            mkdir(path, 0755);
            *p = '/';
        }
    return mkdir(path, 0755) == 0;
}

void *OpenSCManager(const char *machine, const char *database, int access)
{
    const char *registry = getenv("MONO_REGISTRY_PATH");
    char dir[PATH_MAX];
    if (!registry)
        return NULL;
    snprintf(dir, sizeof dir, "%s/LocalMachine/system/currentcontrolset/services", registry);
    return new_handle(dir);
}

void *OpenService(void *manager, const char *name, unsigned access)
{
    char dir[PATH_MAX];
    if (!service_dir(manager, name, dir) || !exists(dir))
        return NULL;
    return new_handle(dir);
}

void *CreateService(void *manager, const char *name, const char *display, int access, int type, int start,
                    int error_control, const char *path, const char *group, int tag, const char *dependencies,
                    const char *user, const char *password)
{
    char dir[PATH_MAX];
    if (!service_dir(manager, name, dir) || exists(dir) || !make_dirs(dir) || !write_state(dir, 1) ||
        !write_file(dir, "name", name))
        return NULL;
    return new_handle(dir);
}

void CloseServiceHandle(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    if (i >= 0 && i < MAX_HANDLES) {
        free(handles[i]);
        handles[i] = NULL;
    }
}

int StartService(void *service, int argc, const char *argv)
{
    char *dir = handle_dir(service);
    if (!dir || !exists(dir) || read_state(dir) == 4)
        return 0;
    return write_state(dir, 4);
}

/* SERVICE_STATUS: type, current state, controls accepted, exit codes, check point, wait hint. */
int QueryServiceStatus(void *service, uint32_t status[7])
{
    char *dir = handle_dir(service);
    if (!dir || !exists(dir))
        return 0;
    memset(status, 0, 7 * sizeof(uint32_t));
    status[0] = 1; /* SERVICE_KERNEL_DRIVER */
    status[1] = read_state(dir);
    return 1;
}

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    return remove(path);
}

int DeleteService(void *service)
{
    char *dir = handle_dir(service);
    return dir && exists(dir) && nftw(dir, remove_entry, 16, FTW_DEPTH | FTW_PHYS) == 0;
}

/* Hands the update on to the x64 install helper's stand-in (x64InstallProcess.exe on PATH), which
 * takes the same "inf|hardware id|flags" argument. */
int UpdateDriverForPlugAndPlayDevicesA(void *parent, const char *hardware_id, const char *inf, int flags,
                                       int *reboot)
{
    extern char **environ;
    char arg[2 * PATH_MAX];
    char *argv[] = {"x64InstallProcess.exe", arg, NULL};
    pid_t pid;
    int status;
    snprintf(arg, sizeof arg, "%s|%s|%d", inf, hardware_id, flags);
    if (reboot)
        *reboot = 0;
    if (posix_spawnp(&pid, argv[0], NULL, NULL, argv, environ) != 0 || waitpid(pid, &status, 0) < 0)
        return 0;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}
