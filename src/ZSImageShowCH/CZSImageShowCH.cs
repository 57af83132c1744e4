/*
 * Exposes a native image-display library to managed code: each member is a static extern method
 * bound through DllImport to one DLL with the stdcall convention, so every call goes straight to
 * native code with no managed logic in between. ZSImageCL_Init returns an IntPtr, and every other
 * function takes an IntPtr as its first argument, so that value is threaded through window, zoom,
 * polygon, tracker, drawing and saving calls up to ZSImageCL_Close. Most functions return an int
 * status and hand results back through out parameters or caller-allocated arrays. The only managed
 * state is a shared static array of sixteen pointer slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZSImageShowCH
{
    /// <summary>
    /// Holds no instance state, so members are reached through the type name; ZSImageCL_Init
    /// reports a status through out rtn in addition to returning the pointer. The DLL is loaded on
    /// the first call to any member, so a missing library or export surfaces then as
    /// DllNotFoundException or EntryPointNotFoundException, not when the class is loaded.
    /// </summary>
    public class CZSImageShowCH
    {
        //------------------窗口创建删除操作函数-----------------------
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ZSImageCL_Init(IntPtr wnd, int image_w, int image_h, int show_w, int show_h, bool imagstyle, int OffX, int OffY, out int rtn);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_Close(IntPtr hInst);

        /// <summary>
        /// The value arrives through the out double, which the marshaller passes as a pointer for
        /// native code to write; the int return is a separate status.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_vision(IntPtr pInst, out double vision);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_set_zoom(IntPtr pInst, float zoom);

        /// <summary>
        /// Zoom is exchanged as a single-precision float in both directions, so the value passed to
        /// ZSImageCL_set_zoom and the one read back here have the same width.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_zoom(IntPtr pInst, out float zoom);


        //---------于图片相关操作函数---------------------
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_set_image(IntPtr pInst, IntPtr imagebuf, int src_w, int src_h);

        /// <summary>
        /// px and py are blittable float arrays, so the marshaller pins them and passes pointers,
        /// and writes made by native code are visible in them after the call. Their lengths are not
        /// passed; pn is the only bound the native side receives, so each array has to hold at
        /// least pn entries.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_pointbuild_srctodst(IntPtr pInst, float zoom, float[] px, float[] py, int pn, int serial);

        /// <summary>
        /// Takes two mouse positions and a zoom along with the same px, py and pn array convention
        /// as ZSImageCL_pointbuild_srctodst.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_pointbuild_dsttosrc(IntPtr pInst, float src_mousepos_x, float src_mousepos_y, float cur_mousepos_x, float cur_mousepos_y, float zoom, float[] px, float[] py, int pn);

        /// <summary>
        /// zDelta is a signed 16-bit value, so a wider integer has to be narrowed by the caller
        /// before the call.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_pic_up_down(IntPtr pInst, Int16 zDelta, float ratio);

        /// <summary>
        /// The start, move and stop calls take integer x, y coordinates and return void, so no
        /// failure from them reaches managed code.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_pic_start_move(IntPtr pInst, int x, int y);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_pic_stop(IntPtr pInst, int x, int y);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_pic_move(IntPtr pInst, int x, int y);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_set_polygon_point(IntPtr pInst);

        /// <summary>
        /// Same parameters as ZSImageCL_cannel_polygon_point2, but this one returns void, while the
        /// other returns an int status.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_cannel_polygon_point(IntPtr pInst, int x, int y, int dis);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_cannel_polygon_point2(IntPtr pInst, int x, int y, int dis);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_closeup_polygon(IntPtr pInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_stop_move_polygon_point(IntPtr pInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_restore(IntPtr pInst);

        /// <summary>
        /// Without a MarshalAs attribute, a bool crosses as a 4-byte Win32 BOOL, so true becomes
        /// nonzero and false becomes zero; the same holds for imagstyle in ZSImageCL_Init and
        /// polygonflag in the polygon data calls.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_set_polygon_style(IntPtr pInst, int serial, bool flag);

        /// <summary>
        /// The out bool is read back as a 4-byte value, and any nonzero result maps to true.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_polygon_style(IntPtr pInst, int serial, out bool flag);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_src_pos(IntPtr pInst, out float _x, out float _y);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_clear_polygon_buffer(IntPtr pInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_polygon_num(IntPtr pInst, out int polygonnum);

        /// <summary>
        /// Callers learn the count from ZSImageCL_get_polygon_num and then read one polygon per
        /// serial here; poinnum is written by native code, while px and py are caller-allocated and
        /// their capacity is never passed, so they have to be sized before the call.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_get_polygon_data(IntPtr pInst, int serial, out bool polygonflag, out int poinnum, float[] px, float[] py);

        /// <summary>
        /// poinnum is the only count sent with px and py, so both arrays need at least that many
        /// entries.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_set_polygon_data(IntPtr pInst, int serial, bool polygonflag, int poinnum, float[] px, float[] py);

        //--------- 于位置检测相关操作----------
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_create_tracker(IntPtr pInst, int index, float center_x, float center_y, float width, float height, int rectangle_width, byte r, byte g, byte b, int circle_status = 0);

        /// <summary>
        /// Trackers are addressed by integer index; ZSImageCL_create_tracker takes its colour as
        /// separate bytes and defaults circle_status to 0, a value the compiler inserts at each
        /// call site that omits it.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_delete_tracker(IntPtr pInst, int index);

        /// <summary>
        /// Sets the same circle_status value that ZSImageCL_create_tracker accepts at creation.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_set_tracker_circle_status(IntPtr pInst, int index, int circle_status);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_tracker_operation_start(IntPtr pInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_tracker_operation_stop(IntPtr pInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_SetCursor(IntPtr pInst);

        /// <summary>
        /// Position is exchanged as left-top and right-bottom corners, whereas
        /// ZSImageCL_create_tracker takes a centre plus width and height.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_get_tracker_position(IntPtr pInst, int index, out float left_top_x, out float left_top_y, out float right_bottom_x, out float right_bottom_y);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ZSImageCL_set_tracker_position(IntPtr pInst, int index, float left_top_x, float left_top_y, float right_bottom_x, float right_bottom_y);

        //--------图像显示操作函数---------
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_show_image(IntPtr hInst);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_end_show_image(IntPtr hInst);

        /// <summary>
        /// Colour is passed as three separate bytes in r, g, b order, each 0 to 255, the same for
        /// every draw and fill call below.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_point(IntPtr pInst, int px, int py, byte r, byte g, byte b);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_point_array(IntPtr pInst, float[] px, float[] py, int pn, byte r, byte g, byte b);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_line(IntPtr pInst, int xs, int ys, int xe, int ye, byte r, byte g, byte b);

        /// <summary>
        /// Takes four parallel int arrays, one per endpoint coordinate, with a single count pn for
        /// all of them, so each array has to hold at least pn entries.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_line_array(IntPtr pInst, int[] pxs, int[] pys, int[] pxe, int[] pye, int pn, byte r, byte g, byte b);

        /// <summary>
        /// A rectangle is given by its start corner and size, for example a start at (10, 20) with
        /// width 30 and height 5 is passed as 10, 20, 30, 5 rather than as two corners.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_rectangle(IntPtr pInst, int xs, int ys, int wd, int ht, byte r, byte g, byte b);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_fill_rectangle(IntPtr pInst, int xs, int ys, int wd, int ht, byte r, byte g, byte b);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_circle(IntPtr pInst, int circle_x, int circle_y, int circle_r, byte r, byte g, byte b);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_fill_circle(IntPtr pInst, int circle_x, int circle_y, int circle_r, byte r, byte g, byte b);

        /// <summary>
        /// The text is an IntPtr, so the caller copies it into native memory itself, for example
        /// with Marshal.StringToHGlobalAnsi or StringToHGlobalUni depending on the encoding the
        /// native side reads, and releases it with Marshal.FreeHGlobal afterward; size is a byte,
        /// so it is limited to 0 to 255.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_font(IntPtr pInst, int px, int py, IntPtr str_font, byte size, byte r, byte g, byte b);

        /// <summary>
        /// Same arguments as ZSImageCL_draw_font plus a trailing int mode.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_draw_font_bkmode(IntPtr pInst, int px, int py, IntPtr str_font, byte size, byte r, byte g, byte b, int mode);

        /// <summary>
        /// Both image arguments are raw pointers to caller-owned memory, which has to stay valid
        /// and unmoved for the whole call.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_RsltShw_RGB(IntPtr pInst, IntPtr Src_Img, IntPtr Src_Rslt, int crossmode);

        /// <summary>
        /// FileName is an IntPtr for the same reason as the font text; width and height describe
        /// pimaginebuf, whose byte size is never passed, so the buffer has to cover the whole
        /// image.
        /// </summary>
        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_Save_8_Bmp(IntPtr pInst, IntPtr FileName, int width, int height, IntPtr pimaginebuf);

        [DllImport("ZSImageShowCLP_X64.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ZSImageCL_Save_24_Bmp_RGB(IntPtr pInst, IntPtr FileName, int width, int height, IntPtr pimaginebuf);

        /// <summary>
        /// Static, so a single array of sixteen IntPtr slots is shared by all code in the process;
        /// each slot starts as IntPtr.Zero, and any index outside 0 to 15 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static IntPtr[] m_gImage = new IntPtr[16];
    }
}
