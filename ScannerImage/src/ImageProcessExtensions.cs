namespace ScannerImage.Processbasic
{
    /// <summary>
    /// Pixel tests of the convolution deskew (ImageProcess.SkewRuns.cs), on a locked 24-bit buffer. As in
    /// the edge-profile lambdas of ImageProcess.SkewMatrix.cs, the pixel read for position (x, y) is the one
    /// a column to its left, and its channels are copied into aB0, aG0 and aR0.
    /// </summary>
    internal static class ImageProcessExtensions
    {
        /// <summary>
        /// True when the pixel is dark, all three channels at or below nThreshold: the content or
        /// page-edge shadow that stands out from a white backdrop.
        /// </summary>
        internal static unsafe bool is_3ByteForeGround(byte* pdata, int x, int y, int nStride, int nThreshold, byte aB0, byte aG0, byte aR0)
        {
            byte* pPixel = pdata + y * nStride + x * 3;
            aB0 = *(pPixel - 3);
            aG0 = *(pPixel - 2);
            aR0 = *(pPixel - 1);
            return aB0 <= nThreshold && aG0 <= nThreshold && aR0 <= nThreshold;
        }

        /// <summary>
        /// True when the pixel is light again, so a dark hit just outside it was a thin border
        /// line; nBorderPos then receives x, the column where the area inside the line begins.
        /// </summary>
        internal static unsafe bool GetAreaBorder_Left(byte* pdata, int x, int y, int nStride, int nThreshold, byte aB0, byte aG0, byte aR0, ref int nBorderPos)
        {
            if (is_3ByteForeGround(pdata, x, y, nStride, nThreshold, aB0, aG0, aR0))
                return false;
            nBorderPos = x;
            return true;
        }

        /// <summary>The right-edge form of GetAreaBorder_Left: x is tested walking inward from the right.</summary>
        internal static unsafe bool GetAreaBorder_Right(byte* pdata, int x, int y, int nStride, int nThreshold, byte aB0, byte aG0, byte aR0, ref int nBorderPos)
        {
            return GetAreaBorder_Left(pdata, x, y, nStride, nThreshold, aB0, aG0, aR0, ref nBorderPos);
        }

        /// <summary>
        /// The vertical form, for the search upward from the bottom: nBorderPos receives the row y.
        /// </summary>
        internal static unsafe bool GetAreaBorder_Top(byte* pdata, int x, int y, int nStride, int nThreshold, byte aB0, byte aG0, byte aR0, ref int nBorderPos)
        {
            if (is_3ByteForeGround(pdata, x, y, nStride, nThreshold, aB0, aG0, aR0))
                return false;
            nBorderPos = y;
            return true;
        }
    }
}
