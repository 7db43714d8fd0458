/*
 * Gives typed, key-based access to the properties of a native licensing object, reached through a
 * handle. Int, double and pointer getters read the value through an out parameter. Buffer and
 * string getters first ask the library for the size, then fetch into storage of that size. Setters
 * pass the value straight through, and each native status goes through LicenseException.Assert.
 * The class stores the handle but never frees it; a derived type such as Crypto owns its release.
 */
using System;

namespace DeviceUpdater.License
{
    public class PropertyObject
    {
        /// <summary>
        /// Internal so that derived wrappers such as Crypto can pass it to their own native calls
        /// and set it to zero after deleting the object.
        /// </summary>
        internal IntPtr _handle;

        internal PropertyObject(IntPtr handle)
        {
            _handle = handle;
        }

        public byte[] GetPropertyBuffer(string key)
        {
            byte[] buf;
            int size;

            // The size query has to come first: the array is allocated from it, and the same size
            // tells the library how much it may write.
            LicenseException.Assert(Dll.DLIC_GetPropertyBufferSize(_handle, key, out size));
            buf = new byte[size];
            LicenseException.Assert(Dll.DLIC_GetPropertyBuffer(_handle, key, buf, size));
            return buf;
        }

        public double GetPropertyDouble(string key)
        {
            double dbl;

            LicenseException.Assert(Dll.DLIC_GetPropertyDouble(_handle, key, out dbl));
            return dbl;
        }

        public int GetPropertyInt(string key)
        {
            int val;
            LicenseException.Assert(Dll.DLIC_GetPropertyInt(_handle, key, out val));
            return val;
        }

        public IntPtr GetPropertyIntPtr(string key)
        {
            IntPtr val = IntPtr.Zero;
            LicenseException.Assert(Dll.DLIC_GetPropertyPointer(_handle, key, out val));
            return val;
        }

        public string GetPropertyString(string key)
        {
            System.Text.StringBuilder builder;
            int size;

            LicenseException.Assert(Dll.DLIC_GetPropertyStringSize(_handle, key, out size));
            // The builder's capacity comes from the size query, and the copy call receives that
            // same size as its limit.
            builder = new System.Text.StringBuilder(size);
            LicenseException.Assert(Dll.DLIC_GetPropertyString(_handle, key, builder, size));
            return builder.ToString();
        }

        public void SetPropertyBuffer(string key, byte[] val)
        {
            // A null array throws NullReferenceException at val.Length before the library is
            // called.
            LicenseException.Assert(Dll.DLIC_SetPropertyBuffer(_handle, key, val, val.Length));
        }

        public void SetPropertyDouble(string key, double val)
        {
            LicenseException.Assert(Dll.DLIC_SetPropertyDouble(_handle, key, val));
        }

        public void SetPropertyInt(string key, int val)
        {
            LicenseException.Assert(Dll.DLIC_SetPropertyInt(_handle, key, val));
        }

        public void SetPropertyIntPtr(string key, IntPtr val)
        {
            LicenseException.Assert(Dll.DLIC_SetPropertyPointer(_handle, key, val));
        }

        public void SetPropertyString(string key, string val)
        {
            LicenseException.Assert(Dll.DLIC_SetPropertyString(_handle, key, val));
        }
    }
}
