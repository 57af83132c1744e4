/*
 * Declares static P/Invoke bindings to functions exported by DogLicense_X64.dll, plus one shared
 * static field for a handle. Each binding maps one native export by the same name, and nothing
 * here calls them or checks their Int32 results, so callers decide the call order and handle
 * return codes.
 */
using System;
using System.Runtime.InteropServices;

namespace BelleTro
{
    public class CBelleTro
    {
        /// <summary>
        /// dog_handle is passed by ref so the native side can write the handle back, while the
        /// other bindings take it by value.
        /// </summary>
        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseInit")]
        public static extern Int32 DogLicenseInit(System.Int32 dog_id, ref System.Int32 dog_handle);

        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseClose")]
        public static extern Int32 DogLicenseClose(System.Int32 dog_handle);

        [DllImport("DogLicense_X64.dll", EntryPoint = "GetVision")]
        public static extern Int32 GetVision(ref System.Double vision);

        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseGet_RemainDays")]
        public static extern Int32 DogLicenseGet_RemainDays(System.Int32 dog_handle, ref System.Int32 ReMainDays);

        /// <summary>
        /// Only the raw pointer comes back, so the caller must read the data it points to; the
        /// marshaller neither copies nor frees it.
        /// </summary>
        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseGet_RegisterInfo")]
        public static extern System.IntPtr DogLicenseGet_RegisterInfo(System.Int32 dog_handle, ref System.Int32 ret1);

        /// <summary>
        /// Only the pointer is passed, so the caller allocates and sizes the buffer the native code
        /// fills.
        /// </summary>
        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseGet_RegisterInfo2")]
        public static extern Int32 DogLicenseGet_RegisterInfo2(System.Int32 dog_handle, System.IntPtr machinecode);

        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseGet_Registerstatus")]
        public static extern Int32 DogLicenseGet_Registerstatus(System.Int32 dog_handle, ref System.Int32 ret1);

        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseSet_RegisterCode")]
        public static extern Int32 DogLicenseSet_RegisterCode(System.Int32 dog_handle, System.IntPtr pregistercode, ref System.Int32 ret1);

        /// <summary>
        /// Each date and time part comes back through its own ref Int32.
        /// </summary>
        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseGet_DateStatus")]
        public static extern Int32 DogLicenseGet_DateStatus(System.Int32 dog_handle, ref System.Int32 year, ref System.Int32 month, ref System.Int32 day, ref System.Int32 hour, ref System.Int32 minute, ref System.Int32 second);

        [DllImport("DogLicense_X64.dll", EntryPoint = "DogLicenseRead_Authority")]
        public static extern Int32 DogLicenseRead_Authority(System.Int32 dog_handle, System.IntPtr buffer);

        /// <summary>
        /// Static and mutable, so one handle is shared across the process; this class never assigns
        /// it.
        /// </summary>
        public static int dog_handle;
    }
}
