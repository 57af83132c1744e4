/*
 * Stand-in for ZSImageShowCLP_X64.dll, the native library that draws images in a window, which
 * can't be had here. As a renderer it is not rebuilt: this stand-in draws nothing. It exports every
 * entry point that ZSImageShowCH.CZSImageShowCH declares, keeps the state that the calls set and
 * read back (zoom, offset, mouse position, polygons and trackers, in image coordinates), and writes
 * real BMP files. The window's calls print one line to stderr and return 0.
 * Window point = image point * zoom + offset.
 */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_POLYGONS 16
#define MAX_POLYGON_POINTS 256
#define MAX_TRACKERS 16

typedef unsigned char byte;

typedef struct
{
    int closed, style, num;
    float x[MAX_POLYGON_POINTS], y[MAX_POLYGON_POINTS];
} Polygon;

typedef struct
{
    int used, circle_status;
    float left_top_x, left_top_y, right_bottom_x, right_bottom_y;
} Tracker;

typedef struct
{
    float init_zoom, init_off_x, init_off_y, zoom, off_x, off_y;
    const byte *image;
    int image_w, image_h, mouse_x, mouse_y, moving, polygon_num;
    Polygon polygons[MAX_POLYGONS];
    Tracker trackers[MAX_TRACKERS];
} Display;

static int trace(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vfprintf(stderr, format, args);
    va_end(args);
    return 0;
}

void *ZSImageCL_Init(void *wnd, int image_w, int image_h, int show_w, int show_h, int imagstyle, int OffX, int OffY, int *rtn)
{
    Display *d;
    *rtn = -1;
    if (image_w <= 0 || image_h <= 0 || show_w <= 0 || show_h <= 0 || !(d = calloc(1, sizeof(Display))))
        return NULL;
    d->zoom = d->init_zoom = fminf((float)show_w / image_w, (float)show_h / image_h);
    d->off_x = d->init_off_x = OffX;
    d->off_y = d->init_off_y = OffY;
    *rtn = 0;
    return d;
}

int ZSImageCL_Close(Display *d)
{
    free(d);
    return 0;
}

int ZSImageCL_get_vision(Display *d, double *vision)
{
    *vision = 1.0;
    return 0;
}

int ZSImageCL_set_zoom(Display *d, float zoom)
{
    d->zoom = zoom;
    return 0;
}

int ZSImageCL_get_zoom(Display *d, float *zoom)
{
    *zoom = d->zoom;
    return 0;
}

int ZSImageCL_set_image(Display *d, const byte *imagebuf, int src_w, int src_h)
{
    d->image = imagebuf;
    d->image_w = src_w;
    d->image_h = src_h;
    return 0;
}

int ZSImageCL_pointbuild_srctodst(Display *d, float zoom, float *px, float *py, int pn, int serial)
{
    for (int i = 0; i < pn; i++)
    {
        px[i] = px[i] * zoom + d->off_x;
        py[i] = py[i] * zoom + d->off_y;
    }
    return 0;
}

int ZSImageCL_pointbuild_dsttosrc(Display *d, float src_mousepos_x, float src_mousepos_y, float cur_mousepos_x, float cur_mousepos_y, float zoom, float *px, float *py, int pn)
{
    for (int i = 0; i < pn; i++)
    {
        px[i] = src_mousepos_x + (px[i] - cur_mousepos_x) / zoom;
        py[i] = src_mousepos_y + (py[i] - cur_mousepos_y) / zoom;
    }
    return 0;
}

int ZSImageCL_get_src_pos(Display *d, float *_x, float *_y)
{
    *_x = (d->mouse_x - d->off_x) / d->zoom;
    *_y = (d->mouse_y - d->off_y) / d->zoom;
    return 0;
}

