using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Collections.Generic;

namespace Calrefen.Scan
{
    /// <summary>
    /// An enumerable collection as string (value) for string (key) pairs.
    /// </summary>
    public class Dictionary : System.Collections.IEnumerable
    {
        /// <summary>
        /// Returns value of an item from iterated collection using a specific key.
        /// </summary>
        /// <param name="key">Identifying string.</param>
        /// <returns>Settings value or <c>null</c> if empty string.</returns>
        /// <exception cref="System.InvalidOperationException">Iterator access failed.</exception>
        public string GetValue(string key)
        {
            // A size of zero returns an empty string, while a failed native read returns null.
            string value = null;
            IntPtr keyPointer = IntPtr.Zero;
            IntPtr valPointer = IntPtr.Zero;
            try
            {
                keyPointer = Marshal.StringToHGlobalAnsi(key);
                int size = ScanApiNative.DictionaryGetSize(handle, keyPointer);
                if (size == 0)
                {
                    value = ""; //if it is not in the dictionary, make it empty.
                }
                else
                {
                    // The buffer holds exactly size bytes, and PtrToStringAnsi reads up to the
                    // first zero byte in it.
                    valPointer = Marshal.AllocHGlobal(size);
                    uint copied = ScanApiNative.DictionaryGet(handle, keyPointer, valPointer, size);
                    if (copied == 0)
                        value = null;
                    else
                        value = Marshal.PtrToStringAnsi(valPointer);
                }
            }
            catch (Exception e)
            {
                // Any failure, including marshalling errors, is rethrown as
                // InvalidOperationException with the original as the inner exception.
                throw new InvalidOperationException("Iterator access failed.", e);
            }
            finally
            {
                // Both buffers are freed on every path, including after an exception.
                if (valPointer != IntPtr.Zero)
                    Marshal.FreeHGlobal(valPointer);
                valPointer = IntPtr.Zero;
                if (keyPointer != IntPtr.Zero)
                    Marshal.FreeHGlobal(keyPointer);
                keyPointer = IntPtr.Zero;
            }

            return value;
        }
        
        /// <summary>
        /// Sets the value of an item.
        /// </summary>
        /// <param name="key">Identifying string.</param>
        /// <param name="value">Value to set</param>
        /// <exception cref="System.InvalidOperationException">Iterator access failed.</exception>
        public void SetValue(string key, string value)
        {
            IntPtr keyPointer = IntPtr.Zero;
            IntPtr valPointer = IntPtr.Zero;
            try
            {
                keyPointer = Marshal.StringToHGlobalAnsi(key);
                // StringToHGlobalAnsi turns a null value into a zero pointer, and that pointer is
                // passed to the native call as is.
                valPointer = Marshal.StringToHGlobalAnsi(value);
                ScanApiNative.DictionarySet(handle, keyPointer, valPointer);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Iterator access failed.", e);
            }
            finally
            {
                if (valPointer != IntPtr.Zero)
                    Marshal.FreeHGlobal(valPointer);
                valPointer = IntPtr.Zero;
                if (keyPointer != IntPtr.Zero)
                    Marshal.FreeHGlobal(keyPointer);
                keyPointer = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Gets or sets the value of the item in a specified key.
        /// </summary>
        /// <param name="key">Identifying string.</param>
        /// <returns>Settings value.</returns>
        public string this[string key]
        {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }
        
        /// <summary>
        /// This is the native dictionary pointer, and this class never frees it.
        /// </summary>
        internal IntPtr handle;
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic interface forwards here, so foreach gets the typed DictEnumerator.
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator for the request command.
        /// </summary>
        public DictEnumerator GetEnumerator()
        {
            return new DictEnumerator(this);
        }
        
        /// <summary>
        /// Device.Properties creates this after rejecting a zero pointer.
        /// </summary>
        internal Dictionary(IntPtr handle)
        {
            this.handle = handle;
        }
    }
}
