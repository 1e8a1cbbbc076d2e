/*
 * Maps a scanned image into a preview control and works out, for each supported paper size, the
 * rectangle that paper covers at preview scale. It also finds the content box of a preview bitmap
 * by auto-cropping. The constructor fixes the display-image size from the original image size and
 * the control size, and derives every paper's display width and height from it once. ToCrop then
 * only picks one of those stored pairs and clamps it. The auto-crop path needs
 * PrescanAutoCrop_SetBGInfo and PrescanAutoCrop_SetPreviewFile to be called first, because
 * PrescanAutoCrop reads the preview path, and IsBgColor24 reads the background color and
 * threshold, from fields those setters fill.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;

namespace ADF2Setting
{
    class CScanSize
    {
        /// <summary>
        /// Display-scale size of each paper, in display-image pixels, one W/H pair per paper. The
        /// constructor sets all of them, and only ToCrop reads them.
        /// </summary>
        private double m_dbA3DisplayW = 0.0;
        private double m_dbA3DisplayH = 0.0;
        private double m_dbA4DisplayW = 0.0;
        private double m_dbA4DisplayH = 0.0;
        private double m_dbA5DisplayW = 0.0;
        private double m_dbA5DisplayH = 0.0;
        private double m_dbA6DisplayW = 0.0;
        private double m_dbA6DisplayH = 0.0;
        private double m_dbB5DisplayW = 0.0;
        private double m_dbB5DisplayH = 0.0;
        private double m_dbB6DisplayW = 0.0;
        private double m_dbB6DisplayH = 0.0;
        private double m_dbLetterDisplayW = 0.0;
        private double m_dbLetterDisplayH = 0.0;
        private double m_dbLegalDisplayW = 0.0;
        private double m_dbLegalDisplayH = 0.0;
        private double m_dbNameCardDisplayW = 0.0;
        private double m_dbNameCardDisplayH = 0.0;
        /// <summary>
        /// The cardboard pair is the size ToCrop uses for "Auto", "Automatic" and "Cardboard". It
        /// is also the upper bound ToCrop applies to every width and height it returns.
        /// </summary>
        private double m_dbCardBoardDisplayW = 0.0;
        private double m_dbCardBoardDisplayH = 0.0;
        private double m_dbLongSheetDisplayW = 0.0;
        private double m_dbLongSheetDisplayH = 0.0;

        /*
         * Original image size
         */
        private int m_nOriginalImageDPI = 0;            // Image DPI
        private int m_nOriginalImageW = 0;              // Image width, e.g. A4 and DPI 100, width=82.6x100=826 pixels
        private int m_nOriginalImageH = 0;              // Image height, e.g. A4 and DPI 100, height=116.9x100=1169 pixels

        /*
         * Display controller size
         */
        private int m_nDisplayControlW = 0;            // Display control width
        private int m_nDisplayControlH = 0;            // Display control height

        /*
         * Display image size
         */
        private int m_nDisplayImageW = 0;               // Display image width
        /// <summary>
        /// Set by the constructor so the image fills the control along one axis and keeps the
        /// original aspect ratio, apart from integer truncation.
        /// </summary>
        private int m_nDisplayImageH = 0;               // Display image height

        /*
         * Paper size in pixels at DPI 100
         */
        private int A3_W = 1169;     // 29.7cm = 29.7/2.54x100=1169 pixels
        /// <summary>
        /// The constructor divides these sizes by the original image's pixel size with no DPI
        /// adjustment. A paper's display size therefore matches its real proportion to the image
        /// only when the original image was produced at 100 DPI.
        /// </summary>
        private int A3_H = 1652;     // 42.0cm
        private int A4_W = 826;      // 21cm
        private int A4_H = 1169;     // 29.7cm
        private int A5_W = 582;      // 14.8cm
        private int A5_H = 826;      // 21cm
        private int A6_W = 413;      // 10.5cm
        private int A6_H = 583;      // 14.8cm
        private int B5_W = 693;      // 17.6cm
        private int B5_H = 984;      // 25.0cm
        private int B6_W = 492;      // 12.5cm
        private int B6_H = 693;      // 17.6cm
        private int LETTER_W = 850;  // 21.6cm
        private int LETTER_H = 1100; // 27.9cm
        private int LEGAL_W = 850;   // 21.6cm
        private int LEGAL_H = 1400;  // 35.6cm
        private int NAMECARD_W = 216;
        private int NAMECARD_H = 354;
        private int CARDBOARD_W = 850;  // 8.5in
        private int CARDBOARD_H = 1184;
        private int LONGSHEET_W = 826;
        private int LONGSHEET_H = 11800;

        /*
         * Color space 24 bit
         */
        private byte m_nBgR = 0; // Background color R channel, 0~255
        private byte m_nBgG = 0; // Background color G channel, 0~255
        private byte m_nBgB = 0; // Background color B channel, 0~255
        /// <summary>
        /// Used as a Euclidean distance in RGB space; IsBgColor24 compares squares, so only its
        /// magnitude matters.
        /// </summary>
        private float m_fColorThreshold = 0; // Background color threshold

        /*
         * Gray background threshold
         */
        private float m_fGrayThreshold = 0; // Background gray threshold

        /*
         * Preview file
         */
        private string m_strPreviewFile = null;
        /// <summary>
        /// A zero original width or height throws DivideByZeroException, because all the scaling
        /// below uses integer division.
        /// </summary>
        public CScanSize(int nOriginalImageDPI, int nOriginalImageW,int nOriginalImageH, int nDisplayControlW, int nDisplayControlH)
        {
            m_nOriginalImageDPI = nOriginalImageDPI;
            m_nOriginalImageW = nOriginalImageW;
            m_nOriginalImageH = nOriginalImageH;
            m_nDisplayControlW = nDisplayControlW;
            m_nDisplayControlH = nDisplayControlH;

            // Portrait images (width less than height) are fitted to the control height. Example:
            // an 826x1169 original in a 500x600 control gives W = 826*600/1169 = 423 (truncated)
            // and H = 600.
            if (nOriginalImageW < nOriginalImageH)
            {
                m_nDisplayImageW = (nOriginalImageW * nDisplayControlH) / nOriginalImageH;
                m_nDisplayImageH = nDisplayControlH;
            }
            else
            {
                // Landscape and square images are fitted to the control width. Example: 1169x826
                // in a 600x500 control gives W = 600 and H = 826*600/1169 = 423.
                m_nDisplayImageW = nDisplayControlW;
                m_nDisplayImageH = (nOriginalImageH * nDisplayControlW) / nOriginalImageW;
            }

            // All operands are int, so each quotient is truncated before it is widened to double,
            // and the stored sizes are whole numbers. With the 423x600 display of an 826x1169
            // original, A3 gives 423*1169/826 = 598 and 600*1652/1169 = 847.
            m_dbA3DisplayW = m_nDisplayImageW * A3_W / m_nOriginalImageW;
            m_dbA3DisplayH = m_nDisplayImageH * A3_H / m_nOriginalImageH;

            m_dbA4DisplayW = m_nDisplayImageW * A4_W / m_nOriginalImageW;
            m_dbA4DisplayH = m_nDisplayImageH * A4_H / m_nOriginalImageH;

            m_dbA5DisplayW = m_nDisplayImageW * A5_W / m_nOriginalImageW;
            m_dbA5DisplayH = m_nDisplayImageH * A5_H / m_nOriginalImageH;

            m_dbA6DisplayW = m_nDisplayImageW * A6_W / m_nOriginalImageW;
            m_dbA6DisplayH = m_nDisplayImageH * A6_H / m_nOriginalImageH;

            m_dbB5DisplayW = m_nDisplayImageW * B5_W / m_nOriginalImageW;
            m_dbB5DisplayH = m_nDisplayImageH * B5_H / m_nOriginalImageH;

            m_dbB6DisplayW = m_nDisplayImageW * B6_W / m_nOriginalImageW;
            m_dbB6DisplayH = m_nDisplayImageH * B6_H / m_nOriginalImageH;

            m_dbLetterDisplayW = m_nDisplayImageW * LETTER_W / m_nOriginalImageW;
            m_dbLetterDisplayH = m_nDisplayImageH * LETTER_H / m_nOriginalImageH;

            m_dbLegalDisplayW = m_nDisplayImageW * LEGAL_W / m_nOriginalImageW;
            m_dbLegalDisplayH = m_nDisplayImageH * LEGAL_H / m_nOriginalImageH;

            m_dbNameCardDisplayW = m_nDisplayImageW * NAMECARD_W / m_nOriginalImageW;
            m_dbNameCardDisplayH = m_nDisplayImageH * NAMECARD_H / m_nOriginalImageH;

            // For the same example, cardboard gives 423*850/826 = 435 and 600*1184/1169 = 607;
            // these are the limits ToCrop clamps to.
            m_dbCardBoardDisplayW = m_nDisplayImageW * CARDBOARD_W / m_nOriginalImageW;
            m_dbCardBoardDisplayH = m_nDisplayImageH * CARDBOARD_H / m_nOriginalImageH;

            // For that example the LongSheet height is 600*11800/1169 = 6056, far above the
            // cardboard height, so ToCrop always cuts it down.
            m_dbLongSheetDisplayW = m_nDisplayImageW * LONGSHEET_W / m_nOriginalImageW;
            m_dbLongSheetDisplayH = m_nDisplayImageH * LONGSHEET_H / m_nOriginalImageH;
        }
        
        /// <summary>
        /// Must run before PrescanAutoCrop. Until it does, the background is black (0,0,0) with a
        /// color threshold of 0, so only exactly black pixels count as background.
        /// </summary>
        public void PrescanAutoCrop_SetBGInfo(byte R, byte G, byte B, float fColorThreshold, float fGrayThreshold)
        {
            m_nBgR = R;
            m_nBgG = G;
            m_nBgB = B;
            m_fColorThreshold = fColorThreshold;
            m_fGrayThreshold = fGrayThreshold;
        }
        
        /// <summary>
        /// PrescanAutoCrop turns this path into a Uri, so it must be absolute; a null or relative
        /// path makes that constructor throw.
        /// </summary>
        public void PrescanAutoCrop_SetPreviewFile(string strPreviewFile)
        {
            m_strPreviewFile = strPreviewFile;
        }
        /*
         * Prescan file auto crop
         * Return value is display crop position.
         */
        private Rect PrescanAutoCrop()
        {
            // Finds the content box by scanning in from each edge in turn: top, right, bottom,
            // left. A line counts as content when at least 13/256 of its pixels are not
            // background. An edge is placed at the first of ten consecutive content lines, so
            // isolated specks or thin stray lines do not move it. Each later scan is limited to
            // the bounds already found, and the coordinates are pixel indices of the preview
            // bitmap.
            string filePath = m_strPreviewFile;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(filePath);
            image.EndInit();

            int width = image.PixelWidth;
            int height = image.PixelHeight;
            // Bits per pixel are rounded up to whole bytes: 24 bpp gives 3 and 32 bpp gives 4. The
            // stride has no row padding, and CopyPixels fills rows at exactly this spacing.
            int stride = width * ((image.Format.BitsPerPixel + 7) / 8);
            byte[] pixels = new byte[height * stride];
            // Every pixel read below indexes this flat array as x * bytesPerPixel + y * stride.
            WriteableBitmap Bitmap8Bgr = new WriteableBitmap(image);
            Bitmap8Bgr.CopyPixels(pixels, stride, 0);

            // Width and height minus one make Right and Bottom the last valid pixel indices, which
            // is why every scan loop uses inclusive bounds.
            Rect holderRect = new Rect(0, 0, width - 1, height - 1);
            // numPix/256 is the share of a line that must be non-background; numTrim is how many
            // such lines in a row confirm an edge.
            long numPix = 13;
            long numTrim = 10;
            long count = 0;
            long trimCount = 0;

            long x, y, left, right, top, bottom;
            left = (long)holderRect.Left;
            right = (long)holderRect.Right;
            top = (long)holderRect.Top;
            bottom = (long)holderRect.Bottom;

            // For an 826-pixel-wide preview: (825 - 0 + 1) * 13 >> 8 = 10738 >> 8 = 41 foreground
            // pixels per row.
            long xThreshold = ((right - left + 1) * numPix) >> 8;   // each stable line should contains xThreshold count of non-bg pixel
            long yThreshold = ((bottom - top + 1) * numPix) >> 8;   // each stable row should contains yThreshold count of non-bg pixel

            //
            // step 1: TOP
            //
            count = 0;
            // Scans rows downward. count holds the length of the current run of content rows and
            // drops to zero on any row below the threshold.
            for (y = top; y <= bottom; y++)
            {
                trimCount = 0;
                for (x = left; x <= right; x++)
                {
                    byte B, G, R;

                    // The first three bytes of the pixel are read as blue, green and red, so the
                    // preview is expected in a BGR-ordered format of at least 24 bits per pixel.
                    B = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 0]; // Blue
                    G = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 1]; // Green
                    R = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 2]; // Red

                    /* Get foreground pixels */
                    if (false == IsBgColor24(R, G, B))
                    {
                        trimCount++;
                    }
                }

                if (trimCount >= xThreshold)
                {
                    count++;
                }
                else
                {
                    count = 0;
                }

                /* We entered the foreground contents */
                if (count >= numTrim)
                {
                    // y is the tenth row of the run, so y - 9 is its first row; a run over rows
                    // 120..129 puts top at 120.
                    top = y - numTrim + 1;

                    /* Reset threshold */
                    yThreshold = ((bottom - top + 1) * numPix) >> 8;

                    break;
                }
            }

            /*
             * Full black: image content area is empty
             */
            if (y > bottom)
            {
                // The loop ran past the last row without finding ten content rows in a row. An
                // empty rect at the origin is returned and the other three scans are skipped.
                holderRect.X = 0;
                holderRect.Y = 0;
                holderRect.Width = 0;
                holderRect.Height = 0;
            }
            else
            {
                /*
                 * step 2: RIGHT
                 */
                count = 0;
                // Columns are scanned right to left, only over rows top..bottom, using the
                // yThreshold rebuilt from the new top.
                for (x = right; x >= left; x--)
                {
                    trimCount = 0;
                    for (y = top; y <= bottom; y++)
                    {
                        byte B, G, R;
                        B = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 0]; // Blue
                        G = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 1]; // Green
                        R = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 2]; // Red

                        /* Get foreground pixels */
                        if (false == IsBgColor24(R, G, B))
                        {
                            trimCount++;
                        }
                    }

                    if (trimCount >= yThreshold)
                    {
                        count++;
                    }
                    else
                    {
                        count = 0;
                    }

                    /* We entered the foreground contents */
                    if (count >= numTrim)
                    {
                        // Scanning leftward, x is the innermost column of the run, so x + 9 is its
                        // rightmost column.
                        right = x + numTrim - 1;

                        /* Reset threshold */
                        xThreshold = ((right - left + 1) * numPix) >> 8;

                        break;
                    }
                }

                /* Full black */
                if (x < left)
                {
                    holderRect.X = 0;
                    holderRect.Y = 0;
                    holderRect.Width = 0;
                    holderRect.Height = 0;
                }
                else
                {
                    /*
                     * step 3: BOTTOM
                     */
                    count = 0;
                    // Works only inside columns left..right, using the xThreshold rebuilt from the
                    // new right. If no run is found, bottom keeps its earlier value; unlike the
                    // first two scans, this does not empty the rect.
                    for (y = bottom; y >= top; y--)
                    {
                        trimCount = 0;
                        for (x = left; x <= right; x++)
                        {
                            byte B, G, R;
                            B = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 0]; // Blue
                            G = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 1]; // Green
                            R = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 2]; // Red

                            /* Get foreground pixels */
                            if (false == IsBgColor24(R, G, B))
                            {
                                trimCount++;
                            }
                        }

                        if (trimCount >= xThreshold)
                        {
                            count++;
                        }
                        else
                        {
                            count = 0;
                        }

                        /* We entered the foreground contents */
                        if (count >= numTrim)
                        {
                            // y + 9 is the lowest row of the run.
                            bottom = y + numTrim - 1;

                            /* Reset threshold */
                            yThreshold = ((bottom - top + 1) * numPix) >> 8;

                            break;
                        }
                    }

                    /*
                     * step 4: LEFT
                     */
                    count = 0;
                    // Uses the yThreshold rebuilt from the new bottom. If no run is found, left
                    // keeps its earlier value.
                    for (x = left; x <= right; x++)
                    {
                        trimCount = 0;
                        for (y = top; y <= bottom; y++)
                        {
                            byte B, G, R;
                            B = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 0]; // Blue
                            G = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 1]; // Green
                            R = pixels[((image.Format.BitsPerPixel + 7) / 8) * x + y * stride + 2]; // Red

                            /* Get foreground pixels */
                            if (false == IsBgColor24(R, G, B))
                            {
                                trimCount++;
                            }
                        }

                        if (trimCount >= yThreshold)
                        {
                            count++;
                        }
                        else
                        {
                            count = 0;
                        }

                        /* We entered the foreground contents */
                        if (count >= numTrim)
                        {
                            // x - 9 is the leftmost column of the run. No threshold is rebuilt
                            // because no scan follows.
                            left = x - numTrim + 1;

                            break;
                        }
                    }

                    /*
                     * Final detected rect
                     */
                    holderRect.X = left;
                    holderRect.Y = top;
                    // right and bottom are inclusive indices, hence the + 1: left 40 and right 785
                    // give a width of 746.
                    holderRect.Width = right - left + 1;
                    holderRect.Height = bottom - top + 1;
                }
            }

            return holderRect;
        }

        /// <summary>
        /// A pixel is background when its squared RGB distance to the stored background color is at
        /// most the threshold squared; comparing squares avoids a square root. Example: background
        /// (255,255,255) with threshold 10 and pixel (250,250,250) gives 25+25+25 = 75 &lt;= 100,
        /// so it is background. Pixel (240,255,255) gives 225 &gt; 100, so it is foreground.
        /// </summary>
        private bool IsBgColor24(byte R, byte G, byte B)
        {
            float fFarPoint = 0;

            // The byte operands are promoted to int, so negative differences square correctly
            // before being added to the float.
            fFarPoint += ((R - m_nBgR) * (R - m_nBgR));
            fFarPoint += ((G - m_nBgG) * (G - m_nBgG));
            fFarPoint += ((B - m_nBgB) * (B - m_nBgB));
            if (fFarPoint > (m_fColorThreshold * m_fColorThreshold))
                return false;

            return true;
        }
        /// <summary>
        /// Returns a rect at (0,0) sized to the chosen paper's display size. Names are matched
        /// exactly and case-sensitively: "Custom" uses A4, "Auto" and "Automatic" use cardboard,
        /// and any other name, including null, uses the whole display image.
        /// </summary>
        public Rect ToCrop(string strPaper)
        {
            Rect holderRect = new Rect(0,0,m_nDisplayImageW,m_nDisplayImageH);
            double holderW = m_nDisplayImageW;
            double holderH = m_nDisplayImageH;

            holderRect.X = 0;
            holderRect.Y = 0;

            switch (strPaper)
            {
                case "A3":
                    holderW = m_dbA3DisplayW;
                    holderH = m_dbA3DisplayH;
                    break;
                case "A4":
                    holderW = m_dbA4DisplayW;
                    holderH = m_dbA4DisplayH;
                    break;
                case "A5":
                    holderW = m_dbA5DisplayW;
                    holderH = m_dbA5DisplayH;
                    break;
                case "A6":
                    holderW = m_dbA6DisplayW;
                    holderH = m_dbA6DisplayH;
                    break;
                case "B5":
                    holderW = m_dbB5DisplayW;
                    holderH = m_dbB5DisplayH;
                    break;
                case "B6":
                    holderW = m_dbB6DisplayW;
                    holderH = m_dbB6DisplayH;
                    break;
                case "Letter":
                    holderW = m_dbLetterDisplayW;
                    holderH = m_dbLetterDisplayH;
                    break;
                case "Legal":
                    holderW = m_dbLegalDisplayW;
                    holderH = m_dbLegalDisplayH;
                    break;
                case "Custom":
                    holderW = m_dbA4DisplayW;
                    holderH = m_dbA4DisplayH;
                    break;
                case "Auto":
                case "Automatic":
                    holderW = m_dbCardBoardDisplayW;
                    holderH = m_dbCardBoardDisplayH;
                    break;
                case "NameCard":
                    holderW = m_dbNameCardDisplayW;
                    holderH = m_dbNameCardDisplayH;
                    break;
                case "Cardboard":
                    holderW = m_dbCardBoardDisplayW;
                    holderH = m_dbCardBoardDisplayH;
                    break;
                case "LongSheet":
                    holderW = m_dbLongSheetDisplayW;
                    holderH = m_dbLongSheetDisplayH;
                    break;
                default:
                    holderW = m_nDisplayImageW;
                    holderH = m_nDisplayImageH;
                    break;
            }

            // Clamp example with the 423x600 display: LongSheet's 423x6056 becomes 423x607,
            // Legal's 435x718 becomes 435x607, and the default 423x600 passes unchanged because
            // 423 <= 435 and 600 <= 607.
            if (holderW > m_dbCardBoardDisplayW)
                holderW = m_dbCardBoardDisplayW;
            holderRect.Width = holderW;

            if (holderH > m_dbCardBoardDisplayH)
                holderH = m_dbCardBoardDisplayH;
            holderRect.Height = holderH;

            return holderRect;
        }

    }
}