// Keeps the image point under the last mouse position in place.
void ZSImageCL_pic_up_down(Display *d, short zDelta, float ratio)
{
    float x, y;
    ZSImageCL_get_src_pos(d, &x, &y);
    if (zDelta > 0)
        d->zoom *= ratio;
    else if (zDelta < 0)
        d->zoom /= ratio;
    d->off_x = d->mouse_x - x * d->zoom;
    d->off_y = d->mouse_y - y * d->zoom;
}

void ZSImageCL_pic_move(Display *d, int x, int y)
{
    if (d->moving)
    {
        d->off_x += x - d->mouse_x;
        d->off_y += y - d->mouse_y;
    }
    d->mouse_x = x;
    d->mouse_y = y;
}

void ZSImageCL_pic_start_move(Display *d, int x, int y)
{
    ZSImageCL_pic_move(d, x, y);
    d->moving = 1;
}

void ZSImageCL_pic_stop(Display *d, int x, int y)
{
    ZSImageCL_pic_move(d, x, y);
    d->moving = 0;
}

int ZSImageCL_restore(Display *d)
{
    d->zoom = d->init_zoom;
    d->off_x = d->init_off_x;
    d->off_y = d->init_off_y;
    return 0;
}

static Polygon *polygon(Display *d, int serial)
{
    return serial >= 0 && serial < d->polygon_num ? &d->polygons[serial] : NULL;
}

static Polygon *open_polygon(Display *d)
{
    Polygon *last = polygon(d, d->polygon_num - 1);
    return last && !last->closed ? last : NULL;
}

void ZSImageCL_set_polygon_point(Display *d)
{
    Polygon *p = open_polygon(d);
    if (!p && d->polygon_num < MAX_POLYGONS)
        memset(p = &d->polygons[d->polygon_num++], 0, sizeof(Polygon));
    if (p && p->num < MAX_POLYGON_POINTS)
    {
        ZSImageCL_get_src_pos(d, &p->x[p->num], &p->y[p->num]);
        p->num++;
    }
}

int ZSImageCL_cannel_polygon_point2(Display *d, int x, int y, int dis)
{
    Polygon *p = open_polygon(d);
    int nearest = -1;
    float best = dis;
    for (int i = 0; p && i < p->num; i++)
    {
        float distance = hypotf(p->x[i] * d->zoom + d->off_x - x, p->y[i] * d->zoom + d->off_y - y);
        if (distance <= best)
        {
            best = distance;
            nearest = i;
        }
    }
    if (nearest < 0)
        return 0;
    p->num--;
    memmove(&p->x[nearest], &p->x[nearest + 1], (p->num - nearest) * sizeof(float));
    memmove(&p->y[nearest], &p->y[nearest + 1], (p->num - nearest) * sizeof(float));
    return 1;
}

void ZSImageCL_cannel_polygon_point(Display *d, int x, int y, int dis)
{
    ZSImageCL_cannel_polygon_point2(d, x, y, dis);
}

int ZSImageCL_closeup_polygon(Display *d)
{
    Polygon *p = open_polygon(d);
    if (!p || p->num < 3)
        return -1;
    p->closed = 1;
    return 0;
}

int ZSImageCL_stop_move_polygon_point(Display *d)
{
    return trace("stop_move_polygon_point\n");
}

int ZSImageCL_set_polygon_style(Display *d, int serial, int flag)
{
    Polygon *p = polygon(d, serial);
    if (!p)
        return -1;
    p->style = flag;
    return 0;
}

int ZSImageCL_get_polygon_style(Display *d, int serial, int *flag)
{
    Polygon *p = polygon(d, serial);
    if (!p)
        return -1;
    *flag = p->style;
    return 0;
}

int ZSImageCL_clear_polygon_buffer(Display *d)
{
    d->polygon_num = 0;
    return 0;
}

int ZSImageCL_get_polygon_num(Display *d, int *polygonnum)
{
    *polygonnum = d->polygon_num;
    return 0;
}

int ZSImageCL_get_polygon_data(Display *d, int serial, int *polygonflag, int *poinnum, float *px, float *py)
{
    Polygon *p = polygon(d, serial);
    if (!p)
        return -1;
    *polygonflag = p->closed;
    *poinnum = p->num;
    memcpy(px, p->x, p->num * sizeof(float));
    memcpy(py, p->y, p->num * sizeof(float));
    return 0;
}

