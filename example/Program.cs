/*
 * Opens the licence dongle and reports whether it was accepted. It then builds a 64 x 48
 * horizontal grey ramp and hands its pinned address to a display instance bound to a new form. It
 * pans and wheel-zooms that instance, draws a rectangle and saves the buffer as an 8-bit bitmap to
 * args[0]. The instance is kept in m_gImage[0] from Init until Close, and the pinned buffer and
 * ANSI path are released only after Close.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelleTro;
using ZSImageShowCH;

namespace Example
{
    /// <summary>
    /// Does the host program's part: opens the licence dongle, then shows a small grey image on a
    /// window through the display library and saves it as an 8-bit bitmap to the path in args[0].
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The handle is passed by ref so the dongle call can fill the shared static, and 0 is
            // the only answer read as licensed.
            int dog = CBelleTro.DogLicenseInit(1, ref CBelleTro.dog_handle);
            Console.WriteLine("DogLicenseInit: " + dog + (dog == 0 ? ", licensed" : ", licence refused"));

            const int width = 64, height = 48;
            byte[] image = new byte[width * height];
            for (int i = 0; i < image.Length; i++)
                image[i] = (byte)(i % width * 4);
            // Pinning keeps the array at one address while native code reads it, and that address
            // is passed to both set_image and Save_8_Bmp.
            GCHandle buf = GCHandle.Alloc(image, GCHandleType.Pinned);
            // With no command-line argument, args[0] throws before the form is made.
            IntPtr fileName = Marshal.StringToHGlobalAnsi(args[0]);
            using (Form form = new Form())
            {
                int rtn;
                // The image is 64 x 48, drawn into the form's client size with no offset.
                CZSImageShowCH.m_gImage[0] = CZSImageShowCH.ZSImageCL_Init(form.Handle, width, height, form.ClientSize.Width, form.ClientSize.Height, false, 0, 0, out rtn);
                IntPtr pInst = CZSImageShowCH.m_gImage[0];
                Console.WriteLine("ZSImageCL_Init: " + rtn);
                CZSImageShowCH.ZSImageCL_set_image(pInst, buf.AddrOfPinnedObject(), width, height);
                Console.WriteLine("ZSImageCL_show_image: " + CZSImageShowCH.ZSImageCL_show_image(pInst));

                float zoom;
                CZSImageShowCH.ZSImageCL_pic_move(pInst, 40, 30);
                // A wheel delta of 120 is one notch, and 1.25 is the zoom step for that notch.
                CZSImageShowCH.ZSImageCL_pic_up_down(pInst, 120, 1.25f);
                CZSImageShowCH.ZSImageCL_get_zoom(pInst, out zoom);
                Console.WriteLine("zoom after one wheel step: " + zoom);

                CZSImageShowCH.ZSImageCL_draw_rectangle(pInst, 10, 10, 20, 15, 255, 0, 0);
                Console.WriteLine("ZSImageCL_Save_8_Bmp: " + CZSImageShowCH.ZSImageCL_Save_8_Bmp(pInst, fileName, width, height, buf.AddrOfPinnedObject()));

                // Close comes before the shared slot is cleared, and before the pinned buffer is
                // freed below.
                CZSImageShowCH.ZSImageCL_Close(pInst);
                CZSImageShowCH.m_gImage[0] = IntPtr.Zero;
            }
            Marshal.FreeHGlobal(fileName);
            buf.Free();
        }
    }
}
