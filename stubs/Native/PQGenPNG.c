/* Stand-in for PQGenPNG, the native text renderer the viewer imports: GeneratePNGWithSize writes a blank
 * (transparent) RGBA PNG of the asked size where asked; EnumResolution answers -1 (no resolution found).
 * Strings come as UTF-16 (CharSet.Unicode). The PNG's deflate stream uses stored blocks, so no zlib is needed. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static uint32_t crc_table[256];

static uint32_t crc32(const unsigned char *p, size_t n)
{
    uint32_t c = 0xFFFFFFFFu;
    if (!crc_table[1])
        for (uint32_t i = 0; i < 256; i++) {
            uint32_t v = i;
            for (int k = 0; k < 8; k++) v = (v & 1) ? 0xEDB88320u ^ (v >> 1) : v >> 1;
            crc_table[i] = v;
        }
    while (n--) c = crc_table[(c ^ *p++) & 0xFF] ^ (c >> 8);
    return c ^ 0xFFFFFFFFu;
}

static unsigned char *put32(unsigned char *p, uint32_t v)
{
    p[0] = v >> 24; p[1] = v >> 16; p[2] = v >> 8; p[3] = v;
    return p + 4;
}

/* Writes one chunk whose body is already at p + 8; returns the end of the chunk. */
static unsigned char *chunk(unsigned char *p, const char *type, size_t length)
{
    put32(p, (uint32_t)length);
    memcpy(p + 4, type, 4);
    return put32(p + 8 + length, crc32(p + 4, length + 4));
}

static char *utf8(const uint16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint16_t c = s[i];
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return out;
}

void GeneratePNGWithSize(const uint16_t *text, const uint16_t *filename, int width, int height)
{
    (void)text;
    if (width <= 0 || height <= 0 || !filename) return;
    size_t raw = (size_t)height * (1 + (size_t)width * 4);      /* every byte zero: filter 0, clear pixels */
    size_t blocks = (raw + 65534) / 65535;
    size_t zlen = 2 + raw + 5 * blocks + 4;
    unsigned char *png = calloc(8 + 25 + 12 + zlen + 12, 1), *p = png;
    memcpy(p, "\x89PNG\r\n\x1a\n", 8);
    p += 8;
    put32(p + 8, (uint32_t)width);
    put32(p + 12, (uint32_t)height);
    p[16] = 8; p[17] = 6;                                          /* 8-bit RGBA */
    p = chunk(p, "IHDR", 13);
    unsigned char *z = p + 8;
    *z++ = 0x78; *z++ = 0x01;
    for (size_t left = raw; left > 0;) {
        size_t n = left > 65535 ? 65535 : left;
        left -= n;
        *z++ = left == 0;
        z[0] = n & 0xFF; z[1] = n >> 8; z[2] = ~n & 0xFF; z[3] = (~n >> 8) & 0xFF;
        z += 4 + n;
    }
    put32(z, (uint32_t)((raw % 65521) << 16 | 1));                /* Adler-32 of zeros */
    p = chunk(p, "IDAT", zlen);
    p = chunk(p, "IEND", 0);
    char *path = utf8(filename);
    FILE *f = fopen(path, "wb");
    if (f) {
        fwrite(png, 1, (size_t)(p - png), f);
        fclose(f);
    }
    free(path);
    free(png);
}

int EnumResolution(int *x, int *y)
{
    (void)x; (void)y;
    return -1;
}