int ZSImageCL_set_polygon_data(Display *d, int serial, int polygonflag, int poinnum, const float *px, const float *py)
{
    if (serial < 0 || serial > d->polygon_num || serial >= MAX_POLYGONS || poinnum < 0 || poinnum > MAX_POLYGON_POINTS)
        return -1;
    Polygon *p = &d->polygons[serial];
    if (serial == d->polygon_num++)
        p->style = 0;
    p->closed = polygonflag;
    p->num = poinnum;
    memcpy(p->x, px, poinnum * sizeof(float));
    memcpy(p->y, py, poinnum * sizeof(float));
    return 0;
}

static Tracker *tracker(Display *d, int index)
{
    return index >= 0 && index < MAX_TRACKERS ? &d->trackers[index] : NULL;
}

void ZSImageCL_set_tracker_position(Display *d, int index, float left_top_x, float left_top_y, float right_bottom_x, float right_bottom_y)
{
    Tracker *t = tracker(d, index);
    if (t && t->used)
        *t = (Tracker){1, t->circle_status, left_top_x, left_top_y, right_bottom_x, right_bottom_y};
}

void ZSImageCL_create_tracker(Display *d, int index, float center_x, float center_y, float width, float height, int rectangle_width, byte r, byte g, byte b, int circle_status)
{
    Tracker *t = tracker(d, index);
    if (t)
        *t = (Tracker){1, circle_status, center_x - width / 2, center_y - height / 2, center_x + width / 2, center_y + height / 2};
}

void ZSImageCL_delete_tracker(Display *d, int index)
{
    Tracker *t = tracker(d, index);
    if (t)
        memset(t, 0, sizeof(Tracker));
}

void ZSImageCL_set_tracker_circle_status(Display *d, int index, int circle_status)
{
    Tracker *t = tracker(d, index);
    if (t && t->used)
        t->circle_status = circle_status;
}

void ZSImageCL_get_tracker_position(Display *d, int index, float *left_top_x, float *left_top_y, float *right_bottom_x, float *right_bottom_y)
{
    Tracker *t = tracker(d, index);
    Tracker none = {0};
    if (!t)
        t = &none;
    *left_top_x = t->left_top_x;
    *left_top_y = t->left_top_y;
    *right_bottom_x = t->right_bottom_x;
    *right_bottom_y = t->right_bottom_y;
}

void ZSImageCL_tracker_operation_start(Display *d) { trace("tracker_operation_start\n"); }

void ZSImageCL_tracker_operation_stop(Display *d) { trace("tracker_operation_stop\n"); }

void ZSImageCL_SetCursor(Display *d) { trace("SetCursor\n"); }

int ZSImageCL_show_image(Display *d)
{
    if (!d->image)
        return -1;
    return trace("show_image %dx%d\n", d->image_w, d->image_h);
}

int ZSImageCL_end_show_image(Display *d)
{
    return trace("end_show_image\n");
}

int ZSImageCL_draw_point(Display *d, int px, int py, byte r, byte g, byte b)
{
    return trace("draw_point %d %d rgb %d %d %d\n", px, py, r, g, b);
}

int ZSImageCL_draw_point_array(Display *d, const float *px, const float *py, int pn, byte r, byte g, byte b)
{
    return trace("draw_point_array %d points rgb %d %d %d\n", pn, r, g, b);
}

int ZSImageCL_draw_line(Display *d, int xs, int ys, int xe, int ye, byte r, byte g, byte b)
{
    return trace("draw_line %d %d %d %d rgb %d %d %d\n", xs, ys, xe, ye, r, g, b);
}

int ZSImageCL_draw_line_array(Display *d, const int *pxs, const int *pys, const int *pxe, const int *pye, int pn, byte r, byte g, byte b)
{
    return trace("draw_line_array %d lines rgb %d %d %d\n", pn, r, g, b);
}

