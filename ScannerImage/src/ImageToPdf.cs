/*
 * Builds one PDF from a '|'-separated list of image files, one page per image, each page sized to
 * the image's physical size. Progress goes through an optional callback after each page.
 */
using System;
using System.Text;
using System.Windows;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace ScannerImage
{
    class ImageToPdf
    {
        public delegate void PFCALLBACK(int nStatus, int nTotal);

        public void PDF_Excute(StringBuilder szSelectedFiles, StringBuilder szPDFPath, PFCALLBACK pfCallback)
        {
            try
            {
                PdfDocument doc = new PdfDocument();
                PdfPage page;
                XGraphics gfx;
                XImage image;

                String[] szFileSplitPath = szSelectedFiles.ToString().Split('|');

                // Every path must be followed by '|': "a|b|" splits into three pieces, and the
                // empty last one is skipped.
                for (int k = 0; k < (szFileSplitPath.Length - 1); k++)
                {
                    page = doc.AddPage();
                    image = XImage.FromFile(szFileSplitPath[k]);
                    // Pixels divided by dots per inch gives inches; 2550 pixels at 300 dpi makes
                    // an 8.5 inch page.
                    page.Width = XUnit.FromInch(image.PixelWidth / image.HorizontalResolution);
                    page.Height = XUnit.FromInch(image.PixelHeight / image.VerticalResolution);
                    gfx = XGraphics.FromPdfPage(page);
                    gfx.DrawImage(image, 0, 0);

                    if (pfCallback != null)
                        pfCallback(k, szFileSplitPath.Length - 1);

                    image.Dispose();
                    gfx.Dispose();
                }

                doc.Save(szPDFPath.ToString());
                doc.Close();
            }
            catch (Exception)
            { }
        }
    }
}
