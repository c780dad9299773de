/* Stand-in for the three Kernel32 calls that Cuneiform.cs makes (LoadLibrary, GetProcAddress,
 * FreeLibrary), over dlopen/dlsym/dlclose. Built as libKernel32.so beside the assemblies, where
 * Mono finds "Kernel32". */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

/* A path with its backslashes read as '/'. A relative path is looked up first in the folder that
 * holds this library (the program's folder), then in the working folder. NULL when the file is not
 * there. */
void *LoadLibrary(const char *name)
{
    char path[PATH_MAX], own[PATH_MAX];
    Dl_info info;
    char *slash;
    size_t i;

    if (name == NULL || strlen(name) >= sizeof(path))
        return NULL;
    strcpy(path, name);
    for (i = 0; path[i]; i++)
        if (path[i] == '\\')
            path[i] = '/';
    if (path[0] != '/' && dladdr((void *)LoadLibrary, &info) && info.dli_fname != NULL) {
        strncpy(own, info.dli_fname, sizeof(own) - 1);
        own[sizeof(own) - 1] = '\0';
        slash = strrchr(own, '/');
        if (slash != NULL) {
            *slash = '\0';
            snprintf(own + strlen(own), sizeof(own) - strlen(own), "/%s", path);
            if (access(own, F_OK) == 0)
                return dlopen(own, RTLD_NOW | RTLD_LOCAL);
        }
    }
    if (access(path, F_OK) != 0)
        return NULL;
    if (path[0] != '/') {
        /* dlopen searches the library path for a name without '/', so name the working folder. */
        snprintf(own, sizeof(own), "./%s", path);
        return dlopen(own, RTLD_NOW | RTLD_LOCAL);
    }
    return dlopen(path, RTLD_NOW | RTLD_LOCAL);
}

/* A C++-decorated name such as "?PUMA_Init@@YAJXZ" is looked up under its plain C name, the part
 * between '?' and the first '@'. */
void *GetProcAddress(void *module, const char *name)
{
    char plain[256];
    const char *at;
    size_t length;

    if (module == NULL || name == NULL)
        return NULL;
    if (name[0] == '?') {
        at = strchr(name, '@');
        length = at != NULL ? (size_t)(at - name - 1) : strlen(name) - 1;
        if (length >= sizeof(plain))
            return NULL;
        memcpy(plain, name + 1, length);
        plain[length] = '\0';
        return dlsym(module, plain);
    }
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}
