using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="OnDocumentHandler"/>.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        /// <summary>
        /// Document presence information.
        /// </summary>
        public readonly bool Present;
        /// <summary>
        /// Only the library creates these args, and Present cannot change after construction.
        /// </summary>
        internal DocumentEventArgs(bool present)
        {
            Present = present;
        }
    }
}
