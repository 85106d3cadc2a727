/* A stand-in for the proofreading engine's JCCSCALL.dll, which these machines lack.
   It exports only GetOptionUIData, and reads the engine's option table from the text file
   JCCSCALL.options in the current directory: one option a line, the OPTIONDATA fields
   tab-separated in the struct's order. Built into JCCSCALL.dll by JCCSCALL.targets. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    int optionid;
    int parentoptionid;
    uint16_t *name;
    uint16_t *type;
    int min;
    int max;
    uint16_t *select;
    int value;
    uint16_t *groupname;
} OPTIONDATA;

/* Cuts the next tab-separated field out of the line. */
static char *field(char **p)
{
    char *f = *p, *end = f + strcspn(f, "\t\r\n");
    *p = *end == '\t' ? end + 1 : end;
    *end = 0;
    return f;
}

/* The next field as UTF-16, allocated with malloc (the marshaller frees it), NULL when empty;
   the string that the marshaller handed in is freed. */
static uint16_t *text(char **p, uint16_t *old)
{
    const unsigned char *s = (const unsigned char *)field(p);
    uint16_t *out, *o;
    free(old);
    if (!*s)
        return NULL;
    out = o = malloc((strlen((const char *)s) + 1) * sizeof(uint16_t));
    while (*s) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        while (more-- && (*s & 0xC0) == 0x80)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            *o++ = 0xD800 | c >> 10;
            *o++ = 0xDC00 | (c & 0x3FF);
        } else {
            *o++ = c;
        }
    }
    *o = 0;
    return out;
}

/* Fills optData from line index (counted from 0) of JCCSCALL.options and returns 1;
   with no file or no such line, returns 0 and leaves optData alone. */
int GetOptionUIData(int index, OPTIONDATA *optData)
{
    FILE *file;
    char *line = NULL, *p;
    size_t size = 0;

    if (index < 0 || !(file = fopen("JCCSCALL.options", "r")))
        return 0;
    while (getline(&line, &size, file) >= 0 && index-- > 0)
        ;
    if (index < 0) {
        p = line;
        optData->optionid = atoi(field(&p));
        optData->parentoptionid = atoi(field(&p));
        optData->name = text(&p, optData->name);
        optData->type = text(&p, optData->type);
        optData->min = atoi(field(&p));
        optData->max = atoi(field(&p));
        optData->select = text(&p, optData->select);
        optData->value = atoi(field(&p));
        optData->groupname = text(&p, optData->groupname);
    }
    free(line);
    fclose(file);
    return index < 0;
}
