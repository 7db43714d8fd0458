using System;
using System.Text;
using System.Collections.Generic;

namespace Calrefen.Scan
{
    /// <summary>
    /// Provider class to manage CALREFEN licenses.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Every call reads the native handle from this device at call time.
        /// </summary>
        private Device parent;
        
        /// <summary>
        /// Reference access to delegating device.
        /// </summary>
        /// <param name="par">Delegating <see cref="Calrefen.Scan.Device"/> instance.</param>
        internal License(Device par)
        {
            parent = par;
        }

        /// <summary>
        /// Stores the specified license to device.
        /// </summary>
        /// <param name="license">New license to store.</param>
        public void Store(string license)
        {
            ApiException.AssertTrue(ScanApiNative.DeviceLicenseStore(parent.handle, license));
        }
        /// <summary>
        /// Retrieves a license from device.
        /// </summary>
        /// <param name="id">License Guid.</param>
        /// <returns>License data.</returns>
        public string Retrieve(Guid id)
        {
            // The size is queried first so the buffer fits the licence. A size of zero or less
            // throws before any buffer is allocated.
            int size = ScanApiNative.DeviceLicenseRetrieveSize(parent.handle, id.ToString());
            ApiException.AssertTrue(size > 0);
            // The same size is passed as the buffer limit to the native read.
            StringBuilder license = new StringBuilder(size);
            ApiException.AssertTrue(ScanApiNative.DeviceLicenseRetrieve(parent.handle, id.ToString(), license, size));
            return license.ToString();
        }
        /// <summary>
        /// Checks if a specified license exists on device.
        /// </summary>
        /// <param name="id">License Guid.</param>
        public bool Exists(Guid id)
        {
            // Guids are always sent in the hyphenated 36-character form produced by
            // Guid.ToString().
            return ScanApiNative.DeviceLicenseExists(parent.handle, id.ToString());
        }
        /// <summary>
        /// Remove a specified license from device.
        /// </summary>
        /// <param name="id">License Guid.</param>
        public void Remove(Guid id)
        {
            // Removing a licence that does not exist does nothing and does not throw.
            if (Exists(id))
                ApiException.AssertTrue(ScanApiNative.DeviceLicenseRemove(parent.handle, id.ToString()));
        }
        /// <summary>
        ///  Lists all Guids of licenses stored on device.
        /// </summary>
        public Guid[] Guids
        {
            get
            {
                System.Collections.Generic.List<Guid> guids = new System.Collections.Generic.List<Guid>();
                int count = ScanApiNative.DeviceLicenseGetCount(parent.handle);
                // A negative count throws, and a count of zero returns an empty array.
                ApiException.AssertTrue(count >= 0);
                for (int i = 0; i < count; i++)
                {
                    int size = ScanApiNative.DeviceLicenseGetGuidSize(parent.handle, i);
                    // Entries with no size are skipped, so the array can be shorter than the
                    // count.
                    if (size > 0)
                    {
                        StringBuilder bufferString = new StringBuilder(size);
                        ApiException.AssertTrue(ScanApiNative.DeviceLicenseGetGuid(parent.handle, i, bufferString, size));
                        // new Guid throws FormatException if the returned text is not a valid
                        // Guid.
                        guids.Add(new Guid(bufferString.ToString()));
                    }
                }
                return guids.ToArray();
            }
        }
    }
}
