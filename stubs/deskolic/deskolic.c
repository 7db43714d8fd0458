/* Stand-in for the licensing library deskolic (deskolic.dll): licence objects that hold named
   string properties, as the program's License class reads a licence's JSON into them. It checks
   no signature and grants nothing. */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>

/* The program's License.Result values. */
enum { SUCCESS = 0, INVALID_HANDLE = 1, INVALID_ARGUMENT = 2, UNKNOWN_PROPERTY = 3, BUFFER_TOO_SMALL = 4 };

typedef struct prop { char *key, *val; struct prop *next; } prop;
typedef struct { prop *props; } object;

static char last_error[512];

static int fail(int result, const char *fmt, const char *arg)
{
    snprintf(last_error, sizeof last_error, fmt, arg ? arg : "");
    return result;
}

static prop *find(object *o, const char *key)
{
    for (prop *p = o->props; p; p = p->next)
        if (strcmp(p->key, key) == 0) return p;
    return NULL;
}

void *DLIC_NewLicense(void) { return calloc(1, sizeof(object)); }

int DLIC_DeleteObject(void *h)
{
    object *o = h;
    if (!o) return fail(INVALID_HANDLE, "Invalid handle%s", NULL);
    while (o->props) {
        prop *p = o->props;
        o->props = p->next;
        free(p->key); free(p->val); free(p);
    }
    free(o);
    return SUCCESS;
}

int DLIC_SetPropertyString(void *h, const char *key, const char *val)
{
    object *o = h;
    if (!o) return fail(INVALID_HANDLE, "Invalid handle%s", NULL);
    if (!key) return fail(INVALID_ARGUMENT, "No property name%s", NULL);
    prop *p = find(o, key);
    if (!p) {
        p = calloc(1, sizeof *p);
        p->key = strdup(key);
        p->next = o->props;
        o->props = p;
    }
    free(p->val);
    p->val = strdup(val ? val : "");
    return SUCCESS;
}

/* The size includes the terminating zero. */
int DLIC_GetPropertyStringSize(void *h, const char *key, int *size)
{
    object *o = h;
    if (!o) return fail(INVALID_HANDLE, "Invalid handle%s", NULL);
    prop *p = key ? find(o, key) : NULL;
    if (!p) return fail(UNKNOWN_PROPERTY, "Property '%s' is not set", key);
    *size = (int)strlen(p->val) + 1;
    return SUCCESS;
}

int DLIC_GetPropertyString(void *h, const char *key, char *buf, int size)
{
    object *o = h;
    if (!o) return fail(INVALID_HANDLE, "Invalid handle%s", NULL);
    prop *p = key ? find(o, key) : NULL;
    if (!p) return fail(UNKNOWN_PROPERTY, "Property '%s' is not set", key);
    if (!buf || size < (int)strlen(p->val) + 1) return fail(BUFFER_TOO_SMALL, "Buffer too small for property '%s'", key);
    strcpy(buf, p->val);
    return SUCCESS;
}

void DLIC_GetLastErrorMessageSize(int *size) { *size = (int)strlen(last_error) + 1; }

void DLIC_GetLastErrorMessage(char *buf, int size)
{
    if (buf && size > 0) {
        strncpy(buf, last_error, size - 1);
        buf[size - 1] = 0;
    }
}
