namespace Calrefen.Scan
{
    /// <summary>
    /// Helper structure for (X,Y) results and resolutions.
    /// </summary>
    public struct Pair<Dimension>
    {
        /// <summary>
        /// X amount
        /// </summary>
        public readonly Dimension X;
        /// <summary>
        /// Y amount
        /// </summary>
        public readonly Dimension Y;
        /// <summary>
        /// Constructs a new <c>Pair</c> structure.
        /// </summary>
        public Pair(Dimension x, Dimension y)
        {
            // Pair is immutable because both values are set only here. default(Pair) holds zeros
            // for numeric types.
            X = x;
            Y = y;
        }
    }
}
