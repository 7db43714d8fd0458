/*
 * Declares the P/Invoke entry points of the native license library. Native objects are IntPtr
 * handles: the DLIC_New* functions create them and DLIC_DeleteObject releases them. Most calls
 * return a Result code, and callers here pass that code to LicenseException.Assert. Text results
 * are written into an output handle the caller supplies, such as a Data object, rather than
 * returned. Strings cross as ANSI (LPStr). Property getters are declared in size/value pairs, so a
 * buffer can be sized before it is read.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceUpdater.License
{
    internal class Dll
    {
        /// <summary>
        /// Loaded by the runtime's normal DLL search on the first call into any import below.
        /// </summary>
        private const string ENTRY_DLL_NAME = @"deskolic.dll";

        #region import

        /// <summary>
        /// The input is an ANSI string, and the decoded result goes into the object behind output.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Base64Decode([MarshalAs(UnmanagedType.LPStr)] string data, IntPtr output);

        /// <summary>
        /// The array is only marshaled in, and size tells the native side how many bytes to read
        /// from it.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Base64Encode([In] byte[] data, int size, IntPtr output);

        /// <summary>
        /// The answer comes back through the out bool. The Result only reports whether the call
        /// itself worked.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Credential_LimitationAvailable(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string key, out bool available);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Credential_LimitationGet(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string key, IntPtr output);

        /// <summary>
        /// Index-based access; CredentialObject loops it from 0 up to its "LimitationKeysCount"
        /// property.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Credential_LimitationKeyGet(IntPtr handle, int index, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Credential_LimitationRemove(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string key);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Credential_LimitationSet(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string val);

        /// <summary>
        /// Like the other buffer calls, it takes an explicit length and writes into an output
        /// handle instead of returning bytes.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_DecryptBuffer(IntPtr handle, [In] byte[] data, int size, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_EncryptBuffer(IntPtr handle, [In] byte[] data, int size, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_GenerateKeyPair(IntPtr handle);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_SignAndWrapJson(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string json, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_SignBuffer(IntPtr handle, [In] byte[] data, int size, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_UnwrapJson(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string json, IntPtr output);

        /// <summary>
        /// Data and signature each travel with their own length. The verdict is the out bool valid,
        /// separate from the returned Result.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_VerifyBuffer(IntPtr handle, [In] byte[] data, int size, [In] byte[] signature, int signatureSize, out bool valid);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_Crypto_VerifyWrappedJson(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string json, out bool valid);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_DeleteObject(IntPtr handle);

        /// <summary>
        /// Returns void, so it cannot itself report failure. The caller supplies a StringBuilder
        /// and its size, taken from DLIC_GetLastErrorMessageSize.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern void DLIC_GetLastErrorMessage([MarshalAs(UnmanagedType.LPStr)] StringBuilder buf, int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern void DLIC_GetLastErrorMessageSize(out int size);

        /// <summary>
        /// Returns the code of the last failure, as opposed to its message text.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetLastErrorResult();

        /// <summary>
        /// [Out] lets the native side fill a caller-allocated array of size bytes, sized first with
        /// DLIC_GetPropertyBufferSize.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyBuffer(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, [Out] byte[] buf, int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyBufferSize(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, out int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyDouble(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, out double value);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyInt(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, out int value);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyPointer(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, out IntPtr value);

        /// <summary>
        /// Fills the StringBuilder up to size, which should come from DLIC_GetPropertyStringSize.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyString(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buf, int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_GetPropertyStringSize(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, out int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsAddJson(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string json);

        /// <summary>
        /// Adds an existing credential by its handle; the JSON variants take serialized text
        /// instead.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsAddObject(IntPtr handle, IntPtr credential);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsClear(IntPtr handle);

        /// <summary>
        /// Writes the credential at index into a credential handle the caller already created.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsGet(IntPtr handle, int index, IntPtr credential);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsGetJson(IntPtr handle, int index, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsSet(IntPtr handle, int index, IntPtr credential);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_CredentialsSetJson(IntPtr handle, int index, [MarshalAs(UnmanagedType.LPStr)] string json);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_DeviceSerialNumbersAdd(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string sn);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_DeviceSerialNumbersClear(IntPtr handle);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_DeviceSerialNumbersGet(IntPtr handle, int index, IntPtr output);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_DeviceSerialNumbersSet(IntPtr handle, int index, [MarshalAs(UnmanagedType.LPStr)] string sn);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_ParseJson(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string json);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_License_SerializeJson(IntPtr handle, IntPtr output);

        /// <summary>
        /// Returns the new handle directly rather than a Result; CredentialObject hands it to its
        /// base constructor.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        internal static extern IntPtr DLIC_NewCredential();

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern IntPtr DLIC_NewCrypto();

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern IntPtr DLIC_NewData();

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern IntPtr DLIC_NewLicense();

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_SetPropertyBuffer(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, [In] byte[] buf, int size);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_SetPropertyDouble(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, double value);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_SetPropertyInt(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, int value);

        /// <summary>
        /// A second managed signature for the native DLIC_SetPropertyPointer export. Here a
        /// LogHandler delegate is marshaled as a native function pointer instead of a raw IntPtr.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME, EntryPoint = "DLIC_SetPropertyPointer")]
        internal static extern Result DLIC_SetPropertyLogHandler(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, LogHandler value);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_SetPropertyPointer(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, IntPtr value);

        [DllImport(ENTRY_DLL_NAME)]
        internal static extern Result DLIC_SetPropertyString(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string prop, [MarshalAs(UnmanagedType.LPStr)] string buf);

        /// <summary>
        /// With CharSet.Unicode the runtime binds the wide-character export of kernel32.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string lpLibFileName);

        #endregion
        /// <summary>
        /// Callback signature for native log output: a level and an ANSI message string.
        /// </summary>
        public delegate void LogHandler(LogLevel Level, [MarshalAs(UnmanagedType.LPStr)] string message);
    }
}
