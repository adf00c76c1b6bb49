/* Stand-in for the viewer engine's native part (a CAD renderer that cannot be had here): keeps the callbacks the program registers, each under its code. */
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT
#endif

#define MAX_CALLBACKS 32
#define MAX_CODE 64

typedef struct
{
    char code[MAX_CODE];
    void *fn;
} Callback;

/* Callbacks taking an int, and callbacks taking a string. */
static Callback gIntCallbacks[MAX_CALLBACKS];
static Callback gStringCallbacks[MAX_CALLBACKS];

/* Keeps fn under code, replacing what was kept under it before. Codes too long, or past a full
   table, are not kept. */
static void Keep(Callback *table, const char *code, void *fn)
{
    int i;
    int empty = -1;

    if (code == NULL || strlen(code) >= MAX_CODE)
        return;

    for (i = 0; i < MAX_CALLBACKS; i++)
    {
        if (table[i].code[0] == '\0')
        {
            if (empty < 0)
                empty = i;
        }
        else if (strcmp(table[i].code, code) == 0)
        {
            table[i].fn = fn;
            return;
        }
    }

    if (empty >= 0)
    {
        strcpy(table[empty].code, code);
        table[empty].fn = fn;
    }
}

/* Both are cdecl, the C default. */
EXPORT void SetCSharpIFunctionPointer(const char *code, void *fn)
{
    Keep(gIntCallbacks, code, fn);
}

EXPORT void SetCSharpSFunctionPointer(const char *code, void *fn)
{
    Keep(gStringCallbacks, code, fn);
}
