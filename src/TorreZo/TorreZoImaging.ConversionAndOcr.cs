#pragma warning disable 1591
using App.Rendering;

namespace TorreZo
{

	public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
	{
		public TorreZoStatus ConvertTo4Bpp16(int ImageID)
		{
			unchecked
			{
				App.Rendering.ColorPalettes.ColorPaletteARGB paletteST;
				int i;
				App.Rendering.ColorPalettes.BitmapData bitmapST = default;
				App.Rendering.ColorPalettes.ColorARGB[] rawPixels;
				int prevIDptr = 0;
				App.Rendering.ColorPalettes.BitmapData destBitmapST = default;
				int lngStride;
				int lngSize;
				byte[] rawDestPixels;
				int x;
				int y;
				int idx;
				byte currentR;
				byte currentG;
				byte currentB;
				int delta;
				byte minColor;
				byte paletteIndex;
				int channelDiff;
				int distance;
				int destBit;
				int ret;
				int tmpLong;
				bool keepSource;
				TorreZoStatus result;
				paletteST = default;
				// Set the palette for 16 color halftone image (4bpp)
				// This palette is the most common palette for 16 color rendering
				var colorDistancing = new int[256];
				var ref4bppEncodeValues = new byte[16];
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				try
				{
					if (ImageID != 0)
					{
						SaveImageState(ImageID);
						var rect = default(App.Rendering.ColorPalettes.RECT);
						rect.Top = 0;
						rect.Bottom = imageHeight;
						rect.LeftRect = 0;
						rect.RightRect = imageWidth;
						paletteST.Initialize();
						paletteST.flags = System.Drawing.Imaging.PaletteFlags.Halftone;
						paletteST.Count = 16;
						i = 0;
						// Every entry starts as opaque black, and entry 15 is set to white. The
						// assignments that follow fill in the remaining 128/192/255 channels.
						do
						{
							paletteST.Entries[i].Alpha = 255;
							if (i == 15)
							{
								paletteST.Entries[i].Blue = 255;
								paletteST.Entries[i].Green = 255;
								paletteST.Entries[i].Red = 255;
							}
							++i;
						}
						while (i <= 15);
						// Entries 1-7 are the half-intensity colours, 8 is light gray, and 9-14
						// are the full-intensity colours. 0 stays black and 15 stays white.
						paletteST.Entries[1].Blue = 128;
						paletteST.Entries[2].Green = 128;
						paletteST.Entries[3].Blue = 128;
						paletteST.Entries[3].Green = 128;
						paletteST.Entries[4].Red = 128;
						paletteST.Entries[5].Blue = 128;
						paletteST.Entries[5].Red = 128;
						paletteST.Entries[6].Green = 128;
						paletteST.Entries[6].Red = 128;
						paletteST.Entries[7].Red = 128;
						paletteST.Entries[7].Green = 128;
						paletteST.Entries[7].Blue = 128;
						paletteST.Entries[8].Red = 192;
						paletteST.Entries[8].Green = 192;
						paletteST.Entries[8].Blue = 192;
						paletteST.Entries[9].Blue = 255;
						paletteST.Entries[10].Green = 255;
						paletteST.Entries[11].Blue = 255;
						paletteST.Entries[11].Green = 255;
						paletteST.Entries[12].Red = 255;
						paletteST.Entries[13].Blue = 255;
						paletteST.Entries[13].Red = 255;
						paletteST.Entries[14].Green = 255;
						paletteST.Entries[14].Red = 255;
						bitmapST.stride = App.Rendering.FrameCacheModule.GetAlignedStride(imageWidth, 32);
						// One ARGB element per pixel, with no row padding. This matches a 32-bit
						// stride, which is always width*4 bytes.
						rawPixels = new App.Rendering.ColorPalettes.ColorARGB[imageWidth * imageHeight - 1 + 1];
						bitmapST.scan0 = App.Rendering.ArrayUtils.GetAddress(rawPixels);
						i = 0;
						do
						{
							colorDistancing[i] = i * i;
							++i;
						}
						while (i <= 255);
						i = 0;
						do
						{
							ref4bppEncodeValues[i] = (byte)(i * 16);
							++i;
						}
						while (i <= 15);
						// The source is read as premultiplied 32bpp. For pixels that are not
						// opaque, the RGB compared below is already scaled by alpha.
						lastStatus = App.Rendering.FrameCacheModule.LockBits(ImageID, ref rect, 5, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ref bitmapST);
						if (lastStatus == TorreZoStatus.OK)
						{
							lastStatus = App.Rendering.FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.IntPtr.Zero, ref prevIDptr, false);
							if (lastStatus == TorreZoStatus.OK)
							{
								App.Rendering.FrameCacheModule.GetImagePalette(prevIDptr, ref paletteST);
								destBitmapST.Height = imageHeight;
								destBitmapST.Width = imageWidth;
								// A 4bpp row holds two pixels per byte and is padded to the
								// aligned stride. The buffer is stride*height bytes.
								lngStride = App.Rendering.FrameCacheModule.GetAlignedStride(imageWidth, 4);
								destBitmapST.stride = lngStride;
								lngSize = lngStride * imageHeight;
								rawDestPixels = new byte[lngSize - 1 + 1];
								destBitmapST.scan0 = App.Rendering.ArrayUtils.GetAddress(rawDestPixels);
								idx = 0;
								y = 1;
								int topIterator = imageHeight;
								for (i = y; i <= topIterator; i++)
								{
									x = 1;
									int topIterator1 = imageWidth;
									for (y = x; y <= topIterator1; y++)
									{
										tmpLong = idx;
										currentR = rawPixels[tmpLong].Red;
										currentG = rawPixels[tmpLong].Green;
										currentB = rawPixels[tmpLong].Blue;
										delta = int.MaxValue;
										minColor = 0;
										paletteIndex = 0;
										do
										{
											x = paletteIndex;
											// Squared Euclidean distance in RGB, using the lookup
											// of squares. Alpha is ignored. The maximum is
											// 3*255*255 = 195075, so the sum never overflows an
											// int.
											channelDiff = System.Math.Abs(paletteST.Entries[x].Blue - currentB);
											distance = colorDistancing[channelDiff];
											channelDiff = System.Math.Abs(paletteST.Entries[x].Red - currentR);
											distance = distance + colorDistancing[channelDiff];
											channelDiff = System.Math.Abs(paletteST.Entries[x].Green - currentG);
											distance = distance + colorDistancing[channelDiff];
											if (distance < delta)
											{
												// An exact match ends the search early. Otherwise
												// the first entry with the smallest distance wins,
												// so ties go to the lower index.
												if (distance == 0)
												{
													minColor = paletteIndex;
													break;
												}
												else
												{
													delta = distance;
													minColor = paletteIndex;
												}
											}
											paletteIndex = (byte)(paletteIndex + 1);
										}
										while (paletteIndex <= 15u);
										// Odd columns go in the high nibble: the palette index is
										// multiplied by 16 before it is added, so the even
										// neighbour's index lands in the low nibble of the same
										// byte.
										if (y % 2 == 1)
											minColor = ref4bppEncodeValues[minColor];
										// Pixel y (1-based) lands in byte ceil(y/2)-1 of row i-1,
										// so two pixels share each byte. Example: stride 8, row
										// i=2, y=3 gives 8*1 + 2 - 1 = 9.
										destBit = (int)System.Math.Round(lngStride * (i - 1) - Microsoft.VisualBasic.Conversion.Int(-(y / 2d)) - 1d);
										// The byte is built by adding the two nibbles, so the
										// destination buffer has to start zeroed and each byte
										// must be written exactly once per nibble.
										rawDestPixels[destBit] = (byte)(rawDestPixels[destBit] + minColor);
										idx = idx + 1;
									}
								}
								// The packed indices are written into the new 4bpp image. The
								// source lock is released on both branches, and the new image is
								// freed if either step fails.
								lastStatus = App.Rendering.FrameCacheModule.LockBits(prevIDptr, ref rect, 6, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, ref destBitmapST);
								if (lastStatus == TorreZoStatus.OK)
								{
									lastStatus = App.Rendering.FrameCacheModule.UnlockBits(prevIDptr, ref destBitmapST);
									App.Rendering.FrameCacheModule.UnlockBits(ImageID, ref bitmapST);
									if (lastStatus == TorreZoStatus.OK)
									{
										keepSource = false;
										RestoreImageState(prevIDptr, ref keepSource);
										// On success the new image takes over ImageID. The
										// caller's handle is not updated because ImageID is passed
										// by value.
										ImageID = App.Rendering.FrameCacheModule.ReplaceImage(ImageID, prevIDptr);
									}
									else
									{
										App.Rendering.FrameCacheModule.ReleaseImage(prevIDptr);
									}
								}
								else
								{
									App.Rendering.FrameCacheModule.UnlockBits(ImageID, ref bitmapST);
									App.Rendering.FrameCacheModule.ReleaseImage(prevIDptr);
								}
								rawDestPixels = null;
							}
						}
						rawPixels = null;
					}
					else
					{
						lastStatus = TorreZoStatus.GenericError;
					}
					// Errors raised in the VB style are mapped here: error 7 becomes OutOfMemory,
					// and any other error becomes GenericError.
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						ret = Microsoft.VisualBasic.Information.Err().Number;
						if (ret == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
				}
				catch (System.Exception exc)
				{
					Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exc);
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						ret = Microsoft.VisualBasic.Information.Err().Number;
						if (ret == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
					Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}
				return result;
			}
		}

		public TorreZoStatus ConvertTo4BppPal(int ImageID, ref System.Drawing.Color[] ColorEntries)
		{
			unchecked
			{
				App.Rendering.ColorPalettes.ColorPaletteARGB paletteST;
				int z;
				int i;
				App.Rendering.ColorPalettes.BitmapData bitmapST = default;
				App.Rendering.ColorPalettes.ColorARGB[] rawPixels;
				int prevIDptr = 0;
				App.Rendering.ColorPalettes.BitmapData destBitmapST = default;
				int lngStride;
				int lngSize;
				byte[] rawDestPixels;
				int x;
				int y;
				int idx;
				int distance;
				byte currentR;
				byte currentG;
				byte currentB;
				int delta;
				byte minColor;
				int j;
				byte channelDiff;
				int destBit;
				int ret;
				int tmpLong;
				bool keepSource;
				TorreZoStatus result;
				paletteST = default;
				var colorDistancing = new int[256];
				var ref4bppEncodeValues = new byte[16];
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				try
				{
					if (ImageID != 0)
					{
						SaveImageState(ImageID);
						var rect = default(App.Rendering.ColorPalettes.RECT);
						rect.Top = 0;
						rect.Bottom = imageHeight;
						rect.LeftRect = 0;
						rect.RightRect = imageWidth;
						// Only the first 16 caller colours are used, because a 4bpp index cannot
						// address more. With fewer colours, the pixel search only considers the
						// first z entries.
						z = ColorEntries.Length;
						if (z > 16)
							z = 16;
						paletteST.Initialize();
						paletteST.flags = System.Drawing.Imaging.PaletteFlags.Halftone;
						paletteST.Count = z;
						for (i = 0; i <= z - 1; ++i)
						{
							paletteST.Entries[i].Alpha = ColorEntries[i].A;
							paletteST.Entries[i].Blue = ColorEntries[i].B;
							paletteST.Entries[i].Green = ColorEntries[i].G;
							paletteST.Entries[i].Red = ColorEntries[i].R;
						}
						bitmapST.stride = App.Rendering.FrameCacheModule.GetAlignedStride(imageWidth, 32);
						rawPixels = new App.Rendering.ColorPalettes.ColorARGB[imageWidth * imageHeight - 1 + 1];
						bitmapST.scan0 = App.Rendering.ArrayUtils.GetAddress(rawPixels);
						i = 0;
						do
						{
							colorDistancing[i] = i * i;
							++i;
						}
						while (i <= 255);
						i = 0;
						do
						{
							ref4bppEncodeValues[i] = (byte)(i * 16);
							++i;
						}
						while (i <= 15);
						lastStatus = App.Rendering.FrameCacheModule.LockBits(ImageID, ref rect, 5, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ref bitmapST);
						if (lastStatus == TorreZoStatus.OK)
						{
							lastStatus = App.Rendering.FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.IntPtr.Zero, ref prevIDptr, false);
							if (lastStatus == TorreZoStatus.OK)
							{
								App.Rendering.FrameCacheModule.GetImagePalette(prevIDptr, ref paletteST);
								destBitmapST.Height = imageHeight;
								destBitmapST.Width = imageWidth;
								lngStride = App.Rendering.FrameCacheModule.GetAlignedStride(imageWidth, 4);
								destBitmapST.stride = lngStride;
								lngSize = lngStride * imageHeight;
								rawDestPixels = new byte[lngSize - 1 + 1];
								destBitmapST.scan0 = App.Rendering.ArrayUtils.GetAddress(rawDestPixels);
								idx = 0;
								y = 1;
								int topIterator = imageHeight;
								for (i = y; i <= topIterator; i++)
								{
									x = 1;
									int topIterator2 = imageWidth;
									for (y = x; y <= topIterator2; y++)
									{
										tmpLong = idx;
										currentR = rawPixels[tmpLong].Red;
										currentG = rawPixels[tmpLong].Green;
										currentB = rawPixels[tmpLong].Blue;
										delta = int.MaxValue;
										minColor = 0;
										// An empty ColorEntries makes z zero. Then no entry is
										// tested, and every pixel maps to index 0.
										for (j = 0; j < z; ++j)
										{
											x = j;
											// The difference is at most 255, so narrowing it to a
											// byte before the square lookup keeps it intact.
											channelDiff = (byte)System.Math.Abs(paletteST.Entries[x].Blue - currentB);
											distance = colorDistancing[channelDiff];
											channelDiff = (byte)System.Math.Abs(paletteST.Entries[x].Red - currentR);
											distance = distance + colorDistancing[channelDiff];
											channelDiff = (byte)System.Math.Abs(paletteST.Entries[x].Green - currentG);
											distance = distance + colorDistancing[channelDiff];
											if (distance < delta)
											{
												if (distance == 0)
												{
													minColor = (byte)j;
													break;
												}
												else
												{
													delta = distance;
													minColor = (byte)j;
												}
											}
										}
										if (y % 2 == 1)
											minColor = ref4bppEncodeValues[(int)minColor];
										destBit = (int)System.Math.Round(lngStride * (i - 1) - Microsoft.VisualBasic.Conversion.Int(-(y / 2d)) - 1d);
										rawDestPixels[destBit] = (byte)(rawDestPixels[destBit] + minColor);
										idx = idx + 1;
									}
								}
								lastStatus = App.Rendering.FrameCacheModule.LockBits(prevIDptr, ref rect, 6, System.Drawing.Imaging.PixelFormat.Format4bppIndexed, ref destBitmapST);
								if (lastStatus == TorreZoStatus.OK)
								{
									// The source is unlocked before the destination here, which is
									// the opposite order from ConvertTo4Bpp16. Both are unlocked
									// on every path that reaches this point.
									App.Rendering.FrameCacheModule.UnlockBits(ImageID, ref bitmapST);
									lastStatus = App.Rendering.FrameCacheModule.UnlockBits(prevIDptr, ref destBitmapST);
									if (lastStatus == TorreZoStatus.OK)
									{
										keepSource = false;
										RestoreImageState(prevIDptr, ref keepSource);
										ImageID = App.Rendering.FrameCacheModule.ReplaceImage(ImageID, prevIDptr);
									}
									else
									{
										App.Rendering.FrameCacheModule.ReleaseImage(prevIDptr);
									}
								}
								else
								{
									App.Rendering.FrameCacheModule.UnlockBits(ImageID, ref bitmapST);
									App.Rendering.FrameCacheModule.ReleaseImage(prevIDptr);
								}
								rawDestPixels = null;
							}
						}
						rawPixels = null;
					}
					else
					{
						lastStatus = TorreZoStatus.GenericError;
					}
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						ret = Microsoft.VisualBasic.Information.Err().Number;
						if (ret == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
				}
				catch (System.Exception exc)
				{
					Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exc);
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						ret = Microsoft.VisualBasic.Information.Err().Number;
						if (ret == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
					Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}
				return result;
			}
		}

		public TorreZoStatus ConvertTo4BppQ(int ImageID)
		{
			// This is a placeholder array. PaletteGet replaces it with the palette produced by
			// reducing the image to 16 colours.
			var colorEntries = new System.Drawing.Color[1];
			int maxColors = 16;
			// The image is first quantised in place to at most 16 colours, and its resulting
			// palette is then used for a 4bpp nearest-colour conversion. If either step fails,
			// lastStatus from that step is returned.
			if (ConvertToPalettedImage(ImageID, ref maxColors, false, default) == TorreZoStatus.OK)
			{
				int entriesCount = 0;
				if (PaletteGet(ImageID, ref colorEntries, ref entriesCount) == TorreZoStatus.OK)
				{
					// The status of this call is not checked here. Its result reaches the caller
					// through lastStatus.
					ConvertTo4BppPal(ImageID, ref colorEntries);
				}
			}
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates to grayscale a 2 colors bitonal image of 1 bit per pixel (1bpp). Performs a bitmap softening (average subsampling). </para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <param name="SoftenValue">Indicates the softening value of the action. Possible values are between 1 and 12.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertBitonalToGrayScale(int ImageID, int SoftenValue)
		{
			// Softening needs a continuous-tone image, so the bitonal image is first widened to
			// 24bpp. If the widening fails, the softening and the grayscale step are skipped.
			lastStatus = ConvertTo24BppRGB(ImageID);
			if (lastStatus == TorreZoStatus.OK)
			{
				FxSoften(ImageID, SoftenValue);
				lastStatus = ConvertToGrayscale(ImageID, 3);
			}
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any non grayscale image to  8bpp grayscale mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo8BppGrayScale(int ImageID)
		{
			return ConvertToGrayscale(ImageID, 2);
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any non grayscale image to 8bpp grayscale mode using 2 brightness/contrast adjustments.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo8BppGrayScaleAdv(int ImageID)
		{
			return ConvertToGrayscale(ImageID, 1);
		}

		public TorreZoStatus ConvertTo8Bpp216(int ImageID)
		{
			unchecked
			{
				var rawDestPixels = new byte[1];
				App.Rendering.ColorPalettes.ColorPalette paletteST;
				int i;
				int lngSize;
				int lngStride = 0;
				int y;
				int newImageId = 0;
				bool keepSource;
				TorreZoStatus result;
				paletteST = default;
				var Colors = new byte[6];
				// Set the palette for 216 color image (8bpp)
				// This palette is most common palette for 216 color indexed images
				var colorDistancing = new byte[256];
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				try
				{
					if (ImageID != 0)
					{
						SaveImageState(ImageID);
						var rect = default(App.Rendering.ColorPalettes.RECT);
						rect.Top = 0;
						rect.Bottom = imageHeight;
						rect.LeftRect = 0;
						rect.RightRect = imageWidth;
						Colors[0] = 0;
						Colors[1] = 51;
						Colors[2] = 102;
						Colors[3] = 153;
						Colors[4] = 204;
						Colors[5] = 255;
						paletteST.Initialize();
						paletteST.flags = System.Drawing.Imaging.PaletteFlags.Halftone;
						paletteST.Count = 216;
						i = 0;
						do
						{
							y = 0;
							do
							{
								for (int x = 0; x <= 5; x++)
								{
									// The index is x*36 + y*6 + i, with i driving red, y green and
									// x blue, over six levels each: 6^3 = 216 entries.
									paletteST.Entries[x * 36 + y * 6 + i] = ARGB((byte)255, Colors[i], Colors[y], Colors[x]).ToArgb();
								}
								++y;
							}
							while (y <= 5);
							++i;
						}
						while (i <= 5);
						i = 0;
						do
						{
							// Each channel is quantised to the nearest of the six levels 0, 51,
							// ..., 255. Example: 128/51 = 2.51, which rounds to level 2 (value
							// 102).
							colorDistancing[i] = (byte)System.Math.Round(i / 51d);
							++i;
						}
						while (i <= 255);
						var destBitmapST = default(App.Rendering.ColorPalettes.BitmapData);
						destBitmapST.stride = App.Rendering.FrameCacheModule.GetAlignedStride(imageWidth, 32);
						var rawPixels = new App.Rendering.ColorPalettes.ColorARGB[imageWidth * imageHeight - 1 + 1];
						destBitmapST.scan0 = App.Rendering.ArrayUtils.GetAddress(rawPixels);
						lastStatus = App.Rendering.FrameCacheModule.LockBits(ImageID, ref rect, 5, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ref destBitmapST);
						if (lastStatus == TorreZoStatus.OK)
						{
							// This is the padding needed to bring an 8bpp row up to a multiple of
							// 4 bytes. Example: width 10 gives 12 - 10 = 2.
							int offsetNo = (int)System.Math.Round(-Microsoft.VisualBasic.Conversion.Int(-(imageWidth / 4d)) * 4d - imageWidth);
							lngStride = imageWidth + offsetNo;
							lngSize = lngStride * imageHeight;
							rawDestPixels = new byte[lngSize - 1 + 1];
							var destIdx = 0;
							int y1 = 1;
							int toIdxV = imageHeight;
							for (i = y1; i <= toIdxV; i++)
							{
								int x1 = 1;
								int toIdxH = imageWidth;
								for (int x = x1; x <= toIdxH; x++)
								{
									// The pixel counter has no padding, so the padding from all
									// earlier rows is added to find the destination byte.
									var destPos = destIdx + (i - 1) * offsetNo;
									int idxPos = destIdx;
									// Blue weighs 36, green 6 and red 1, which matches the palette
									// layout. Example: R=255, G=0, B=51 gives 36*1 + 0 + 5 = 41.
									rawDestPixels[destPos] = (byte)(36 * colorDistancing[rawPixels[idxPos].Blue] + 6 * colorDistancing[rawPixels[idxPos].Green] + colorDistancing[rawPixels[idxPos].Red]);
									destIdx = destIdx + 1;
								}
							}
							// The source lock is released as soon as the indices are copied.
							// rawDestPixels is used later, after the 8bpp image is created.
							App.Rendering.FrameCacheModule.UnlockBits(ImageID, ref destBitmapST);
						}
						rawPixels = null;
						if (lastStatus == TorreZoStatus.OK)
						{
							lastStatus = App.Rendering.FrameCacheModule.CreateImage(imageWidth, imageHeight, 0, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, System.IntPtr.Zero, ref newImageId, false);
							if (lastStatus == TorreZoStatus.OK)
							{
								App.Rendering.FrameCacheModule.SetImagePalette(newImageId, ref paletteST);
								var prevIDptr = default(App.Rendering.ColorPalettes.BitmapData);
								prevIDptr.Height = imageHeight;
								prevIDptr.Width = imageWidth;
								prevIDptr.stride = lngStride;
								prevIDptr.scan0 = App.Rendering.ArrayUtils.GetAddress(rawDestPixels);
								lastStatus = App.Rendering.FrameCacheModule.LockBits(newImageId, ref rect, 6, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, ref prevIDptr);
								if (lastStatus == TorreZoStatus.OK)
								{
									App.Rendering.FrameCacheModule.UnlockBits(newImageId, ref prevIDptr);
								}
								else
								{
									App.Rendering.FrameCacheModule.ReleaseImage(newImageId);
								}
							}
							if (lastStatus == TorreZoStatus.OK)
							{
								keepSource = false;
								RestoreImageState(newImageId, ref keepSource);
								ImageID = App.Rendering.FrameCacheModule.ReplaceImage(ImageID, newImageId);
							}
						}
						rawDestPixels = null;
					}
					else
					{
						lastStatus = TorreZoStatus.GenericError;
					}
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						i = Microsoft.VisualBasic.Information.Err().Number;
						if (i == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
				}
				catch (System.Exception exc)
				{
					Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exc);
					if (Microsoft.VisualBasic.Information.Err().Number != 0)
					{
						i = Microsoft.VisualBasic.Information.Err().Number;
						if (i == 7)
						{
							lastStatus = TorreZoStatus.OutOfMemory;
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
					}
					result = lastStatus;
					Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}
				return result;
			}
		}

		public TorreZoStatus ConvertTo8BppQ(int ImageID)
		{
			return ConvertTo8BppQ(ImageID, 256);
		}

		public TorreZoStatus ConvertTo8BppQ(int ImageID, int MaxColors)
		{
			// The image is quantised in place to MaxColors. The single-argument overload uses 256.
			return ConvertToPalettedImage(ImageID, ref MaxColors, false, default);
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 16bpp RGB555 mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo16BppRGB555(int ImageID)
		{
			int reserved = 0;
			// The pixel-format conversion is delegated entirely. The 16/24/32/48/64-bit
			// conversions below follow the same pattern and differ only in PixelFormat.
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format16bppRgb555, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 16bpp RGB565 mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo16BppRGB565(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format16bppRgb565, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 24bpp RGB mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo24BppRGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format24bppRgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 32bpp ARGB mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo32BppARGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format32bppArgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 32bpp RGB mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo32BppRGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format32bppRgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		///<para xml:space="preserve">Translates any other mode to 32bpp PARGB mode.</para>
		///</summary>
		///<param name="ImageID">Indicates the TorreZo image identifier.</param>
		///<returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo32BppPARGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 48bpp RGB mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo48BppRGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format48bppRgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		///<para xml:space="preserve">Translates any other mode to 64bpp ARGB mode.</para>
		///</summary>
		///<param name="ImageID">Indicates the TorreZo image identifier.</param>
		///<returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo64BppARGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format64bppArgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Translates any other mode to 64bpp PARGB mode.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <returns>If the method succeeds, the return value is a Torrezo.TorreZoStatus Enumeration.</returns>
		public TorreZoStatus ConvertTo64BppPARGB(int ImageID)
		{
			int reserved = 0;
			lastStatus = App.Rendering.FrameCacheModule.CreateBitmapFromHandle(ImageID, System.Drawing.Imaging.PixelFormat.Format64bppPArgb, false, ref reserved);
			return lastStatus;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the confidence (0-100%) of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to reverse lookup.</param>
		/// <returns>The confidence (0-100%) of the Char Number.</returns>
		public float OCRTesseractGetCharConfidence(int CharNo)
		{
			float ret;
			// CharNo is 1-based. It is valid only from 1 to the count of the last recognition. A
			// non-short-circuit & is used, but both operands are only comparisons.
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				// The stored confidence runs 0-255 and is scaled to a percentage. Example: 128
				// gives 50.2.
				ret = (float)(ocrCharacters[CharNo - 1].confidence / 255d * 100d);
			}
			else
			{
				// An out-of-range CharNo reports full confidence, not zero. Callers that average
				// confidences should stay inside the valid range.
				ret = 100f;
			}
			return ret;
		}

		/// <summary>
		/// Indicates the number of blank characters placed before the resultant Char Number under the recognized text.
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to reverse lookup.</param>
		/// <returns>Spaces number</returns>
		public int OCRTesseractGetCharSpaces(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].blanks;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the number of the recognized line used for the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to reverse lookup.</param>
		/// <returns>Line No for the CharNo</returns>
		public int OCRTesseractGetCharLine(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].Line;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Returns the ASCII Code of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to reverse lookup.</param>
		/// <returns>The Char Code of the CharNo</returns>
		public int OCRTesseractGetCharCode(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].char_code;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the horizontal position (X) of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to retrieve the horizontal position (X).</param>
		/// <returns>The horizontal position (X) of the CharNo</returns>
		public int OCRTesseractGetCharLeft(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].LeftPos;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the horizontal position (X) of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to retrieve the horizontal position (X).</param>
		/// <returns>The horizontal position (X) of the CharNo</returns>
		public int OCRTesseractGetCharRight(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].RightPos;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the vertical position (Y) of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to retrieve the vertical position (Y).</param>
		/// <returns>The vertical position (Y) of the CharNo</returns>
		public int OCRTesseractGetCharBottom(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].Bottom;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Indicates the vertical position (Y) of the resultant Char Number under the recognized text.</para>
		/// </summary>
		/// <param name="CharNo">Indicates the resultant Char Number to retrieve the vertical position (Y).</param>
		/// <returns>The vertical position (Y) of the CharNo</returns>
		public int OCRTesseractGetCharTop(int CharNo)
		{
			int ret;
			if (CharNo > 0 & CharNo <= ocrCharCount)
			{
				ret = ocrCharacters[CharNo - 1].Top;
			}
			else
			{
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		///<para xml:space="preserve">Indicates the number of characters recognized as the result of OCRTesseractDoOCR.</para>
		///</summary>
		///<returns>The number of characters returned by OCRTesseractDoOCR methods.</returns>
		public int OCRTesseractGetCharCount()
		{
			return ocrCharCount;
		}

		/// <summary>
		/// <para xml:space="preserve">Starts a text recognition on the specified image using standarts traineddata set.</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <param name="Dictionary">Indicates the Dictionary to use from the lecture.</param>
		/// <param name="DictionaryPath">Location of the Tesseract data folder.</param>
		/// <param name="CharWhiteList">Flags which characters, and only these characters, should be put to output. For example, if character_whitelist=“0123456789”, putput is a sequence of the corresponding recognized digits.</param>
		/// <returns>Recognized characters.</returns>
		public string OCRTesseractDoOCR(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList)
		{
			string ret = "";
			System.IntPtr hTessRes = System.IntPtr.Zero;
			if (ImageID != 0)
			{
				UpdateBounds(ImageID);
				// The recognition result count goes into ocrCharCount. The stored characters are
				// replaced only when the call succeeds with at least one character.
				lastStatus = ocrEngine.Recognize(ImageID, bounds.LeftRect, bounds.Top, bounds.RightRect, bounds.Bottom, Dictionary, DictionaryPath, CharWhiteList, ref hTessRes, ref ocrCharCount, activeImageId);
				if (lastStatus == TorreZoStatus.OK)
				{
					if (ocrCharCount > 0)
					{
						// The engine's results are in a global memory block. It is locked only
						// while the characters are copied into the managed array.
						App.Rendering.KernelApi.GlobalLock(hTessRes);
						ocrCharacters = new App.Rendering.TesseractPlugin.TESSERACTOCRPLUG_CHAR[ocrCharCount - 1 + 1];
						// Copies one native record per character. The byte size is the VB Len of
						// one record times the count, so the record layout must match the native
						// plugin's.
						App.Rendering.KernelApi.RtlMoveMemory(App.Rendering.ArrayUtils.GetAddress(ocrCharacters), hTessRes, Microsoft.VisualBasic.Strings.Len((object)ocrCharacters[0]) * ocrCharCount);
						App.Rendering.KernelApi.GlobalUnlock(hTessRes);
						int lastLine = 1;
						// A single result with char code 126 is treated as no text, and the empty
						// string is returned.
						if (!(ocrCharCount == 1 & ocrCharacters[0].char_code == 126))
						{
							int idxChar = 0;
							int toIdx = ocrCharCount - 1;
							for (; idxChar <= toIdx; idxChar++)
							{
								// A newline is emitted each time the line number increases. Line
								// numbers that stay the same or decrease add nothing.
								if (lastLine < ocrCharacters[idxChar].Line)
								{
									lastLine = ocrCharacters[idxChar].Line;
									ret = ret + "\r\n";
								}
								// Negative codes are skipped entirely, including their leading
								// blanks.
								if (ocrCharacters[idxChar].char_code >= 0)
								{
									if (ocrCharacters[idxChar].blanks > 0)
									{
										ret = ret + Microsoft.VisualBasic.Strings.Space((int)System.Math.Abs(ocrCharacters[idxChar].blanks));
									}
									try
									{
										// A code that Chr cannot convert is dropped silently, and
										// the rest of the text is still built.
										ret = ret + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.Strings.Chr(ocrCharacters[idxChar].char_code));
									}
									catch (System.Exception exc)
									{
										Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exc);
										Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
									}
								}
							}
						}
					}
				}
			}
			else
			{
				lastStatus = TorreZoStatus.GenericError;
			}
			return ret;
		}

		/// <summary>
		/// <para xml:space="preserve">Analyzes the content using standards traineddata set and returns the effective rotation needed to have a well oriented (0° normal orientation).</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <param name="Dictionary">Indicates the Dictionary to use from the lecture.</param>
		/// <param name="DictionaryPath">Location of the Tesseract data folder.</param>
		/// <returns>A rotation value that is needed to get a well oriented image, if OCR analysis succeeds.</returns>
		public System.Drawing.RotateFlipType OCRTesseractGetOrientation(int ImageID, TesseractDictionary Dictionary, string DictionaryPath)
		{
			return OCRTesseractGetOrientation(ImageID, Dictionary, DictionaryPath, 3f);
		}

		/// <summary>
		/// <para xml:space="preserve">Analyzes the content using standards traineddata set and returns the effective rotation needed to have a well oriented (0° normal orientation).</para>
		/// </summary>
		/// <param name="ImageID">Indicates the TorreZo image identifier.</param>
		/// <param name="AccuracyLevel">Indicates the accuracy of the test from 1 (fastest) to 5 (extremelly accurate).</param>
		/// <param name="Dictionary">Indicates the Dictionary to use from the lecture.</param>
		/// <param name="DictionaryPath">Location of the Tesseract data folder.</param>
		/// <returns>A rotation value that is needed to get a well oriented image, if 0 an error occured or selected language isn't correct.</returns>
		public System.Drawing.RotateFlipType OCRTesseractGetOrientation(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, float AccuracyLevel)
		{
			var ret = System.Drawing.RotateFlipType.RotateNoneFlipNone;
			// Recognition is limited to ASCII letters and digits so that the four passes compare
			// confidences on the same character set.
			const string CharWhiteList = @"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			if (AccuracyLevel < 1f)
			{
				AccuracyLevel = 1f;
			}
			if (AccuracyLevel > 5f)
			{
				AccuracyLevel = 5f;
			}
			// The accuracy is clamped to 1-5 and inverted into a downscale divisor. Level 5 uses
			// the full area, and level 1 uses one fifth of the width and height.
			AccuracyLevel = 6f - AccuracyLevel;
			// The crop is taken from the top-left corner of the page. A zero clone ID skips all
			// analysis and returns RotateNoneFlipNone.
			int cropId = CreateClonedTorreZoImageArea(ImageID, 0, 0, (int)System.Math.Round((double)(GetWidth(ImageID) / AccuracyLevel)), (int)System.Math.Round((double)(GetHeight(ImageID) / AccuracyLevel)));
			if (cropId != 0)
			{
				OCRTesseractDoOCR(cropId, Dictionary, DictionaryPath, CharWhiteList);
				double TotalConfidence;
				int i;
				int idxTmpValue, iterator;
				double IndivConfidence;
				double MinConfidence = default;
				if (OCRTesseractGetCharCount() > 0)
				{
					TotalConfidence = 0.0;
					iterator = 1;
					int toIterator = OCRTesseractGetCharCount();
					for (i = iterator; i <= toIterator; i++)
					{
						TotalConfidence = TotalConfidence + OCRTesseractGetCharConfidence(i);
					}
					IndivConfidence = TotalConfidence / OCRTesseractGetCharCount();
					// This is the baseline from the unrotated pass. If that pass found nothing,
					// the baseline stays 0, so any later pass that reads something wins.
					MinConfidence = IndivConfidence;
				}
				// The previous results and the engine state are cleared before each new pass, so
				// the character counts never mix across rotations.
				OCRTesseractClear();
				ocrEngine.Reset();
				// The clone is rotated by a further 90° clockwise before each pass, so the passes
				// see 90, 180 and 270 degrees in turn. A pass that reads the page best gives the
				// turn that was applied to the clone, the rotation the page needs.
				Rotate(cropId, System.Drawing.RotateFlipType.Rotate90FlipNone);
				OCRTesseractDoOCR(cropId, Dictionary, DictionaryPath, CharWhiteList);
				if (OCRTesseractGetCharCount() > 0)
				{
					TotalConfidence = 0.0;
					iterator = 1;
					idxTmpValue = OCRTesseractGetCharCount();
					for (i = iterator; i <= idxTmpValue; i++)
					{
						TotalConfidence = TotalConfidence + OCRTesseractGetCharConfidence(i);
					}
					IndivConfidence = TotalConfidence / OCRTesseractGetCharCount();
					// The pass that replaces the current choice is the one with the highest average
					// confidence. A tie keeps the earlier pass.
					if (IndivConfidence > MinConfidence)
					{
						MinConfidence = IndivConfidence;
						ret = System.Drawing.RotateFlipType.Rotate90FlipNone;
					}
				}
				OCRTesseractClear();
				ocrEngine.Reset();
				Rotate(cropId, System.Drawing.RotateFlipType.Rotate90FlipNone);
				OCRTesseractDoOCR(cropId, Dictionary, DictionaryPath, CharWhiteList);
				if (OCRTesseractGetCharCount() > 0)
				{
					TotalConfidence = 0.0;
					iterator = 1;
					idxTmpValue = OCRTesseractGetCharCount();
					for (i = iterator; i <= idxTmpValue; i++)
					{
						TotalConfidence = TotalConfidence + OCRTesseractGetCharConfidence(i);
					}
					IndivConfidence = TotalConfidence / OCRTesseractGetCharCount();
					if (IndivConfidence > MinConfidence)
					{
						MinConfidence = IndivConfidence;
						ret = System.Drawing.RotateFlipType.Rotate180FlipNone;
					}
				}
				OCRTesseractClear();
				ocrEngine.Reset();
				Rotate(cropId, System.Drawing.RotateFlipType.Rotate90FlipNone);
				OCRTesseractDoOCR(cropId, Dictionary, DictionaryPath, CharWhiteList);
				if (OCRTesseractGetCharCount() > 0)
				{
					TotalConfidence = 0.0;
					iterator = 1;
					idxTmpValue = OCRTesseractGetCharCount();
					for (i = iterator; i <= idxTmpValue; i++)
					{
						TotalConfidence = TotalConfidence + OCRTesseractGetCharConfidence(i);
					}
					IndivConfidence = TotalConfidence / OCRTesseractGetCharCount();
					if (IndivConfidence > MinConfidence)
					{
						MinConfidence = IndivConfidence;
						ret = System.Drawing.RotateFlipType.Rotate270FlipNone;
					}
				}
				OCRTesseractClear();
				ocrEngine.Reset();
				// The temporary clone is released here. The caller's image is never rotated.
				ReleaseTorreZoImage(cropId);
			}
			return ret;
		}
	}
}
