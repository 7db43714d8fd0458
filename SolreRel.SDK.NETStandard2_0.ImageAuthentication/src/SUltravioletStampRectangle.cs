using System;

namespace SolreRel.SDK.NETStandard2_0.ImageAuthentication
{
    /// <summary>
    /// The location of ultraviolet stamp in document
    /// </summary>
    public struct SUltravioletStampRectangle
    {
        /// <summary>
        /// Gets the left floating point of the rectangle
        /// </summary>
        public Double Left;

        /// <summary>
        /// Gets the top floating point of the rectangle.
        /// </summary>
        public Double Top;

        /// <summary>
        /// Gets the width floating point of the rectangle.
        /// </summary>
        public Double Width;

        /// <summary>
        /// Gets the height floating point of the rectangle.
        /// </summary>
        public Double Height;
    }
}
