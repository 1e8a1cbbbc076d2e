/*
 * Shows the prescan image in a window placed to the right of the main scan window, with a movable
 * cropping rectangle over it. The image is reloaded from the prescan file whose directory and name
 * come from Prescan.scanUI. It gets a gamma, brightness and contrast preset chosen by the document
 * type, and is then reworked for the colour, grey or line scan mode. The crop lives in a
 * CroppingAdorner on Image_Preview. Every reposition removes the old adorner and attaches a new
 * one, then greys it and records its rectangle in m_rcCurrentCrop. Prescan.scanUI must be set
 * before the window loads, and a crop must exist before an image is displayed, because the display
 * code reads _clp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using DAP.Adorners;
using System.Windows.Interop;
using System.Management;
using System.Windows.Documents;
using System.Net.Cache;
using WpfPanel3;

namespace WpfPanel3
{
    /// <summary>
    /// PreviewUI.xaml ¿¬µ¿ »ÞÀ§Ä¡
    /// </summary>
    public partial class PreviewUI : Window
    {
        /// <summary>
        /// Element that currently carries the crop adorner. It stays null until the first crop is
        /// placed, and each placement checks it to decide whether an old adorner must be removed
        /// first.
        /// </summary>
        private FrameworkElement _felCur = null;
        /// <summary>
        /// Live cropping adorner. It is replaced on every move rather than shifted, so handlers
        /// read its ClippingRectangle fresh each time.
        /// </summary>
        private CroppingAdorner _clp = null;
        /// <summary>
        /// Fill captured right after each placement, which is the grey brush set by
        /// SetClipColorGrey.
        /// </summary>
        private Brush _brOriginal;
        /// <summary>
        /// True only while a left press that began strictly inside the crop is being dragged.
        /// </summary>
        private bool m_bDragCrop = false;
        private Rect m_rcDragCrop;
        /// <summary>
        /// Last mouse position during a drag. Each move measures its offset from here and then
        /// resets it, so offsets are incremental.
        /// </summary>
        private Point m_ptDragMouseDown;
        /// <summary>
        /// Crop rectangle recorded at placement and whenever a non-drag mouse move sees a new width
        /// or height. It is returned by GetCropRegion.
        /// </summary>
        private Rect m_rcCurrentCrop;
        /// <summary>
        /// Last image built by DisplayPreviewImageByScanMode. It stays null until an image has been
        /// displayed.
        /// </summary>
        internal BitmapSource previewBitmap = null;

        public PreviewUI()
        {
            InitializeComponent();
        }

        #region ÀÌº¥Æ® ÇÚµé·¯ðö

        #region ¿©±ä¿¡¼­ ÇÑ°Ç¸¸ Ãß°¡
        /// <summary>
        /// Returns the recorded rectangle, not the adorner's live one. It can lag behind
        /// GetCurrentCropRect when the crop moved without a mouse event on the image recording it.
        /// </summary>
        public Rect GetCropRegion()
        {

            Rect lt = m_rcCurrentCrop;
            return lt;
        }
        #endregion 
        /// <summary>
        /// Sizes the window and places it next to the scan window, then lays the initial crop from
        /// the selected scan size.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 0.7949 * 586.66 is about 466.3, and the int cast truncates it to 466.
            int nWidth = (int)(0.7949 * 586.66);
            int nHeight = 615;
            int nLeft = 10;
            int nTop = 10;
            int nImageWidth = 425;
            int nImageHeight = 592;

            // Leaves a 10 px gap after the scan window's right edge; for example, Left 100 and
            // Width 500 give 610.
            Left = (Prescan.scanUI.Left + Prescan.scanUI.Width) + 10;
            Top = Prescan.scanUI.Top;
            this.Width = nWidth;
            this.Height = nHeight;
            // Manual placement keeps the Left and Top just assigned from being overridden.
            WindowStartupLocation = WindowStartupLocation.Manual;

            Image_Preview.Margin = new Thickness(nLeft, nTop, 0, 0);
            Image_Preview.Width = nImageWidth;
            Image_Preview.Height = nImageHeight;
            // The prescan file path is handed to m_ScanSize before ToCrop is called, the same
            // order DisplayPreviewImage uses.
            Prescan.scanUI.m_ScanSize.PrescanAutoCrop_SetPreviewFile(Prescan.scanUI.m_strLocalAppDataScannerDir + "\\" + Prescan.scanUI.m_strRentelixIni_PreScanFile);
            // The saved index selects a scan-size name, and ToCrop turns it into a rectangle
            // passed straight on as Image_Preview coordinates.
            string strScanSize = Prescan.scanUI.m_strScanUI_ScanSize[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize];
            Rect rc = Prescan.scanUI.m_ScanSize.ToCrop(strScanSize);
            MoveCropToElement(Image_Preview, rc.Left, rc.Top, rc.Width, rc.Height);
            // Read only after MoveCropToElement, because that call replaced _clp.
            _brOriginal = _clp.Fill;
            RefreshCropImage();
        }

        /// <summary>
        /// Releases the displayed image and clears the shared reference so it no longer names this
        /// closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Image_Preview.Source = null;
            Prescan.previewUI = null;
        }

        #region CropImage control
        private void RefreshCropImage()
        {
            if (_clp != null)
            {
                Rect rc = _clp.ClippingRectangle;
            }
        }

        /// <summary>
        /// Removes the adorner from the layer of the element it was placed on. Callers check
        /// _felCur for null first.
        /// </summary>
        private void RemoveCropFromCur()
        {
            AdornerLayer layCur = AdornerLayer.GetAdornerLayer(_felCur);
            layCur.Remove(_clp);
        }

        /// <summary>
        /// Places a crop covering the whole preview: with the 425 x 592 image set in Window_Loaded,
        /// the rectangle is 0,0 by 424 x 591. Its size comes from Image_Preview even when fel is
        /// another element.
        /// </summary>
        private void AddCropToElement(FrameworkElement fel)
        {
            if (_felCur != null)
            {
                RemoveCropFromCur();
            }
            Rect rc = new Rect(0.0, 0.0, Image_Preview.Width - 1, Image_Preview.Height - 1);
            AdornerLayer lay = AdornerLayer.GetAdornerLayer(fel);
            _clp = new CroppingAdorner(fel, rc);
            lay.Add(_clp);
            // The new adorner gets its own CropChanged subscription. The old adorner has already
            // been taken off the layer.
            _clp.CropChanged += new RoutedEventHandler(CropChanged);
            _felCur = fel;
            SetClipColorGrey();
            m_rcCurrentCrop = _clp.ClippingRectangle;
        }
        
        /// <summary>
        /// Places a crop with the given position and size on fel. Both dragging and scan-size
        /// changes go through here, and it always builds a new adorner.
        /// </summary>
        private void MoveCropToElement(FrameworkElement fel, double dbLeft, double dbTop, double dbWidth, double dbHeight)
        {
            if (_felCur != null)
            {
                RemoveCropFromCur();
            }
            Rect rc = new Rect(dbLeft, dbTop, dbWidth, dbHeight);
            AdornerLayer lay = AdornerLayer.GetAdornerLayer(fel);
            _clp = new CroppingAdorner(fel, rc);
            lay.Add(_clp);
            _clp.CropChanged += new RoutedEventHandler(CropChanged);
            _felCur = fel;
            SetClipColorGrey();
            m_rcCurrentCrop = _clp.ClippingRectangle;
        }
        
        /// <summary>
        /// Same steps as MoveCropToElement, but always on Image_Preview.
        /// </summary>
        internal void ScanSizeCrop(double dbLeft, double dbTop, double dbWidth, double dbHeight)
        {
            if (_felCur != null)
            {
                RemoveCropFromCur();
            }
            Rect rc = new Rect(dbLeft, dbTop, dbWidth, dbHeight);
            AdornerLayer lay = AdornerLayer.GetAdornerLayer(Image_Preview);
            _clp = new CroppingAdorner(Image_Preview, rc);
            lay.Add(_clp);
            _clp.CropChanged += new RoutedEventHandler(CropChanged);
            _felCur = Image_Preview;
            SetClipColorGrey();
            m_rcCurrentCrop = _clp.ClippingRectangle;
        }

        /// <summary>
        /// Live adorner rectangle, or an empty 0,0,0,0 rectangle before any crop has been placed.
        /// </summary>
        internal Rect GetCurrentCropRect()
        {
            Rect rc;
            if (_clp != null)
            {
                rc = _clp.ClippingRectangle;
            }
            else
            {
                rc = new Rect(0, 0, 0, 0);
            }
            return rc;
        }
        #endregion
        private void CropChanged(object sender, RoutedEventArgs rea)
        {
            RefreshCropImage();
        }

        /// <summary>
        /// Black at alpha 110 of 255 makes the shade outside the crop about 43% opaque.
        /// </summary>
        private void SetClipColorGrey()
        {
            if (_clp != null)
            {
                Color cl = Colors.Black;
                cl.A = 110; // Transparency, max = 255, min = 0
                _clp.Fill = new SolidColorBrush(cl);
            }
        }

        /// <summary>
        /// With OnLoad, the later CacheOption assignment, the whole file is decoded during EndInit.
        /// IgnoreImageCache makes a path that was loaded before be decoded again, so a rewritten
        /// prescan file shows its new content.
        /// </summary>
        public static BitmapImage LoadImage(String fileName)
        {
            BitmapImage img = new BitmapImage();

            img.BeginInit();
            img.CacheOption = BitmapCacheOption.None;
            img.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            img.UriSource = new Uri(fileName);
            img.EndInit();
            return img;
        }

        /// <summary>
        /// Reloads the prescan file, copies its pixels into a buffer, applies the tone preset and
        /// then rebuilds the pixels for the scan mode. The first line reads _clp, so a crop must
        /// already exist.
        /// </summary>
        internal void DisplayPreviewImageByScanMode(int nScanMode)
        {
            Rect rc = _clp.ClippingRectangle;
            string strFile;
            strFile = Prescan.scanUI.m_strLocalAppDataScannerDir + "\\" + Prescan.scanUI.m_strRentelixIni_PreScanFile;
            BitmapImage bmp = LoadImage(strFile);
            int width = bmp.PixelWidth;
            int height = bmp.PixelHeight;
            // Bytes per pixel are rounded up: 32 bits give (32 + 7) / 8 = 4, so a 1000 px row
            // takes 4000 bytes. Rows carry no padding.
            int nStride = width * ((bmp.Format.BitsPerPixel + 7) / 8);
            byte[] pixelBuffer = new byte[height * nStride];
            byte pixelGray;
            // Pixels are copied out of the WriteableBitmap, edited in the buffer, and written back
            // with the same stride.
            WriteableBitmap wb = new WriteableBitmap(bmp);
            wb.CopyPixels(pixelBuffer, nStride, 0);
            int contrast = 0;
            int brightness = 0;
            float fGamma = 1.0f;

            // Presets follow the document type combo box. An index that matches none of them keeps
            // contrast 0, brightness 0 and gamma 1.0.
            if (Prescan.scanUI.ComboBox_DocType.SelectedIndex == (int)PanelScanApp.Module.OriginalImageType.LineArt)
            {
                contrast = 33;
                brightness = -15;
                fGamma = 2.0f;
            }
            else if (Prescan.scanUI.ComboBox_DocType.SelectedIndex == (int)PanelScanApp.Module.OriginalImageType.Photo)
            {
                contrast = 14;
                brightness = -8;
                fGamma = 2.2f;
            }
            else if (Prescan.scanUI.ComboBox_DocType.SelectedIndex == (int)PanelScanApp.Module.OriginalImageType.Custom)
            {
                contrast = 22;
                brightness = -4;
                fGamma = 2.0f;
            }
            // The offsets apply to every preset; for example, Photo ends at contrast 19 and
            // brightness -18, and an unmatched type at 5 and -10.
            contrast += 5;
            brightness -= 10;
            PreviewUI.SetBrightnessAndContrast(pixelBuffer, contrast, brightness, fGamma);
            // Colour modes write the tone-adjusted buffer back unchanged.
            if (nScanMode == (int)CommonInterface.ImageType.IMAGE_TYPE_COLOR || nScanMode == (int)CommonInterface.ImageType.IMAGE_TYPE_CUSTOMCOLOR) // Color
            {
                wb.WritePixels(new Int32Rect(0, 0, width, height), pixelBuffer, nStride, 0);
                previewBitmap = wb;
            }           
            else if(nScanMode == (int)CommonInterface.ImageType.IMAGE_TYPE_GRAY || nScanMode == (int)CommonInterface.ImageType.IMAGE_TYPE_CUSTOMGRAY) // Gray
            {
                // Assumes 4 bytes per pixel. The middle byte (green in a 32-bit BGR layout) is
                // copied into the first and third bytes, so all three colour bytes end equal; the
                // second branch leaves its byte as it is.
                for (int ny = 0; ny < height; ny++)
                {
                    for (int nx = 0; nx < nStride; nx++)
                    {
                        if (nx % 4 == 0)
                            pixelBuffer[nx + ny * nStride] = pixelBuffer[nx + ny * nStride + 1];
                        if (nx % 4 == 1)
                            pixelBuffer[nx + ny * nStride] = pixelBuffer[nx + ny * nStride];
                        if (nx % 4 == 2)
                            pixelBuffer[nx + ny * nStride] = pixelBuffer[nx + ny * nStride - 1];
                    }
                }
                wb.WritePixels(new Int32Rect(0, 0, width, height), pixelBuffer, nStride, 0);
                previewBitmap = wb;
            }
            else if (nScanMode == (int)CommonInterface.ImageType.IMAGE_TYPE_LINE) // B&W
            {
                previewBitmap = BitmapSource.Create(width, height, 96.0, 96.0, PixelFormats.Bgr32, null, pixelBuffer, nStride);
                int nWhiteBlackThrehold = 50;
                // Cutoff is 128 + 50 = 178 for line art and 128 otherwise. A middle byte of 150
                // turns white for other types but black for line art.
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType != (int)PanelScanApp.Module.OriginalImageType.LineArt)
                    nWhiteBlackThrehold = 0;
                // Only every fourth byte starts a pixel. The pixel's middle byte is thresholded
                // and written into its first three bytes, and the fourth byte is untouched.
                for (int ny = 0; ny < height; ny++)
                {
                    for (int nx = 0; nx < nStride; nx++)
                    {
                        if (nx % 4 == 0)
                        {
                            pixelGray = pixelBuffer[nx + ny * nStride + 1];
                            if (pixelGray > 128 + nWhiteBlackThrehold)
                                pixelGray = 255;
                            else
                                pixelGray = 0;
                            pixelBuffer[nx + ny * nStride] = pixelGray;
                            pixelBuffer[nx + ny * nStride + 1] = pixelGray;
                            pixelBuffer[nx + ny * nStride + 2] = pixelGray;
                        }
                    }
                }
                wb.WritePixels(new Int32Rect(0, 0, width, height), pixelBuffer, nStride, 0);
            }
            // Every mode shows wb, which holds the thresholded pixels in line mode.
            Image_Preview.Source = wb;
        }

        /// <summary>
        /// Gives the last displayed image, or null before the first display.
        /// </summary>
        internal BitmapSource GetThePreviewImage()
        {
            if(previewBitmap != null)
            {
                return previewBitmap;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the work synchronously on the window's dispatcher, so it can be called from another
        /// thread and returns once the image and crop are updated.
        /// </summary>
        internal void DisplayPreviewImage(int nScanMode)
        {
            Action action = new Action(() =>
            {
                string strFile;
                strFile = Prescan.scanUI.m_strLocalAppDataScannerDir + "\\" + Prescan.scanUI.m_strRentelixIni_PreScanFile;
                DisplayPreviewImageByScanMode(nScanMode);
                // The crop is laid again from the saved scan size after every display, so any
                // earlier drag is replaced.
                Prescan.scanUI.m_ScanSize.PrescanAutoCrop_SetPreviewFile(strFile);
                string strScanSize = Prescan.scanUI.m_strScanUI_ScanSize[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize];
                Rect rc = Prescan.scanUI.m_ScanSize.ToCrop(strScanSize);
                MoveCropToElement(Image_Preview, rc.Left, rc.Top, rc.Width, rc.Height);
                _brOriginal = _clp.Fill;

                RefreshCropImage();
            });
            this.Dispatcher.Invoke(action);
        }
        
        internal void ClearPreviewImage()
        {
            Image_Preview.Source = null;
        }
        #endregion

        #region ScanSize control - Custom°¡ ¾Æ´Ò ¶§¸¸ ÀÌµ¿°¡´É.
        /// <summary>
        /// A drag starts only when the press lands strictly inside the crop. A press on an edge or
        /// outside it clears the drag flag.
        /// </summary>
        private void Image_Preview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_clp != null)
            {
                m_rcDragCrop = _clp.ClippingRectangle;
                if (e.GetPosition(Image_Preview).X > m_rcDragCrop.Left &&
                    e.GetPosition(Image_Preview).X < m_rcDragCrop.Right &&
                    e.GetPosition(Image_Preview).Y > m_rcDragCrop.Top &&
                    e.GetPosition(Image_Preview).Y < m_rcDragCrop.Bottom)
                {
                    m_bDragCrop = true;
                    m_ptDragMouseDown = e.GetPosition(Image_Preview);
                }
                else
                {
                    m_bDragCrop = false;
                }
            }
        }

        /// <summary>
        /// Ends any drag in progress.
        /// </summary>
        private void Image_Preview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_clp != null)
            {
                if (m_bDragCrop == true)
                {
                    m_bDragCrop = false;
                }
            }
        }

        /// <summary>
        /// While dragging, each axis moves by the offset since the last event, but only if the
        /// shifted rectangle stays inside 0 to Image_Preview.Width or Height. For example, with
        /// Right 420 on a 425 wide image, a +10 x step is refused while the y step still applies.
        /// </summary>
        private void Image_Preview_MouseMove(object sender, MouseEventArgs e)
        {
            if (_clp != null)
            {
                if (m_bDragCrop == true && e.LeftButton == MouseButtonState.Pressed)
                {
                    Rect rect = _clp.ClippingRectangle;
                    double dbRectLeft = _clp.ClippingRectangle.Left;
                    double dbRectTop = _clp.ClippingRectangle.Top;
                    double dbRectWidth = _clp.ClippingRectangle.Width;
                    double dbRectHeight = _clp.ClippingRectangle.Height;
                    double dbMouseMoveWidth = e.GetPosition(Image_Preview).X - m_ptDragMouseDown.X;
                    double dbMouseMoveHeight = e.GetPosition(Image_Preview).Y - m_ptDragMouseDown.Y;

                    if (dbMouseMoveWidth > 0)
                    {
                        if (rect.Right + dbMouseMoveWidth <= Image_Preview.Width)
                        {
                            dbRectLeft += dbMouseMoveWidth;
                        }
                    }
                    if (dbMouseMoveWidth < 0)
                    {
                        if (rect.Left + dbMouseMoveWidth >= 0)
                        {
                            dbRectLeft += dbMouseMoveWidth;
                        }
                    }
                    if (dbMouseMoveHeight > 0)
                    {
                        if (rect.Bottom + dbMouseMoveHeight <= Image_Preview.Height)
                        {
                            dbRectTop += dbMouseMoveHeight;
                        }
                    }
                    if (dbMouseMoveHeight < 0)
                    {
                        if (rect.Top + dbMouseMoveHeight >= 0)
                        {
                            dbRectTop += dbMouseMoveHeight;
                        }
                    }
                    // The size is kept and only the position changes; the adorner is rebuilt at
                    // the new place.
                    MoveCropToElement(Image_Preview, dbRectLeft, dbRectTop, dbRectWidth, dbRectHeight);
                    _brOriginal = _clp.Fill;
                    RefreshCropImage();
                    // The anchor resets even when an axis was refused, so refused motion is
                    // dropped rather than saved up.
                    m_ptDragMouseDown = e.GetPosition(Image_Preview);
                    m_rcDragCrop = _clp.ClippingRectangle;
                    if (Prescan.scanUI.m_strScanUI_ScanSize[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize] != "Custom")
                    {
                        for (int i = Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize; i < Prescan.scanUI.m_nRentelixIni_SupportSizeCount; i++)
                        {
                            if (Prescan.scanUI.m_strScanUI_ScanSize[i] == "Custom")
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With no drag, a changed width or height means the crop was resized through
                    // the adorner itself, and the new rectangle is recorded. A position-only
                    // change is not recorded here.
                    Rect rc = _clp.ClippingRectangle;
                    if (rc.Width != m_rcCurrentCrop.Width || rc.Height != m_rcCurrentCrop.Height)
                    {
                        m_rcCurrentCrop = _clp.ClippingRectangle;
                        if (Prescan.scanUI.m_strScanUI_ScanSize[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize] != "Custom")
                        {
                            for (int i = Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize; i < Prescan.scanUI.m_nRentelixIni_SupportSizeCount; i++)
                            {
                                if (Prescan.scanUI.m_strScanUI_ScanSize[i] == "Custom")
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Contrast and brightness are clamped to -127..127. Each of the three colour bytes gets
        /// gamma correction, 255 * (v / 255)^(1 / gamma) rounded, then brightness is added, then it
        /// is stretched around the middle by ((127 + contrast) / 127)^2 and clamped to 0..255. The
        /// fourth byte is left alone. Example with the Photo values 19, -18, 2.2 and input 64:
        /// gamma gives 136, brightness 118, and contrast factor 1.32 gives about 114.9, stored as
        /// 114.
        /// </summary>
        public static void SetBrightnessAndContrast(byte[] pixelBuffer, int contrast, int brightness, double fGamma)
        {
            if (contrast < -127) contrast = -127;
            if (contrast > 127) contrast = 127;
            if (brightness < -127) brightness = -127;
            if (brightness > 127) brightness = 127;

            // Contrast 0 gives a factor of 1 (no change), 127 gives 4, and -127 gives 0, which
            // puts every channel at 127.
            double pixelContrast = Math.Pow((127d + contrast) / 127d, 2);
            double pixelround = 0;
            double pixelgreen = 0;
            double pixelblue = 0;
            for (int i = 0; i + 4 < pixelBuffer.Length; i += 4) // BGRA -> źÍÍÏÍÏ BGR
            {
                pixelround = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixelBuffer[i] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                pixelgreen = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixelBuffer[i + 1] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                pixelblue = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixelBuffer[i + 2] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                if (pixelround > 255)
                    pixelround = 255;
                else if (pixelround < 0)
                    pixelround = 0;

                if (pixelgreen > 255)
                    pixelgreen = 255;
                else if (pixelgreen < 0)
                    pixelgreen = 0;

                if (pixelblue > 255)
                    pixelblue = 255;
                else if (pixelblue < 0)
                    pixelblue = 0;
                
                pixelBuffer[i] = (byte)pixelround;
                pixelBuffer[i + 1] = (byte)pixelgreen;
                pixelBuffer[i + 2] = (byte)pixelblue;
            }
        }
        
        /// <summary>
        /// Applies the same tone math to a 32bpp ARGB copy of the source and returns a new bitmap,
        /// so the source pixels stay unchanged.
        /// </summary>
        public static System.Drawing.Bitmap SetBrightnessAndContrast(System.Drawing.Bitmap sourceBitmap, int contrast, int brightness, double fGamma)
        {
            if (contrast < -127) contrast = -127;
            if (contrast > 127) contrast = 127;
            if (brightness < -127) brightness = -127;
            if (brightness > 127) brightness = 127;

            // The bits are locked read-only, copied into a managed array and unlocked right away,
            // before any pixel is changed.
            var bitmap = sourceBitmap.LockBits(new System.Drawing.Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[bitmap.Stride * bitmap.Height];
            System.Runtime.InteropServices.Marshal.Copy(bitmap.Scan0, pixels, 0, pixels.Length);
            sourceBitmap.UnlockBits(bitmap);

            double pixelContrast = Math.Pow((127d + contrast) / 127d, 2);
            double pixelround = 0;
            double pixelgreen = 0;
            double pixelblue = 0;
            for (int i = 0; i + 4 < pixels.Length; i += 4) // BGRA -> źÍÍÏÍÏ BGR
            {
                pixelround = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixels[i] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                pixelgreen = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixels[i + 1] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                pixelblue = (((((byte)Math.Min(255, (int)(255d * Math.Pow(pixels[i + 2] / 255d, 1d / fGamma) + 0.5)) + brightness) / 255d) - 0.5) * pixelContrast + 0.5) * 255d;
                if (pixelround > 255)
                    pixelround = 255;
                else if (pixelround < 0)
                    pixelround = 0;

                if (pixelgreen > 255)
                    pixelgreen = 255;
                else if (pixelgreen < 0)
                    pixelgreen = 0;

                if (pixelblue > 255)
                    pixelblue = 255;
                else if (pixelblue < 0)
                    pixelblue = 0;

                pixels[i] = (byte)pixelround;
                pixels[i + 1] = (byte)pixelgreen;
                pixels[i + 2] = (byte)pixelblue;
            }

            // The result has the same size, and it is locked in the same 32bpp ARGB format so the
            // adjusted array can be copied straight into it.
            var resultBitmap = new System.Drawing.Bitmap(sourceBitmap.Width, sourceBitmap.Height);
            var resultData = resultBitmap.LockBits(new System.Drawing.Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, resultData.Scan0, pixels.Length);
            resultBitmap.UnlockBits(resultData);

            return resultBitmap;
        }
    }
}