int ZSImageCL_draw_rectangle(Display *d, int xs, int ys, int wd, int ht, byte r, byte g, byte b)
{
    return trace("draw_rectangle %d %d %d %d rgb %d %d %d\n", xs, ys, wd, ht, r, g, b);
}

int ZSImageCL_fill_rectangle(Display *d, int xs, int ys, int wd, int ht, byte r, byte g, byte b)
{
    return trace("fill_rectangle %d %d %d %d rgb %d %d %d\n", xs, ys, wd, ht, r, g, b);
}

int ZSImageCL_draw_circle(Display *d, int circle_x, int circle_y, int circle_r, byte r, byte g, byte b)
{
    return trace("draw_circle %d %d %d rgb %d %d %d\n", circle_x, circle_y, circle_r, r, g, b);
}

int ZSImageCL_fill_circle(Display *d, int circle_x, int circle_y, int circle_r, byte r, byte g, byte b)
{
    return trace("fill_circle %d %d %d rgb %d %d %d\n", circle_x, circle_y, circle_r, r, g, b);
}

int ZSImageCL_draw_font(Display *d, int px, int py, const char *str_font, byte size, byte r, byte g, byte b)
{
    return trace("draw_font %d %d \"%s\" size %d rgb %d %d %d\n", px, py, str_font, size, r, g, b);
}

int ZSImageCL_draw_font_bkmode(Display *d, int px, int py, const char *str_font, byte size, byte r, byte g, byte b, int mode)
{
    return trace("draw_font_bkmode %d %d \"%s\" size %d rgb %d %d %d mode %d\n", px, py, str_font, size, r, g, b, mode);
}

int ZSImageCL_RsltShw_RGB(Display *d, const void *Src_Img, const void *Src_Rslt, int crossmode)
{
    return trace("RsltShw_RGB crossmode %d\n", crossmode);
}

static void put(unsigned char *at, unsigned int value, int bytes)
{
    for (; bytes > 0; bytes--, value >>= 8)
        *at++ = value & 0xff;
}

// Rows come top first in the buffer and go bottom first in the file, each padded to 4 bytes.
static int save_bmp(const char *FileName, int width, int height, const byte *buf, int channels)
{
    int stride = (width * channels + 3) & ~3, colours = channels == 1 ? 256 : 0;
    byte header[54 + 256 * 4] = {'B', 'M'}, pad[3] = {0};
    FILE *file = fopen(FileName, "wb");
    if (!file)
        return -1;
    put(header + 2, 54 + colours * 4 + stride * height, 4);
    put(header + 10, 54 + colours * 4, 4);
    put(header + 14, 40, 4);
    put(header + 18, width, 4);
    put(header + 22, height, 4);
    put(header + 26, 1, 2);
    put(header + 28, channels * 8, 2);
    put(header + 34, stride * height, 4);
    put(header + 46, colours, 4);
    for (int i = 0; i < colours; i++)
        memset(header + 54 + i * 4, i, 3);
    fwrite(header, 1, 54 + colours * 4, file);
    for (int y = height - 1; y >= 0; y--)
    {
        const byte *row = buf + (size_t)y * width * channels;
        for (int x = 0; x < width * channels; x += channels)
            for (int c = channels - 1; c >= 0; c--) // R,G,B stored as B,G,R
                fputc(row[x + c], file);
        fwrite(pad, 1, stride - width * channels, file);
    }
    return (ferror(file) | fclose(file)) ? -1 : 0;
}

int ZSImageCL_Save_8_Bmp(Display *d, const char *FileName, int width, int height, const byte *pimaginebuf)
{
    return save_bmp(FileName, width, height, pimaginebuf, 1);
}

int ZSImageCL_Save_24_Bmp_RGB(Display *d, const char *FileName, int width, int height, const byte *pimaginebuf)
{
    return save_bmp(FileName, width, height, pimaginebuf, 3);
}
