/*
 * Stand-in for the Windows service control manager, for running WindowsServiceHelper off Windows.
 * It is not the Windows API: it holds the functions that WindowsServiceHelper imports from
 * advapi32.dll (and GetLastError from kernel32.dll), keeping services in this process's memory.
 * Built with gcc into libadvapi32.so (and linked as libAdvapi32.so and libkernel32.so), which
 * Mono's DllImport finds in the assembly's folder or on LD_LIBRARY_PATH. Strings are char*, as
 * Mono marshals them here. Handle 1 is the manager; a service's handle is its slot plus 2. The
 * machine name and the access rights asked for are ignored.
 */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define SERVICE_NO_CHANGE 0xffffffff
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_EXISTS 1073

/* The layout of WindowsServiceHelper.QueryServiceConfigStruct (QUERY_SERVICE_CONFIG). */
typedef struct {
    int serviceType;
    int startType;
    int errorControl;
    char *binaryPathName;
    char *loadOrderGroup;
    int tagID;
    char *dependencies;
    char *startName;
    char *displayName;
} query_service_config;

typedef struct {
    char *name;
    query_service_config config;
    char *description;
    int running;
} service;

static service **services;
static int slots;
static int last_error;

static int fail(int error)
{
    last_error = errno = error;
    return 0;
}

static char *copy(const char *text)
{
    return strdup(text ? text : "");
}

static void replace(char **field, const char *text)
{
    if (text) {
        free(*field);
        *field = copy(text);
    }
}

static service *find(void *handle)
{
    long slot = (long)handle - 2;
    if (slot < 0 || slot >= slots || !services[slot]) {
        fail(ERROR_INVALID_HANDLE);
        return NULL;
    }
    return services[slot];
}

static void *handle_of(const char *name)
{
    for (int i = 0; i < slots; i++)
        if (services[i] && strcasecmp(services[i]->name, name) == 0)
            return (void *)(long)(i + 2);
    return NULL;
}

void *OpenSCManager(const char *machineName, const char *databaseName, int desiredAccess)
{
    return (void *)1L;
}

void *OpenService(void *manager, const char *serviceName, int desiredAccess)
{
    void *handle = serviceName ? handle_of(serviceName) : NULL;
    if (!handle)
        fail(ERROR_SERVICE_DOES_NOT_EXIST);
    return handle;
}

void *CreateService(void *manager, const char *name, const char *displayName, int desiredAccess,
    int serviceType, int startType, int errorControl, const char *pathName, const char *loadOrderGroup,
    int tagId, const char *dependencies, const char *startName, const char *password)
{
    if (handle_of(name)) {
        fail(ERROR_SERVICE_EXISTS);
        return NULL;
    }
    service *s = calloc(1, sizeof(service));
    s->name = copy(name);
    s->config.serviceType = serviceType;
    s->config.startType = startType;
    s->config.errorControl = errorControl;
    s->config.binaryPathName = copy(pathName);
    s->config.loadOrderGroup = copy(loadOrderGroup);
    s->config.dependencies = copy(dependencies);
    s->config.startName = copy(startName ? startName : "LocalSystem");
    s->config.displayName = copy(displayName ? displayName : name);

    int slot = 0;
    while (slot < slots && services[slot])
        slot++;
    if (slot == slots)
        services = realloc(services, ++slots * sizeof(service *));
    services[slot] = s;
    return (void *)(long)(slot + 2);
}

int QueryServiceConfig(void *handle, void *buffer, int bufferSize, int *bytesNeeded)
{
    service *s = find(handle);
    if (!s)
        return 0;

    char **strings[] = { &s->config.binaryPathName, &s->config.loadOrderGroup, &s->config.dependencies,
        &s->config.startName, &s->config.displayName };
    int count = sizeof(strings) / sizeof(strings[0]);
    int needed = sizeof(query_service_config);
    for (int i = 0; i < count; i++)
        needed += strlen(*strings[i]) + 1;
    *bytesNeeded = needed;
    if (bufferSize < needed)
        return fail(ERROR_INSUFFICIENT_BUFFER);

    /* The structure first, then each string, its pointer pointing into the same buffer. */
    query_service_config *config = buffer;
    *config = s->config;
    char *next = (char *)(config + 1);
    char **fields[] = { &config->binaryPathName, &config->loadOrderGroup, &config->dependencies,
        &config->startName, &config->displayName };
    for (int i = 0; i < count; i++) {
        strcpy(next, *strings[i]);
        *fields[i] = next;
        next += strlen(next) + 1;
    }
    return 1;
}

int ChangeServiceConfig(void *handle, int serviceType, int startType, int errorControl, const char *binaryPathName,
    const char *loadOrderGroup, void *tagId, const char *dependencies, const char *startName, const char *password,
    const char *displayName)
{
    service *s = find(handle);
    if (!s)
        return 0;
    if ((unsigned)serviceType != SERVICE_NO_CHANGE)
        s->config.serviceType = serviceType;
    if ((unsigned)startType != SERVICE_NO_CHANGE)
        s->config.startType = startType;
    if ((unsigned)errorControl != SERVICE_NO_CHANGE)
        s->config.errorControl = errorControl;
    replace(&s->config.binaryPathName, binaryPathName);
    replace(&s->config.loadOrderGroup, loadOrderGroup);
    replace(&s->config.dependencies, dependencies);
    replace(&s->config.startName, startName);
    replace(&s->config.displayName, displayName);
    return 1;
}

/* Info level 1 is SERVICE_CONFIG_DESCRIPTION: a structure holding one string pointer. */
int ChangeServiceConfig2(void *handle, int infoLevel, void *info)
{
    service *s = find(handle);
    if (!s || infoLevel != 1)
        return 0;
    free(s->description);
    s->description = copy(*(char **)info);
    return 1;
}

int StartService(void *handle, int argumentCount, const char *arguments)
{
    service *s = find(handle);
    if (!s)
        return 0;
    s->running = 1;
    return 1;
}

int DeleteService(void *handle)
{
    service *s = find(handle);
    if (!s)
        return 0;
    services[(long)handle - 2] = NULL;
    free(s->name);
    free(s->config.binaryPathName);
    free(s->config.loadOrderGroup);
    free(s->config.dependencies);
    free(s->config.startName);
    free(s->config.displayName);
    free(s->description);
    free(s);
    return 1;
}

void CloseServiceHandle(void *handle)
{
}

int GetLastError(void)
{
    return last_error;
}
