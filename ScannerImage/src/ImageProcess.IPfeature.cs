using System.Drawing;
using System.Drawing.Imaging;

namespace ScannerImage
{
    partial class ImageProcess
    {
        private delegate bool IPMatFilter(ref IP_MAT pSrc, ref IP_MAT pDst);

        /// <summary>
        /// Punch-hole removal for white-background scans, through nsIPfeature_W.dll; the page is
        /// changed in place. False when the library's gate does not answer 42 or the call fails.
        /// </summary>
        public bool xRemovePunchHoles_W(Bitmap pBitmap)
        {
            return RunIPfeature(nsIPfeature_W(), pBitmap, nsIPRemovePunchHoles_W);
        }

        /// <summary>
        /// Edge correction in place, from the library that matches the scan's background, as for
        /// punch-hole removal.
        /// </summary>
        public bool EdgeCorrection(Bitmap pBitmap)
        {
            if (m_bIsWhitBackground)
                return RunIPfeature(nsIPfeature_W(), pBitmap, nsIPEdgeCorrection_W);
            return RunIPfeature(nsIPfeature(), pBitmap, nsIPEdgeCorrection);
        }

        /// <summary>
        /// Median-filter despeckle in place; ksize is the filter's kernel size.
        /// </summary>
        public bool Despeckle(Bitmap pBitmap, int ksize)
        {
            return RunIPfeature(nsIPfeature(), pBitmap, (ref IP_MAT pSrc, ref IP_MAT pDst) => nsIPDespeckleByMedianFilter(ref pSrc, ref pDst, ksize));
        }

        /// <summary>
        /// Hands the locked pixels of an 8, 24 or 32-bit page to one nsIPfeature filter, source and
        /// destination alike, as xRemovePunchHoles and DeNoise do.
        /// </summary>
        private static bool RunIPfeature(int nFeature, Bitmap pBitmap, IPMatFilter filter)
        {
            if (nFeature != 42) return false;
            if (pBitmap == null) return false;
            PixelFormat pf = pBitmap.PixelFormat;
            if (pf != PixelFormat.Format8bppIndexed && pf != PixelFormat.Format24bppRgb &&
                pf != PixelFormat.Format32bppArgb && pf != PixelFormat.Format32bppRgb)
            {
                return false;
            }

            BitmapData imgInput = pBitmap.LockBits(new Rectangle(0, 0, pBitmap.Width, pBitmap.Height), ImageLockMode.ReadWrite, pf);
            IP_MAT pmatInput = new IP_MAT();
            pmatInput.bBitDepth = 8;
            pmatInput.nChannel = pf == PixelFormat.Format8bppIndexed ? 1 : (pf == PixelFormat.Format24bppRgb ? 3 : 4);
            pmatInput.nRows = pBitmap.Height;
            pmatInput.nCols = pBitmap.Width;
            pmatInput.nDPI = (int)(pBitmap.HorizontalResolution + 0.5f);
            pmatInput.nBytesOfRow = imgInput.Stride;
            pmatInput.pData = imgInput.Scan0;
            try
            {
                return filter(ref pmatInput, ref pmatInput);
            }
            finally
            {
                pBitmap.UnlockBits(imgInput);
            }
        }

        /// <summary>
        /// The reduced copy for a black-background page: as CreateSmallImageForDeskew7, but the
        /// whole page is drawn, bottom rows included, since the black backdrop at every edge is
        /// what the edge profiles look for.
        /// </summary>
        public Bitmap CreateSmallImageForDeskew9(Bitmap bmp)
        {
            return CreateSmallImageForDeskew7(bmp, 0);
        }
    }
}
