/*
 * gdi32 stand-in for Mono on Linux.
 *
 * Stands in for the few entry points of Windows' gdi32.dll that EldaLix calls through P/Invoke:
 * CreateCompatibleDC, SelectObject, BitBlt, DeleteObject, DeleteDC (the back-buffer blit of
 * VectorControl.OnPaint) and SetROP2, SetPolyFillMode, BeginPath, PolyDraw, EndPath, FillPath
 * (GdiNative, the XOR selection of the text editors). EldaLix.dll.config maps "gdi32.dll" to this
 * library with a Mono dllmap on every system but Windows; on Windows the real gdi32 is used.
 *
 * Handles, as Mono's System.Drawing under libgdiplus hands them out:
 * - Graphics.GetHdc() calls GdipGetDC, which returns the GpGraphics pointer itself and marks the
 *   Graphics busy until ReleaseHdc. Such an HDC is drawn on through its cairo context, the second
 *   field of libgdiplus' GpGraphics (after the int back-end kind, 0 = cairo); libgdiplus' own
 *   exported BitBlt reads it the same way. Only a cairo-backed Graphics is accepted.
 * - Bitmap.GetHbitmap() calls GdipCreateHBITMAPFromBitmap, which returns a clone of the GpBitmap.
 *   So an HBITMAP is a GpBitmap: DeleteObject disposes it with GdipDisposeImage.
 * - CreateCompatibleDC returns a memory DC made here (kept in a list, so any other HDC is taken
 *   for a GpGraphics). It starts with a stock bitmap selected, as on Windows; SelectObject selects
 *   bitmaps only and returns the one selected before. A memory DC holding a GpBitmap is drawn on
 *   and read from through a Graphics made on that bitmap (GdipGetImageGraphicsContext).
 *
 * What each call does:
 * - BitBlt copies with SRCCOPY only (other raster operations return FALSE): the source rectangle
 *   is put on the destination unblended (cairo SOURCE operator), in device pixels (the world
 *   transform of the Graphics does not apply, its clip does), as GDI does. The source DC must hold
 *   a bitmap or be a Graphics HDC.
 * - SetROP2 and SetPolyFillMode keep the mode on the DC and return the one before. The state of a
 *   Graphics HDC hangs on its cairo context, so it ends with the Graphics, and a new Graphics
 *   starts with the defaults, as a new DC does (R2_COPYPEN, ALTERNATE).
 * - BeginPath, PolyDraw, EndPath record a path (PolyDraw only inside a path bracket: it draws no
 *   lines, as no pen is kept); FillPath closes its open figures, fills it with the DC's fill mode,
 *   aliased, and discards it. The brush of a DC is never changed here, so it is the stock
 *   WHITE_BRUSH every new DC starts with. With an all-ones brush each of the 16 ROP2 codes gives
 *   per bit one of black, white, the destination, or the destination inverted, which is drawn
 *   exactly: SOURCE black, SOURCE white, nothing, and DIFFERENCE with white (1 - d). So R2_NOT
 *   and R2_XORPEN invert the pixels inside the path, and filling the same path twice restores them.
 *
 * libgdiplus.so.0 (the one Mono already has loaded) and libcairo.so.2 are opened at first use, so
 * this file builds with a C compiler and libc alone: gcc -shared -fPIC gdi32.c -o libgdi32stub.so
 */

#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef unsigned char BYTE;
typedef void *HDC;
typedef void *HGDIOBJ;
typedef void *HBITMAP;

typedef struct
{
    int32_t x;
    int32_t y;
} POINT;

#define TRUE 1
#define FALSE 0

#define SRCCOPY 0x00CC0020
#define R2_COPYPEN 13
#define ALTERNATE 1
#define WINDING 2
#define PT_CLOSEFIGURE 0x01
#define PT_LINETO 0x02
#define PT_BEZIERTO 0x04
#define PT_MOVETO 0x06

/* libgdiplus flat API (GpStatus Ok = 0). */
#define GP_OK 0

/* cairo, as declared in cairo.h 1.x. */
#define CAIRO_STATUS_SUCCESS 0
#define CAIRO_OPERATOR_SOURCE 1
#define CAIRO_OPERATOR_DIFFERENCE 23
#define CAIRO_ANTIALIAS_NONE 1
#define CAIRO_FILL_RULE_WINDING 0
#define CAIRO_FILL_RULE_EVEN_ODD 1

