/*
 * Stand-in for the Windows functions that Velnetro.Components calls in the jobs run under Mono:
 * AssocQueryStringW (shlwapi), SHChangeNotify (shell32) and GetShortPathNameW (kernel32).
 * It is not Windows: it answers as a Windows with no file association registered and no short
 * (8.3) names would. stubs.targets builds it into libvelnetrowin32.so beside the test and
 * example binaries, where Velnetro.Components.dll.config maps the three DLLs to it.
 */
#include <stdint.h>
#include <stdlib.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;

/* HRESULT_FROM_WIN32(ERROR_NO_ASSOCIATION) */
#define NO_ASSOCIATION ((int32_t)0x80070483)

/* No extension has an association here, so every query fails as Windows fails it. */
int32_t AssocQueryStringW(uint32_t flags, int32_t str, const WCHAR *assoc, const WCHAR *extra,
                          WCHAR *out, uint32_t *out_length)
{
    return NO_ASSOCIATION;
}

/* No shell keeps association caches here, so there is nobody to notify. */
void SHChangeNotify(int32_t event_id, uint32_t flags, const void *item1, const void *item2)
{
}

/* Writes the UTF-16 path as UTF-8; utf8 holds at least 3 bytes a unit, plus one. */
static void to_utf8(const WCHAR *path, char *utf8)
{
    for (; *path; path++)
    {
        uint32_t c = *path;
        if (c >= 0xD800 && c < 0xDC00 && path[1] >= 0xDC00 && path[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++path - 0xDC00);
        }

        if (c < 0x80)
        {
            *utf8++ = (char)c;
        }
        else if (c < 0x800)
        {
            *utf8++ = (char)(0xC0 | c >> 6);
            *utf8++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *utf8++ = (char)(0xE0 | c >> 12);
            *utf8++ = (char)(0x80 | (c >> 6 & 0x3F));
            *utf8++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *utf8++ = (char)(0xF0 | c >> 18);
            *utf8++ = (char)(0x80 | (c >> 12 & 0x3F));
            *utf8++ = (char)(0x80 | (c >> 6 & 0x3F));
            *utf8++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *utf8 = 0;
}

/*
 * With no short names, an existing path is its own short form, as on a volume without 8.3
 * names; a missing path fails with 0. A buffer that is too small gets the length it needs.
 */
uint32_t GetShortPathNameW(const WCHAR *long_path, WCHAR *short_path, uint32_t length)
{
    if (long_path == NULL)
    {
        return 0;
    }

    uint32_t count = 0;
    while (long_path[count])
    {
        count++;
    }

    char *utf8 = malloc((size_t)count * 3 + 1);
    struct stat info;
    to_utf8(long_path, utf8);
    int exists = stat(utf8, &info) == 0;
    free(utf8);
    if (!exists)
    {
        return 0;
    }

    if (short_path == NULL || length <= count)
    {
        return count + 1;
    }

    for (uint32_t i = 0; i <= count; i++)
    {
        short_path[i] = long_path[i];
    }
    return count;
}
