/* Stand-in for Windows' kernel32.dll: only GetPrivateProfileString, which the
   updater calls to read update.ini. Built with gcc into libkernel32.so and
   given to Mono with LD_PRELOAD. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

static int copy_out(const char *value, char *buffer, int size)
{
    int n = (int)strlen(value);
    if (size <= 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(buffer, value, n);
    buffer[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *fileName)
{
    char line[4096];
    int inSection = 0;
    FILE *f = fopen(fileName, "r");
    if (f == NULL)
        return copy_out(def ? def : "", buffer, size);
    while (fgets(line, sizeof line, f) != NULL)
    {
        char *s = trim(line), *eq;
        if (*s == '[')
        {
            char *close = strchr(s, ']');
            if (close != NULL)
                *close = '\0';
            inSection = strcasecmp(trim(s + 1), section) == 0;
        }
        else if (inSection && (eq = strchr(s, '=')) != NULL)
        {
            *eq = '\0';
            if (strcasecmp(trim(s), key) == 0)
            {
                fclose(f);
                return copy_out(trim(eq + 1), buffer, size);
            }
        }
    }
    fclose(f);
    return copy_out(def ? def : "", buffer, size);
}
