/*
 * Turns a named paper size into a crop rectangle on an on-screen preview of a scanned image, and
 * can also find the scanned content in a preview file by how far its pixels differ from a known
 * background color. The constructor must run first: it fits the original image into the display
 * control while keeping its aspect ratio, and scales every fixed paper pixel size into display
 * units by the same factor. ToCrop then picks one of those precomputed sizes, caps it at the
 * cardboard size and places it at the origin unless a custom frame supplies a position. The
 * content search reads the background color, threshold and file path that the two
 * PrescanAutoCrop_Set methods store, so they must be called before it.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace WpfPanel3
{
    /// <summary>
    /// 设置扫描的纸张大小,例如a4,a3等
    /// </summary>
    class CScanSize
    {

        // 对应纸张按当前选择扫描图像的DPI所对应的像素数
        int A3_W = 1169;
        int A3_H = 1652;
        int A4_W = 826;
        int A4_H = 1169;
        int A5_W = 582;
        int A5_H = 826;
        int A6_W = 413;
        int A6_H = 582;
        int B5_W = 693;
        int B5_H = 984;
        int B6_W = 492;
        int B6_H = 693;
        int LETTER_W = 850;
        int LETTER_H = 1100;
        int LEGAL_W = 850;
        int LEGAL_H = 1400;
        int NAMECARD_W = 216;
        int NAMECARD_H = 354;
        int CARDBOARD_W = 850;
        int CARDBOARD_H = 1184;

        // 对应纸张所对应的相对于当前屏幕的尺寸
        double m_dbA3DisplayW;
        double m_dbA3DisplayH;
        double m_dbA4DisplayW;
        double m_dbA4DisplayH;
        double m_dbA5DisplayW;
        double m_dbA5DisplayH;
        double m_dbA6DisplayW;
        double m_dbA6DisplayH;

        double m_dbB5DisplayW;
        double m_dbB5DisplayH;
        double m_dbB6DisplayW;
        double m_dbB6DisplayH;

        double m_dbLetterDisplayW;
        double m_dbLetterDisplayH;
        double m_dbLegalDisplayW;
        double m_dbLegalDisplayH;

        double m_dbNameCardDisplayW;
        double m_dbNameCardDisplayH;

        double m_dbCardBoardDisplayW;
        double m_dbCardBoardDisplayH;


        /// <summary>
        /// Source image size in pixels, as given to the constructor; every paper size is scaled
        /// against these.
        /// </summary>
        int m_nOriginalImageDPI;
        int m_nOriginalImageW;
        int m_nOriginalImageH;

        /// <summary>
        /// Size of the control the preview is shown in; only the constructor reads it, to fit the
        /// image.
        /// </summary>
        int m_nDisplayControlW;
        int m_nDisplayControlH;

        /// <summary>
        /// Size the image takes inside the control after fitting; ToCrop returns this for unknown
        /// paper names, before the cardboard cap.
        /// </summary>
        int m_nDisplayImageW;
        int m_nDisplayImageH;

        // 预扫描手动裁图使用的背景参数
        byte m_nBgR;
        byte m_nBgG;
        byte m_nBgB;
        /// <summary>
        /// Maximum RGB distance from the background color at which a pixel still counts as
        /// background.
        /// </summary>
        float m_fColorThreshold;
        float m_fGrayThreshold;

        // 当前读取的预扫描的文件名
        string m_strPreviewFile;

        /// <summary>
        /// Fits the image to the control's height when it is portrait (width &lt; height) and to
        /// the control's width otherwise, then derives each paper's display size from that fit.
        /// </summary>
        public CScanSize(int nOriginalImageDPI, int nOriginalImageW, int nOriginalImageH, int nDisplayControlW, int nDisplayControlH)
        {
            m_nOriginalImageDPI = nOriginalImageDPI;
            m_nOriginalImageW = nOriginalImageW;
            m_nOriginalImageH = nOriginalImageH;
            m_nDisplayControlW = nDisplayControlW;
            m_nDisplayControlH = nDisplayControlH;

            // 纵向与横向显示的尺寸不一样
            if(nOriginalImageW < nOriginalImageH)	// OriginalImage 为纵向
            {
                // Example: a 1000x1400 original in a 600x700 control is portrait, so it becomes
                // 1000*700/1400 = 500 wide and 700 high.
                m_nDisplayImageW = nOriginalImageW * nDisplayControlH / nOriginalImageH;
                m_nDisplayImageH = nDisplayControlH;
            }
            else
            {
                // Example: a 1400x1000 original in a 600x700 control becomes 600 wide and
                // 1000*600/1400 = 428 high, because integer division drops the fraction.
                m_nDisplayImageW = nDisplayControlW;
                m_nDisplayImageH = nOriginalImageH * nDisplayControlW / nOriginalImageW;
            }
            

            // Each display size is paper pixels times the display-to-original ratio, worked out in
            // int arithmetic, so the fraction is dropped before the value is stored as double.
            // With the portrait example, A4 gives 500*826/1000 = 413 by 700*1169/1400 = 584. A
            // zero original width or height makes one of these divisions throw
            // DivideByZeroException.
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

            m_dbCardBoardDisplayW = m_nDisplayImageW * CARDBOARD_W / m_nOriginalImageW;
            m_dbCardBoardDisplayH = m_nDisplayImageH * CARDBOARD_H / m_nOriginalImageH;

        }
        
        /// <summary>
        /// Stores the background color and the color threshold that IsBgColor24 compares each
        /// preview pixel against.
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
        /// The path is later passed to new Uri(string), so it has to be an absolute path or URI, or
        /// loading throws.
        /// </summary>
        public void PrescanAutoCrop_SetPreviewFile(string strPreviewFile)
        {
            m_strPreviewFile = strPreviewFile;
        }

        // 需要显示在主界面上才能运行代码
        private Rect PrescanAutoCrop()
        {
            // Finds the content edges in the preview file in the order top, right, bottom, left,
            // with each pass limited to the bounds found by the passes before it. A row or column
            // counts as content when enough of its pixels are not background. An edge is found
            // once ten such lines follow one another.
            string strFile = m_strPreviewFile;
                        
            // Without a preview UI the result is an A4-sized rectangle in display units, while the
            // search below yields pixel coordinates of the preview file.
            if (Prescan.previewUI == null)
            {
                // user selected "automatic" but Preview was "Skipped", set default
                Rect rcAutomatic = new Rect(0, 0, m_dbA4DisplayW, m_dbA4DisplayH);
                return rcAutomatic;
            }

            // Loads the preview file and copies its decoded pixels into a flat buffer, where row i
            // starts at byte i * stride.
            var bufferedImageSource = new BitmapImage();
            bufferedImageSource.BeginInit();
            bufferedImageSource.UriSource = new Uri(strFile);
            bufferedImageSource.EndInit();

            int nWidth = bufferedImageSource.PixelWidth;
            int nHeight = bufferedImageSource.PixelHeight;
            // Stride is width times whole bytes per pixel, with no row padding. For a 32-bit
            // format, a 1000-pixel row is 4000 bytes.
            int stride = nWidth * ((bufferedImageSource.Format.BitsPerPixel + 7) / 8);
            byte[] pixelBuffer = new byte[nHeight * stride];
            WriteableBitmap writeableBitmap = new WriteableBitmap(bufferedImageSource);
            writeableBitmap.CopyPixels(pixelBuffer, stride, 0);

            // Right and Bottom of this rect are the last pixel indexes, width - 1 and height - 1,
            // which become the first scan limits.
            Rect rc = new Rect(0, 0, (double)(nWidth - 1), (double)(nHeight - 1));
            // The content threshold is 13/256 (about 5%) of the scanned span. For 1000 columns,
            // (1000 * 13) >> 8 = 50 pixels that are not background.
            long nIncRatio = 13;

            // Number of content lines in a row needed to accept an edge. A single stray line
            // resets the count and is not enough.
            long nRunLength = 10;
            long nRunBlack = 0;
            long nLineBlack = 0;
            long y, j;						// 左右扫描

            long x, i;							// 上下扫描

            // 记录图像有效图像的边界
            long nLeft = (long)rc.Left;
            long nRight = (long)rc.Right;
            long nTop = (long)rc.Top;
            long nBottom = (long)rc.Bottom;
            long nThresholdWidth = (nRight - nLeft + 1) * nIncRatio >> 8;
            long nThresholdHeight = (nBottom - nTop + 1) * nIncRatio >> 8;

            nRunBlack = 0;

            // Top pass: walks rows downward and counts pixels that are not background across the
            // current column range.
            for (i = nTop; i <= nBottom; i++)
            {
                byte B, G, R;
                // 扫描
                nLineBlack = 0;
                for (x = nLeft; x <= nRight; x++)
                {
                    R = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x];
                    G = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 1];
                    B = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 2];

                    if (!IsBgColor24(B, G, R))
                    {   //black
                        nLineBlack++;
                    }
                }

                if (nLineBlack >= nThresholdWidth)
                {   //matching black
                    nRunBlack++;
                }
                else
                {
                    nRunBlack = 0;
                }

                // The edge is the first line of the run. If rows 40 through 49 each pass the
                // threshold, the count reaches 10 at row 49 and nTop becomes 49 - 10 + 1 = 40. The
                // height threshold is then worked out again for the shorter span.
                if (nRunBlack >= nRunLength)
                {
                    nTop = i - nRunLength + 1;

                    nThresholdHeight = (nBottom - nTop + 1) * nIncRatio >> 8;
                    break;
                }
            }

            // When no run of content rows is found, the loop ends with i past nBottom, and the
            // result is an all-zero rectangle.
            if (i > nBottom) //no top
            {
                rc.X = 0;
                rc.Y = 0;
                rc.Width = 0;
                rc.Height = 0;
            }
            else
            {
                nRunBlack = 0;

                // Right pass: walks columns leftward from the right edge, counting only within the
                // rows from the new top down.
                for (j = nRight; j >= nLeft; j--)
                {
                    byte B, G, R;
                    // 扫描
                    nLineBlack = 0;
                    for (y = nTop; y <= nBottom; y++)
                    {
                        R = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * j];
                        G = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * j + 1];
                        B = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * j + 2];

                        if (!IsBgColor24(B, G, R))
                        {   //black
                            nLineBlack++;
                        }
                    }

                    if (nLineBlack >= nThresholdHeight)
                    {   //matching black
                        nRunBlack++;
                    }
                    else
                    {
                        nRunBlack = 0;
                    }

                    if (nRunBlack >= nRunLength)
                    {
                        // Walking leftward, the run's outer column is its first one, so the edge
                        // is j + 9 (run length minus one).
                        nRight = j + nRunLength - 1;

                        nThresholdWidth = (nRight - nLeft + 1) * nIncRatio >> 8;
                        break;
                    }
                }

                // When no content column run is found, the result is again an all-zero rectangle.
                if (j < nLeft) //no right
                {
                    rc.X = 0;
                    rc.Y = 0;
                    rc.Width = 0;
                    rc.Height = 0;
                }
                else
                {
                    // 扫描下边
                    nRunBlack = 0;

                    // Bottom pass: walks rows upward inside the narrowed column range. If no run
                    // is found, nBottom keeps its previous value.
                    for (i = nBottom; i >= nTop; i--)
                    {
                        byte B, G, R;
                        // 扫描
                        nLineBlack = 0;
                        for (x = nLeft; x <= nRight; x++)
                        {
                            R = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x];
                            G = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 1];
                            B = pixelBuffer[i * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 2];

                            if (!IsBgColor24(B, G, R))
                            {   //black
                                nLineBlack++;
                            }
                        }

                        if (nLineBlack >= nThresholdWidth)
                        {   //matching black
                            nRunBlack++;
                        }
                        else
                        {
                            nRunBlack = 0;
                        }

                        if (nRunBlack >= nRunLength)
                        {
                            // The run's outer row is its first one, so the edge is i + 9. The
                            // height threshold for the left pass is then recomputed.
                            nBottom = i + nRunLength - 1;

                            nThresholdHeight = (nBottom - nTop + 1) * nIncRatio >> 8;

                            break;
                        }
                    }

                    // Left pass: walks columns rightward. If no run is found, nLeft stays at its
                    // starting value.
                    nRunBlack = 0;

                    for (x = nLeft; x <= nRight; x++)
                    {
                        byte B, G, R;
                        // 扫描
                        nLineBlack = 0;
                        for (y = nTop; y <= nBottom; y++)
                        {
                            R = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x];
                            G = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 1];
                            B = pixelBuffer[y * stride + (bufferedImageSource.Format.BitsPerPixel + 7) / 8 * x + 2];

                            if (!IsBgColor24(B, G, R))
                            {   //black
                                nLineBlack++;
                            }
                        }

                        if (nLineBlack >= nThresholdHeight)
                        {   //matching black
                            nRunBlack++;
                        }
                        else
                        {
                            nRunBlack = 0;
                        }

                        if (nRunBlack >= nRunLength)
                        {
                            // Walking rightward, the run's first column is x - 9, which becomes
                            // the left edge.
                            nLeft = x - nRunLength + 1;

                            break;
                        }
                    }

                    // Width and height add one because nLeft..nRight and nTop..nBottom are
                    // inclusive pixel indexes.
                    rc.X = nLeft;
                    rc.Y = nTop;
                    rc.Width = nRight - nLeft + 1;
                    rc.Height = nBottom - nTop + 1;
                }
            }
            return rc;
        }

        /// <summary>
        /// A pixel is background when its squared RGB distance from the stored background color is
        /// no more than the squared threshold. Comparing squares avoids a square root. The byte
        /// differences are promoted to int, so negative differences square correctly.
        /// </summary>
        private bool IsBgColor24(byte R, byte G, byte B)
        {
            float fSum = 0;
            fSum += ((R-m_nBgR) * (R-m_nBgR));
            fSum += ((G-m_nBgG) * (G-m_nBgG));
            fSum += ((B-m_nBgB) * (B-m_nBgB));

            // Example: with background (255,255,255) and threshold 30, pixel (240,240,240) gives
            // 3*225 = 675 <= 900 and is background, while (230,230,230) gives 3*625 = 1875 > 900
            // and is not.
            if (fSum > (m_fColorThreshold * m_fColorThreshold))
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Returns the crop rectangle for a paper name, in display units. Width and height come
        /// from the sizes precomputed in the constructor.
        /// </summary>
        public Rect ToCrop(string strPaper)
        {
            Rect rc = new Rect(0, 0, m_nDisplayImageW, m_nDisplayImageH);

            double w = m_nDisplayImageW;
            double h = m_nDisplayImageH;

            rc.X = 0;
            rc.Y = 0;

            // Matching is exact and case-sensitive: "a4", an unknown name or null all fall to the
            // default full-size case.
            switch (strPaper)
            {
                case "A3":
                    w = m_dbA3DisplayW;
                    h = m_dbA3DisplayH;
                    break;

                case "A4":
                    w = m_dbA4DisplayW;
                    h = m_dbA4DisplayH;
                    break;

                case "A5":
                    w = m_dbA5DisplayW;
                    h = m_dbA5DisplayH;
                    break;

                case "A6":
                    w = m_dbA6DisplayW;
                    h = m_dbA6DisplayH;
                    break;

                case "B5":
                    w = m_dbB5DisplayW;
                    h = m_dbB5DisplayH;
                    break;

                case "B6":
                    w = m_dbB6DisplayW;
                    h = m_dbB6DisplayH;
                    break;

                case "Letter":
                    w = m_dbLetterDisplayW;
                    h = m_dbLetterDisplayH;
                    break;

                case "Legal":
                    w = m_dbLegalDisplayW;
                    h = m_dbLegalDisplayH;
                    break;

                // The drawn rectangle keeps its position and size, capped below; before a frame
                // is drawn it starts at the A4 size. Without a preview UI this case keeps the full
                // image size, capped below.
                case "Custom":
                    if (Prescan.previewUI != null)
                    {
                        rc = Prescan.previewUI.GetCurrentCropRect();
                        w = (rc.Width > 0) ? rc.Width : m_dbA4DisplayW;
                        h = (rc.Height > 0) ? rc.Height : m_dbA4DisplayH;
                    }
                    break;

                // Both automatic names use the cardboard size, which is also the cap below, so
                // they return the largest size ToCrop can give.
                case "Auto":
                case "Automatic":
                    w = m_dbCardBoardDisplayW;
                    h = m_dbCardBoardDisplayH;
                    break;

                case "NameCard":
                    w = m_dbNameCardDisplayW;
                    h = m_dbNameCardDisplayH;
                    break;

                case "Cardboard":
                    w = m_dbCardBoardDisplayW;
                    h = m_dbCardBoardDisplayH;
                    break;

                // Full size uses the fitted display image, and the cap below still limits it.
                default:    // Full Size

                    w = m_nDisplayImageW;
                    h = m_nDisplayImageH;
                    break;

            }

            // Every result is capped at the cardboard display size. With the portrait example
            // (500x700 display of a 1000x1400 original), cardboard is 500*850/1000 = 425 by
            // 700*1184/1400 = 592. Full size 500x700 therefore becomes 425x592, and A3 (584x826)
            // is cut to the same size.
            if (w > m_dbCardBoardDisplayW) w = m_dbCardBoardDisplayW;
            rc.Width = w;
            if (h > m_dbCardBoardDisplayH) h = m_dbCardBoardDisplayH;
            rc.Height = h;

            return rc;
        }


        
	}	// End of Class
}
