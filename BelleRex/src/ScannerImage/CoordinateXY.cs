namespace ScannerImage
{
    /// <summary>
    /// Mutable integer coordinate pair; the empty constructor leaves both fields zero.
    /// </summary>
    class CoordinateXY
    {
        public CoordinateXY()
        {
        }

        public int nX;
        public int nY;
    }
}
