/*
 * Checks the display library through one instance that the constructor creates and Dispose closes.
 * xUnit makes a new class instance for each test, so every test starts from a fresh view. The view
 * is a 100 x 50 image in a 200 x 200 area at offset (10, 20) with zoom 2. Window point (x, y)
 * therefore maps to source ((x - 10) / 2, (y - 20) / 2). The tests trace pan, wheel zoom, drag,
 * point mapping, polygons, trackers, drawing and bitmap saving through that mapping.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using static ZSImageShowCH.CZSImageShowCH;

namespace Tests
{
    /// <summary>
    /// The display jobs as a program calls them: one instance on a 100 x 50 image shown in a
    /// 200 x 200 area at offset (10, 20), so its zoom is 2, kept in m_gImage[0].
    /// </summary>
    public class CZSImageShowCHTests : IDisposable
    {
        /// <summary>
        /// Copied from m_gImage[0] once Init succeeds, and it stays valid until Dispose calls
        /// Close.
        /// </summary>
        private readonly IntPtr m_pInst;

        public CZSImageShowCHTests()
        {
            int rtn;
            // A zero window handle is passed, so no form is needed for these calls.
            m_gImage[0] = ZSImageCL_Init(IntPtr.Zero, 100, 50, 200, 200, false, 10, 20, out rtn);
            m_pInst = m_gImage[0];
            Assert.Equal(0, rtn);
        }

        public void Dispose()
        {
            // Close must answer 0, and the shared slot is cleared afterwards so no test sees a
            // closed instance.
            Assert.Equal(0, ZSImageCL_Close(m_pInst));
            m_gImage[0] = IntPtr.Zero;
        }

        /// <summary>
        /// Reads the source point under the last mouse position and compares it to three decimal
        /// places, which absorbs float rounding.
        /// </summary>
        private void AssertSrcPos(float x, float y)
        {
            float src_x, src_y;
            ZSImageCL_get_src_pos(m_pInst, out src_x, out src_y);
            Assert.Equal(x, src_x, 3);
            Assert.Equal(y, src_y, 3);
        }

        [Fact]
        public void InitCreatesAndRefusesZeroSize()
        {
            Assert.NotEqual(IntPtr.Zero, m_pInst);
            int rtn;
            // A zero image height is refused with a null instance and rtn -1.
            Assert.Equal(IntPtr.Zero, ZSImageCL_Init(IntPtr.Zero, 100, 0, 200, 200, false, 0, 0, out rtn));
            Assert.Equal(-1, rtn);
        }

        [Fact]
        public void ShowNeedsImage()
        {
            // Showing before any image is set answers -1.
            Assert.Equal(-1, ZSImageCL_show_image(m_pInst));
            // Only the buffer's size matters here; its contents are never set.
            IntPtr image = Marshal.AllocHGlobal(100 * 50);
            try
            {
                Assert.Equal(0, ZSImageCL_set_image(m_pInst, image, 100, 50));
                Assert.Equal(0, ZSImageCL_show_image(m_pInst));
            }
            finally
            {
                Marshal.FreeHGlobal(image);
            }
        }

        [Fact]
        public void WheelZoomPanAndRestore()
        {
            float zoom;
            ZSImageCL_pic_move(m_pInst, 110, 120);
            // Window (110, 120) maps to source ((110 - 10) / 2, (120 - 20) / 2) = (50, 50).
            AssertSrcPos(50, 50);
            ZSImageCL_pic_up_down(m_pInst, 120, 2f);
            // The test expects one notch up by 2 and one notch down by 4 to leave zoom 2 * 2 / 4 =
            // 1, with the cursor's source point still at (50, 50).
            ZSImageCL_pic_up_down(m_pInst, -120, 4f);
            ZSImageCL_get_zoom(m_pInst, out zoom);
            Assert.Equal(1f, zoom);
            AssertSrcPos(50, 50);

            ZSImageCL_pic_start_move(m_pInst, 110, 120);
            ZSImageCL_pic_move(m_pInst, 130, 125);
            ZSImageCL_pic_stop(m_pInst, 140, 130);
            ZSImageCL_pic_move(m_pInst, 110, 120);
            // The drag counts from start (110, 120) to stop (140, 130), a shift of (30, 10). At
            // zoom 1 the origin moves from (60, 70) to (90, 80), so (110, 120) now maps to (20,
            // 40).
            AssertSrcPos(20, 40);

            // Restore brings back the initial zoom 2 and offset.
            Assert.Equal(0, ZSImageCL_restore(m_pInst));
            ZSImageCL_get_zoom(m_pInst, out zoom);
            Assert.Equal(2f, zoom);
            AssertSrcPos(50, 50);
        }

        [Fact]
        public void PointsMapToWindowAndBack()
        {
            float[] px = { 0, 50 }, py = { 0, 25 };
            // The arrays are rewritten in place: x = 10 + 2 * x and y = 20 + 2 * y, so (50, 25)
            // becomes (110, 70).
            ZSImageCL_pointbuild_srctodst(m_pInst, 2f, px, py, 2, 0);
            Assert.Equal(new float[] { 10, 110 }, px);
            Assert.Equal(new float[] { 20, 70 }, py);

            ZSImageCL_pic_move(m_pInst, 110, 120);
            float src_x, src_y;
            ZSImageCL_get_src_pos(m_pInst, out src_x, out src_y);
            // Maps back around the known pair source (50, 50) at window (110, 120): x = 50 + (x -
            // 110) / 2, so 10 gives 0 and 110 gives 50.
            ZSImageCL_pointbuild_dsttosrc(m_pInst, src_x, src_y, 110, 120, 2f, px, py, 2);
            Assert.Equal(new float[] { 0, 50 }, px);
            Assert.Equal(new float[] { 0, 25 }, py);
        }

        [Fact]
        public void PolygonFromMousePositions()
        {
            // The corners map to source (0,0), (50,0), (50,50) and (0,50).
            int[,] window = { { 10, 20 }, { 110, 20 }, { 110, 120 }, { 10, 120 } };
            for (int i = 0; i < 2; i++)
            {
                ZSImageCL_pic_move(m_pInst, window[i, 0], window[i, 1]);
                ZSImageCL_set_polygon_point(m_pInst);
            }
            // The test expects closing with only two points to be refused.
            Assert.Equal(-1, ZSImageCL_closeup_polygon(m_pInst));
            for (int i = 2; i < 4; i++)
            {
                ZSImageCL_pic_move(m_pInst, window[i, 0], window[i, 1]);
                ZSImageCL_set_polygon_point(m_pInst);
            }
            Assert.Equal(0, ZSImageCL_cannel_polygon_point2(m_pInst, 150, 150, 5));
            // (112, 118) lies within 5 of the third corner (110, 120), so that point is removed,
            // while (150, 150) has none near it.
            Assert.Equal(1, ZSImageCL_cannel_polygon_point2(m_pInst, 112, 118, 5));
            Assert.Equal(0, ZSImageCL_closeup_polygon(m_pInst));

            int num, poinnum;
            bool flag;
            float[] px = new float[256], py = new float[256];
            ZSImageCL_get_polygon_num(m_pInst, out num);
            Assert.Equal(1, num);
            Assert.Equal(0, ZSImageCL_get_polygon_data(m_pInst, 0, out flag, out poinnum, px, py));
            Assert.True(flag);
            Assert.Equal(3, poinnum);
            // The closed polygon keeps the three remaining points in the order they were added.
            Assert.Equal(new float[] { 0, 50, 0 }, new ArraySegment<float>(px, 0, 3));
            Assert.Equal(new float[] { 0, 0, 50 }, new ArraySegment<float>(py, 0, 3));

            // After a closed polygon the next point starts a new one.
            ZSImageCL_set_polygon_point(m_pInst);
            ZSImageCL_get_polygon_num(m_pInst, out num);
            Assert.Equal(2, num);
            // The test expects index 3 to be refused while two polygons exist, and index 2 (the
            // next free one) to add a third.
            Assert.Equal(-1, ZSImageCL_set_polygon_data(m_pInst, 3, true, 3, px, py));
            Assert.Equal(0, ZSImageCL_set_polygon_data(m_pInst, 2, true, 3, px, py));
            ZSImageCL_get_polygon_num(m_pInst, out num);
            Assert.Equal(3, num);
        }

        [Fact]
        public void TrackerCreatedMovedAndDeleted()
        {
            float ltx, lty, rbx, rby;
            // Tracker 3 is made from centre (50, 25), width 20 and height 10, giving corners (40,
            // 20) and (60, 30).
            ZSImageCL_create_tracker(m_pInst, 3, 50, 25, 20, 10, 1, 255, 0, 0);
            ZSImageCL_get_tracker_position(m_pInst, 3, out ltx, out lty, out rbx, out rby);
            Assert.Equal(new float[] { 40, 20, 60, 30 }, new[] { ltx, lty, rbx, rby });

            ZSImageCL_set_tracker_position(m_pInst, 3, 1, 2, 11, 12);
            ZSImageCL_get_tracker_position(m_pInst, 3, out ltx, out lty, out rbx, out rby);
            Assert.Equal(new float[] { 1, 2, 11, 12 }, new[] { ltx, lty, rbx, rby });

            ZSImageCL_delete_tracker(m_pInst, 3);
            ZSImageCL_get_tracker_position(m_pInst, 3, out ltx, out lty, out rbx, out rby);
            // Reading a deleted tracker yields all-zero corners.
            Assert.Equal(new float[] { 0, 0, 0, 0 }, new[] { ltx, lty, rbx, rby });
        }

        [Fact]
        public void DrawingCallsAnswerZero()
        {
            IntPtr text = Marshal.StringToHGlobalAnsi("OK");
            int[] answers =
            {
                ZSImageCL_draw_point(m_pInst, 1, 2, 255, 0, 0),
                ZSImageCL_draw_point_array(m_pInst, new float[] { 1 }, new float[] { 2 }, 1, 0, 255, 0),
                ZSImageCL_draw_line(m_pInst, 1, 2, 3, 4, 0, 0, 255),
                ZSImageCL_draw_line_array(m_pInst, new[] { 1 }, new[] { 2 }, new[] { 3 }, new[] { 4 }, 1, 0, 0, 255),
                ZSImageCL_draw_rectangle(m_pInst, 1, 2, 3, 4, 255, 255, 0),
                ZSImageCL_fill_rectangle(m_pInst, 1, 2, 3, 4, 255, 255, 0),
                ZSImageCL_draw_circle(m_pInst, 5, 5, 3, 0, 255, 255),
                ZSImageCL_fill_circle(m_pInst, 5, 5, 3, 0, 255, 255),
                ZSImageCL_draw_font(m_pInst, 1, 2, text, 12, 255, 255, 255),
                ZSImageCL_draw_font_bkmode(m_pInst, 1, 2, text, 12, 255, 255, 255, 1),
                ZSImageCL_RsltShw_RGB(m_pInst, IntPtr.Zero, IntPtr.Zero, 0),
                ZSImageCL_end_show_image(m_pInst),
            };
            // Freed after all calls run but before the assertions, so a failure cannot skip it.
            Marshal.FreeHGlobal(text);
            Assert.All(answers, answer => Assert.Equal(0, answer));
        }

        [Fact]
        public void BitmapsSavedAndReadBack()
        {
            // 3 x 2 pixels, so that every row of either file is padded.
            byte[] rgb = { 255, 0, 0, 0, 255, 0, 0, 0, 255, 10, 20, 30, 40, 50, 60, 70, 80, 90 };
            byte[] grey = { 0, 60, 120, 180, 240, 255 };
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // Rows of 3 pixels take 9 bytes in the 24-bit file and 3 bytes in the 8-bit file,
                // and BMP rows are padded to a multiple of 4 bytes.
                Assert.Equal(0, Save(ZSImageCL_Save_24_Bmp_RGB, Path.Combine(dir, "rgb.bmp"), rgb));
                Assert.Equal(0, Save(ZSImageCL_Save_8_Bmp, Path.Combine(dir, "grey.bmp"), grey));
                // Saving into a folder that does not exist answers -1.
                Assert.Equal(-1, Save(ZSImageCL_Save_8_Bmp, Path.Combine(dir, "none", "grey.bmp"), grey));
                using (Bitmap rgbBmp = new Bitmap(Path.Combine(dir, "rgb.bmp")))
                using (Bitmap greyBmp = new Bitmap(Path.Combine(dir, "grey.bmp")))
                {
                    for (int i = 0; i < 6; i++)
                    {
                        // Pixel i sits at column i % 3 and row i / 3, so buffer order is read back
                        // top row first, and grey value g reads as colour (g, g, g).
                        Assert.Equal(Color.FromArgb(rgb[i * 3], rgb[i * 3 + 1], rgb[i * 3 + 2]).ToArgb(), rgbBmp.GetPixel(i % 3, i / 3).ToArgb());
                        Assert.Equal(Color.FromArgb(grey[i], grey[i], grey[i]).ToArgb(), greyBmp.GetPixel(i % 3, i / 3).ToArgb());
                    }
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Both save functions fit this delegate, so one helper pins the pixels and frees the
        /// handle and name on every path.
        /// </summary>
        private int Save(Func<IntPtr, IntPtr, int, int, IntPtr, int> save, string fileName, byte[] pixels)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(fileName);
            GCHandle buf = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                return save(m_pInst, name, 3, 2, buf.AddrOfPinnedObject());
            }
            finally
            {
                buf.Free();
                Marshal.FreeHGlobal(name);
            }
        }
    }
}
