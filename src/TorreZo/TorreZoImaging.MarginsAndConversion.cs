/*
 * Provides blank-page detection, detection and removal of a uniformly coloured margin, and
 * conversions of an image to other pixel layouts: copy to a format, paletted, single colour
 * channel, 8-bit grayscale and resize, along with license registration wrappers and the
 * constructor's defaults. Most operations call SaveImageState first, which loads imageWidth,
 * imageHeight, the resolutions, the pixel format and optionally the metadata tags into shared
 * fields that later steps read. Conversions build a new image, call RestoreImageState on it to
 * copy the resolution and tags back, and, for the in-place ones, swap it in with ReplaceImage.
 * Results and failures are mostly reported through the shared lastStatus field.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using App.Rendering;

namespace TorreZo
{
	public partial class TorreZoImaging
	{
		/// <summary>
		/// Returns true only when the filter reports a blank ratio of exactly 1, so a ratio of 0.99
		/// gives false; with a zero ImageID the ratio stays 0, lastStatus becomes GenericError and
		/// the result is false.
		/// </summary>
		public bool IsBlank(int ImageID, float Confidence)
		{
			bool functionReturnValue = false;

			ColorPalettes.Matrix3x3xFilter arrFilter = default(ColorPalettes.Matrix3x3xFilter);
			const FilterProcessor.TorreZoFilter Filter = FilterProcessor.TorreZoFilter.fISBLANK;
			double blankPixelsRatio = 0;

			if (ImageID != 0)
			{
				// Refreshes bounds to the whole image only when regionIndex is 1; otherwise the
				// filter uses whatever bounds already hold.
				UpdateBounds(ImageID);
				lastStatus = filterEngine.ApplyFilter(Filter, ImageID, 0, ref bounds, ref arrFilter, 0.0F, 0.0F, 0.0F, (double) (Confidence), 0, 0, ref blankPixelsRatio);
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}
			if (blankPixelsRatio == 1)
			{
				functionReturnValue = true;
			}
			else
			{
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		/// <summary>
		/// Gets the handle to the Desktop window.
		///  I.e. the top-level window that represents the entire screen.
		/// </summary>
		public IntPtr GetDesktopHwnd()
		{
			return KernelApi.GetDesktopWindow();
		}

		/// <summary>
		/// Registers the license number.
		/// </summary>
		public bool SetLicenseNumber(string Key)
		{
			return LicenseChecker.RegisterKey(Key);
		}

		/// <summary>
		/// Registers the license number for upgrade.
		/// </summary>
		public bool SetLicenseNumberUpgrade(string OldKey, string UpgradeKey)
		{
			return LicenseChecker.RegisterUpgradeKey(OldKey, UpgradeKey);
		}

		/// <summary>
		/// Registers the license for the Tesseract OCR.
		/// </summary>
		public bool SetLicenseNumberOCRTesseract(string Key)
		{
			return LicenseChecker.RegisterKey(Key);
		}

		/// <summary>
		/// Returns the percentage (0 to 100) of pixels on one line of argbColors whose RGB matches
		/// color, with alpha ignored. Direction 1 is a row counted from the top, 2 a column from
		/// the left, 3 a row from the bottom and 4 a column from the right; lineIndex is 1-based.
		/// It requires argbColors, imageWidth and imageHeight to be filled beforehand. For any
		/// other direction count stays 0, the result is NaN, and every comparison against it is
		/// false.
		/// </summary>
		private float GetMatchRatio(Color color, byte direction, int lineIndex, int tolerance)
		{
			byte red = color.R;
			byte blue = color.B;
			byte green = color.G;
			int matches = 0;
			int startX = 0;
			int endX = 0;
			int startY = 0;
			int endY = 0;
			int count = 0;

			switch (direction)
			{
				case 1:
					startX = 1;
					endX = imageWidth;
					startY = lineIndex;
					endY = lineIndex;
					count = imageWidth;
					break;
				case 2:
					startX = lineIndex;
					endX = lineIndex;
					startY = 1;
					endY = imageHeight;
					count = imageHeight;
					break;
				case 3:
					startX = 1;
					endX = imageWidth;
					// Example: with imageHeight 200, lineIndex 1 gives row 200, the bottom row,
					// and lineIndex 3 gives row 198.
					startY = imageHeight - lineIndex + 1;
					endY = imageHeight - lineIndex + 1;
					count = imageWidth;
					break;
				case 4:
					startX = imageWidth - lineIndex + 1;
					endX = imageWidth - lineIndex + 1;
					startY = 1;
					endY = imageHeight;
					count = imageHeight;
					break;
			}

			int column = startX;
			int row = startY;
			for (int step = 1, steps = count; step <= steps; step += 1)
			{
				if (direction == 1 || direction == 3)
				{
					column = startX + (step - 1);
					if (column > imageWidth)
					{
						column = imageWidth;
					}
				}
				else
				{
					row = startY + (step - 1);
					if (row > imageHeight)
					{
						row = imageHeight;
					}
				}
				// Converts the 1-based row and column to a flat index. Example: width 100, row 2,
				// column 3 gives 1 * 100 + 2 = 102.
				int pixelIndex = (row - 1) * imageWidth + column - 1;
				if (tolerance == 0)
				{
					if (argbColors[pixelIndex].Blue == blue && argbColors[pixelIndex].Green == green && argbColors[pixelIndex].Red == red)
					{
						matches += 1;
					}
				}
				else
				{
					// Uses the sum of absolute channel differences. Example: pixel (R12, G18, B30)
					// against (R10, G20, B30) gives 2 + 2 + 0 = 4, which matches when tolerance is
					// 4 or more.
					int distance = Math.Abs(argbColors[pixelIndex].Blue - blue) + Math.Abs(argbColors[pixelIndex].Green - green) + Math.Abs(argbColors[pixelIndex].Red - red);
					if (distance <= tolerance)
					{
						matches += 1;
					}
				}
			}

			// Example: 25 matches across a 100-pixel row gives 25.0.
			return (float) ((double) matches / count * 100);
		}

		/// <summary>
		/// Removes a uniform and a constant colored margin.
		/// </summary>
		private bool RemoveUniformMargin(int imageId, float threshold, Color marginColor, int startOffset, int tolerance, bool fillWithWhite, bool detectOnly, ref int left, ref int top, ref int width, ref int height)
		{
			// Finds how many lines on each side match marginColor by at least threshold percent.
			// It then crops them away, paints them white, or, when detectOnly is set, reports the
			// remaining rectangle through the ref outputs. The ref outputs are written only in
			// detectOnly mode. A failure sets lastStatus and returns false.
			bool functionReturnValue = false;

			int bitdepth;
			bitdepth = GetBitDepth(imageId);

			// Must run before the lock rectangle and the scan, because it loads the imageWidth and
			// imageHeight that both depend on.
			SaveImageState(imageId);

			lastStatus = TorreZoStatus.OK;

			if (bitdepth == 1)
			{
				// One-bit images have only two colours, so matching is forced to be exact.
				tolerance = 0;
			}

			ColorPalettes.RECT lockRect;
			lockRect.Top = 0;
			lockRect.Bottom = imageHeight;
			lockRect.LeftRect = 0;
			lockRect.RightRect = imageWidth;

			ColorPalettes.BitmapData lockData = default(ColorPalettes.BitmapData);
			lockData.stride = FrameCacheModule.GetAlignedStride(imageWidth, 32);
			try
			{
				argbColors = new ColorPalettes.ColorARGB[imageWidth * imageHeight + 1];
			}
			catch (System.Exception ex)
			{
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				// If the buffer cannot be allocated, lastStatus becomes OutOfMemory, everything
				// below is skipped and the method returns false.
				lastStatus = TorreZoStatus.OutOfMemory;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}

			if (lastStatus == TorreZoStatus.OK)
			{
				lockData.scan0 = ArrayUtils.GetAddress(argbColors);
				// The lock targets argbColors through scan0. The scan below reads only argbColors
				// after UnlockBits, so it depends on this lock having filled the array.
				lastStatus = FrameCacheModule.LockBits(imageId, ref lockRect, 5, PixelFormat.Format32bppPArgb, ref lockData);

				if (lastStatus == TorreZoStatus.OK)
				{
					FrameCacheModule.UnlockBits(imageId, ref lockData);

					bool foundTop = false;
					bool foundBottom = false;
					bool foundLeft = false;
					bool foundRight = false;

					// top
					int marginTop = startOffset;
					// Each side grows one line at a time while the next line inward still meets
					// threshold, and it never reaches the last line of the image. Example:
					// startOffset 0, threshold 95, rows 1 to 3 at 98% and row 4 at 60% gives
					// marginTop 3. A nonzero startOffset skips that many edge lines before
					// testing.
					while (GetMatchRatio(marginColor, 1, marginTop + 1, tolerance) >= threshold && marginTop + 1 < imageHeight)
					{
						marginTop = marginTop + 1;
						foundTop = true;
					}

					// bottom
					int marginBottom = startOffset;
					while (GetMatchRatio(marginColor, 3, marginBottom + 1, tolerance) >= threshold && marginBottom + 1 < imageHeight)
					{
						marginBottom = marginBottom + 1;
						foundBottom = true;
					}

					// left
					int marginLeft = startOffset;
					while (GetMatchRatio(marginColor, 2, marginLeft + 1, tolerance) >= threshold && marginLeft + 1 < imageWidth)
					{
						marginLeft = marginLeft + 1;
						foundLeft = true;
					}

					// right
					int marginRight = startOffset;
					while (GetMatchRatio(marginColor, 4, marginRight + 1, tolerance) >= threshold && marginRight + 1 < imageWidth)
					{
						marginRight = marginRight + 1;
						foundRight = true;
					}

					// Drops the pixel copy once the scan is finished; the shared field is not
					// needed by the crop or fill steps.
					argbColors = null;

					functionReturnValue = foundTop || foundLeft || foundRight || foundBottom;
					// A side with no matching line falls back to 0, so startOffset is not applied
					// to that side.
					if (!foundTop)
					{
						marginTop = 0;
					}

					if (!foundLeft)
					{
						marginLeft = 0;
					}

					if (!foundRight)
					{
						marginRight = 0;
					}

					if (!foundBottom)
					{
						marginBottom = 0;
					}

					if (functionReturnValue)
					{
						if (!detectOnly)
						{
							if (!fillWithWhite)
							{
								// Crops only when a positive area remains. Example: width 100,
								// marginLeft 10, marginRight 15 gives a crop width of 75.
								if (((marginLeft < imageWidth - 1) && (marginTop < imageHeight - 1)) && ((marginLeft + marginRight < imageWidth) && (marginTop + marginBottom < imageHeight)))
								{
									Crop(imageId, marginLeft, marginTop, imageWidth - marginLeft - marginRight, imageHeight - marginTop - marginBottom);
								}
							}
							else
							{
								// Fill mode keeps the image size and paints each found margin
								// strip white instead of cropping.
								if (marginLeft > 0)
								{
									DrawFilledRectangle(imageId, 0, 0, marginLeft, imageHeight, Color.White, false);
								}
								if (marginTop > 0)
								{
									DrawFilledRectangle(imageId, 0, 0, imageWidth, marginTop, Color.White, false);
								}
								if (marginRight > 0)
								{
									DrawFilledRectangle(imageId, imageWidth - marginRight, 0, marginRight, imageHeight, Color.White, false);
								}
								if (marginBottom > 0)
								{
									DrawFilledRectangle(imageId, 0, imageHeight - marginBottom, imageWidth, marginBottom, Color.White, false);
								}
								// A one-bit source is converted back to one bit after the white
								// fill.
								if (bitdepth == 1)
								{
									ConvertTo1BppFast(imageId);
								}
							}
						}
						else
						{
							// Detect-only mode leaves the image untouched and reports the inner
							// rectangle. Example: height 200, top 5, bottom 7 gives height 188.
							left = marginLeft;
							top = marginTop;
							width = imageWidth - marginLeft - marginRight;
							height = imageHeight - marginTop - marginBottom;
						}
					}
					else
					{
						if (detectOnly)
						{
							// When nothing matched in detect-only mode, the whole image is
							// reported.
							left = 0;
							top = 0;
							width = imageWidth;
							height = imageHeight;
						}
					}
				}
			}
			return functionReturnValue;
		}

		private void SaveImageState(int imageId)
		{
			// Writes the snapshot into shared fields that RemoveUniformMargin, CopyToPixelFormat,
			// ConvertToGrayscale and the RestoreImageState calls read, so each of those depends on
			// this running for the current image first.
			FrameCacheModule.SelectImage(imageId);
			FrameCacheModule.GetWidth(imageId, ref imageWidth);
			FrameCacheModule.GetHeight(imageId, ref imageHeight);
			FrameCacheModule.GetVerticalResolution(imageId, ref savedVerticalResolution);
			// RestoreImageState reads the saved resolutions back.
			FrameCacheModule.GetHorizontalResolution(imageId, ref savedHorizontalResolution);
			pixelFormat = FrameCacheModule.GetPixelFormat(imageId);

			// Tags are snapshotted only when preserveTags is set. Tag numbering is 1-based while
			// savedTags is 0-based.
			if (preserveTags)
			{
				FrameCacheModule.GetMetadataCount(imageId, ref savedTagCount);
				if (savedTagCount > 0)
				{
					savedTags = new ColorFilter[savedTagCount];
					for (int index = 0; index <= savedTagCount - 1; index += 1)
					{
						// Passes index + 1 because the metadata items are numbered from 1.
						savedTags[index] = FrameCacheModule.GetMetadataItem(imageId, index + 1, savedTagCount);
					}
				}
			}
		}

		private void RestoreImageState(int imageId, [Optional, DefaultParameterValue(false)] ref bool skipIccProfile)
		{
			// Writes the latest SaveImageState snapshot onto imageId, which is usually a newly
			// created image rather than the one that was snapshotted.
			byte[] charArray = new byte[1];

			float vres = 0;
			FrameCacheModule.GetVerticalResolution(imageId, ref vres);
			float hres = 0;
			FrameCacheModule.GetHorizontalResolution(imageId, ref hres);
			// Resolution is written only when it differs from the snapshot taken by
			// SaveImageState.
			if (!(savedHorizontalResolution == hres) || !(savedVerticalResolution == vres))
			{
				FrameCacheModule.SetResolution(imageId, savedHorizontalResolution, savedVerticalResolution, true);
			}

			if (preserveTags && savedTagCount > 0)
			{
				try
				{
					for (int index = 0, last = savedTagCount - 1; index <= last; index += 1)
					{
						// 34675 is the TIFF tag number for an embedded ICC profile; it is left out
						// only when skipIccProfile is true.
						if (!(skipIccProfile && savedTags[index].TagId == 34675))
						{
							savedTags[index].GetData(ref charArray);
							FrameCacheModule.SetTag(imageId, (Tags) savedTags[index].TagId, savedTags[index].TagType, ref charArray, false);
						}
					}
				}
				catch (System.Exception ex)
				{
					// An exception while writing a tag is swallowed, and any tags after the
					// failing one are not written.
					Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
					Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}
				// Clears the tag snapshot, so a second restore without a new SaveImageState writes
				// no tags; the saved resolutions are kept and are still applied.
				savedTags = null;
				charArray = null;
				savedTagCount = 0;
			}
		}

		private void UpdateBounds(int imageId)
		{
			// Only when regionIndex is 1 are the bounds reset to the full image; other values
			// leave the bounds as they are.
			if (regionIndex == 1)
			{
				bounds.Top = 0;
				bounds.Bottom = GetHeight(imageId);
				bounds.LeftRect = 0;
				bounds.RightRect = GetWidth(imageId);
			}
		}

		private int CopyToPixelFormat(int imageId, ref int destImgId, PixelFormat PixelFormat)
		{
			byte[] bdbuf = new byte[1];

			// Copies the source pixels as ARGB bytes into a new image of the requested PixelFormat
			// at the same size. It uses the dimensions loaded by SaveImageState and returns
			// lastStatus as an int.
			SaveImageState(imageId);

			ColorPalettes.RECT lockBitsRect;
			lockBitsRect.Top = 0;
			lockBitsRect.Bottom = imageHeight;
			lockBitsRect.LeftRect = 0;
			lockBitsRect.RightRect = imageWidth;

			bool read = true;
			// With read true the bytes go from the image into bdbuf; the same buffer is then
			// written into the new image after read is switched to false.
			lastStatus = filterEngine.GetArgbBytes(imageId, ref bdbuf, ref lockBitsRect, ref read);
			IntPtr maskImageID = IntPtr.Zero;

			if (lastStatus == TorreZoStatus.OK)
			{
				lastStatus = FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, PixelFormat, maskImageID, ref destImgId, false);
				if (lastStatus == TorreZoStatus.OK)
				{
					read = false;
					lastStatus = filterEngine.GetArgbBytes(destImgId, ref bdbuf, ref lockBitsRect, ref read);
					if (lastStatus == TorreZoStatus.OK)
					{
						bool skipIccProfile = false;
						RestoreImageState(destImgId, ref skipIccProfile);
					}
					else
					{
						// If writing the pixels fails, the new image is released and
						// RestoreImageState is not run.
						FrameCacheModule.ReleaseImage(destImgId);
					}
				}
			}
			bdbuf = null;

			return (int) lastStatus;
		}

		private TorreZoStatus ConvertToPalettedImage(int imageId, ref int colorCount, bool hasTransparency, Color backCol)
		{
			ColorPalettes.ColorPalette srcImgPal;
			srcImgPal = default(ColorPalettes.ColorPalette);

			int destImgId = 0;

			bool skipIccProfile;

			if (!(imageId == 0))
			{
				SaveImageState(imageId);

				// colorCount is passed by reference to the conversion. On success the snapshot is
				// restored onto the paletted copy before it replaces the source.
				lastStatus = FrameCacheModule.ConvertToPaletted(imageId, ref destImgId, ref colorCount, ref srcImgPal, hasTransparency, backCol, false);

				if (lastStatus == TorreZoStatus.OK)
				{
					skipIccProfile = false;
					RestoreImageState(destImgId, ref skipIccProfile);
					imageId = FrameCacheModule.ReplaceImage(imageId, destImgId);
				}
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}

			return lastStatus;
		}

		private int ExtractColorChannel(int imageId, ColorChannelFlag channel)
		{
			// Produces a new image holding the single colour channel selected by channel and
			// returns its id, or 0 on failure; lastStatus carries the status. It reads its own
			// size and resolution rather than using SaveImageState.
			string iccFilePath = "";
			int width = 0, height = 0;
			PixelFormat format = PixelFormat.Undefined;
			float hres = 0, vres = 0;
			int iccMemoryProfile = 0;
			IntPtr scan0 = IntPtr.Zero;
			int destImageId = 0;
			int bmpDest = 0;

			if (imageId != 0)
			{
				FrameCacheModule.GetWidth(imageId, ref width);
				FrameCacheModule.GetHeight(imageId, ref height);
				FrameCacheModule.GetPixelFormat(imageId, ref format);
				FrameCacheModule.GetHorizontalResolution(imageId, ref hres);
				FrameCacheModule.GetVerticalResolution(imageId, ref vres);

				lastStatus = FrameCacheModule.CreateImageAttributes(ref iccMemoryProfile);

				if (lastStatus == TorreZoStatus.OK)
				{
					// When the source has an ICC profile, it is exported to a temporary file and
					// attached to the output channel. If the export fails, lastStatus stays OK and
					// extraction goes on without a profile.
					if (ICCImageHasProfile(imageId))
					{
						iccFilePath = ArrayUtils.GetTempFilePath();
						if (ICCExportToFile(imageId, iccFilePath) == TorreZoStatus.OK)
						{
							lastStatus = FrameCacheModule.SetOutputChannelColorProfile(iccMemoryProfile, 0, 1, iccFilePath);
						}
					}

					if (lastStatus == TorreZoStatus.OK)
					{
						FrameCacheModule.SetOutputChannel(iccMemoryProfile, 0, 1, (int) channel);
						lastStatus = FrameCacheModule.CreateImage(width, height, 0, format, scan0, ref destImageId, false);
						if (lastStatus == TorreZoStatus.OK)
						{
							lastStatus = FrameCacheModule.GetGraphicsFromImage(destImageId, ref bmpDest, format, false);
							if (lastStatus == TorreZoStatus.OK)
							{
								FrameCacheModule.SetDefaultQuality(bmpDest);
								lastStatus = FrameCacheModule.DrawImageRectRect(bmpDest, imageId, 0, 0, width, height, 0, 0, width, height, 2, iccMemoryProfile);
								FrameCacheModule.DeleteGraphics(bmpDest);
								// The original resolution is copied onto the result after drawing.
								FrameCacheModule.SetResolution(destImageId, hres, vres, true);
							}
							else
							{
								FrameCacheModule.ReleaseImage(destImageId);
								destImageId = 0;
							}
						}
						FrameCacheModule.DisposeImageAttributes(iccMemoryProfile);
						// The temporary profile file is deleted only when a path was made and the
						// file can be found; a failed delete is ignored.
						if (!(Strings.Len(iccFilePath) <= 0) && !(Microsoft.VisualBasic.CompilerServices.Operators.CompareString(ArrayUtils.FindFile(iccFilePath), "", false) == 0))
						{
							try
							{
								File.Delete(iccFilePath);
							}
							catch (System.Exception ex)
							{
								Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						}
					}
				}
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}

			return destImageId;
		}

		private TorreZoStatus ConvertToGrayscale(int imageId, int mode)
		{
			ColorPalettes.ColorARGB[] argbBuffer = new ColorPalettes.ColorARGB[1];
			byte[] grayBuffer = new byte[1];

			ColorPalettes.ColorPalette grayPalette;
			grayPalette = default(ColorPalettes.ColorPalette);
			// Holds a lookup for every possible R + G + B sum from 0 to 765, each holding the sum
			// divided by 3 and rounded. Example: a sum of 350 gives 117.
			byte[] averageTable = new byte[766];
			int index = 0;
			do
			{
				averageTable[index] = (byte) Math.Round(index / 3d);
				index += 1;
			}
			while (index <= 765);

			ColorPalettes.RECT lockBitsRectangle;

			Color rgb;

			ColorPalettes.BitmapData lockBitsBitmap;

			lockBitsBitmap = default(ColorPalettes.BitmapData);

			IntPtr scan0 = IntPtr.Zero;
			int destImageId = 0;
			ColorPalettes.BitmapData tempLockBitsBitmap = default(ColorPalettes.BitmapData);

			int padding, paddedWidth, bufferSize, sourceIndex;

			bool skipIccProfile;

			if (imageId != 0)
			{
				SaveImageState(imageId);

				lockBitsRectangle.Top = 0;
				lockBitsRectangle.Bottom = imageHeight;
				lockBitsRectangle.LeftRect = 0;
				lockBitsRectangle.RightRect = imageWidth;

				grayPalette.Initialize();
				grayPalette.flags |= PaletteFlags.GrayScale;
				grayPalette.Count = 256;
				index = 0;
				do
				{
					int[] argb = grayPalette.Entries;
					int entry = index;
					// Entry i is opaque gray (i, i, i), so each computed byte is both the palette
					// index and the gray level.
					rgb = ARGB((byte) 255, (byte) index, (byte) index, (byte) index);
					argb[entry] = rgb.ToArgb();
					index = index + 1;
				}
				while (index <= 255);

				lastStatus = ArrayUtils.AllocateArgbBuffer(ref argbBuffer, imageHeight * imageWidth);
				if (lastStatus == TorreZoStatus.OK)
				{
					lockBitsBitmap.Height = imageHeight;
					lockBitsBitmap.Width = imageWidth;
					lockBitsBitmap.stride = FrameCacheModule.GetAlignedStride(imageWidth, 32);
					lockBitsBitmap.PixelFormat = PixelFormat.Format32bppPArgb;
					lockBitsBitmap.scan0 = ArrayUtils.GetAddress(argbBuffer);

					lastStatus = FrameCacheModule.LockBits(imageId, ref lockBitsRectangle, 5, PixelFormat.Format32bppPArgb, ref lockBitsBitmap);
					if (lastStatus == TorreZoStatus.OK)
					{
						lastStatus = FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, PixelFormat.Format8bppIndexed, scan0, ref destImageId, false);
						if (lastStatus == TorreZoStatus.OK)
						{
							FrameCacheModule.SetImagePalette(destImageId, ref grayPalette);
						}
						if (lastStatus == TorreZoStatus.OK)
						{
							// padding is the number of bytes needed to round each 8-bit row up to
							// a multiple of 4. Example: width 10 gives ceil(2.5) * 4 - 10 = 2, so
							// paddedWidth is 12.
							padding = (int) Math.Round(-Conversion.Int(-(imageWidth / 4d)) * 4d - imageWidth);
							paddedWidth = imageWidth + padding;
							tempLockBitsBitmap.Height = imageHeight;
							tempLockBitsBitmap.Width = imageWidth;
							tempLockBitsBitmap.stride = FrameCacheModule.GetAlignedStride(imageWidth, 8);
							bufferSize = paddedWidth * imageHeight;
							lastStatus = ArrayUtils.AllocateByteBuffer(ref grayBuffer, bufferSize);
							if (lastStatus == TorreZoStatus.OK)
							{
								sourceIndex = 0;
								switch (mode)
								{
									case 1:
										for (int row = 1; row <= imageHeight; row++)
										{
											for (int column = 1; column <= imageWidth; column++)
											{
												// sourceIndex walks the unpadded ARGB pixels, and
												// adding (row - 1) * padding shifts each one into
												// its padded row. Example for mode 1: R100, G200,
												// B50 gives (22200 + 141400 + 3550) / 1000 = 167.15,
												// stored as 167.
												grayBuffer[sourceIndex + (row - 1) * padding] = (byte) Math.Round((222d * argbBuffer[sourceIndex].Red + 707d * argbBuffer[sourceIndex].Green + 71d * argbBuffer[sourceIndex].Blue) / 1000d);
												sourceIndex = sourceIndex + 1;
											}
										}
										break;
									case 2:
										for (int row = 1; row <= imageHeight; row++)
										{
											for (int column = 1; column <= imageWidth; column++)
											{
												grayBuffer[sourceIndex + (row - 1) * padding] = averageTable[argbBuffer[sourceIndex].Blue + argbBuffer[sourceIndex].Green + argbBuffer[sourceIndex].Red];
												sourceIndex = sourceIndex + 1;
											}
										}
										break;
									case 3:
										for (int row = 1; row <= imageHeight; row++)
										{
											for (int column = 1; column <= imageWidth; column++)
											{
												grayBuffer[sourceIndex + (row - 1) * padding] = argbBuffer[sourceIndex].Blue;
												sourceIndex = sourceIndex + 1;
											}
										}
										break;
								}

								// The source stays locked until its pixels have been read, and
								// every failure path below also unlocks it.
								FrameCacheModule.UnlockBits(imageId, ref lockBitsBitmap);
								tempLockBitsBitmap.scan0 = ArrayUtils.GetAddress(grayBuffer);
								// Writes grayBuffer into the new 8-bit image through a lock
								// pointed at that buffer. Any failure in this write releases the
								// new image.
								lastStatus = FrameCacheModule.LockBits(destImageId, ref lockBitsRectangle, 6, PixelFormat.Format8bppIndexed, ref tempLockBitsBitmap);
								if (lastStatus == TorreZoStatus.OK)
								{
									lastStatus = FrameCacheModule.UnlockBits(destImageId, ref tempLockBitsBitmap);
								}
								if (lastStatus != TorreZoStatus.OK)
								{
									FrameCacheModule.ReleaseImage(destImageId);
								}
								grayBuffer = null;
								if (lastStatus == TorreZoStatus.OK)
								{
									skipIccProfile = false;
									RestoreImageState(destImageId, ref skipIccProfile);
									imageId = FrameCacheModule.ReplaceImage(imageId, destImageId);
								}
							}
							else
							{
								FrameCacheModule.UnlockBits(imageId, ref lockBitsBitmap);
							}
						}
						else
						{
							FrameCacheModule.UnlockBits(imageId, ref lockBitsBitmap);
						}
					}
					argbBuffer = null;
				}
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}

			return lastStatus;
		}

		private TorreZoStatus ResizeImage(int imageId, ref int destImgId, int newWidth, int newHeight, InterpolationMode interpolationMode, PixelFormat targetFormat = PixelFormat.Undefined, bool restoreProperties = true)
		{
			ColorPalettes.ColorPaletteARGB srcImgPal = new ColorPalettes.ColorPaletteARGB();

			float hres = 0, vres = 0;
			int srcWidth = 0, srcHeight = 0, bitsPerPixel = 0;
			bool isIndexedSource = false, bGrayscalePalette = false, bHasTransparentEntry = false;
			Color backCol = default(Color);
			IntPtr bmpSrc = IntPtr.Zero;
			int graphics = 0;
			Color[] rgb4Bpp = new Color[16];
			PixelFormat srcFormat;
			bool skipIccProfile;
			int paletteSize;

			if (!(imageId == 0))
			{
				if (restoreProperties)
				{
					SaveImageState(imageId);
				}

				FrameCacheModule.GetHorizontalResolution(imageId, ref hres);
				FrameCacheModule.GetVerticalResolution(imageId, ref vres);
				FrameCacheModule.GetWidth(imageId, ref srcWidth);
				FrameCacheModule.GetHeight(imageId, ref srcHeight);
				srcFormat = FrameCacheModule.GetPixelFormat(imageId);

				if (targetFormat == PixelFormat.Undefined)
				{
					bitsPerPixel = FrameCacheModule.GetBitsPerPixel(srcFormat);
					isIndexedSource = FrameCacheModule.IsIndexedPixelFormat(srcFormat);

					if (isIndexedSource)
					{
						targetFormat = PixelFormat.Format24bppRgb;
						if (FrameCacheModule.GetImagePalette(imageId, ref srcImgPal) == TorreZoStatus.OK)
						{
							if (srcFormat == PixelFormat.Format4bppIndexed)
							{
								// Copies the 4-bit palette so that ConvertTo4BppPal can map the
								// resized image back onto it.
								for (int entry = 0; entry <= srcImgPal.Count - 1; entry += 1)
								{
									rgb4Bpp[entry] = Color.FromArgb((int) srcImgPal.Entries[entry].Alpha, (int) srcImgPal.Entries[entry].Red, (int) srcImgPal.Entries[entry].Green, (int) srcImgPal.Entries[entry].Blue);
								}
							}
							else if (srcFormat == PixelFormat.Format8bppIndexed)
							{
								bGrayscalePalette = true;
								bHasTransparentEntry = false;
								for (int entry = 0; entry <= srcImgPal.Count - 1; entry += 1)
								{
									// The palette counts as grayscale only when every entry has
									// equal R, G and B; a single coloured entry clears the flag.
									if (!(srcImgPal.Entries[entry].Red == srcImgPal.Entries[entry].Blue & srcImgPal.Entries[entry].Red == srcImgPal.Entries[entry].Green))
									{
										bGrayscalePalette = false;
									}

									// Only the first fully transparent entry is kept as backCol
									// for the later palette conversion.
									if (!bHasTransparentEntry & srcImgPal.Entries[entry].Alpha == 0)
									{
										bHasTransparentEntry = true;
										backCol = Color.FromArgb((int) srcImgPal.Entries[entry].Alpha, (int) srcImgPal.Entries[entry].Red, (int) srcImgPal.Entries[entry].Green, (int) srcImgPal.Entries[entry].Blue);
									}
								}
							}
						}
					}
					else
					{
						targetFormat = srcFormat;
					}
				}

				lastStatus = FrameCacheModule.CreateImage(newWidth, newHeight, 0, targetFormat, bmpSrc, ref destImgId, false);
				if (lastStatus == TorreZoStatus.OK)
				{
					lastStatus = FrameCacheModule.GetGraphicsFromImage(destImgId, ref graphics, targetFormat, false);
					if (lastStatus == TorreZoStatus.OK)
					{
						if (!FrameCacheModule.IsAlphaPixelFormat(targetFormat))
						{
							// Formats without alpha are cleared to white first, so any area the
							// draw leaves untouched ends up white.
							FrameCacheModule.ClearGraphics(graphics, Color.White.ToArgb());
						}

						FrameCacheModule.ApplyPluginOperation(graphics, (int) interpolationMode);
						FrameCacheModule.SetPixelOffsetMode(graphics, 3);
						if (!(interpolationMode == InterpolationMode.InterpolationModeNearestNeighbor))
						{
							FrameCacheModule.SetSmoothingMode(graphics, 3);
							FrameCacheModule.SetCompositingQuality(graphics, 4);
						}

						lastStatus = FrameCacheModule.DrawImageRect(graphics, imageId, 0, 0, newWidth, newHeight);
						if (lastStatus != TorreZoStatus.OK)
						{
							// If the tuned drawing settings fail, the draw is retried once with
							// default quality settings; a second failure discards the new image.
							FrameCacheModule.SetDefaultQuality(graphics);
							lastStatus = FrameCacheModule.DrawImageRect(graphics, imageId, 0, 0, newWidth, newHeight);
							if (lastStatus != TorreZoStatus.OK)
							{
								FrameCacheModule.DeleteGraphics(graphics);
								graphics = 0;

								FrameCacheModule.ReleaseImage(destImgId);
								destImgId = 0;
							}
						}
						if (!(graphics == 0))
						{
							FrameCacheModule.DeleteGraphics(graphics);
						}
					}
					else
					{
						FrameCacheModule.ReleaseImage(destImgId);
						destImgId = 0;
					}
				}
				else
				{
					destImgId = 0;
				}

				if (destImgId == 0)
				{
					// Reached when creating or drawing the image failed; a thumbnail of the
					// requested size is used instead.
					lastStatus = FrameCacheModule.GetThumbnailImage(imageId, newWidth, newHeight, ref destImgId);
					if (lastStatus != TorreZoStatus.OK)
					{
						destImgId = 0;
					}
				}

				if (!(destImgId == 0))
				{
					if (restoreProperties)
					{
						skipIccProfile = false;
						RestoreImageState(destImgId, ref skipIccProfile);
					}

					if (newHeight > 0 && newWidth > 0 && srcWidth > 0 && srcHeight > 0)
					{
						// Runs after RestoreImageState, which would otherwise put the original
						// resolution back, and scales the DPI with the size. Example: hres 300
						// with width 1000 resized to 500 gives 150.
						FrameCacheModule.SetResolution(destImgId, (float) (hres * ((double) newWidth / srcWidth)), (float) (vres * ((double) newHeight / srcHeight)), true);
					}

					if (isIndexedSource)
					{
						switch (bitsPerPixel)
						{
							case 1:
								ConvertTo1Bpp(destImgId);
								break;
							case 4:
								ConvertTo4BppPal(destImgId, ref rgb4Bpp);
								break;
							case 8:
								if (bGrayscalePalette)
								{
									ConvertTo8BppGrayScale(destImgId);
								}
								else
								{
									paletteSize = 256;
									ConvertToPalettedImage(destImgId, ref paletteSize, bHasTransparentEntry, backCol);
								}
								break;
						}
					}

					// lastStatus is set to OK whenever a result image exists, including after a
					// fallback thumbnail or a palette reconversion that set another status.
					lastStatus = TorreZoStatus.OK;
				}
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}

			Array.Clear(rgb4Bpp, 0, rgb4Bpp.Length);
			return lastStatus;
		}

		/// <summary>
		/// Creates a <see cref="TorreZoImaging"/> instance.
		/// </summary>
		public TorreZoImaging()
		{
			// Starts both engines and the cache, and sets the defaults the other members rely on.
			measurementUnit = PdfMeasurementUnit.PdfMeasurementUnitPoint;
			activeImageId = 1;
			imageState = new PagePrinter();

			FrameCacheModule.Initialize();

			/* License Manager Init */
			LicenseChecker.Initialize();

			FtpPassiveMode = true;
			HttpAccessType = 4096;
			lastStatus = TorreZoStatus.OK;

			// With regionIndex 1 and zero bounds, UpdateBounds fills the bounds with the full
			// image before each filter call.
			regionIndex = 1;
			bounds.Top = 0;
			bounds.Bottom = 0;
			bounds.LeftRect = 0;
			bounds.RightRect = 0;

			unitMode = UnitMode.UnitPoint;

			// With preserveTags on, SaveImageState snapshots the metadata tags and
			// RestoreImageState copies them onto converted images.
			preserveTags = true;
			savedTagCount = 0;

			TemplateManager = new TemplateDatabase();
			filterEngine = new FilterProcessor();
			ocrEngine = new OcrEngine();

			filterEngine.IsLicensed = true;

			PreserveFormat = false;
			OpenMultiFrameAsReadOnly = false;
		}
	} // TorreZoImaging
} // TorreZo