typedef struct
{
    void (*destroy)(void *);
} cairo_user_data_key_t;

static struct
{
    int loaded;
    int (*GdipGetImageGraphicsContext)(void *image, void **graphics);
    int (*GdipDeleteGraphics)(void *graphics);
    int (*GdipDisposeImage)(void *image);
    int (*cairo_status)(void *cr);
    void (*cairo_save)(void *cr);
    void (*cairo_restore)(void *cr);
    void (*cairo_identity_matrix)(void *cr);
    void (*cairo_new_path)(void *cr);
    void (*cairo_move_to)(void *cr, double x, double y);
    void (*cairo_line_to)(void *cr, double x, double y);
    void (*cairo_curve_to)(void *cr, double x1, double y1, double x2, double y2, double x3, double y3);
    void (*cairo_close_path)(void *cr);
    void (*cairo_rectangle)(void *cr, double x, double y, double width, double height);
    void (*cairo_fill)(void *cr);
    void (*cairo_set_operator)(void *cr, int op);
    void (*cairo_set_antialias)(void *cr, int antialias);
    void (*cairo_set_fill_rule)(void *cr, int rule);
    void (*cairo_set_source_rgb)(void *cr, double red, double green, double blue);
    void (*cairo_set_source_surface)(void *cr, void *surface, double x, double y);
    void *(*cairo_get_target)(void *cr);
    void (*cairo_surface_flush)(void *surface);
    void *(*cairo_get_user_data)(void *cr, const cairo_user_data_key_t *key);
    int (*cairo_set_user_data)(void *cr, const cairo_user_data_key_t *key, void *data, void (*destroy)(void *));
} api;

static pthread_once_t api_once = PTHREAD_ONCE_INIT;

