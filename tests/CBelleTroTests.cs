/*
 * Checks the licence calls as a program makes them. Init is expected to be refused and to leave
 * the handle at 0. Setting a register code with that handle is also expected to be refused, both
 * in the return value and in the ref result.
 */
using System;
using System.Runtime.InteropServices;
using BelleTro;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence job as a program calls it: the dongle stand-in refuses every call.
    /// </summary>
    public class CBelleTroTests
    {
        [Fact]
        public void DongleInitAndRegisterCodeAreRefused()
        {
            // dog_handle is a shared static, so it is reset first to make the unchanged-handle
            // check below meaningful.
            CBelleTro.dog_handle = 0;
            Assert.NotEqual(0, CBelleTro.DogLicenseInit(1, ref CBelleTro.dog_handle));
            Assert.Equal(0, CBelleTro.dog_handle);

            IntPtr code = Marshal.StringToHGlobalAnsi("0123-4567-89AB");
            try
            {
                int ret1 = 0;
                Assert.NotEqual(0, CBelleTro.DogLicenseSet_RegisterCode(CBelleTro.dog_handle, code, ref ret1));
                Assert.NotEqual(0, ret1);
            }
            finally
            {
                // Freed in finally so the ANSI copy is released even when an assertion throws.
                Marshal.FreeHGlobal(code);
            }
        }
    }
}
