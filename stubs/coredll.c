/*
 * Stand-in for the handheld's system library coredll, built into libcoredll.so beside the program.
 * It holds only the functions that IconEx calls. The shell hands out a placeholder icon, the GDI
 * calls give and free handles, and DrawIconEx draws a plain page-shaped placeholder image and mask
 * into the DIB selected into a memory DC. Handles are small numbers, as IconEx reads them as 32
 * bits; the DIB bits themselves are real memory.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 4096
#define STOCK_PALETTE 1
#define STOCK_BITMAP 2
#define FIRST_FREE 3
#define DI_MASK 0x0001
#define DI_IMAGE 0x0002
#define SHGFI_SMALLICON 0x0001

enum kind { FREE = 0, ICON, DC, DIB };

struct object {
    enum kind kind;
    intptr_t selected; /* DC: the object selected into it */
    int width, height, bpp, stride;
    uint8_t *bits; /* DIB: its pixels, bottom-up rows */
};

typedef struct {
    uint32_t biSize;
    int32_t biWidth;
    int32_t biHeight;
    uint16_t biPlanes;
    uint16_t biBitCount;
    uint32_t biCompression;
    uint32_t biSizeImage;
    int32_t biXPelsPerMeter;
    int32_t biYPelsPerMeter;
    uint32_t biClrUsed;
    uint32_t biClrImportant;
} BITMAPINFOHEADER;

static struct object objects[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static intptr_t new_handle(enum kind kind)
{
    intptr_t handle = 0;
    pthread_mutex_lock(&lock);
    for (int i = FIRST_FREE; i < MAX_HANDLES; i++)
        if (objects[i].kind == FREE) {
            memset(&objects[i], 0, sizeof objects[i]);
            objects[i].kind = kind;
            handle = i;
            break;
        }
    pthread_mutex_unlock(&lock);
    return handle;
}

static struct object *object_of(intptr_t handle, enum kind kind)
{
    if (handle < FIRST_FREE || handle >= MAX_HANDLES || objects[handle].kind != kind)
        return NULL;
    return &objects[handle];
}

static int free_handle(intptr_t handle)
{
    if (handle < FIRST_FREE || handle >= MAX_HANDLES || objects[handle].kind == FREE)
        return 0;
    pthread_mutex_lock(&lock);
    free(objects[handle].bits);
    memset(&objects[handle], 0, sizeof objects[handle]);
    pthread_mutex_unlock(&lock);
    return 1;
}

uint32_t SHGetFileInfo(const char *path, uint32_t attributes, uint8_t *info, uint32_t infoSize, uint32_t flags)
{
    intptr_t icon = new_handle(ICON);
    if (icon == 0 || infoSize < 4)
        return 0;
    objects[icon].width = objects[icon].height = (flags & SHGFI_SMALLICON) ? 16 : 32;
    uint32_t value = (uint32_t)icon;
    memcpy(info, &value, 4);
    return 1;
}

intptr_t CreateCompatibleDC(intptr_t dc)
{
    intptr_t handle = new_handle(DC);
    if (handle != 0)
        objects[handle].selected = STOCK_BITMAP;
    return handle;
}

intptr_t GetDC(intptr_t window)
{
    return CreateCompatibleDC(0);
}

intptr_t CreateDIBSection(intptr_t dc, const BITMAPINFOHEADER *header, uint32_t usage, void **bits,
                          intptr_t section, uint32_t offset)
{
    int height = header->biHeight < 0 ? -header->biHeight : header->biHeight;
    int stride = ((header->biWidth * header->biBitCount + 31) & ~31) >> 3;
    *bits = NULL;
    if (header->biWidth <= 0 || height == 0 || stride <= 0)
        return 0;
    intptr_t handle = new_handle(DIB);
    if (handle == 0)
        return 0;
    struct object *dib = &objects[handle];
    dib->width = header->biWidth;
    dib->height = height;
    dib->bpp = header->biBitCount;
    dib->stride = stride;
    dib->bits = calloc((size_t)stride, (size_t)height);
    *bits = dib->bits;
    return handle;
}

intptr_t SelectObject(intptr_t dc, intptr_t object)
{
    struct object *context = object_of(dc, DC);
    if (context == NULL)
        return 0;
    intptr_t previous = context->selected;
    context->selected = object;
    return previous;
}

/* The placeholder is a page: a rectangle inset from the sides, with a dark border and a light
   inside, opaque in the mask and transparent around it. */
int DrawIconEx(intptr_t dc, int x, int y, intptr_t icon, int width, int height, uint32_t step,
               int brush, uint32_t flags)
{
    struct object *context = object_of(dc, DC);
    if (context == NULL || object_of(icon, ICON) == NULL)
        return 0;
    struct object *dib = object_of(context->selected, DIB);
    if (dib == NULL)
        return 0;
    int left = dib->width / 8, right = dib->width - 1 - dib->width / 8;
    int top = 0, bottom = dib->height - 1;
    for (int row = 0; row < dib->height; row++)
        for (int col = 0; col < dib->width; col++) {
            int inside = col >= left && col <= right && row >= top && row <= bottom;
            int border = inside && (col == left || col == right || row == top || row == bottom);
            uint8_t *line = dib->bits + (size_t)(dib->height - 1 - row) * dib->stride;
            if ((flags & DI_IMAGE) && dib->bpp == 8)
                line[col] = !inside ? 0 : border ? 0x49 : 0xFF;
            else if ((flags & DI_MASK) && dib->bpp == 1) {
                if (inside)
                    line[col / 8] &= (uint8_t)~(0x80 >> (col % 8));
                else
                    line[col / 8] |= (uint8_t)(0x80 >> (col % 8));
            }
        }
    return 1;
}

intptr_t GetStockObject(int object)
{
    return STOCK_PALETTE;
}

/* Fills the entries asked for with a 3-3-2 colour palette: red in the low byte, as PALETTEENTRY. */
uint32_t GetPaletteEntries(intptr_t palette, uint32_t start, uint32_t count, int32_t *entries)
{
    if (palette != STOCK_PALETTE || entries == NULL)
        return 0;
    for (uint32_t i = 0; i < count; i++) {
        uint32_t index = start + i;
        uint32_t red = ((index >> 5) & 7) * 255 / 7;
        uint32_t green = ((index >> 2) & 7) * 255 / 7;
        uint32_t blue = (index & 3) * 255 / 3;
        entries[i] = (int32_t)(red | (green << 8) | (blue << 16));
    }
    return count;
}

int DeleteObject(intptr_t object)
{
    return free_handle(object);
}

int DeleteDC(intptr_t dc)
{
    return free_handle(dc);
}

int ReleaseDC(intptr_t window, intptr_t dc)
{
    return free_handle(dc);
}

int DestroyIcon(intptr_t icon)
{
    return free_handle(icon);
}