#define BIND(lib, name) \
    if ((*(void **)&api.name = dlsym(lib, #name)) == NULL) \
        return;

static void load_api(void)
{
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW);
    void *cairo = dlopen("libcairo.so.2", RTLD_NOW);
    if (gdiplus == NULL || cairo == NULL)
        return;
    BIND(gdiplus, GdipGetImageGraphicsContext)
    BIND(gdiplus, GdipDeleteGraphics)
    BIND(gdiplus, GdipDisposeImage)
    BIND(cairo, cairo_status)
    BIND(cairo, cairo_save)
    BIND(cairo, cairo_restore)
    BIND(cairo, cairo_identity_matrix)
    BIND(cairo, cairo_new_path)
    BIND(cairo, cairo_move_to)
    BIND(cairo, cairo_line_to)
    BIND(cairo, cairo_curve_to)
    BIND(cairo, cairo_close_path)
    BIND(cairo, cairo_rectangle)
    BIND(cairo, cairo_fill)
    BIND(cairo, cairo_set_operator)
    BIND(cairo, cairo_set_antialias)
    BIND(cairo, cairo_set_fill_rule)
    BIND(cairo, cairo_set_source_rgb)
    BIND(cairo, cairo_set_source_surface)
    BIND(cairo, cairo_get_target)
    BIND(cairo, cairo_surface_flush)
    BIND(cairo, cairo_get_user_data)
    BIND(cairo, cairo_set_user_data)
    api.loaded = 1;
}

static int api_ready(void)
{
    pthread_once(&api_once, load_api);
    return api.loaded;
}

/* The stock bitmap a new memory DC holds: never disposed, DeleteObject ignores it. */
static char stock_bitmap;

enum path_op
{
    OP_MOVE,
    OP_LINE,
    OP_CURVE,
    OP_CLOSE
};

typedef struct
{
    int op;
    double x;
    double y;
} path_item;

/* Drawing state of a DC: GDI keeps these per DC. */
typedef struct
{
    int rop2;
    int poly_fill_mode;
    int path_open;    /* between BeginPath and EndPath */
    int path_done;    /* after EndPath, until FillPath */
    path_item *items;
    int count;
    int capacity;
} dc_state;

typedef struct memory_dc
{
    struct memory_dc *next;
    HBITMAP bitmap;
    dc_state state;
} memory_dc;

static pthread_mutex_t dc_lock = PTHREAD_MUTEX_INITIALIZER;
static memory_dc *memory_dcs;

static void state_init(dc_state *state)
{
    memset(state, 0, sizeof(*state));
    state->rop2 = R2_COPYPEN;
    state->poly_fill_mode = ALTERNATE;
}

static void state_free(void *data)
{
    dc_state *state = data;
    free(state->items);
    free(state);
}

/* Caller holds dc_lock. */
static memory_dc *find_memory_dc(HDC hdc)
{
    memory_dc *dc;
    for (dc = memory_dcs; dc != NULL; dc = dc->next)
    {
        if ((HDC)dc == hdc)
            return dc;
    }
    return NULL;
}

/* The cairo context of a GpGraphics: int back-end kind first (0 = cairo), then cairo_t *. */
static void *graphics_cairo(void *graphics)
{
    void *cr;
    if (graphics == NULL || *(int *)graphics != 0)
        return NULL;
    cr = *(void **)((char *)graphics + sizeof(void *));
    if (cr == NULL || api.cairo_status(cr) != CAIRO_STATUS_SUCCESS)
        return NULL;
    return cr;
}

static const cairo_user_data_key_t state_key;

/* A cairo context to draw on the DC with; *owned is a Graphics to delete afterwards. */
static void *dc_cairo(HDC hdc, void **owned)
{
    memory_dc *dc;
    HBITMAP bitmap = NULL;
    int is_memory;
    void *graphics;
    void *cr;
    *owned = NULL;
    pthread_mutex_lock(&dc_lock);
    dc = find_memory_dc(hdc);
    is_memory = dc != NULL;
    if (is_memory)
        bitmap = dc->bitmap;
    pthread_mutex_unlock(&dc_lock);
    if (!is_memory)
        return graphics_cairo(hdc);
    if (bitmap == (HBITMAP)&stock_bitmap)
        return NULL;
    if (api.GdipGetImageGraphicsContext(bitmap, &graphics) != GP_OK)
        return NULL;
    cr = graphics_cairo(graphics);
    if (cr == NULL)
    {
        api.GdipDeleteGraphics(graphics);
        return NULL;
    }
    *owned = graphics;
    return cr;
}

static void release_cairo(void *cr, void *owned)
{
    api.cairo_surface_flush(api.cairo_get_target(cr));
    if (owned != NULL)
        api.GdipDeleteGraphics(owned);
}

/* The drawing state of a DC: a memory DC's own, or the one hung on a Graphics' cairo context. */
static dc_state *dc_get_state(HDC hdc)
{
    memory_dc *dc;
    dc_state *state;
    void *cr;
    pthread_mutex_lock(&dc_lock);
    dc = find_memory_dc(hdc);
    pthread_mutex_unlock(&dc_lock);
    if (dc != NULL)
        return &dc->state;
    cr = graphics_cairo(hdc);
    if (cr == NULL)
        return NULL;
    state = api.cairo_get_user_data(cr, &state_key);
    if (state != NULL)
        return state;
    state = malloc(sizeof(*state));
    if (state == NULL)
        return NULL;
    state_init(state);
    if (api.cairo_set_user_data(cr, &state_key, state, state_free) != CAIRO_STATUS_SUCCESS)
    {
        free(state);
        return NULL;
    }
    return state;
}

static void path_clear(dc_state *state)
{
    state->count = 0;
    state->path_open = 0;
    state->path_done = 0;
}

static int path_add(dc_state *state, int op, double x, double y)
{
    if (state->count == state->capacity)
    {
        int capacity = state->capacity == 0 ? 32 : state->capacity * 2;
        path_item *items = realloc(state->items, (size_t)capacity * sizeof(path_item));
        if (items == NULL)
            return FALSE;
        state->items = items;
        state->capacity = capacity;
    }
    state->items[state->count].op = op;
    state->items[state->count].x = x;
    state->items[state->count].y = y;
    state->count++;
    return TRUE;
}

HDC CreateCompatibleDC(HDC hdc)
{
    memory_dc *dc;
    (void)hdc;
    if (!api_ready())
        return NULL;
    dc = malloc(sizeof(*dc));
    if (dc == NULL)
        return NULL;
    dc->bitmap = (HBITMAP)&stock_bitmap;
    state_init(&dc->state);
    pthread_mutex_lock(&dc_lock);
    dc->next = memory_dcs;
    memory_dcs = dc;
    pthread_mutex_unlock(&dc_lock);
    return (HDC)dc;
}

BOOL DeleteDC(HDC hdc)
{
    memory_dc **link;
    memory_dc *dc = NULL;
    pthread_mutex_lock(&dc_lock);
    for (link = &memory_dcs; *link != NULL; link = &(*link)->next)
    {
        if ((HDC)*link == hdc)
        {
            dc = *link;
            *link = dc->next;
            break;
        }
    }
    pthread_mutex_unlock(&dc_lock);
    if (dc == NULL)
        return FALSE;
    free(dc->state.items);
    free(dc);
    return TRUE;
}

HGDIOBJ SelectObject(HDC hdc, HGDIOBJ object)
{
    memory_dc *dc;
    HGDIOBJ previous = NULL;
    if (object == NULL)
        return NULL;
    pthread_mutex_lock(&dc_lock);
    dc = find_memory_dc(hdc);
    if (dc != NULL)
    {
        previous = dc->bitmap;
        dc->bitmap = object;
    }
    pthread_mutex_unlock(&dc_lock);
    return previous;
}

BOOL DeleteObject(HGDIOBJ object)
{
    memory_dc *dc;
    int selected = 0;
    if (object == NULL)
        return FALSE;
    if (object == (HGDIOBJ)&stock_bitmap)
        return TRUE;
    pthread_mutex_lock(&dc_lock);
    for (dc = memory_dcs; dc != NULL; dc = dc->next)
    {
        if (dc->bitmap == object)
            selected = 1;
    }
    pthread_mutex_unlock(&dc_lock);
    if (selected || !api_ready())
        return FALSE;
    return api.GdipDisposeImage(object) == GP_OK;
}

BOOL BitBlt(HDC hdc, int x, int y, int cx, int cy, HDC hdcSrc, int x1, int y1, uint32_t rop)
{
    void *dst_owned;
    void *src_owned;
    void *dst;
    void *src;
    if (rop != SRCCOPY || !api_ready())
        return FALSE;
    dst = dc_cairo(hdc, &dst_owned);
    if (dst == NULL)
        return FALSE;
    src = dc_cairo(hdcSrc, &src_owned);
    if (src == NULL)
    {
        release_cairo(dst, dst_owned);
        return FALSE;
    }
    api.cairo_surface_flush(api.cairo_get_target(src));
    api.cairo_save(dst);
    api.cairo_identity_matrix(dst);
    api.cairo_new_path(dst);
    api.cairo_set_operator(dst, CAIRO_OPERATOR_SOURCE);
    api.cairo_set_source_surface(dst, api.cairo_get_target(src), (double)(x - x1), (double)(y - y1));
    api.cairo_rectangle(dst, x, y, cx, cy);
    api.cairo_fill(dst);
    api.cairo_restore(dst);
    release_cairo(src, src_owned);
    release_cairo(dst, dst_owned);
    return TRUE;
}

int SetROP2(HDC hdc, int rop2)
{
    dc_state *state;
    int previous;
    if (rop2 < 1 || rop2 > 16 || !api_ready())
        return 0;
    state = dc_get_state(hdc);
    if (state == NULL)
        return 0;
    previous = state->rop2;
    state->rop2 = rop2;
    return previous;
}

int SetPolyFillMode(HDC hdc, int mode)
{
    dc_state *state;
    int previous;
    if ((mode != ALTERNATE && mode != WINDING) || !api_ready())
        return 0;
    state = dc_get_state(hdc);
    if (state == NULL)
        return 0;
    previous = state->poly_fill_mode;
    state->poly_fill_mode = mode;
    return previous;
}

BOOL BeginPath(HDC hdc)
{
    dc_state *state;
    if (!api_ready())
        return FALSE;
    state = dc_get_state(hdc);
    if (state == NULL)
        return FALSE;
    path_clear(state);
    state->path_open = 1;
    return TRUE;
}

BOOL PolyDraw(HDC hdc, const POINT *points, const BYTE *types, int count)
{
    dc_state *state;
    int i;
    if (!api_ready())
        return FALSE;
    state = dc_get_state(hdc);
    if (state == NULL || !state->path_open)
        return FALSE;
    for (i = 0; i < count; i++)
    {
        int kind = types[i] & ~PT_CLOSEFIGURE;
        if (kind == PT_MOVETO)
        {
            if (!path_add(state, OP_MOVE, points[i].x, points[i].y))
                return FALSE;
        }
        else if (kind == PT_LINETO)
        {
            if (!path_add(state, OP_LINE, points[i].x, points[i].y))
                return FALSE;
        }
        else if (kind == PT_BEZIERTO)
        {
            /* Three points make one curve: two control points and the end point. */
            if (i + 2 >= count
                || (types[i + 1] & ~PT_CLOSEFIGURE) != PT_BEZIERTO
                || (types[i + 2] & ~PT_CLOSEFIGURE) != PT_BEZIERTO)
                return FALSE;
            if (!path_add(state, OP_CURVE, points[i].x, points[i].y)
                || !path_add(state, OP_CURVE, points[i + 1].x, points[i + 1].y)
                || !path_add(state, OP_CURVE, points[i + 2].x, points[i + 2].y))
                return FALSE;
            i += 2;
        }
        else
        {
            return FALSE;
        }
        if (types[i] & PT_CLOSEFIGURE)
        {
            if (kind == PT_MOVETO || !path_add(state, OP_CLOSE, 0, 0))
                return FALSE;
        }
    }
    return TRUE;
}

BOOL EndPath(HDC hdc)
{
    dc_state *state;
    if (!api_ready())
        return FALSE;
    state = dc_get_state(hdc);
    if (state == NULL || !state->path_open)
        return FALSE;
    state->path_open = 0;
    state->path_done = 1;
    return TRUE;
}

BOOL FillPath(HDC hdc)
{
    dc_state *state;
    void *owned;
    void *cr;
    int table;
    int when_set;
    int when_clear;
    int i;
    if (!api_ready())
        return FALSE;
    state = dc_get_state(hdc);
    if (state == NULL || !state->path_done)
        return FALSE;
    /* ROP2 code - 1 is the truth table of (brush, destination) -> result, bit 3 for (1, 1) down
       to bit 0 for (0, 0). The brush is all ones, so bits 3 and 2 tell the result for a
       destination bit of 1 and of 0. */
    table = state->rop2 - 1;
    when_set = (table >> 3) & 1;
    when_clear = (table >> 2) & 1;
    if (when_set == 1 && when_clear == 0)
    {
        path_clear(state);
        return TRUE;
    }
    cr = dc_cairo(hdc, &owned);
    if (cr == NULL)
    {
        path_clear(state);
        return FALSE;
    }
    api.cairo_save(cr);
    api.cairo_identity_matrix(cr);
    api.cairo_new_path(cr);
    for (i = 0; i < state->count; i++)
    {
        path_item *item = &state->items[i];
        switch (item->op)
        {
        case OP_MOVE:
            api.cairo_move_to(cr, item->x, item->y);
            break;
        case OP_LINE:
            api.cairo_line_to(cr, item->x, item->y);
            break;
        case OP_CURVE:
            api.cairo_curve_to(cr, item[0].x, item[0].y, item[1].x, item[1].y, item[2].x, item[2].y);
            i += 2;
            break;
        default:
            api.cairo_close_path(cr);
            break;
        }
    }
    api.cairo_set_antialias(cr, CAIRO_ANTIALIAS_NONE);
    api.cairo_set_fill_rule(cr, state->poly_fill_mode == WINDING ? CAIRO_FILL_RULE_WINDING : CAIRO_FILL_RULE_EVEN_ODD);
    if (when_set == 0 && when_clear == 1)
    {
        api.cairo_set_operator(cr, CAIRO_OPERATOR_DIFFERENCE);
        api.cairo_set_source_rgb(cr, 1.0, 1.0, 1.0);
    }
    else
    {
        api.cairo_set_operator(cr, CAIRO_OPERATOR_SOURCE);
        api.cairo_set_source_rgb(cr, when_set, when_set, when_set);
    }
    api.cairo_fill(cr);
    api.cairo_restore(cr);
    release_cairo(cr, owned);
    path_clear(state);
    return TRUE;
}
