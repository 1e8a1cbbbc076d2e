using System.Runtime.InteropServices;

namespace ScannerImage
{
    /// <summary>
    /// The Win32 BITMAPINFOHEADER that PhotoRefresh.dll and MultiCrop.dll read ahead of a 24-bit
    /// bottom-up DIB. A class, so the imports pass it by reference as the C side expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }

    /// <summary>
    /// The Win32 RECT that MultiCrop.dll fills, one per document found on the page.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
