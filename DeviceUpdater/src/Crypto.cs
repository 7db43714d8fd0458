/*
 * Wraps a native crypto object from the licensing library. The constructor gets a handle from
 * DLIC_NewCrypto. Properties read and write key text and key types by name through the inherited
 * property accessors. Each operation passes that handle to a DLIC_Crypto_* call and sends the
 * returned status through LicenseException.Assert. Calls that produce output create a temporary
 * License.Data for the native call to fill, and read its Buffer or Text before the using block
 * disposes it. The verify methods also record a readable outcome in VerifyErrorDescription, and
 * the handle stays in use until Dispose or the finalizer deletes it and sets it to zero.
 */
using System;
using System.Text;

namespace DeviceUpdater
{
    public class Crypto : License.PropertyObject, IDisposable
    {
        #region Constructor

        /// <summary>
        /// PropertyObject stores the handle from DLIC_NewCrypto in _handle, and every later call on
        /// this instance uses it; only Dispose or the finalizer releases it.
        /// </summary>
        public Crypto() : base(License.Dll.DLIC_NewCrypto())
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Key text lives in the native object, so each get makes two library calls: one for the
        /// string size, then one to read the string.
        /// </summary>
        public string PrivateKey
        {
            get { return GetPropertyString("PrivateKey"); }
            set { SetPropertyString("PrivateKey", value); }
        }

        public string PublicKey
        {
            get { return GetPropertyString("PublicKey"); }
            set { SetPropertyString("PublicKey", value); }
        }

        /// <summary>
        /// The four key-type properties are stored natively as ints and cast to KeyType with no
        /// range check, so any integer the library holds comes back as a KeyType value.
        /// </summary>
        public KeyType EncryptionKeyType
        {
            get { return (KeyType)GetPropertyInt("EncryptionKeyType"); }
            set { SetPropertyInt("EncryptionKeyType", (int)value); }
        }

        public KeyType DecryptionKeyType
        {
            get { return (KeyType)GetPropertyInt("DecryptionKeyType"); }
            set { SetPropertyInt("DecryptionKeyType", (int)value); }
        }

        public KeyType SignKeyType
        {
            get { return (KeyType)GetPropertyInt("SignKeyType"); }
            set { SetPropertyInt("SignKeyType", (int)value); }
        }

        public KeyType VerifyKeyType
        {
            get { return (KeyType)GetPropertyInt("VerifyKeyType"); }
            set { SetPropertyInt("VerifyKeyType", (int)value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Generate a new key pair.
        /// </summary>
        public void GenerateKeyPair()
        {
            License.LicenseException.Assert(License.Dll.DLIC_Crypto_GenerateKeyPair(_handle));
        }

        /// <param name="buffer">buffer data to encrypt</param>
        public byte[] Encrypt(byte[] buffer)
        {
            // The Data object receives the native output and is disposed when the block ends, so
            // its Buffer is read inside the block before returning.
            using (License.Data data = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Crypto_EncryptBuffer(_handle, buffer, buffer.Length, data._handle));
                return data.Buffer;
            }
        }

        public byte[] Decrypt(byte[] buffer)
        {
            using (License.Data data = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Crypto_DecryptBuffer(_handle, buffer, buffer.Length, data._handle));
                return data.Buffer;
            }
        }

        /// <summary>
        /// Returns the signature as text rather than bytes; Verify turns such text back into ASCII
        /// bytes before checking it.
        /// </summary>
        public string Sign(byte[] buffer)
        {
            using (License.Data data = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Crypto_SignBuffer(_handle, buffer, buffer.Length, data._handle));
                return data.Text;
            }
        }

        public string SignAndWrapJson(string json)
        {
            using (License.Data data = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Crypto_SignAndWrapJson(_handle, json, data._handle));
                return data.Text;
            }
        }

        public string UnwrapJson(string json)
        {
            using (License.Data data = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Crypto_UnwrapJson(_handle, json, data._handle));
                return data.Text;
            }
        }

        /// <summary>
        /// Each call to Verify or VerifyWrappedJson sets this on both outcomes, so it describes
        /// only the latest check on this instance.
        /// </summary>
        public string VerifyErrorDescription { get; protected set; }

        public bool Verify(byte[] buffer, string signature)
        {
            // Encoding.ASCII replaces any non-ASCII character with '?', so a signature verifies as
            // given only if it is plain ASCII text.
            byte[] sig = Encoding.ASCII.GetBytes(signature);
            bool valid = false;
            License.LicenseException.Assert(License.Dll.DLIC_Crypto_VerifyBuffer(_handle, buffer, buffer.Length, sig, sig.Length, out valid));
            // On failure, the library's last error message is fetched in two steps: ask for its
            // size, then copy it into a StringBuilder with that capacity.
            if (!valid)
            {
                int size = 0;
                License.Dll.DLIC_GetLastErrorMessageSize(out size);
                StringBuilder bldr = new StringBuilder(size);
                License.Dll.DLIC_GetLastErrorMessage(bldr, size);
                VerifyErrorDescription = bldr.ToString();
            }
            else
            {
                VerifyErrorDescription = "The signature is valid.";
            }
            return valid;
        }

        public bool VerifyWrappedJson(string json)
        {
            bool valid = false;
            // Same flow as Verify, except that the signature travels inside the JSON wrapper, so
            // only the JSON string is passed.
            License.LicenseException.Assert(License.Dll.DLIC_Crypto_VerifyWrappedJson(_handle, json, out valid));
            if (!valid)
            {
                int size = 0;
                License.Dll.DLIC_GetLastErrorMessageSize(out size);
                StringBuilder bldr = new StringBuilder(size);
                License.Dll.DLIC_GetLastErrorMessage(bldr, size);
                VerifyErrorDescription = bldr.ToString();
            }
            else
            {
                VerifyErrorDescription = "The signature is valid.";
            }
            return valid;
        }

        /// <summary>
        /// Static, so it needs no Crypto instance or key; a null array throws
        /// NullReferenceException at data.Length before the library is called.
        /// </summary>
        public static string Base64Encode(byte[] data)
        {
            using (License.Data blob = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Base64Encode(data, data.Length, blob._handle));
                return blob.Text;
            }
        }

        public static byte[] Base64Decode(string data)
        {
            using (License.Data blob = new License.Data())
            {
                License.LicenseException.Assert(License.Dll.DLIC_Base64Decode(data, blob._handle));
                return blob.Buffer;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Prevents a second delete of the native object when Dispose is called again, or when the
        /// finalizer runs after Dispose.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (_handle != IntPtr.Zero)
                {
                    License.Dll.DLIC_DeleteObject(_handle);
                    // Once the handle is zero, later calls pass IntPtr.Zero instead of a deleted
                    // pointer.
                    _handle = IntPtr.Zero;
                }

                disposedValue = true;
            }
        }

        ~Crypto()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The native object is already freed, so there is nothing left for the finalizer to
            // do.
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Kind of a key the licensing library holds; the values are the library's.
    /// </summary>
    public enum KeyType
    {
    }
}
