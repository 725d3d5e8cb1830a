/* Stand-in for the host OS's INI calls in kernel32 (GetPrivateProfileString,
 * WritePrivateProfileString), which Mono lacks. Paths take backslashes as separators and are
 * relative to the current folder; section and key are case-insensitive. Debian's iniparser reads
 * and writes the file. */
#include <iniparser/iniparser.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char *unix_path(const char *path)
{
    char *copy = strdup(path);
    for (char *c = copy; *c; c++)
        if (*c == '\\')
            *c = '/';
    return copy;
}

static char *entry(const char *section, const char *key)
{
    char *name = malloc(strlen(section) + strlen(key) + 2);
    sprintf(name, "%s:%s", section, key);
    return name;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    char *path = unix_path(file), *name = entry(section, key);
    dictionary *ini = iniparser_load(path);
    const char *value = iniparser_getstring(ini, name, def ? def : "");
    int length = 0;
    if (size > 0) {
        length = strlen(value) < (size_t)size ? (int)strlen(value) : size - 1;
        memcpy(buffer, value, length);
        buffer[length] = '\0';
    }
    if (ini)
        iniparser_freedict(ini);
    free(name);
    free(path);
    return length;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value,
                              const char *file)
{
    char *path = unix_path(file), *name = entry(section, key);
    dictionary *ini = iniparser_load(path);
    FILE *out;
    if (!ini)
        ini = dictionary_new(0);
    if (!iniparser_find_entry(ini, section))
        iniparser_set(ini, section, NULL);
    iniparser_set(ini, name, value);
    out = fopen(path, "w");
    if (out) {
        iniparser_dump_ini(ini, out);
        fclose(out);
    }
    iniparser_freedict(ini);
    free(name);
    free(path);
    return out != NULL;
}
