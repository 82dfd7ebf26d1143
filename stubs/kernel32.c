/*
 * Stand-in for the three kernel32 functions that the program calls, for running it and its tests
 * on Linux under Mono: OutputDebugStringW writes the line to standard error, and
 * GetPrivateProfileString / WritePrivateProfileString read and write INI files ([section] lines
 * and key=value lines). Strings arrive as UTF-16 (CharSet.Unicode). Built as libkernel32.so.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

/* UTF-16 to a new UTF-8 string, or NULL for NULL. */
static char *to_utf8(const wchar16 *s)
{
    size_t n = 0, o = 0;
    char *out;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* Copies UTF-8 into a UTF-16 buffer of size units, cut to size-1; returns the units copied. */
static int64_t from_utf8(const char *s, wchar16 *buf, int size)
{
    int64_t o = 0;
    const unsigned char *p = (const unsigned char *)s;
    if (size <= 0)
        return 0;
    while (*p) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        while (extra-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (o + 2 > size - 1)
                break;
            c -= 0x10000;
            buf[o++] = (wchar16)(0xD800 + (c >> 10));
            buf[o++] = (wchar16)(0xDC00 + (c & 0x3FF));
        } else {
            if (o + 1 > size - 1)
                break;
            buf[o++] = (wchar16)c;
        }
    }
    buf[o] = 0;
    return o;
}

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t')
        s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n'))
        *--e = 0;
    return s;
}

/* The whole file as a string (empty when it is missing). */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *data;
    if (!f)
        return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(n + 1);
    n = (long)fread(data, 1, n, f);
    data[n] = 0;
    fclose(f);
    return data;
}

/* Is line a "[section]" line, and for this section when section is not NULL? */
static int is_section(const char *line, const char *section)
{
    char tmp[1024];
    size_t n = strlen(line);
    if (n < 2 || line[0] != '[' || line[n - 1] != ']')
        return 0;
    if (!section)
        return 1;
    snprintf(tmp, sizeof tmp, "%.*s", (int)(n - 2), line + 1);
    return strcasecmp(trim(tmp), section) == 0;
}

/* If line is "key=value" for key, the value; else NULL. */
static char *key_value(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (!eq)
        return NULL;
    *eq = 0;
    if (strcasecmp(trim(line), key) != 0) {
        *eq = '=';
        return NULL;
    }
    return trim(eq + 1);
}

void OutputDebugStringW(const wchar16 *text)
{
    char *s = to_utf8(text);
    fprintf(stderr, "%s\n", s ? s : "");
    free(s);
}

int64_t GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def,
                                wchar16 *ret, int size, const wchar16 *file)
{
    char *sec = to_utf8(section), *k = to_utf8(key), *d = to_utf8(def), *path = to_utf8(file);
    char *data = read_all(path), *save = NULL, *found = NULL;
    int in_section = 0;
    int64_t n;
    for (char *line = strtok_r(data, "\n", &save); line && sec && k && !found; line = strtok_r(NULL, "\n", &save)) {
        line = trim(line);
        if (is_section(line, NULL))
            in_section = is_section(line, sec);
        else if (in_section)
            found = key_value(line, k);
    }
    n = from_utf8(found ? found : (d ? d : ""), ret, size);
    free(sec); free(k); free(d); free(path); free(data);
    return n;
}

int WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *val,
                              const wchar16 *file)
{
    char *sec = to_utf8(section), *k = to_utf8(key), *v = to_utf8(val), *path = to_utf8(file);
    char *data = read_all(path), *save = NULL;
    int in_section = 0, done = 0;
    FILE *f = NULL;
    if (!sec || !k || !v || !(f = fopen(path, "wb"))) {
        free(sec); free(k); free(v); free(path); free(data);
        return 0;
    }
    for (char *line = strtok_r(data, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
        char copy[4096];
        char *t;
        snprintf(copy, sizeof copy, "%s", line);
        t = trim(copy);
        if (is_section(t, NULL)) {
            if (in_section && !done) {
                fprintf(f, "%s=%s\n", k, v);
                done = 1;
            }
            in_section = is_section(t, sec);
        } else if (in_section && !done && key_value(t, k)) {
            fprintf(f, "%s=%s\n", k, v);
            done = 1;
            continue;
        }
        fprintf(f, "%s\n", trim(line));
    }
    if (!done) {
        if (!in_section)
            fprintf(f, "[%s]\n", sec);
        fprintf(f, "%s=%s\n", k, v);
    }
    fclose(f);
    free(sec); free(k); free(v); free(path); free(data);
    return 1;
}
