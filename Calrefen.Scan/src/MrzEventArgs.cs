using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="OnMrzHandler"/>.
    /// </summary>
    public class MrzEventArgs : EventArgs
    {
        /// <summary>
        /// Document MRZ line as <c>string</c>.
        /// </summary>
        /// <remarks><c>Mrz == null</c> if no MRZ found.</remarks>
        public readonly string Mrz;
        /// <summary>
        /// The parameter shadows the field, so this.Mrz is required. A null value means no MRZ was
        /// found.
        /// </summary>
        internal MrzEventArgs(string Mrz)
        {
            this.Mrz = Mrz;
        }
    }
}
