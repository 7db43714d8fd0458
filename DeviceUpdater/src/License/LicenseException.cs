/*
 * Exception for failed native license calls, carrying the library's Result code next to the
 * message.
 */
using System;
using System.Text;

namespace DeviceUpdater.License
{
    internal class LicenseException : Exception
    {
        public Result Result { get; set; }

        public LicenseException(Result res)
        {
            Result = res;
        }

        public LicenseException(Result res, string message) : base(message)
        {
            Result = res;
        }

        public LicenseException(Result res, string message, Exception inner) : base(message, inner)
        {
            Result = res;
        }

        /// <summary>
        /// SUCCESS returns without further native calls. Any other code makes Assert ask for the
        /// message size, read the last native error message into a buffer of that size, and throw.
        /// </summary>
        public static void Assert(Result res)
        {
            if (res != Result.SUCCESS)
            {
                int size;

                Dll.DLIC_GetLastErrorMessageSize(out size);

                StringBuilder sb = new StringBuilder(size);
                Dll.DLIC_GetLastErrorMessage(sb, size);

                throw new LicenseException(res, sb.ToString());
            }
        }
    }
}
