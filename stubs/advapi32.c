/*
 * Stand-in for the Windows service control manager, for running WindowsServiceHelper off Windows.
 * It is not the Windows API: it holds the functions that WindowsServiceHelper imports from
 * advapi32.dll (and GetLastError from kernel32.dll), keeping services in this process's memory.
 * Built with gcc into libadvapi32.so (and linked as libAdvapi32.so and libkernel32.so), which
 * Mono's DllImport finds in the assembly's folder or on LD_LIBRARY_PATH. Strings are char*, as
 * Mono marshals them here. As on Windows, each open hands out a handle of its own, the address
 * of an object that CloseServiceHandle frees, and a deleted service goes when its last handle is
 * closed. The machine name and the access rights asked for are ignored.
 */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define SERVICE_NO_CHANGE 0xffffffff
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_MARKED_FOR_DELETE 1072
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
    int handles;
    int deleted;
} service;

/* An open handle, to the manager (no service) or to a service. */
typedef struct handle {
    service *service;
    struct handle *next;
} handle;

static service **services;
static int slots;
static handle *handles;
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

/* Dependencies are a list: each name is closed by a null character, and the list by one more. */
static size_t list_size(const char *list)
{
    size_t size = 0;
    while (list[size])
        size += strlen(list + size) + 1;
    return size + 1;
}

static char *copy_list(const char *list)
{
    if (!list)
        list = "";
    return memcpy(malloc(list_size(list)), list, list_size(list));
}

static void *open_handle(service *s)
{
    handle *opened = calloc(1, sizeof(handle));
    opened->service = s;
    opened->next = handles;
    handles = opened;
    if (s)
        s->handles++;
    return opened;
}

static service *find(void *h)
{
    for (handle *opened = handles; opened; opened = opened->next)
        if (opened == h && opened->service)
            return opened->service;
    fail(ERROR_INVALID_HANDLE);
    return NULL;
}

static service *named(const char *name)
{
    for (int i = 0; i < slots; i++)
        if (services[i] && strcasecmp(services[i]->name, name) == 0)
            return services[i];
    return NULL;
}

void *OpenSCManager(const char *machineName, const char *databaseName, int desiredAccess)
{
    return open_handle(NULL);
}

void *OpenService(void *manager, const char *serviceName, int desiredAccess)
{
    service *s = serviceName ? named(serviceName) : NULL;
    if (!s) {
        fail(ERROR_SERVICE_DOES_NOT_EXIST);
        return NULL;
    }
    return open_handle(s);
}

void *CreateService(void *manager, const char *name, const char *displayName, int desiredAccess,
    int serviceType, int startType, int errorControl, const char *pathName, const char *loadOrderGroup,
    int tagId, const char *dependencies, const char *startName, const char *password)
{
    service *existing = named(name);
    if (existing) {
        fail(existing->deleted ? ERROR_SERVICE_MARKED_FOR_DELETE : ERROR_SERVICE_EXISTS);
        return NULL;
    }
    service *s = calloc(1, sizeof(service));
    s->name = copy(name);
    s->config.serviceType = serviceType;
    s->config.startType = startType;
    s->config.errorControl = errorControl;
    s->config.binaryPathName = copy(pathName);
    s->config.loadOrderGroup = copy(loadOrderGroup);
    s->config.dependencies = copy_list(dependencies);
    s->config.startName = copy(startName ? startName : "LocalSystem");
    s->config.displayName = copy(displayName ? displayName : name);

    int slot = 0;
    while (slot < slots && services[slot])
        slot++;
    if (slot == slots)
        services = realloc(services, ++slots * sizeof(service *));
    services[slot] = s;
    return open_handle(s);
}

int QueryServiceConfig(void *handle, void *buffer, int bufferSize, int *bytesNeeded)
{
    service *s = find(handle);
    if (!s)
        return 0;

    char **strings[] = { &s->config.binaryPathName, &s->config.loadOrderGroup, &s->config.dependencies,
        &s->config.startName, &s->config.displayName };
    int count = sizeof(strings) / sizeof(strings[0]);
    size_t sizes[5];
    int needed = sizeof(query_service_config);
    for (int i = 0; i < count; i++)
        needed += sizes[i] = strings[i] == &s->config.dependencies ? list_size(*strings[i]) : strlen(*strings[i]) + 1;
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
        memcpy(next, *strings[i], sizes[i]);
        *fields[i] = next;
        next += sizes[i];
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
    if (dependencies) {
        free(s->config.dependencies);
        s->config.dependencies = copy_list(dependencies);
    }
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

/* Marks the service for deletion; it goes when its last handle is closed. */
int DeleteService(void *handle)
{
    service *s = find(handle);
    if (!s)
        return 0;
    if (s->deleted)
        return fail(ERROR_SERVICE_MARKED_FOR_DELETE);
    s->deleted = 1;
    return 1;
}

static void remove_service(service *s)
{
    for (int i = 0; i < slots; i++)
        if (services[i] == s)
            services[i] = NULL;
    free(s->name);
    free(s->config.binaryPathName);
    free(s->config.loadOrderGroup);
    free(s->config.dependencies);
    free(s->config.startName);
    free(s->config.displayName);
    free(s->description);
    free(s);
}

void CloseServiceHandle(void *h)
{
    for (handle **opened = &handles; *opened; opened = &(*opened)->next)
        if (*opened == h) {
            service *s = (*opened)->service;
            *opened = (*opened)->next;
            free(h);
            if (s && --s->handles == 0 && s->deleted)
                remove_service(s);
            return;
        }
}

int GetLastError(void)
{
    return last_error;
}
