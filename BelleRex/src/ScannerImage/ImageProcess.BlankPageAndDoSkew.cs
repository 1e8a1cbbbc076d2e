/*
 * Provides bitmap filters (gamma, brightness, contrast), a blank-page test and border-based
 * deskewing for scanned page images. The blank-page test crops a 1/16 margin, scales the crop to
 * at most 640 pixels wide, brightens it, and compares a spread measure of the packed RGB pixel
 * values against a fixed threshold. GetSkewAngleOnBlackBorder writes the angle into
 * m_dbDeskewAngle, and DoSkew, DoSkewWithWhiteBackGround and DoSkewForFlatbed read it, so it must
 * run first. Each filter and rotate method returns a new bitmap and disposes the caller's input on
 * success, but returns the input itself on failure or when no rotation is applied.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ScannerImage
{
	class ImageProcess
	{
		/// <summary>
		/// Used as the length of the gamma lookup table: 256 entries, one for each possible byte
		/// value.
		/// </summary>
		private const int NS_LANGUAGE_LATIN = 256;
		private const int NS_LANGUAGE_GREEK = 512;

		/// <summary>
		/// Written only by the file-path IsBlankPage overload, so it keeps the last value measured
		/// that way.
		/// </summary>
		private double m_dbStdDev = 0.0;
		/// <summary>
		/// Holds a reference to the bitmap passed to GetSkewAngleOnBlackBorder; that bitmap is
		/// neither resized nor copied here.
		/// </summary>
		private Bitmap m_bmpResize;
		/// <summary>
		/// Skew angle in degrees, shared state between the detector and the three rotate methods; 0
		/// means leave the image as it is.
		/// </summary>
		private double m_dbDeskewAngle = 0.0;
		/// <summary>
		/// Maps each channel through a gamma table, adds brightness, then stretches around mid-grey
		/// by the contrast factor; the output is always 24bpp and the source is disposed on
		/// success, so callers must switch to the returned bitmap.
		/// </summary>
		public Bitmap ContrastAndBrightnessAndGamma(Bitmap sourceBitmap, int threshold, int brightness, double dGamma)
		{
			try
			{
				Bitmap dstBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format24bppRgb);
				BitmapData resultData = dstBitmap.LockBits(new Rectangle(0, 0, dstBitmap.Width, dstBitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

				double gamma = 1.8;
				gamma = dGamma;
				// Gamma is applied first, so brightness and contrast work on the gamma-corrected
				// value, not on the raw byte.
				byte[] pixelGamma = CreateGammaArray(gamma);

				// Contrast factor ((127 + threshold) / 127)^2: threshold 0 gives 1 (no change),
				// 127 gives 4, -127 gives 0 (every channel collapses to 127).
				double pixel = Math.Pow((127 + threshold) / 127.0, 2);
				double blue = 0, green = 0, red = 0;

				unsafe
				{
					byte* pSource = (byte*)(void*)sourceData.Scan0;
					byte* pResult = (byte*)(void*)resultData.Scan0;
					int sourceImageWidth = sourceBitmap.Width;
					int sourceImageHeight = sourceBitmap.Height;
					int sourceImageStride = sourceData.Stride;
					int resultImageStride = resultData.Stride;

					for (int y = 0; y < sourceImageHeight; y++)
					{
						for (int x = 0; x < sourceImageWidth; x++)
						{
							// Bytes are read in B, G, R order at offset x*3 within a row of stride
							// bytes. Example with factor 4, brightness 0 and a corrected value of
							// 100: (100/255 - 0.5) * 4 + 0.5 = 0.0686, times 255 is 17.5, stored
							// as 17.
							blue = (((pixelGamma[(pSource[(x * 3) + (y * sourceImageStride)])] + brightness) / 255.0 - 0.5) * pixel + 0.5) * 255;
							green = (((pixelGamma[(pSource[(x * 3) + 1 + (y * sourceImageStride)])] + brightness) / 255.0 - 0.5) * pixel + 0.5) * 255;
							red = (((pixelGamma[(pSource[(x * 3) + 2 + (y * sourceImageStride)])] + brightness) / 255.0 - 0.5) * pixel + 0.5) * 255;

							if (blue > 255) blue = 255;
							else if (blue < 0) blue = 0;

							if (green > 255) green = 255;
							else if (green < 0) green = 0;

							if (red > 255) red = 255;
							else if (red < 0) red = 0;

							// The clamps above keep values in 0..255, and the byte cast truncates
							// rather than rounds.
							pResult[(x * 3) + (y * resultImageStride)] = (byte)(blue);
							pResult[(x * 3) + 1 + (y * resultImageStride)] = (byte)(green);
							pResult[(x * 3) + 2 + (y * resultImageStride)] = (byte)(red);
						}
					}
				}

				sourceBitmap.UnlockBits(sourceData);
				// The caller's bitmap is released here, so it cannot be used again after a
				// successful call.
				sourceBitmap.Dispose();

				dstBitmap.UnlockBits(resultData);

				return dstBitmap;
			}
			catch (OutOfMemoryException ex)
			{
				Debug.WriteLine("Image Process => ContrastAndBrightnessAndGamma Out of memory. " + ex.Message);
				// On failure the unmodified source comes back, so callers cannot tell failure from
				// success by the return value alone.
				return sourceBitmap;
			}
			catch (Exception ex)
			{
				Debug.WriteLine("Image Process => ContrastAndBrightnessAndGamma. " + ex.Message);
				return sourceBitmap;
			}
		}

		/// <summary>
		/// Same brightness and contrast formula without gamma, working on a managed copy of the
		/// pixels in 32bpp ARGB form; the source bitmap is not disposed.
		/// </summary>
		public Bitmap Contrast(Bitmap sourceBitmap, int threshold, int brightness)
		{
			try
			{
				BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				// At 32bpp each row is exactly width*4 bytes, so the buffer holds no padding and
				// can be walked 4 bytes at a time.
				byte[] pixelBuffer = new byte[sourceData.Stride * sourceData.Height];

				Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

				sourceBitmap.UnlockBits(sourceData);

				double contrastLevel = Math.Pow((127.0 + threshold) / 127.0, 2);

				double blue = 0, green = 0, red = 0;

				// Only bytes k..k+2 (B, G, R) change; the alpha byte at k+3 keeps its source
				// value.
				for (int k = 0; k + 4 < pixelBuffer.Length; k += 4)
				{
					blue = (((pixelBuffer[k] + brightness) / 255.0 - 0.5) * contrastLevel + 0.5) * 255;
					green = (((pixelBuffer[k + 1] + brightness) / 255.0 - 0.5) * contrastLevel + 0.5) * 255;
					red = (((pixelBuffer[k + 2] + brightness) / 255.0 - 0.5) * contrastLevel + 0.5) * 255;

					if (blue > 255)
					{ blue = 255; }
					else if (blue < 0)
					{ blue = 0; }

					if (green > 255)
					{ green = 255; }
					else if (green < 0)
					{ green = 0; }

					if (red > 255)
					{ red = 255; }
					else if (red < 0)
					{ red = 0; }

					pixelBuffer[k] = (byte)blue;
					pixelBuffer[k + 1] = (byte)green;
					pixelBuffer[k + 2] = (byte)red;
				}

				// A Bitmap built from width and height alone is 32bpp ARGB, which matches the
				// buffer layout copied back below.
				Bitmap resultBitmap = new Bitmap(sourceBitmap.Width, sourceBitmap.Height);

				BitmapData resultData = resultBitmap.LockBits(new Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

				Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);

				resultBitmap.UnlockBits(resultData);

				return resultBitmap;
			}
			catch (Exception)
			{ return sourceBitmap; }
		}

		/// <summary>
		/// Builds a 256-entry table where entry i is round(255 * (i/255)^(1/color)), capped at 255.
		/// Example with color 2 and i = 64: sqrt(0.251) = 0.501, times 255 is 127.75, plus 0.5
		/// truncates to 128.
		/// </summary>
		private byte[] CreateGammaArray(double color)
		{
			byte[] gammaArray;

			//Initialize gamma array
			byte[] pixels = new byte[NS_LANGUAGE_LATIN];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = (byte)i;
			}
			gammaArray = new byte[NS_LANGUAGE_LATIN];
			for (int i = 0; i < pixels.Length; i++)
			{
				gammaArray[i] = (byte)(Math.Min(255, (int)((255.0 * Math.Pow(pixels[i] / 255.0, 1.0 / color)) + 0.5)));
			}

			return gammaArray;
		}

		/// <summary>
		/// Loads the image from the file, measures it with GetStdDev and stores the result in
		/// m_dbStdDev before comparing.
		/// </summary>
		public bool IsBlankPage(string strFilename)
		{
			double StdDev = GetStdDev(strFilename);
			m_dbStdDev = StdDev;

			// A page counts as blank when the measure is below 100000; the Bitmap overload uses
			// 50000 instead.
			if (StdDev < 100000.0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Opens the file, crops a border of 1/16 of the width and height from each side, scales
		/// the crop, brightens it by 100, and accumulates a spread measure over every pixel of the
		/// result.
		/// </summary>
		public double GetStdDev(string strFilename)
		{
			double StdDev = 0.0;
			double dSum = 0.0, dSumQuad = 0.0;
			int SumCount = 0;

			using (Bitmap orgbmp = new Bitmap(strFilename))
			{
				int wid = orgbmp.Width, hei = orgbmp.Height;
				int xOff, yOff, wid2, hei2;

				// Example: 1600 x 2000 gives offsets 100 and 125 and a 1400 x 1750 crop.
				xOff = (wid >> 4); yOff = (hei >> 4);
				wid2 = wid - xOff * 2; hei2 = hei - yOff * 2;

				Bitmap bmp = orgbmp.Clone(new Rectangle(xOff, yOff, wid2, hei2), PixelFormat.Undefined);
				// Width is capped at 640 and height keeps the aspect ratio: the 1400 x 1750 crop
				// becomes 640 x 800.
				int nToWidth = (wid2 > 640) ? 640 : wid2, nToHeight = nToWidth * hei2 / wid2;
				Bitmap bmp2 = new Bitmap(bmp, nToWidth, nToHeight);    // Clone까지만으로도 잘 되지만 혹시 몰라서 resize

				///////////////////////////////
				/// 이미지 밝기 조정
				///////////////////////////////
				Bitmap bmpAdjustBrightness = new Bitmap(bmp2.Width, bmp2.Height);
				// Adds about 100 to each channel before measuring, so light greys clamp to white
				// and only darker marks keep varying.
				AdjustBrightness(bmpAdjustBrightness, bmp2, 100);

				BitmapData data = bmpAdjustBrightness.LockBits(new Rectangle(0, 0, bmpAdjustBrightness.Width, bmpAdjustBrightness.Height),
				   ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

				int stride = data.Stride;
				IntPtr Scan0 = data.Scan0;

				unsafe
				{
					byte* buffer = (byte*)(void*)Scan0;

					// Bytes of row padding skipped after each row; 640 * 3 = 1920 is a multiple of
					// 4 and gives 0, while other widths can leave 1 to 3 bytes.
					int remain = stride - bmpAdjustBrightness.Width * 3;
					for (int j = 0; j < bmpAdjustBrightness.Height; j++)
					{
						for (int i = 0; i < bmpAdjustBrightness.Width; i++)
						{
							SumCount++;
							byte pixelB = buffer[0];
							byte pixelG = buffer[1];
							byte pixelR = buffer[2];

							// With alpha 0 the packed value is R*65536 + G*256 + B, so one step in
							// red moves it by 65536, in green by 256 and in blue by 1; the
							// thresholds are on that scale.
							int iColor = System.Drawing.Color.FromArgb(0, pixelR, pixelG, pixelB).ToArgb();
							dSum += iColor;
							// Each squared deviation is taken from the running mean of the pixels
							// seen so far, not from the final mean, and StdDev is updated on every
							// pixel so its last value is the one returned.
							double m = dSum / SumCount;
							dSumQuad += System.Math.Pow((iColor - m), 2);
							StdDev = System.Math.Sqrt(dSumQuad / SumCount);

							buffer += 3;
						}
						buffer += remain;
					}
				}

				bmpAdjustBrightness.UnlockBits(data);
				bmpAdjustBrightness.Dispose();

				bmp.Dispose();
				bmp2.Dispose();
				orgbmp.Dispose();
			}

			return StdDev;
		}

		/// <summary>
		/// Draws sourceBitmap onto distBitmap through a colour matrix that adds nValue/255 to R, G
		/// and B in 0..1 colour space; distBitmap must be at least the source size and is
		/// overwritten from its top-left corner.
		/// </summary>
		public void AdjustBrightness(Bitmap distBitmap, Bitmap sourceBitmap, int nValue)
		{
			float value = (float)nValue / 255.0f;

			Graphics g = Graphics.FromImage(distBitmap);
			// The last row holds the translation terms: nValue 100 adds about 0.392, roughly 100
			// in byte terms, to each channel, with results clamped at full intensity.
			float[][] matrix = {
                new float[] { 1, 0, 0, 0, 0 },
                new float[] { 0, 1, 0, 0, 0 },
                new float[] { 0, 0, 1, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { value, value, value, 1, 1 }
            };
			ColorMatrix cm = new ColorMatrix(matrix);

			ImageAttributes ia = new ImageAttributes();
			ia.SetColorMatrix(cm);

			g.DrawImage(sourceBitmap, new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
				0, 0, sourceBitmap.Width, sourceBitmap.Height, GraphicsUnit.Pixel, ia);

			ia.Dispose();
			g.Dispose();
		}

		/// <summary>
		/// Same test on an in-memory bitmap with the lower threshold of 50000; unlike the file
		/// overload it does not update m_dbStdDev.
		/// </summary>
		public bool IsBlankPage(Bitmap srcBmp)
		{
			double StdDev = GetStdDev(srcBmp);

			if (StdDev < 50000.0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Same crop, scale, brighten and accumulate steps as the file overload; the caller's
		/// bitmap is only cloned from and is not disposed here.
		/// </summary>
		public double GetStdDev(Bitmap bmp)
		{
			double StdDev = 0.0;
			double dSum = 0.0, dSumQuad = 0.0;
			int SumCount = 0;

			int wid = bmp.Width, hei = bmp.Height;
			int xOff = (wid >> 4), yOff = (hei >> 4);
			int wid2 = wid - xOff * 2, hei2 = hei - yOff * 2;

			Bitmap orgbmp = bmp.Clone(new Rectangle(xOff, yOff, wid2, hei2), PixelFormat.Undefined);
			int nToWidth = (wid2 > 640) ? 640 : wid2, nToHeight = nToWidth * hei2 / wid2;
			Bitmap bmp2 = new Bitmap(orgbmp, nToWidth, nToHeight);    // Clone까지만으로도 잘 되지만 혹시 몰라서 resize

			///////////////////////////////
			/// 이미지 밝기 조정
			///////////////////////////////
			Bitmap bmpAdjustBrightness = new Bitmap(bmp2.Width, bmp2.Height);
			AdjustBrightness(bmpAdjustBrightness, bmp2, 100);

			BitmapData data = bmpAdjustBrightness.LockBits(new Rectangle(0, 0, bmpAdjustBrightness.Width, bmpAdjustBrightness.Height),
				ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			int stride = data.Stride;
			IntPtr Scan0 = data.Scan0;
			int nWidth = bmpAdjustBrightness.Width;
			int nHeight = bmpAdjustBrightness.Height;

			unsafe
			{
				byte* buffer = (byte*)(void*)Scan0;

				int remain = stride - nWidth * 3;
				for (int j = 0; j < nHeight; j++)
				{
					for (int i = 0; i < nWidth; i++)
					{
						SumCount++;
						byte pixelB = buffer[0];
						byte pixelG = buffer[1];
						byte pixelR = buffer[2];

						int iColor = System.Drawing.Color.FromArgb(0, pixelR, pixelG, pixelB).ToArgb();

						dSum += iColor;
						double m = dSum / SumCount;
						dSumQuad += System.Math.Pow((iColor - m), 2);
						StdDev = System.Math.Sqrt(dSumQuad / SumCount);

						buffer += 3;
					}
					buffer += remain;
				}
			}

			bmpAdjustBrightness.UnlockBits(data);
			bmpAdjustBrightness.Dispose();

			orgbmp.Dispose();
			bmp2.Dispose();

			return StdDev;
		}

		/// <summary>
		/// Rotates the image by m_dbDeskewAngle onto a black canvas large enough for the rotated
		/// page, keeping the source resolution.
		/// </summary>
		public Bitmap DoSkew(Bitmap bmp)
		{
			try
			{
				// Returns the same instance, without disposing it, when the angle is 0 or beyond
				// 15 degrees either way.
				if ((m_dbDeskewAngle > 15) || (m_dbDeskewAngle < -15) || (m_dbDeskewAngle == 0))
				{
					return bmp;
				}

				int iBmpWidth = bmp.Width; int iBmpHeight = bmp.Height;
				Double theta;

				// Theta is the absolute angle, so the canvas size is the same for either rotation
				// direction.
				if (m_dbDeskewAngle > 0)
				{ theta = m_dbDeskewAngle * Math.PI / 180.0; }
				else
				{ theta = (-1.0 * m_dbDeskewAngle) * Math.PI / 180.0; }

				// Bounding box of the rotated rectangle. Example: 1000 x 2000 at 10 degrees (cos
				// 0.9848, sin 0.1736) gives 1332 x 2143.
				int w = (int)((double)iBmpWidth * Math.Cos(theta) + (double)iBmpHeight * Math.Sin(theta));
				int h = (int)((double)iBmpWidth * Math.Sin(theta) + (double)iBmpHeight * Math.Cos(theta));

				Bitmap dstBmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
				dstBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

				Graphics g = Graphics.FromImage(dstBmp);
				SolidBrush sldBrush = new SolidBrush(Color.FromArgb(0, 0, 0));

				int iXOffset = 0, iYOffset = 0;

				// Offsets are in the rotated frame, since DrawImage runs after RotateTransform.
				// For the example above at +10 degrees: X = 2000 * 0.9848 * 0.1736 = 342 and Y =
				// 2000 * (0.9698 - 1), which truncates to -60.
				if (m_dbDeskewAngle > 0)
				{
					iXOffset = (int)(iBmpHeight * Math.Cos(theta) * Math.Sin(theta));
					iYOffset = (int)(iBmpHeight * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}
				else
				{
					iYOffset = (int)(iBmpWidth * Math.Sin(theta) * Math.Cos(theta));
					iXOffset = (int)(iBmpWidth * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}
				try
				{
					// Order matters: the fill is drawn before the transform so it covers the whole
					// canvas, and the rotation must be set before drawing the image.
					g.FillRectangle(sldBrush, 0, 0, w, h);
					g.RotateTransform((float)m_dbDeskewAngle);
					g.DrawImage(bmp, iXOffset, iYOffset);
				}
				finally
				{ g.Dispose(); sldBrush.Dispose(); }

				// A 1bpp source is converted back to 1bpp from the 24bpp canvas; other formats are
				// returned as 24bpp.
				if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
				{
					Bitmap bmp1bpp = dstBmp.Clone(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height), bmp.PixelFormat);
					dstBmp.Dispose();
					bmp.Dispose();
					return bmp1bpp;
				}
				else
				{
					// The input is disposed on success, so the caller owns only the returned
					// bitmap.
					bmp.Dispose();
					return dstBmp;
				}
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex.ToString()); return bmp; }
		}

		/// <summary>
		/// Same rotation and sizing as DoSkew, but the canvas around the rotated page is filled
		/// with the colour below instead of black.
		/// </summary>
		public Bitmap DoSkewWithWhiteBackGround(Bitmap bmp)
		{
			try
			{
				if ((m_dbDeskewAngle > 15) || (m_dbDeskewAngle < -15) || (m_dbDeskewAngle == 0))
				{
					return bmp;
				}

				int iBmpWidth = bmp.Width; int iBmpHeight = bmp.Height;
				Double theta;

				if (m_dbDeskewAngle > 0)
				{ theta = m_dbDeskewAngle * Math.PI / 180.0; }
				else
				{ theta = (-1.0 * m_dbDeskewAngle) * Math.PI / 180.0; }

				int w = (int)((double)iBmpWidth * Math.Cos(theta) + (double)iBmpHeight * Math.Sin(theta));
				int h = (int)((double)iBmpWidth * Math.Sin(theta) + (double)iBmpHeight * Math.Cos(theta));

				Bitmap dstBmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
				dstBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

				Graphics g = Graphics.FromImage(dstBmp);
				SolidBrush sldBrush;
				// Both branches use the same fill colour (183, 198, 203), so the margin colour
				// does not depend on the source pixel format.
				if (bmp.PixelFormat != PixelFormat.Format24bppRgb)
				{
					sldBrush = new SolidBrush(Color.FromArgb(183, 198, 203));
				}
				else
				{
					// 최종 PDF에서 돌아간 Flat데이터의 여백 색상 변경
					sldBrush = new SolidBrush(Color.FromArgb(183, 198, 203));
				}

				int iXOffset = 0, iYOffset = 0;

				if (m_dbDeskewAngle > 0)
				{
					iXOffset = (int)(iBmpHeight * Math.Cos(theta) * Math.Sin(theta));
					iYOffset = (int)(iBmpHeight * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}
				else
				{
					iYOffset = (int)(iBmpWidth * Math.Sin(theta) * Math.Cos(theta));
					iXOffset = (int)(iBmpWidth * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}

				try
				{
					g.FillRectangle(sldBrush, 0, 0, w, h);
					g.RotateTransform((float)m_dbDeskewAngle);
					g.DrawImage(bmp, iXOffset, iYOffset);
				}
				finally
				{ g.Dispose(); sldBrush.Dispose(); }

				if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
				{
					Bitmap bmp1bpp = dstBmp.Clone(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height), bmp.PixelFormat);
					dstBmp.Dispose();
					bmp.Dispose();
					return bmp1bpp;
				}
				else
				{
					bmp.Dispose();
					return dstBmp;
				}
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex.ToString()); return bmp; }
		}

		/// <summary>
		/// Same rotation as DoSkew with a black canvas, but it accepts angles up to 30 degrees
		/// either way and reports out-of-memory to the user.
		/// </summary>
		public Bitmap DoSkewForFlatbed(Bitmap bmp)
		{
			try
			{
				// Widens the accepted range to plus or minus 30 degrees; an angle of 0 still
				// returns the input untouched.
				if ((m_dbDeskewAngle > 30) || (m_dbDeskewAngle < -30) || (m_dbDeskewAngle == 0))
				{
					return bmp;
				}

				int iBmpWidth = bmp.Width; int iBmpHeight = bmp.Height;
				Double theta;

				if (m_dbDeskewAngle > 0)
				{ theta = m_dbDeskewAngle * Math.PI / 180.0; }
				else
				{ theta = (-1.0 * m_dbDeskewAngle) * Math.PI / 180.0; }

				int w = (int)((double)iBmpWidth * Math.Cos(theta) + (double)iBmpHeight * Math.Sin(theta));
				int h = (int)((double)iBmpWidth * Math.Sin(theta) + (double)iBmpHeight * Math.Cos(theta));

				Bitmap dstBmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
				dstBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

				Graphics g = Graphics.FromImage(dstBmp);
				SolidBrush sldBrush = new SolidBrush(Color.FromArgb(0, 0, 0));

				int iXOffset = 0, iYOffset = 0;

				if (m_dbDeskewAngle > 0)
				{
					iXOffset = (int)(iBmpHeight * Math.Cos(theta) * Math.Sin(theta));
					iYOffset = (int)(iBmpHeight * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}
				else
				{
					iYOffset = (int)(iBmpWidth * Math.Sin(theta) * Math.Cos(theta));
					iXOffset = (int)(iBmpWidth * (Math.Cos(theta) * Math.Cos(theta) - 1));
				}
				try
				{
					g.FillRectangle(sldBrush, 0, 0, w, h);
					g.RotateTransform((float)m_dbDeskewAngle);
					g.DrawImage(bmp, iXOffset, iYOffset);
				}
				finally
				{ g.Dispose(); sldBrush.Dispose(); }

				if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
				{
					Bitmap bmp1bpp = dstBmp.Clone(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height), bmp.PixelFormat);
					dstBmp.Dispose();
					bmp.Dispose();
					return bmp1bpp;
				}
				else
				{
					bmp.Dispose();
					return dstBmp;
				}
			}
			catch (OutOfMemoryException ex)
			{
				// Besides logging, an out-of-memory failure shows a message box to the user, and
				// the input comes back unrotated.
				Debug.WriteLine(ex.Message);
				MessageBox.Show(ex.Message);

				return bmp;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				return bmp;
			}
		}

		/// <summary>
		/// Finds where dark border pixels end along each side of the middle 80% of rows, fits
		/// straight runs along the left and right edges from the top and from the bottom, and
		/// stores the negated angle of the longest run in m_dbDeskewAngle.
		/// </summary>
		public void GetSkewAngleOnBlackBorder(Bitmap bmpOriginal)
		{
			Debug.WriteLine("> Enter GetSkewAngleOnBlackBorder..");

			// Keeps a reference to the caller's bitmap; the scan below reads bmpOriginal directly.
			m_bmpResize = bmpOriginal;
			int iWidth = m_bmpResize.Width;
			int iHeight = m_bmpResize.Height;

			int iEndWidth = iWidth - 1;
			// Only rows from 10% to 90% of the height are scanned: a height of 1000 gives rows
			// 100..900, which is 801 points.
			int iYStart = iHeight / 10;
			int iYEnd = iHeight * 9 / 10;
			int iHalf = iWidth / 2;
			int iPoints = iYEnd - iYStart + 1;

			int[] iLeftPoint = new int[iPoints];
			int[] iRightPoint = new int[iPoints];

			// Defaults mean no border found: 0 on the left and the last column on the right.
			for (int i = 0; i < iPoints; i++)
			{
				iLeftPoint[i] = 0;
				iRightPoint[i] = iWidth - 1;
			}

			int nThreshhold = 50;

			// 이미지 데이터 Lock
			BitmapData inputData = bmpOriginal.LockBits(
				new Rectangle(0, 0, bmpOriginal.Width, bmpOriginal.Height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format24bppRgb
			);

			unsafe
			{
				IntPtr pCurrent = inputData.Scan0; // pointer to first pixel
				byte* pdata = (byte*)pCurrent.ToPointer(); // data is a pointer to the first pixel inside input image

				// A pixel counts as dark only when all three channels are below 50; coordinates
				// index the 24bpp locked data through the stride.
				Func<int, int, bool> IsDark = delegate(int x0, int y0)
				{
					// 명암 낮음
					if (
						   (pdata[(x0 * 3) + (y0 * inputData.Stride)] < nThreshhold)
						&& (pdata[(x0 * 3) + 1 + (y0 * inputData.Stride)] < nThreshhold)
						&& (pdata[(x0 * 3) + 2 + (y0 * inputData.Stride)] < nThreshhold)
						)
						return true;
					else
					{
						return false;
					}
				};

				for (int j = iYStart; j <= iYEnd; j++)
				{ // detect left
					// A row gets a left point only if column 0 is dark; the point is the first
					// bright column after a dark pixel followed by two bright ones, and it stays 0
					// when no such column is found.
					for (int i = 0; i < iHalf; i++)
					{
						if (IsDark(i, j))
						{
							if ((IsDark(i + 1, j) == false)
							 && (IsDark(i + 2, j) == false))
							{
								iLeftPoint[j - iYStart] = i + 1;
								break;
							}

							// If dark pixels reach the middle column, the point is set to iHalf.
							if (i == iHalf - 1)
							{
								iLeftPoint[j - iYStart] = i + 1;
							}
						}
						else
						{
							// A bright first column means this row has no left border and keeps 0.
							if (i == 0)
							{
								iLeftPoint[j - iYStart] = 0;
								break;
							}
						}
					}
				}

				for (int j = iYStart; j <= iYEnd; j++)
				{ // detect right
					// Mirror of the left scan from the last column inward; iWidth - 1 means no
					// right border in this row.
					for (int i = iWidth - 1; i > iHalf; i--)
					{
						if (IsDark(i, j))
						{
							if ((IsDark(i - 1, j) == false)
							 && (IsDark(i - 2, j) == false))
							{
								iRightPoint[j - iYStart] = i - 1;
								break;
							}

							if (i == iHalf + 1)
							{
								iRightPoint[j - iYStart] = i - 1;
							}
						}
						else
						{
							if (i == iWidth - 1)
							{
								iRightPoint[j - iYStart] = iWidth - 1;
								break;
							}
						}
					}
				}
			}

			bmpOriginal.UnlockBits(inputData);

			//-----------------------------------------------------------------
			// AutoDeskew Algorithm
			//-----------------------------------------------------------------
			int iMin = 0;
			int iMax = iPoints - 1;
			// Neighbouring rows whose edge points differ by more than 2 columns end a straight
			// run.
			int iGap = 2;

			double[] dbAngleMatrix = new double[4];
			int[] iAngleMatrixPoints = new int[4];

			bool bRising = false;
			bool bVanishing = false;

			// Left deskew angle
			iMin = 0;
			iMax = iPoints - 1;
			// The run starts at the first row with a border; if no row has one, iMin ends at the
			// last row.
			for (int i = 0; i < iPoints; i++)
			{
				iMin = i;
				if (iLeftPoint[i] != 0) break;
			}

			// The run grows downward until a jump over iGap, a step of more than 1 against the
			// latched direction, or a row with no border.
			for (int i = iMin + 1; i < iPoints; i++)
			{
				if (
					((iLeftPoint[i] - iLeftPoint[i - 1]) > iGap)
					|| ((iLeftPoint[i - 1] - iLeftPoint[i]) > iGap)
					|| ((iLeftPoint[i] > (iLeftPoint[i - 1] + 1)) && (bVanishing != false))
					|| ((iLeftPoint[i] < (iLeftPoint[i - 1] - 1)) && (bRising != false))
					|| (iLeftPoint[i] == 0)
					)
				{
					iMax = i - 1;
					break;
				}
				else
				{
					iMax = i;

					// Once the run passes the middle row, its direction is latched: bVanishing if
					// the edge has moved left since iMin, bRising if it has moved right.
					if (iMax > (iPoints / 2))
					{
						if (iLeftPoint[iMin] > iLeftPoint[iMax])
							bVanishing = true;
						else if (iLeftPoint[iMin] < iLeftPoint[iMax])
							bRising = true;
					}
				}
			}

			// Angle in degrees from the edge drift over the run length. Example: a point of 40 at
			// row 0 and 31 at row 500 gives atan(9/500), about 1.03 degrees; the run count is 501.
			if (iMin != iMax)
			{ dbAngleMatrix[0] = (Math.Atan((double)((double)(iLeftPoint[iMin] - iLeftPoint[iMax]) / (double)(iMax - iMin))) * 180) / Math.PI; }
			else
			{ dbAngleMatrix[0] = 0.0; }
			iAngleMatrixPoints[0] = (iMax - iMin) + 1;

			Debug.WriteLine("dbAngleMatrix[0], Min = " + iMin + ", Max = " + iMax);

			// Left bottom deskew angle
			bRising = false;
			bVanishing = false;
			iMin = iPoints - 1;
			iMax = 0;
			// Same fit started from the bottom row and grown upward; here iMax is the upper row,
			// so the formula keeps the same sign as the top-down fit.
			for (int i = iPoints; i > 0; i--)
			{
				iMin = i - 1;
				if (iLeftPoint[i - 1] != 0) break;
			}

			for (int i = iMin; i > 0; i--)
			{
				if (
					((iLeftPoint[i - 1] - iLeftPoint[i]) > iGap)
					|| ((iLeftPoint[i] - iLeftPoint[i - 1]) > iGap)
					|| ((iLeftPoint[i] > (iLeftPoint[i - 1] + 1)) && (bVanishing != false))
					|| ((iLeftPoint[i] < (iLeftPoint[i - 1] - 1)) && (bRising != false))
					|| (iLeftPoint[i - 1] == 0)
					)
				{
					iMax = i;
					break;
				}
				else
				{
					iMax = i - 1;

					if (iMax < (iPoints / 2))
					{
						if (iLeftPoint[iMin] > iLeftPoint[iMax])
							bRising = true;
						else if (iLeftPoint[iMin] < iLeftPoint[iMax])
							bVanishing = true;
					}
				}
			}

			if (iMin != iMax)
			{ dbAngleMatrix[1] = (Math.Atan((double)((double)(iLeftPoint[iMax] - iLeftPoint[iMin]) / (double)(iMin - iMax))) * 180) / Math.PI; }
			else
			{ dbAngleMatrix[1] = 0.0; }
			iAngleMatrixPoints[1] = (iMin - iMax) + 1;

			Debug.WriteLine("dbAngleMatrix[1], Min = " + iMin + ", Max = " + iMax);

			// Right deskew angle
			bRising = false;
			bVanishing = false;
			iMin = 0;
			iMax = iPoints - 1;
			// The right-edge fits repeat the left ones, with iEndWidth instead of 0 meaning no
			// border in that row.
			for (int i = 0; i < iPoints; i++)
			{
				iMin = i;
				if (iRightPoint[i] != iEndWidth) break;
			}

			for (int i = iMin + 1; i < iPoints; i++)
			{
				if (
						((iRightPoint[i - 1] - iRightPoint[i]) > iGap)
						|| ((iRightPoint[i] - iRightPoint[i - 1]) > iGap)
						|| ((iRightPoint[i] > (iRightPoint[i - 1] + 1)) && (bVanishing != false))
						|| ((iRightPoint[i] < (iRightPoint[i - 1] - 1)) && (bRising != false))
						|| (iRightPoint[i] == iEndWidth)
					)
				{
					iMax = i - 1;
					break;
				}
				else
				{
					iMax = i;

					if (iMax > (iPoints / 2))
					{
						if (iRightPoint[iMin] > iRightPoint[iMax])
							bVanishing = true;
						else if (iRightPoint[iMin] < iRightPoint[iMax])
							bRising = true;
					}
				}
			}

			if (iMin != iMax)
			{ dbAngleMatrix[2] = (Math.Atan((double)((double)(iRightPoint[iMin] - iRightPoint[iMax]) / (double)(iMax - iMin))) * 180) / Math.PI; }
			else
			{ dbAngleMatrix[2] = 0.0; }
			iAngleMatrixPoints[2] = (iMax - iMin) + 1;

			Debug.WriteLine("dbAngleMatrix[2], Min = " + iMin + ", Max = " + iMax);

			// Right bottom deskew angle
			bRising = false;
			bVanishing = false;
			iMin = iPoints - 1;
			iMax = 0;
			for (int i = iPoints; i > 0; i--)
			{
				iMin = i - 1;
				if (iRightPoint[i - 1] != iEndWidth) break;
			}

			for (int i = iMin; i > 0; i--)
			{
				if (
					((iRightPoint[i - 1] - iRightPoint[i]) > iGap)
					|| ((iRightPoint[i] - iRightPoint[i - 1]) > iGap)
					|| ((iRightPoint[i] > (iRightPoint[i - 1] + 1)) && (bVanishing != false))
					|| ((iRightPoint[i] < (iRightPoint[i - 1] - 1)) && (bRising != false))
					|| (iRightPoint[i - 1] == iEndWidth)
					)
				{
					iMax = i;
					break;
				}
				else
				{
					iMax = i - 1;

					if (iMax < (iPoints / 2))
					{
						if (iRightPoint[iMin] > iRightPoint[iMax])
							bRising = true;
						else if (iRightPoint[iMin] < iRightPoint[iMax])
							bVanishing = true;
					}
				}
			}

			if (iMin != iMax)
			{ dbAngleMatrix[3] = (Math.Atan((double)((double)(iRightPoint[iMax] - iRightPoint[iMin]) / (double)(iMin - iMax))) * 180) / Math.PI; }
			else
			{ dbAngleMatrix[3] = 0.0; }
			iAngleMatrixPoints[3] = (iMin - iMax) + 1;

			Debug.WriteLine("dbAngleMatrix[3], Min = " + iMin + ", Max = " + iMax);

			//-----------------------------------------------------------------
			// Get deskew angle
			//-----------------------------------------------------------------
			Debug.WriteLine("");
			Debug.WriteLine("Left,  Up     angle = " + dbAngleMatrix[0].ToString("#0.##") + ", " + iAngleMatrixPoints[0]);
			Debug.WriteLine("Left,  Bottom angle = " + dbAngleMatrix[1].ToString("#0.##") + ", " + iAngleMatrixPoints[1]);
			Debug.WriteLine("Right, Up     angle = " + dbAngleMatrix[2].ToString("#0.##") + ", " + iAngleMatrixPoints[2]);
			Debug.WriteLine("Right, Bottom angle = " + dbAngleMatrix[3].ToString("#0.##") + ", " + iAngleMatrixPoints[3]);

			int iAngleIndex = 0;
			int iAngleMaxPoints = 0;
			// Picks the fit covering the most rows; ties keep the lower index, so top fits win
			// over bottom fits and left over right.
			for (int i = 0; i < 4; i++)
			{
				if (iAngleMatrixPoints[i] > iAngleMaxPoints)
				{
					iAngleIndex = i;
					iAngleMaxPoints = iAngleMatrixPoints[i];
				}
			}

			// Exceptional processing
			if ((iAngleMatrixPoints[0] == iPoints)
				&& (iAngleMatrixPoints[1] == iPoints)
				&& (iAngleMatrixPoints[2] == iPoints)
				&& (iAngleMatrixPoints[3] == iPoints))
			{
				// When all four runs span every row, the top-left and top-right fits are compared
				// and the one with the smaller absolute angle is used; equal values choose left.
				if (Math.Abs(dbAngleMatrix[0]) > Math.Abs(dbAngleMatrix[2]))
				{
					iAngleIndex = 2;
				}
				else
				{
					iAngleIndex = 0;
				}
			}

			// The angle is negated for rotation, and anything beyond 15 degrees either way is
			// reset to 0 so the DoSkew methods leave the page unrotated.
			m_dbDeskewAngle = 0.0 - dbAngleMatrix[iAngleIndex];
			if ((m_dbDeskewAngle > 15) || (m_dbDeskewAngle < -15))
			{
				m_dbDeskewAngle = 0.0;
			}

			Debug.WriteLine("Get Skew Angle Final = " + m_dbDeskewAngle.ToString("#0.##"));
		}
	}
}
