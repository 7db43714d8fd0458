using System;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
    /// <summary>Exception is thrown, when an error occurs.</summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// Result of the exception (similar to Win32-Error).
        /// </summary>
        public Result Result;
        /// <summary>
        /// The constructors are private, so instances come only from the static Assert helpers
        /// below, and each one carries a Result.
        /// </summary>
        private ApiException()
        {
            Result = Result.Fail;
        }
        private ApiException(Result result)
        {
            Result = result;
        }
        private ApiException(string message):base(message)
        {
            Result = Result.Fail;
        }
        private ApiException(Result result, string message)
            : base(message)
        {
            Result = result;
        }

        /// <summary>
        /// Wrapper method for API result values.
        /// If the given <paramref name="result"/> value signals a failed method execution,
        /// it throws a <see cref="Calrefen.Scan.ApiException"/> with the corresponding error code and message.
        /// </summary>
        /// <param name="result">Method result value from API method.</param>
        /// <param name="message">Error message to insert into thrown exception.</param>
        internal static void Assert(Result result, string message)
        {
            // Every value other than Result.Success throws. The caller's message is used as given,
            // and the native message is not queried.
            if (result != Result.Success)
            {
                throw new ApiException(result, message);
            }
        }

        /// <summary>
        /// Constructs a new Exception with specified message if the given pointer is <c>NULL</c>.
        /// </summary>
        /// <param name="ptr">API method result object.</param>
        internal static void AssertNotZero(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                string message = null;
                uint result = 0;
                IntPtr msg = IntPtr.Zero;
                try
                {
                    // The 512-byte allocation is also the limit passed to the native call, so the
                    // two numbers must change together.
                    msg = Marshal.AllocHGlobal(512);
                    ScanApiNative.GetLastResultMessage(msg, 512);
                    message = Marshal.PtrToStringAnsi(msg);
                    result = ScanApiNative.GetLastResultValue();
                }
                catch (Exception e)
                {
                    // If reading the error details fails, this throws a Result.Fail exception
                    // carrying the marshalling error text instead.
                    throw new ApiException("Fail." + e.ToString());
                }
                finally
                {
                    // The buffer is freed on both paths before the final throw below.
                    if (msg != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(msg);
                    }
                }

                // This always throws at this point. The native code is cast to Result without a
                // range check, so an unknown value becomes an undefined enum member.
                throw new ApiException((Result)result, message);
            }
        }

        /// <summary>
        /// Constructs a new Exception with specified message if the given value is false.
        /// </summary>
        /// <param name="boolVal">Value check.</param>
        internal static void AssertTrue(bool boolVal)
        {
            // This does the same lookup as AssertNotZero, for native calls that report success as
            // a boolean.
            if (!boolVal)
            {
                string message = null;
                uint result = 0;
                IntPtr msg = IntPtr.Zero;
                try
                {
                    msg = Marshal.AllocHGlobal(512);
                    ScanApiNative.GetLastResultMessage(msg, 512);
                    message = Marshal.PtrToStringAnsi(msg);
                    result = ScanApiNative.GetLastResultValue();
                }
                catch (Exception e)
                {
                    throw new ApiException("Fail." + e.ToString());
                }
                finally
                {
                    if (msg != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(msg);
                    }
                }

                throw new ApiException((Result)result, message);
            }
        }

        /// <summary>
        /// Constructs a new Exception with specified message if the given value is false.
        /// </summary>
        /// <param name="boolVal">Value check.</param>
        internal static void AssertTrue(uint boolVal)
        {
            // Any non-zero value counts as success, and only 0 throws.
            AssertTrue(boolVal != 0);
        }
    }
}
