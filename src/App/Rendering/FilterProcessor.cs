/*
 * Applies pixel filters and image tests to a rectangular region of an image held by
 * FrameCacheModule, and also copies region pixels between the image and caller arrays. ApplyFilter
 * reads the region through a LockBits/UnlockBits pair into a 32bpp PArgb buffer, runs the routine
 * chosen by the TorreZoFilter value, and writes the buffer back, packing it into 1-bit or 8-bit
 * data first when the image is indexed. Neighborhood and geometry filters also get a second,
 * untouched copy of the region to read from while they write the working buffer. All routines
 * share the fields _width, _height, _index, _x and _y, which the public methods set from the rect
 * first, so one instance serves one call at a time. GetArgbPixels, GetArgbBytes, GetPixelBytes and
 * ApplyFilter return InvalidLicense when the licence check is on and LicenseChecker.IsLicensed
 * returns false.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace App.Rendering
{
	/// <summary>
	/// Keeps per-call state in fields. The rect's RightRect and Bottom are read as the region's
	/// width and height, and every routine indexes its buffer row-major with row step _width, so a
	/// pixel at 1-based column x and row y sits at (y - 1) * _width + x - 1.
	/// </summary>
	internal class FilterProcessor
	{
		/// <summary>
		/// Numbers that select the routine in ApplyFilter's switch. They are not contiguous: 20 to
		/// 23 have no member, so a cast from those numbers matches no case. fISGRAYSCALE, fISBLANK
		/// and fISBITONAL only test the region and report 1.0 or 0.0 through result; fCOUNTCOLOR,
		/// fTRANSPARENCYTOBLUE and fAVERAGECOLOR also put a number in result.
		/// </summary>
		public enum TorreZoFilter
		{
			fSHARPEN = 1,
			fNEGATIVE = 2,
			fBLUR = 3,
			fDIFFUSE = 4,
			fSMOOTH = 5,
			fEDGE = 6,
			fCONTOUR = 7,
			fEMBOSS = 8,
			fEMBOSSMORE = 9,
			fENGRAVE = 10,
			fENGRAVEMORE = 11,
			fGRAYSCALE = 12,
			fRELIEF = 13,
			fBRIGHTNESS = 14,
			fPIXELIZE = 15,
			fSWAPBANK = 16,
			fCONTRAST = 17,
			fNEARESTCOLORBW = 18,
			fORDEREDDITHERBW = 19,
			fAQUA = 24,
			fDILATE = 25,
			fERODE = 26,
			fCONNECTION = 27,
			fSTRETCH = 28,
			fADDNOISE = 29,
			fSATURATION = 30,
			fGAMMA = 31,
			fSCANLINE = 32,
			fSOFTEN = 33,
			fCOLORIZE = 34,
			fTRANSPARENCY = 35,
			fISGRAYSCALE = 36,
			fHWAVES = 37,
			fVWAVES = 38,
			fADJUSTRGB = 39,
			fRedEyesCorrection = 40,
			fRedComponents = 41,
			fGreenComponents = 42,
			fBlueComponents = 43,
			fRedComponentsRemove = 44,
			fGreenComponentsRemove = 45,
			fBlueComponentsRemove = 46,
			fRedComponentsScale = 47,
			fGreenComponentsScale = 48,
			fBlueComponentsScale = 49,
			fTransparencyColor = 50,
			fSWAPCOLOR = 51,
			fMATRIX = 52,
			fISBLANK = 53,
			fFIRE = 54,
			Twirl = 55,
			fMIRRORROUNDED = 56,
			fSWIRL = 57,
			fEQUALIZEINTENSITY = 58,
			fISBITONAL = 59,
			fCOUNTCOLOR = 60,
			fDESPECKLE = 61,
			fDILATEBLACK = 62,
			fDESPECKLEMORE = 63,
			fREMOVEISOLATEDBLACK = 64,
			fERODEBLACK = 65,
			fFillHolesBLACK = 66,
			fTRANSPARENCYTOBLUE = 67,
			fAVERAGECOLOR = 68,
			fREMOVELINES = 69,
			fREMOVEISOLATEDBLACK2X2 = 70,
			fBURKEBW = 71,
			fSTUCKIBW = 72,
			FloydSteinbergBw = 73
		}

		/// <summary>
		/// Loop counter shared by the routines. Most use it as the 1-based column, and several
		/// reuse it as a table index while building lookup tables, so its value never carries
		/// meaning from one routine into the next.
		/// </summary>
		private int _x;

		/// <summary>
		/// Shared row counter of the routines, usually 1-based; Brightness and EqualizeIntensity
		/// use it as the inner counter instead.
		/// </summary>
		private int _y;

		/// <summary>
		/// Region height in rows, copied from rect.Bottom by every public pixel method; all routine
		/// loops are bounded by it.
		/// </summary>
		private int _height;

		/// <summary>
		/// Region width in pixels, copied from rect.RightRect. It is also the row step of every
		/// flat index, so _index + _width is the pixel directly below and _index - _width the one
		/// above.
		/// </summary>
		private int _width;

		/// <summary>
		/// Current flat position in the working buffer. ApplyFilter sets it to 0 before the switch;
		/// routines that walk the buffer in order start from that 0 and advance it, neighborhood
		/// routines recompute it per pixel, and GetNeighborSum, GetNeighborhoodMinimum,
		/// GetNeighborhoodMaximum, FillNeighborhood and GetAquaChannel read it as the center pixel.
		/// </summary>
		private int _index;

		/// <summary>
		/// Set to true by the constructor; when true, the public pixel methods ask
		/// LicenseChecker.IsLicensed before touching the image.
		/// </summary>
		private bool _licenseCheckEnabled;

		/// <summary>
		/// When true, each public operation first consults LicenseChecker.IsLicensed. Setting it to false
		/// skips that check.
		/// </summary>
		public bool IsLicensed
		{
			get
			{
				bool result = _licenseCheckEnabled;
				return result;
			}
			set
			{
				_licenseCheckEnabled = value;
			}
		}

		/// <summary>
		/// Runs filter numbers 1 through 68 in order, each on a fresh clone of the image, with
		/// value 0, an empty matrix and hue, saturation, luminance and the three extra parameters
		/// all 0. Only RightRect and Bottom of the rect are filled, from the image's width and
		/// height, which are the two fields ApplyFilter reads as the region size, so each run
		/// covers the whole image. Numbers with no enum member reach ApplyFilter as values that
		/// match no switch case. The first non-OK status shows a message box with the number and
		/// code and ends the loop.
		/// </summary>
		public TorreZo.TorreZoStatus TestAllFilters(int imageId)
		{
			ColorPalettes.Matrix3x3xFilter matrix = default(ColorPalettes.Matrix3x3xFilter);
			ColorPalettes.RECT rect = default(ColorPalettes.RECT);
			FrameCacheModule.GetWidth(imageId, ref rect.RightRect);
			FrameCacheModule.GetHeight(imageId, ref rect.Bottom);
			matrix.Matrix3x3xIN.Initialize();
			matrix.Matrix3x3xOUT.Initialize();
			int filterNumber = 1;
			int testImageId = 0;
			do
			{
				// A new clone per number keeps one filter's changes out of the next filter's
				// input; the clone is released only after a successful run.
				FrameCacheModule.CloneImage(imageId, ref testImageId);
				ColorPalettes.Matrix3x3xFilter emptyMatrix = default(ColorPalettes.Matrix3x3xFilter);
				double filterResult = 0.0;
				TorreZo.TorreZoStatus status = ApplyFilter((TorreZoFilter)filterNumber, testImageId, 0.0, ref rect, ref emptyMatrix, 0f, 0f, 0f, 0.0, 0.0, 0.0, ref filterResult);
				if (status != TorreZo.TorreZoStatus.OK)
				{
					Microsoft.VisualBasic.Interaction.MsgBox("Error in filter: " + Microsoft.VisualBasic.Conversion.Str(filterNumber) + " Return code: " + Microsoft.VisualBasic.Conversion.Str(status), Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
					break;
				}
				FrameCacheModule.ReleaseImage(testImageId);
				filterNumber++;
			}
			while (filterNumber <= 68);
			// Shown both when the loop reaches 68 and when it stopped on an error.
			Microsoft.VisualBasic.Interaction.MsgBox("end", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
			return default(TorreZo.TorreZoStatus);
		}

		/// <summary>
		/// read = true copies the region out into pixels as 32bpp PArgb, growing the array if it is
		/// shorter than width*height. read = false writes the array back into the region. Either
		/// way the lock is released through UnlockBits.
		/// </summary>
		public TorreZo.TorreZoStatus GetArgbPixels(int imageId, ref int[] pixels, ref ColorPalettes.RECT rect, ref bool read)
		{
			TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
			if (_licenseCheckEnabled && !LicenseChecker.IsLicensed())
			{
				status = TorreZo.TorreZoStatus.InvalidLicense;
				return status;
			}
			// The region size is taken from rect.RightRect and rect.Bottom and stored in the
			// shared fields, the same convention ApplyFilter uses.
			_height = rect.Bottom;
			_width = rect.RightRect;
			ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
			bitmapData.Height = _height;
			bitmapData.Width = _width;
			if (read)
			{
				// The array only grows: one that already holds at least width*height elements is
				// reused as is, so for a 10 by 5 region any array of 50 or more elements is kept.
				if (ArrayUtils.GetLength(ref pixels) < _width * _height)
				{
					status = ArrayUtils.AllocatePixelBuffer(ref pixels, _width * _height);
				}
				// A failed allocation skips the lock, and its status is what the method returns.
				if (status == TorreZo.TorreZoStatus.OK)
				{
					bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
					bitmapData.PixelFormat = PixelFormat.Format32bppPArgb;
					bitmapData.stride = FrameCacheModule.GetAlignedStride(_width, 32);
					status = FrameCacheModule.LockBits(imageId, ref rect, 5, PixelFormat.Format32bppPArgb, ref bitmapData);
				}
			}
			else
			{
				// The write path passes the array as given, with no length check against
				// width*height.
				bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
				bitmapData.stride = FrameCacheModule.GetAlignedStride(_width, 32);
				status = FrameCacheModule.LockBits(imageId, ref rect, 6, PixelFormat.Format32bppPArgb, ref bitmapData);
			}
			// UnlockBits runs only after a successful lock, and its status replaces the lock's.
			if (status == TorreZo.TorreZoStatus.OK)
			{
				status = FrameCacheModule.UnlockBits(imageId, ref bitmapData);
			}
			return status;
		}

		/// <summary>
		/// Byte counterpart of GetArgbPixels with the same lock modes: four bytes per pixel in
		/// 32bpp PArgb, read when read is true and written back otherwise. On read the array grows
		/// when shorter than 4*width*height, so a 10 by 5 region needs at least 200 bytes.
		/// </summary>
		public TorreZo.TorreZoStatus GetArgbBytes(int imageId, ref byte[] pixels, ref ColorPalettes.RECT rect, ref bool read)
		{
			TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
			if (_licenseCheckEnabled && !LicenseChecker.IsLicensed())
			{
				status = TorreZo.TorreZoStatus.InvalidLicense;
				return status;
			}
			_height = rect.Bottom;
			_width = rect.RightRect;
			ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
			bitmapData.Height = _height;
			bitmapData.Width = _width;
			// The stride is set before the branch so the read and the write describe rows with the
			// same step.
			bitmapData.stride = FrameCacheModule.GetAlignedStride(_width, 32);
			if (read)
			{
				if (ArrayUtils.GetLength(ref pixels) < 4 * _width * _height)
				{
					status = ArrayUtils.AllocateByteBuffer(ref pixels, 4 * _width * _height);
				}
				if (status == TorreZo.TorreZoStatus.OK)
				{
					bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
					status = FrameCacheModule.LockBits(imageId, ref rect, 5, PixelFormat.Format32bppPArgb, ref bitmapData);
				}
			}
			else
			{
				bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
				status = FrameCacheModule.LockBits(imageId, ref rect, 6, PixelFormat.Format32bppPArgb, ref bitmapData);
			}
			if (status == TorreZo.TorreZoStatus.OK)
			{
				status = FrameCacheModule.UnlockBits(imageId, ref bitmapData);
			}
			return status;
		}

		/// <summary>
		/// Like GetArgbBytes but for a caller-chosen pixel format, with rows packed end to end: the
		/// stride is bytes per pixel times width with no padding. For 24bpp and width 10 that is 30
		/// bytes per row, so a 4-row read needs 120 bytes.
		/// </summary>
		public TorreZo.TorreZoStatus GetPixelBytes(int imageId, ref byte[] pixels, ref ColorPalettes.RECT rect, ref bool read, PixelFormat pixelFormat)
		{
			TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
			if (_licenseCheckEnabled && !LicenseChecker.IsLicensed())
			{
				status = TorreZo.TorreZoStatus.InvalidLicense;
				return status;
			}
			_height = rect.Bottom;
			_width = rect.RightRect;
			ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
			bitmapData.Height = _height;
			bitmapData.Width = _width;
			// Only these three formats set a stride. Any other format leaves it 0, which makes the
			// required length 0, so the read path never grows the array for such formats.
			switch (pixelFormat)
			{
			case PixelFormat.Format32bppPArgb:
				bitmapData.stride = 4 * _width;
				break;
			case PixelFormat.Format24bppRgb:
				bitmapData.stride = 3 * _width;
				break;
			case PixelFormat.Format8bppIndexed:
				bitmapData.stride = _width;
				break;
			}
			if (read)
			{
				// The needed size is stride * height, so it follows the chosen format rather than
				// a fixed four bytes per pixel.
				if (ArrayUtils.GetLength(ref pixels) < bitmapData.stride * _height)
				{
					status = ArrayUtils.AllocateByteBuffer(ref pixels, bitmapData.stride * _height);
				}
				if (status == TorreZo.TorreZoStatus.OK)
				{
					bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
					bitmapData.PixelFormat = pixelFormat;
					status = FrameCacheModule.LockBits(imageId, ref rect, 5, pixelFormat, ref bitmapData);
				}
			}
			else
			{
				bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
				status = FrameCacheModule.LockBits(imageId, ref rect, 6, pixelFormat, ref bitmapData);
			}
			if (status == TorreZo.TorreZoStatus.OK)
			{
				status = FrameCacheModule.UnlockBits(imageId, ref bitmapData);
			}
			return status;
		}

		/// <summary>
		/// Runs one filter on the region of imageId described by rect and returns the combined
		/// status of the lock, unlock and palette steps. value, hue, saturation, luminance, matrix
		/// and param1 to param3 are handed only to the routines that use them. result receives the
		/// count, colour or 1.0/0.0 answer of the test and measuring filters and is left as passed
		/// for the others.
		/// </summary>
		public TorreZo.TorreZoStatus ApplyFilter(TorreZoFilter filter, int imageId, double value, ref ColorPalettes.RECT rect, ref ColorPalettes.Matrix3x3xFilter matrix, [Optional, DefaultParameterValue(0f)] float hue, [Optional, DefaultParameterValue(0.5f)] float saturation, [Optional, DefaultParameterValue(1f)] float luminance, [Optional, DefaultParameterValue(0.0)] double param1, [Optional, DefaultParameterValue(0.0)] double param2, [Optional, DefaultParameterValue(0.0)] double param3, [Optional, DefaultParameterValue(0.0)] ref double result)
		{
			int imageHeight = 0;
			int imageWidth = 0;
			bool isGrayscale = false;
			ColorPalettes.BitmapData lockData = default(ColorPalettes.BitmapData);
			bool isBitonal = false;
			bool isBlank = false;
			ColorPalettes.BitmapData outputData = default(ColorPalettes.BitmapData);
			int palettedImageId = 0;
			Color transparentColor = default(Color);
			TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
			// Bit weights for packing a 1bpp row; entries 1 to 8 hold 1, 2, 4 up to 128, and entry
			// 0 is unused.
			byte[] bitWeights = new byte[9];
			ColorPalettes.ColorPaletteARGB palette = default(ColorPalettes.ColorPaletteARGB);
			// Working buffer: filled from the region, changed by the routine and written back. It
			// starts with one element and is replaced by the allocation below once the region size
			// is known.
			ColorPalettes.ColorARGB[] pixels = new ColorPalettes.ColorARGB[1];
			// Second copy of the region, filled only for the filters listed further down. Those
			// routines read neighbours from it so their own writes to the working buffer never
			// feed later pixels.
			ColorPalettes.ColorARGB[] sourcePixels = new ColorPalettes.ColorARGB[1];
			if (_licenseCheckEnabled && !LicenseChecker.IsLicensed())
			{
				status = TorreZo.TorreZoStatus.InvalidLicense;
				return status;
			}
			palette.Initialize();
			bool invertBitonal = false;
			status = TorreZo.TorreZoStatus.OK;
			bool writeBack = false;
			bool usePalette = false;
			_height = rect.Bottom;
			_width = rect.RightRect;
			// The full image size is compared with the region later: Twirl and MirrorRounded fill
			// uncovered pixels with white only when the region is at least as large as the image
			// in both directions.
			FrameCacheModule.GetHeight(imageId, ref imageHeight);
			FrameCacheModule.GetWidth(imageId, ref imageWidth);
			// Both dimensions must be positive; otherwise nothing is read or written, the status
			// stays OK and test filters report 0.0.
			if (_height > 0 & _width > 0)
			{
				PixelFormat pixelFormat = FrameCacheModule.GetPixelFormat(imageId);
				// A negative of a 1bpp image is done on the packed bits by InvertBitonal, which
				// returns straight away without building any 32-bit buffer.
				if (pixelFormat == PixelFormat.Format1bppIndexed && filter == TorreZoFilter.fNEGATIVE)
				{
					invertBitonal = true;
				}
				usePalette = false;
				PixelFormat workFormat;
				if (FrameCacheModule.IsIndexedPixelFormat(pixelFormat))
				{
					if (invertBitonal)
					{
						return InvertBitonal(imageId, ref rect);
					}
					// The image counts as grayscale when every palette entry has equal red, green
					// and blue. The first coloured entry sets the loop counter to Count to end the
					// loop; if the palette cannot be read, isGrayscale stays false.
					if (FrameCacheModule.GetImagePalette(imageId, ref palette) == TorreZo.TorreZoStatus.OK)
					{
						isGrayscale = true;
						for (int entry = 0; entry <= palette.Count - 1; entry++)
						{
							if (palette.Entries[entry].Blue != palette.Entries[entry].Red | palette.Entries[entry].Blue != palette.Entries[entry].Green)
							{
								entry = palette.Count;
								isGrayscale = false;
							}
						}
					}
					// Negative and brightness on an indexed image that is not 1bpp and has a
					// coloured palette change the palette entries instead of the pixels, so the
					// indices stay and workFormat keeps the indexed format. Every other indexed
					// case is expanded to 32bpp PArgb and packed back after the filter.
					if (pixelFormat != PixelFormat.Format1bppIndexed && (filter == TorreZoFilter.fNEGATIVE | filter == TorreZoFilter.fBRIGHTNESS) && !isGrayscale)
					{
						usePalette = true;
						workFormat = pixelFormat;
					}
					else
					{
						workFormat = PixelFormat.Format32bppPArgb;
					}
				}
				else
				{
					workFormat = PixelFormat.Format32bppPArgb;
				}
				// These filters read neighbours or move pixels, so the region is first read into
				// sourcePixels with its own mode 5 lock, giving them an unmodified copy to read
				// from.
				if (filter == TorreZoFilter.fMATRIX | filter == TorreZoFilter.fCONNECTION | filter == TorreZoFilter.fERODE | filter == TorreZoFilter.fDILATE | filter == TorreZoFilter.fDILATE | filter == TorreZoFilter.fENGRAVEMORE | filter == TorreZoFilter.fEMBOSSMORE | filter == TorreZoFilter.fCONTOUR | filter == TorreZoFilter.fRELIEF | filter == TorreZoFilter.fPIXELIZE | filter == TorreZoFilter.fCOLORIZE | filter == TorreZoFilter.fHWAVES | filter == TorreZoFilter.fVWAVES | filter == TorreZoFilter.Twirl | filter == TorreZoFilter.fMIRRORROUNDED | filter == TorreZoFilter.fSWIRL | filter == TorreZoFilter.fDESPECKLE | filter == TorreZoFilter.fDESPECKLEMORE | filter == TorreZoFilter.fDILATEBLACK | filter == TorreZoFilter.fREMOVEISOLATEDBLACK | filter == TorreZoFilter.fERODEBLACK | filter == TorreZoFilter.fFillHolesBLACK | filter == TorreZoFilter.fREMOVELINES | filter == TorreZoFilter.fAQUA | filter == TorreZoFilter.fREMOVEISOLATEDBLACK2X2)
				{
					if (!usePalette)
					{
						// One ColorARGB per pixel, so a 20 by 10 region allocates 200 entries.
						status = ArrayUtils.AllocateArgbBuffer(ref sourcePixels, _height * _width);
						if (status == TorreZo.TorreZoStatus.OK)
						{
							lockData.Height = _height;
							lockData.Width = _width;
							lockData.PixelFormat = workFormat;
							lockData.stride = FrameCacheModule.GetAlignedStride(_width, 32);
							lockData.scan0 = ArrayUtils.GetAddress(sourcePixels);
						}
					}
					if (status == TorreZo.TorreZoStatus.OK)
					{
						int mode = 5;
						// This read fills sourcePixels; lockData is then pointed at the working
						// buffer below, so sourcePixels is not touched again by any lock.
						status = FrameCacheModule.LockBits(imageId, ref rect, mode, workFormat, ref lockData);
						if (status == TorreZo.TorreZoStatus.OK)
						{
							status = FrameCacheModule.UnlockBits(imageId, ref lockData);
						}
					}
				}
				// The working buffer is filled by a second read of the same region, so for the
				// filters above it starts as an exact copy of sourcePixels and any pixel a routine
				// does not write keeps its original value.
				if (!usePalette & status == TorreZo.TorreZoStatus.OK)
				{
					status = ArrayUtils.AllocateArgbBuffer(ref pixels, _height * _width);
					if (status == TorreZo.TorreZoStatus.OK)
					{
						lockData.Height = _height;
						lockData.Width = _width;
						lockData.PixelFormat = workFormat;
						lockData.stride = FrameCacheModule.GetAlignedStride(_width, 32);
						lockData.scan0 = ArrayUtils.GetAddress(pixels);
					}
				}
				if (status == TorreZo.TorreZoStatus.OK)
				{
					// ImageLockMode values are ReadOnly = 1, WriteOnly = 2, UserInputBuffer = 4.
					// The literal modes 5 and 6 passed to LockBits elsewhere are therefore
					// ReadOnly|UserInputBuffer and WriteOnly|UserInputBuffer. With usePalette no
					// buffer was set up, so the plain ReadOnly mode is used.
					int readMode = usePalette ? (int)ImageLockMode.ReadOnly : (int)(ImageLockMode.ReadOnly | ImageLockMode.UserInputBuffer);
					// On success this pair is the read into the working buffer; when usePalette is
					// set, lockData carries no buffer address and the palette path below does the
					// work.
					status = FrameCacheModule.LockBits(imageId, ref rect, readMode, workFormat, ref lockData);
					if (status == TorreZo.TorreZoStatus.OK)
					{
						status = FrameCacheModule.UnlockBits(imageId, ref lockData);
					}
					if (status == TorreZo.TorreZoStatus.OK)
					{
						if (!usePalette)
						{
							// Routines that walk the whole buffer in order start from this 0;
							// neighborhood routines set _index for each pixel themselves.
							_index = 0;
							switch (filter)
							{
							case TorreZoFilter.fSHARPEN:
								// Most routines receive value rounded to an integer; SwapColor
								// gets it unrounded as a tolerance, and Twirl and Swirl get it
								// unrounded as a strength.
								Sharpen((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fNEGATIVE:
								Negative(ref pixels);
								break;
							case TorreZoFilter.fBLUR:
								Blur(ref pixels);
								break;
							case TorreZoFilter.fDIFFUSE:
								Diffuse((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fSMOOTH:
								Smooth(ref pixels);
								break;
							case TorreZoFilter.fEDGE:
								Edge((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fCONTOUR:
								Contour((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fEMBOSS:
								Emboss((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fEMBOSSMORE:
								EmbossMore((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fENGRAVE:
								Engrave((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fENGRAVEMORE:
								EngraveMore((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fGRAYSCALE:
								Grayscale(ref pixels);
								break;
							case TorreZoFilter.fRELIEF:
								Relief(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fBRIGHTNESS:
								Brightness((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fPIXELIZE:
								Pixelize((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fSWAPBANK:
								SwapBank((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fCONTRAST:
								Contrast((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fNEARESTCOLORBW:
								NearestColorBw((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fORDEREDDITHERBW:
								OrderedDitherBw(ref pixels);
								break;
							case TorreZoFilter.fAQUA:
								Aqua(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fDILATE:
								Dilate(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fERODE:
								Erode(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fCONNECTION:
								Connection(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fSTRETCH:
								Stretch(ref pixels);
								break;
							case TorreZoFilter.fADDNOISE:
								AddNoise((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fSATURATION:
								Saturation((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fGAMMA:
								Gamma((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fSCANLINE:
								Scanline(ref pixels);
								break;
							case TorreZoFilter.fSOFTEN:
								Soften((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fCOLORIZE:
								Colorize(hue, saturation, luminance, ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fTRANSPARENCY:
								AdjustTransparency((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fISGRAYSCALE:
								isGrayscale = IsGrayscale(ref pixels);
								break;
							case TorreZoFilter.fHWAVES:
								HorizontalWaves(param1, param2, ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fVWAVES:
								VerticalWaves(param1, param2, ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fADJUSTRGB:
								AdjustRgb((int)Math.Round(param1), (int)Math.Round(param2), (int)Math.Round(param3), ref pixels);
								break;
							case TorreZoFilter.fRedEyesCorrection:
								CorrectRedEyes(ref pixels);
								break;
							case TorreZoFilter.fRedComponents:
								KeepRedComponents(ref pixels);
								break;
							case TorreZoFilter.fGreenComponents:
								KeepGreenComponents(ref pixels);
								break;
							case TorreZoFilter.fBlueComponents:
								KeepBlueComponents(ref pixels);
								break;
							case TorreZoFilter.fRedComponentsRemove:
								RemoveRedComponents(ref pixels);
								break;
							case TorreZoFilter.fGreenComponentsRemove:
								RemoveGreenComponents(ref pixels);
								break;
							case TorreZoFilter.fBlueComponentsRemove:
								RemoveBlueComponents(ref pixels);
								break;
							case TorreZoFilter.fRedComponentsScale:
								ScaleRedComponents((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fGreenComponentsScale:
								ScaleGreenComponents((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fBlueComponentsScale:
								ScaleBlueComponents((int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fTransparencyColor:
								// param1 is the packed ARGB colour to make transparent and value
								// is the tolerance.
								SetTransparencyColor((int)Math.Round(param1), (int)Math.Round(value), ref pixels);
								break;
							case TorreZoFilter.fSWAPCOLOR:
								// param1 is the colour to find, param2 its replacement and value
								// the tolerance.
								SwapColor((int)Math.Round(param1), (int)Math.Round(param2), value, ref pixels);
								break;
							case TorreZoFilter.fMATRIX:
								ApplyMatrix(ref matrix, ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fISBLANK:
								// For a 1bpp image IsBlankBitonal counts pixels whose blue is 0
								// instead of using luminance.
								if (pixelFormat != PixelFormat.Format1bppIndexed)
								{
									isBlank = IsBlank((int)Math.Round(param1), ref pixels);
								}
								else
								{
									isBlank = IsBlankBitonal((int)Math.Round(param1), ref pixels);
								}
								break;
							case TorreZoFilter.fFIRE:
								Fire(ref pixels);
								break;
							case TorreZoFilter.Twirl:
								// If the region is smaller than the image in either direction,
								// target pixels whose rotated source falls outside keep their
								// copied values; over the whole image they turn white.
								if (imageHeight > _height | imageWidth > _width)
								{
									ApplyTwirl(value, false, ref pixels, ref sourcePixels);
								}
								else
								{
									ApplyTwirl(value, true, ref pixels, ref sourcePixels);
								}
								break;
							case TorreZoFilter.fMIRRORROUNDED:
								// Over the whole image the target is cleared to white first; on
								// part of an image, columns the squeezed rows do not reach keep
								// their copied pixels.
								if (imageHeight > _height | imageWidth > _width)
								{
									MirrorRounded(false, ref pixels, ref sourcePixels);
								}
								else
								{
									MirrorRounded(true, ref pixels, ref sourcePixels);
								}
								break;
							case TorreZoFilter.fSWIRL:
								// A radius of 0 makes Swirl use half the region's diagonal.
								Swirl(value, 0.0, 0, ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fEQUALIZEINTENSITY:
								EqualizeIntensity(ref pixels);
								break;
							case TorreZoFilter.fISBITONAL:
								isBitonal = IsBitonal(ref pixels);
								break;
							case TorreZoFilter.fCOUNTCOLOR:
								result = CountColor((int)Math.Round(param1), ref pixels);
								break;
							case TorreZoFilter.fDESPECKLE:
								Despeckle(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fDILATEBLACK:
								DilateBlack((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fDESPECKLEMORE:
								DespeckleMore(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fREMOVEISOLATEDBLACK:
								RemoveIsolatedBlack(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fERODEBLACK:
								ErodeBlack((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fFillHolesBLACK:
								FillHolesBlack((int)Math.Round(value), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fTRANSPARENCYTOBLUE:
								result = TransparencyToBlue(ref pixels);
								break;
							case TorreZoFilter.fAVERAGECOLOR:
								result = GetAverageColor(ref pixels);
								break;
							case TorreZoFilter.fREMOVELINES:
								// value chooses the orientation and param1 the line width.
								RemoveLines((int)Math.Round(value), (int)Math.Round(param1), ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fREMOVEISOLATEDBLACK2X2:
								RemoveIsolatedBlack2x2(ref pixels, ref sourcePixels);
								break;
							case TorreZoFilter.fBURKEBW:
								BurkeBw(ref pixels, (int)Math.Round(value));
								break;
							case TorreZoFilter.fSTUCKIBW:
								StuckiBw(ref pixels, (int)Math.Round(value));
								break;
							case TorreZoFilter.FloydSteinbergBw:
								FloydSteinbergBwDither(ref pixels, (int)Math.Round(value));
								break;
							}
							// The three pure tests change no pixels, so they skip the write-back;
							// other filters, including the counting ones, still write the buffer
							// back.
							if (status == TorreZo.TorreZoStatus.OK & filter != TorreZoFilter.fISBLANK & filter != TorreZoFilter.fISGRAYSCALE & filter != TorreZoFilter.fISBITONAL)
							{
								// Packs the 32bpp result into 1 bit per pixel, most significant
								// bit first, setting a bit when red + green + blue exceeds 380,
								// just under half of 765. The byte array starts at zero, so clear
								// bits need no write.
								if (pixelFormat == PixelFormat.Format1bppIndexed)
								{
									outputData.Height = _height;
									outputData.Width = _width;
									int stride = FrameCacheModule.GetAlignedStride(_width, 1);
									outputData.stride = stride;
									int bufferSize = stride * _height;
									byte[] bitBuffer = new byte[bufferSize];
									outputData.scan0 = ArrayUtils.GetAddress(bitBuffer);
									int pixelIndex = 0;
									// bitPosition is decremented before use, so the first pixel of
									// each byte uses bitWeights[8] = 128 and the eighth uses
									// bitWeights[1] = 1, after which it resets to 9 for the next
									// byte.
									int bitPosition = 9;
									for (int bit = 0; bit <= 7; bit++)
									{
										bitWeights[bit + 1] = (byte)Math.Round(Math.Pow(2.0, bit));
									}
									for (int row = 1; row <= _height; row++)
									{
										bitPosition = 9;
										for (int column = 1; column <= _width; column++)
										{
											bitPosition--;
											if (pixels[pixelIndex].Blue + pixels[pixelIndex].Red + pixels[pixelIndex].Green > 380)
											{
												// Byte offset in the row: subtracting Int of the
												// negated quotient rounds column/8 up, so columns 1
												// to 8 give byte 0 and column 9 gives byte 1. For
												// row 2, stride 4 and column 9: 4 - Int(-1.125) - 1
												// = 4 + 2 - 1 = 5.
												int byteIndex = (int)Math.Round(stride * (row - 1) - Microsoft.VisualBasic.Conversion.Int(-(column / 8.0)) - 1.0);
												bitBuffer[byteIndex] = (byte)(bitBuffer[byteIndex] + bitWeights[bitPosition]);
											}
											if (bitPosition == 1)
											{
												bitPosition = 9;
											}
											pixelIndex++;
										}
									}
									// Written in the 1bpp format rather than workFormat, so the
									// packed bits go back into the image as they are.
									status = FrameCacheModule.LockBits(imageId, ref rect, 6, PixelFormat.Format1bppIndexed, ref outputData);
									if (status == TorreZo.TorreZoStatus.OK)
									{
										status = FrameCacheModule.UnlockBits(imageId, ref outputData);
									}
									bitBuffer = null;
								}
								else if (pixelFormat == PixelFormat.Format8bppIndexed)
								{
									// For a grayscale palette each pixel's blue value becomes its
									// 8-bit value, one byte per pixel with the stride equal to the
									// width and no row padding.
									if (isGrayscale)
									{
										outputData.Height = _height;
										outputData.Width = _width;
										int stride = _width;
										outputData.stride = stride;
										int bufferSize = stride * _height;
										byte[] grayBuffer = new byte[bufferSize];
										outputData.scan0 = ArrayUtils.GetAddress(grayBuffer);
										int pixelIndex = 0;
										for (int row = 1; row <= _height; row++)
										{
											for (int column = 1; column <= _width; column++)
											{
												grayBuffer[pixelIndex] = pixels[pixelIndex].Blue;
												pixelIndex++;
											}
										}
										status = FrameCacheModule.LockBits(imageId, ref rect, 6, PixelFormat.Format8bppIndexed, ref outputData);
										if (status == TorreZo.TorreZoStatus.OK)
										{
											status = FrameCacheModule.UnlockBits(imageId, ref outputData);
										}
										grayBuffer = null;
									}
									else
									{
										// A coloured 8-bit image is first written back through
										// lockData as 32bpp, then converted to a paletted image of
										// up to 256 colours that replaces the original.
										ColorPalettes.ColorPalette newPalette = default(ColorPalettes.ColorPalette);
										status = FrameCacheModule.LockBits(imageId, ref rect, 6, workFormat, ref lockData);
										if (status == TorreZo.TorreZoStatus.OK)
										{
											status = FrameCacheModule.UnlockBits(imageId, ref lockData);
										}
										if (status == TorreZo.TorreZoStatus.OK)
										{
											int sourceImageId = imageId;
											int colorCount = 256;
											if (FrameCacheModule.ConvertToPaletted(sourceImageId, ref palettedImageId, ref colorCount, ref newPalette, false, transparentColor, true) == TorreZo.TorreZoStatus.OK)
											{
												// Only the local imageId changes here; the parameter
												// is passed by value, so the caller's variable keeps
												// the id it passed in.
												imageId = FrameCacheModule.ReplaceImage(imageId, palettedImageId);
											}
										}
									}
								}
								else
								{
									// Non-indexed images take the 32bpp buffer back unchanged in
									// format through the common write-back below.
									writeBack = true;
								}
							}
						}
						else
						{
							if (filter == TorreZoFilter.fNEGATIVE)
							{
								// Palette path: the routine edits the palette entries and
								// SetImagePalette stores them; pixel indices are not rewritten.
								NegativePalette(ref palette);
							}
							else if (filter == TorreZoFilter.fBRIGHTNESS)
							{
								BrightnessPalette((int)Math.Round(value), ref palette, ref pixels);
							}
							status = FrameCacheModule.SetImagePalette(imageId, ref palette);
							if (status == TorreZo.TorreZoStatus.OK)
							{
								writeBack = true;
							}
						}
						if (writeBack)
						{
							// Mirrors the read mode: WriteOnly|UserInputBuffer for the working
							// buffer, plain WriteOnly when usePalette left lockData without a
							// buffer.
							int writeMode = usePalette ? (int)ImageLockMode.WriteOnly : (int)(ImageLockMode.WriteOnly | ImageLockMode.UserInputBuffer);
							status = FrameCacheModule.LockBits(imageId, ref rect, writeMode, workFormat, ref lockData);
							if (status == TorreZo.TorreZoStatus.OK)
							{
								status = FrameCacheModule.UnlockBits(imageId, ref lockData);
							}
						}
					}
				}
			}
			// Both buffers are shrunk to empty so the per-call pixel copies are not kept after the
			// method returns.
			Array.Resize(ref pixels, 0);
			Array.Resize(ref sourcePixels, 0);
			// Test filters report 1.0 only when every step succeeded and the test held; a failure
			// at any step or a false test leaves 0.0.
			if (filter == TorreZoFilter.fISGRAYSCALE | filter == TorreZoFilter.fISBLANK | filter == TorreZoFilter.fISBITONAL)
			{
				result = 0.0;
				if (filter == TorreZoFilter.fISGRAYSCALE)
				{
					if (status == TorreZo.TorreZoStatus.OK && isGrayscale)
					{
						result = 1.0;
					}
				}
				else if (filter == TorreZoFilter.fISBLANK)
				{
					if (status == TorreZo.TorreZoStatus.OK && isBlank)
					{
						result = 1.0;
					}
				}
				else if (filter == TorreZoFilter.fISBITONAL && status == TorreZo.TorreZoStatus.OK && isBitonal)
				{
					result = 1.0;
				}
			}
			return status;
		}

		/// <summary>
		/// Inverts a 1bpp region on its packed bytes: one read of stride * height bytes with mode
		/// 5, a bitwise NOT of every byte, and one write with mode 6. The palette is not consulted,
		/// so pixel indices 0 and 1 swap whatever colours they stand for. Whole bytes are flipped,
		/// so the unused bits at the end of each row flip as well.
		/// </summary>
		private TorreZo.TorreZoStatus InvertBitonal(int imageId, ref ColorPalettes.RECT rect)
		{
			TorreZo.TorreZoStatus status = TorreZo.TorreZoStatus.OK;
			byte[] buffer = new byte[1];
			int bottom = rect.Bottom;
			int rightRect = rect.RightRect;
			ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
			bitmapData.PixelFormat = PixelFormat.Format1bppIndexed;
			bitmapData.stride = FrameCacheModule.GetAlignedStride(rightRect, 1);
			status = ArrayUtils.AllocateByteBuffer(ref buffer, bitmapData.stride * bottom);
			if (status == TorreZo.TorreZoStatus.OK)
			{
				bitmapData.scan0 = ArrayUtils.GetAddress(buffer);
				status = FrameCacheModule.LockBits(imageId, ref rect, 5, PixelFormat.Format1bppIndexed, ref bitmapData);
				if (status == TorreZo.TorreZoStatus.OK)
				{
					status = FrameCacheModule.UnlockBits(imageId, ref bitmapData);
					if (status == TorreZo.TorreZoStatus.OK)
					{
						// A byte of 176 (10110000) becomes 79 (01001111).
						for (int i = 0; i < buffer.Length; i++)
						{
							buffer[i] = (byte)~buffer[i];
						}
						status = FrameCacheModule.LockBits(imageId, ref rect, 6, PixelFormat.Format1bppIndexed, ref bitmapData);
						if (status == TorreZo.TorreZoStatus.OK)
						{
							status = FrameCacheModule.UnlockBits(imageId, ref bitmapData);
						}
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Makes pixels close to colorValue fully transparent by setting alpha to 0; their colour
		/// channels stay. Closeness is the sum of absolute red, green and blue differences, at most
		/// 765, compared against maxDistance.
		/// </summary>
		private void SetTransparencyColor(int colorValue, double tolerance, ref ColorPalettes.ColorARGB[] pixels)
		{
			// maxDistance = Int(768 - 7.68 * tolerance): tolerance 100 gives 0 and the exact-match
			// path, 50 gives 384, and 0 gives 768, which every pixel meets since the largest
			// distance is 765.
			int maxDistance = (int)Math.Round(Microsoft.VisualBasic.Conversion.Int(768.0 - 7.68 * tolerance));
			// colorValue is a packed ARGB integer; its alpha takes no part in the comparison.
			Color color = Color.FromArgb(colorValue);
			byte red = color.R;
			byte green = color.G;
			byte blue = color.B;
			if (maxDistance == 0)
			{
				for (_index = 0; _index <= _width * _height - 1; _index++)
				{
					int i = _index;
					if (pixels[i].Blue == blue && pixels[i].Green == green && pixels[i].Red == red)
					{
						pixels[i].Alpha = 0;
					}
				}
				return;
			}
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int i = _index;
				int distance = Math.Abs(pixels[i].Blue - blue) + Math.Abs(pixels[i].Green - green) + Math.Abs(pixels[i].Red - red);
				if (distance <= maxDistance)
				{
					pixels[i].Alpha = 0;
				}
			}
		}

		/// <summary>
		/// Counts pixels equal to colorValue in all four channels, alpha included, and returns the
		/// count as a double for ApplyFilter's result.
		/// </summary>
		private double CountColor(int colorValue, ref ColorPalettes.ColorARGB[] pixels)
		{
			double count = 0.0;
			Color color = Color.FromArgb(colorValue);
			byte red = color.R;
			byte green = color.G;
			byte blue = color.B;
			byte alpha = color.A;
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int i = _index;
				if (pixels[i].Blue == blue && pixels[i].Green == green && pixels[i].Red == red && pixels[i].Alpha == alpha)
				{
					count += 1.0;
				}
			}
			return count;
		}

		/// <summary>
		/// Averages each channel over the region, rounds each mean to a byte and returns the packed
		/// ARGB integer from Color.ToArgb as a double. Example: pixels (A255, R0, G0, B0) and
		/// (A255, R255, G255, B255) give means 255 and 127.5; Math.Round rounds half to even, so
		/// the colour channels become 128. ApplyFilter calls it only with a positive pixel count.
		/// </summary>
		private double GetAverageColor(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			double alphaSum = 0.0;
			double greenSum = 0.0;
			double redSum = 0.0;
			double blueSum = 0.0;
			for (_index = 0; _index <= pixelCount - 1; _index++)
			{
				int i = _index;
				alphaSum += pixels[i].Alpha;
				greenSum += pixels[i].Green;
				redSum += pixels[i].Red;
				blueSum += pixels[i].Blue;
			}
			Color color = Color.FromArgb((byte)Math.Round(alphaSum / pixelCount), (byte)Math.Round(redSum / pixelCount), (byte)Math.Round(greenSum / pixelCount), (byte)Math.Round(blueSum / pixelCount));
			return color.ToArgb();
		}

		/// <summary>
		/// Replaces every pixel near fromColor with toColor in all four channels. Distance is the
		/// sum of absolute differences over alpha, red, green and blue, at most 1020.
		/// </summary>
		private void SwapColor(int fromColor, int toColor, double tolerance, ref ColorPalettes.ColorARGB[] pixels)
		{
			Color color = Color.FromArgb(fromColor);
			byte red = color.R;
			byte green = color.G;
			byte blue = color.B;
			byte alpha = color.A;
			color = Color.FromArgb(toColor);
			byte newRed = color.R;
			byte newGreen = color.G;
			byte newBlue = color.B;
			byte newAlpha = color.A;
			// maxDistance = Int(1024 - 10.24 * tolerance): tolerance 100 needs an exact match, 50
			// allows a distance of 512, and 0 allows 1024, which every pixel meets.
			int maxDistance = (int)Math.Round(Microsoft.VisualBasic.Conversion.Int(1024.0 - 10.24 * tolerance));
			if (maxDistance == 0)
			{
				for (_index = 0; _index <= _width * _height - 1; _index++)
				{
					int i = _index;
					if (pixels[i].Blue == blue && pixels[i].Green == green && pixels[i].Red == red && pixels[i].Alpha == alpha)
					{
						pixels[i].Blue = newBlue;
						pixels[i].Green = newGreen;
						pixels[i].Red = newRed;
						pixels[i].Alpha = newAlpha;
					}
				}
				return;
			}
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int i = _index;
				int distance = Math.Abs(pixels[i].Blue - blue) + Math.Abs(pixels[i].Green - green) + Math.Abs(pixels[i].Red - red) + Math.Abs(pixels[i].Alpha - alpha);
				if (distance <= maxDistance)
				{
					pixels[i].Blue = newBlue;
					pixels[i].Green = newGreen;
					pixels[i].Red = newRed;
					pixels[i].Alpha = newAlpha;
				}
			}
		}

		/// <summary>
		/// Adds amount to each pixel's alpha and clamps to 0..255, leaving red, green and blue as
		/// they are: 200 + 80 gives 255 and 30 - 50 gives 0.
		/// </summary>
		private void AdjustTransparency(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int i = _index;
				int alpha = pixels[i].Alpha + amount;
				ClampInt(ref alpha);
				pixels[i].Alpha = (byte)alpha;
			}
		}

		/// <summary>
		/// Inverts red, green and blue through a table where ~level in a byte equals 255 - level,
		/// so 0 maps to 255 and 200 to 55; alpha stays. It walks from the current _index, which
		/// ApplyFilter sets to 0, to the end of the region.
		/// </summary>
		private void Negative(ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[] table = new byte[256];
			for (int level = 0; level <= 255; level++)
			{
				table[level] = (byte)~(byte)level;
			}
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				pixels[i].Blue = table[pixels[i].Blue];
				pixels[i].Green = table[pixels[i].Green];
				pixels[i].Red = table[pixels[i].Red];
				_index++;
			}
		}

		/// <summary>
		/// Turns each fully transparent pixel (alpha 0) into pure blue while its alpha stays 0, and
		/// returns how many pixels changed.
		/// </summary>
		private double TransparencyToBlue(ref ColorPalettes.ColorARGB[] pixels)
		{
			double count = 0.0;
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				if (pixels[i].Alpha == 0)
				{
					pixels[i].Blue = byte.MaxValue;
					pixels[i].Green = 0;
					pixels[i].Red = 0;
					count += 1.0;
				}
				_index++;
			}
			return count;
		}

		/// <summary>
		/// Recolours pixels whose blue is at least their red: red gains the mean of the original
		/// three channels, then blue becomes the distance of the new red from the new mean. Example
		/// (90, 90, 90): red = 90 + 90 = 180, blue = |180 - (180 + 90 + 90) / 3| = 60, giving (180,
		/// 90, 60). Pixels with red above blue keep their values, and green never changes.
		/// </summary>
		private void Fire(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				int blue = pixels[i].Blue;
				int green = pixels[i].Green;
				int red = pixels[i].Red;
				if (blue >= red)
				{
					red = (int)Math.Round(red + (red + green + blue) / 3.0);
					blue = (int)Math.Round(Math.Abs(red - (red + green + blue) / 3.0));
				}
				ClampInt(ref red);
				ClampInt(ref green);
				ClampInt(ref blue);
				pixels[i].Blue = (byte)blue;
				pixels[i].Green = (byte)green;
				pixels[i].Red = (byte)red;
				_index++;
			}
		}

		/// <summary>
		/// Applies the same 255 - level inversion to each palette entry, so an indexed image
		/// inverts without touching its indices; entry alpha is kept.
		/// </summary>
		private void NegativePalette(ref ColorPalettes.ColorPaletteARGB palette)
		{
			byte[] table = new byte[256];
			for (int level = 0; level <= 255; level++)
			{
				table[level] = (byte)~(byte)level;
			}
			for (int entry = 0; entry <= palette.Count - 1; entry++)
			{
				palette.Entries[entry].Blue = table[palette.Entries[entry].Blue];
				palette.Entries[entry].Green = table[palette.Entries[entry].Green];
				palette.Entries[entry].Red = table[palette.Entries[entry].Red];
			}
		}

		/// <summary>
		/// Multiplies red by factor and caps the result at 255: factor 2 turns 100 into 200 and 150
		/// into 255. ApplyFilter passes value rounded to an integer, so only whole factors arrive
		/// here.
		/// </summary>
		private void ScaleRedComponents(float factor, ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				int red = (int)Math.Round((double)(pixels[i].Red * factor));
				if (red > 255)
				{
					red = 255;
				}
				pixels[i].Red = (byte)red;
				_index++;
			}
		}

		/// <summary>
		/// Same as ScaleRedComponents for the blue channel.
		/// </summary>
		private void ScaleBlueComponents(float factor, ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				int blue = (int)Math.Round((double)(pixels[i].Blue * factor));
				if (blue > 255)
				{
					blue = 255;
				}
				pixels[i].Blue = (byte)blue;
				_index++;
			}
		}

		/// <summary>
		/// Same as ScaleRedComponents for the green channel.
		/// </summary>
		private void ScaleGreenComponents(float factor, ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				int green = (int)Math.Round((double)(pixels[i].Green * factor));
				if (green > 255)
				{
					green = 255;
				}
				pixels[i].Green = (byte)green;
				_index++;
			}
		}

		/// <summary>
		/// Keeps only red by zeroing green and blue, from the current _index to the end of the
		/// region.
		/// </summary>
		private void KeepRedComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Blue = 0;
				pixels[_index].Green = 0;
				_index++;
			}
		}

		/// <summary>
		/// Keeps only green by zeroing red and blue.
		/// </summary>
		private void KeepGreenComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Blue = 0;
				pixels[_index].Red = 0;
				_index++;
			}
		}

		/// <summary>
		/// Keeps only blue by zeroing red and green.
		/// </summary>
		private void KeepBlueComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Red = 0;
				pixels[_index].Green = 0;
				_index++;
			}
		}

		/// <summary>
		/// Zeroes the red channel and leaves the others; the green and blue variants below follow
		/// the same pattern.
		/// </summary>
		private void RemoveRedComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Red = 0;
				_index++;
			}
		}

		private void RemoveGreenComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Green = 0;
				_index++;
			}
		}

		private void RemoveBlueComponents(ref ColorPalettes.ColorARGB[] pixels)
		{
			int pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				pixels[_index].Blue = 0;
				_index++;
			}
		}

		/// <summary>
		/// Replaces strongly red pixels with a neutral gray. A pixel qualifies when red is at least
		/// 60, red exceeds 1.5 times its luma (weights 0.299, 0.587, 0.114), and blue or green is
		/// below that luma. Example (R200, G50, B50): luma 94.85 rounds to 95, 200 &gt; 142.5 and
		/// 50 &lt; 95, so the pixel becomes (50, 50, 50).
		/// </summary>
		private void CorrectRedEyes(ref ColorPalettes.ColorARGB[] pixels)
		{
			long pixelCount = _width * _height;
			while (_index < pixelCount)
			{
				int i = _index;
				if (pixels[i].Red >= 60)
				{
					byte luminance = (byte)Math.Round(pixels[i].Blue * 0.114 + pixels[i].Green * 0.587 + pixels[i].Red * 0.299);
					if (pixels[i].Red > luminance * 1.5 && (pixels[i].Blue < luminance | pixels[i].Green < luminance))
					{
						pixels[i].Red = (byte)Math.Round((pixels[i].Blue + pixels[i].Green) / 2.0);
						// Red already holds the mean of blue and green, so copying it gives all
						// three channels that mean.
						pixels[i].Blue = pixels[i].Red;
						pixels[i].Green = pixels[i].Red;
					}
				}
				_index++;
			}
		}

		/// <summary>
		/// True when every pixel has equal red, green and blue. The first mismatch moves _index to
		/// the end, which stops the loop after the increment.
		/// </summary>
		private bool IsGrayscale(ref ColorPalettes.ColorARGB[] pixels)
		{
			bool result = true;
			while (_index < _width * _height)
			{
				int i = _index;
				if (!(pixels[i].Red == pixels[i].Blue & pixels[i].Red == pixels[i].Green))
				{
					result = false;
					_index = _width * _height;
				}
				_index++;
			}
			return result;
		}

		/// <summary>
		/// True when each pixel is pure black (sum 0) or pure white (sum 765); any sum strictly
		/// between them fails and ends the scan.
		/// </summary>
		private bool IsBitonal(ref ColorPalettes.ColorARGB[] pixels)
		{
			bool result = true;
			while (_index < _width * _height)
			{
				int i = _index;
				int sum = pixels[i].Red + pixels[i].Green + pixels[i].Blue;
				if (sum > 0 & sum < 765)
				{
					result = false;
					_index = _width * _height;
				}
				_index++;
			}
			return result;
		}

		/// <summary>
		/// Counts pixels with luma below 140 as dark and reports blank when the dark count is at
		/// most (100 - confidence) percent of all pixels. Example: 1000 pixels with confidence 99
		/// allow 10 dark pixels; confidence 100 allows none, and confidence 0 accepts any region.
		/// </summary>
		private bool IsBlank(int confidence, ref ColorPalettes.ColorARGB[] pixels)
		{
			int darkCount = 0;
			while (_index < _width * _height)
			{
				int i = _index;
				double luminance = pixels[i].Red * 0.299 + pixels[i].Green * 0.587 + pixels[i].Blue * 0.114;
				if (luminance < 140.0)
				{
					darkCount++;
				}
				_index++;
			}
			return darkCount <= _width * _height / 100.0 * (100 - confidence);
		}

		/// <summary>
		/// Same percentage rule as IsBlank, counting pixels whose blue channel is 0 as black.
		/// </summary>
		private bool IsBlankBitonal(int confidence, ref ColorPalettes.ColorARGB[] pixels)
		{
			int blackCount = 0;
			while (_index < _width * _height)
			{
				if (pixels[_index].Blue == 0)
				{
					blackCount++;
				}
				_index++;
			}
			return blackCount <= _width * _height / 100.0 * (100 - confidence);
		}

		/// <summary>
		/// Scales red, green and blue by (amount + 100) / 100 through a clamped table: amount 20
		/// gives 1.2, so 200 becomes 240 and 220 caps at 255, while amount -100 gives black. The
		/// loops run _width times _height iterations; only their product matters, since _index
		/// walks the buffer from 0.
		/// </summary>
		private void Brightness(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[] table = new byte[256];
			float factor = (float)((amount + 100) / 100.0);
			for (_x = 0; _x <= 255; _x++)
			{
				int level = (int)Math.Round((double)(_x * factor));
				ClampInt(ref level);
				table[_x] = (byte)level;
			}
			for (_y = 1; _y <= _width; _y++)
			{
				for (_x = 1; _x <= _height; _x++)
				{
					int i = _index;
					pixels[i].Red = table[pixels[_index].Red];
					pixels[i].Green = table[pixels[_index].Green];
					pixels[i].Blue = table[pixels[_index].Blue];
					_index++;
				}
			}
		}

		/// <summary>
		/// Applies the brightness table to each palette entry instead of to pixels, so the image's
		/// indices stay.
		/// </summary>
		private void BrightnessPalette(int amount, ref ColorPalettes.ColorPaletteARGB palette, ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[] table = new byte[256];
			float factor = (float)((amount + 100) / 100.0);
			for (_x = 0; _x <= 255; _x++)
			{
				int level = (int)Math.Round((double)(_x * factor));
				ClampInt(ref level);
				table[_x] = (byte)level;
			}
			for (_x = 0; _x <= palette.Count - 1; _x++)
			{
				int entry = _x;
				palette.Entries[entry].Red = table[palette.Entries[entry].Red];
				palette.Entries[entry].Green = table[palette.Entries[entry].Green];
				palette.Entries[entry].Blue = table[palette.Entries[entry].Blue];
			}
		}

		/// <summary>
		/// Lightens the first row of each pair by 20 percent and darkens the second by 20 percent.
		/// Lightened values cap at 255: 200 becomes 240 and 213 (255.6) caps at 255, while 200
		/// darkens to 160. Rows are paired from the top, so with an odd height the last row is left
		/// unchanged.
		/// </summary>
		private void Scanline(ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[] lighten = new byte[256];
			byte[] darken = new byte[256];
			int darkenPercent = 20;
			int lightenPercent = 20;
			float lightenFactor = (float)(1.0 + lightenPercent / 100.0);
			float darkenFactor = (float)(1.0 - darkenPercent / 100.0);
			for (_x = 0; _x <= 255; _x++)
			{
				if (_x * lightenFactor > 255f)
				{
					lighten[_x] = byte.MaxValue;
				}
				else
				{
					lighten[_x] = (byte)Math.Round((double)(_x * lightenFactor));
				}
				if (_x * darkenFactor < 0f)
				{
					darken[_x] = 0;
				}
				else
				{
					darken[_x] = (byte)Math.Round((double)(_x * darkenFactor));
				}
			}
			for (_y = 1; _y <= _height - 1; _y += 2)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					pixels[_index].Red = lighten[pixels[_index].Red];
					pixels[_index].Green = lighten[pixels[_index].Green];
					pixels[_index].Blue = lighten[pixels[_index].Blue];
					pixels[_index + _width].Red = darken[pixels[_index + _width].Red];
					pixels[_index + _width].Green = darken[pixels[_index + _width].Green];
					pixels[_index + _width].Blue = darken[pixels[_index + _width].Blue];
					_index++;
				}
				// _index has advanced across one row; adding another row step skips the darkened
				// row to the start of the next pair.
				_index += _width;
			}
		}

		/// <summary>
		/// Writes into target a colour with the given hue and saturation for each pixel, its
		/// lightness taken from the same pixel in source; target alpha is left as it was.
		/// </summary>
		private void Colorize(float hue, float saturation, float luminance, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			byte red = 0;
			byte green = 0;
			byte blue = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					// Intensity runs 0..1 (R+G+B over 765). It is scaled by luminance before the
					// HSL-style conversion in ColorMath.HslToRgb, so the hue and saturation are fixed and only
					// the lightness follows the source.
					float intensity = (float)((source[_index].Red + source[_index].Green + source[_index].Blue) / 765.0);
					TorreZo.ColorMath.HslToRgb(hue, saturation, intensity * luminance, ref red, ref green, ref blue);
					target[_index].Red = red;
					target[_index].Green = green;
					target[_index].Blue = blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Blends each interior pixel with its four orthogonal neighbours, the center weighted 101
		/// - amount over a divisor of that weight + 4. amount 100 gives weight 1 and a plain mean
		/// of five; amount 1 gives the center 100/104. It works in place, so the left and upper
		/// neighbours already hold softened values; the border rows and columns stay.
		/// </summary>
		private void Soften(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			int weight = 101 - amount;
			int divisor = weight + 4;
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					pixels[_index].Red = (byte)((weight * pixels[_index].Red + pixels[_index + 1].Red + pixels[_index - 1].Red + pixels[_index + _width].Red + pixels[_index - _width].Red) / divisor);
					pixels[_index].Green = (byte)((weight * pixels[_index].Green + pixels[_index + 1].Green + pixels[_index - 1].Green + pixels[_index + _width].Green + pixels[_index - _width].Green) / divisor);
					pixels[_index].Blue = (byte)((weight * pixels[_index].Blue + pixels[_index + 1].Blue + pixels[_index - 1].Blue + pixels[_index + _width].Blue + pixels[_index - _width].Blue) / divisor);
				}
			}
		}

		/// <summary>
		/// Writes |lower-right neighbour - pixel + offset| per channel, with the offset split from
		/// colorValue (high byte for red, middle for green, low for blue), clamped to 0..255. The
		/// loops stop one short of the last row and column so the lower-right neighbour exists;
		/// those edges keep their values. Example red: pixel 100, neighbour 150, high byte 128
		/// gives 178.
		/// </summary>
		private void Engrave(int colorValue, ref ColorPalettes.ColorARGB[] pixels)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (_y = 1; _y <= _height - 1; _y++)
			{
				for (_x = 1; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = Math.Abs(pixels[_index + _width + 1].Red - pixels[_index].Red + highByte);
					int green = Math.Abs(pixels[_index + _width + 1].Green - pixels[_index].Green + middleByte);
					int blue = Math.Abs(pixels[_index + _width + 1].Blue - pixels[_index].Blue + lowByte);
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					// The clamped blue result is stored in Red and the red result in Blue; green
					// goes to Green.
					pixels[_index].Red = (byte)blue;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)red;
				}
			}
		}

		/// <summary>
		/// Replaces each pixel with one at a random offset on each axis. amount 6, also used for 0
		/// or less, gives half 3 and offsets round(Rnd * 6 - 3), from -3 to 3. An offset that would
		/// leave the region resets to 0 on that axis only. It reads and writes the same buffer, so
		/// a pick can return a pixel that already moved.
		/// </summary>
		private void Diffuse(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			if (amount <= 0)
			{
				amount = 6;
			}
			int half = (int)Math.Round(amount / 2.0);
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int offsetX = (int)Math.Round((double)(Microsoft.VisualBasic.VBMath.Rnd() * amount - half));
					int offsetY = (int)Math.Round((double)(Microsoft.VisualBasic.VBMath.Rnd() * amount - half));
					if (_x + offsetX < 1)
					{
						offsetX = 0;
					}
					if (_x + offsetX > _width)
					{
						offsetX = 0;
					}
					if (_y + offsetY < 1)
					{
						offsetY = 0;
					}
					if (_y + offsetY > _height)
					{
						offsetY = 0;
					}
					int sourceIndex = _x - 1 + offsetX + (_y - 1 + offsetY) * _width;
					pixels[_index].Red = pixels[sourceIndex].Red;
					pixels[_index].Green = pixels[sourceIndex].Green;
					pixels[_index].Blue = pixels[sourceIndex].Blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Averages each interior pixel with its four orthogonal neighbours, e.g. (100 + 4 * 50) /
		/// 5 = 60. It works in place, so left and upper neighbours are already smoothed; border
		/// pixels keep their values.
		/// </summary>
		private void Smooth(ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = pixels[_index].Red + pixels[_index - 1].Red + pixels[_index - _width].Red + pixels[_index + _width].Red + pixels[_index + 1].Red;
					int green = pixels[_index].Green + pixels[_index - 1].Green + pixels[_index - _width].Green + pixels[_index + _width].Green + pixels[_index + 1].Green;
					int blue = pixels[_index].Blue + pixels[_index - 1].Blue + pixels[_index - _width].Blue + pixels[_index + _width].Blue + pixels[_index + 1].Blue;
					pixels[_index].Red = (byte)(red / 5);
					pixels[_index].Green = (byte)(green / 5);
					pixels[_index].Blue = (byte)(blue / 5);
				}
			}
		}

		/// <summary>
		/// Whitens a black pixel (blue 0 in source) whose four orthogonal neighbours are all white
		/// (blue 255). Only the blue channel is tested, and every decision reads source, so one
		/// removal never changes the test for the next pixel.
		/// </summary>
		private void RemoveIsolatedBlack(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					if (source[_index].Blue == 0 && source[_index - 1].Blue == byte.MaxValue && source[_index + 1].Blue == byte.MaxValue && source[_index - _width].Blue == byte.MaxValue && source[_index + _width].Blue == byte.MaxValue)
					{
						SetPixelGray(target, _index, byte.MaxValue);
					}
				}
			}
		}

		/// <summary>
		/// Converts the region to black and white by error diffusion. Intensity is (R + G + B) / 3
		/// and the threshold is the mean intensity of the whole region rather than a fixed
		/// midpoint. Each pixel's error goes to the next two pixels of its row with weights 8 and 4
		/// over 32, and to the five pixels below, columns -2 to +2, with 2, 4, 8, 4, 2 over 32.
		/// </summary>
		private void BurkeBw(ref ColorPalettes.ColorARGB[] pixels, int diffusion)
		{
			// Rows 1 to 7 hold each weight's share for errors -255 to 255, stored at error + 255;
			// row 0 is unused. Integer division truncates toward zero, so an error of 100 gives
			// 25, 12 and 6, and -100 gives -25, -12 and -6.
			int[,] errorTable = new int[8, 511];
			int[] intensityTable = new int[766];
			// Two rows of pending error, the current line and the next, indexed by 1-based column;
			// column 0 is unused.
			int[,] errors = new int[2, _width + 1];
			for (_x = 0; _x <= 765; _x++)
			{
				intensityTable[_x] = _x / 3;
			}
			for (_x = -255; _x <= 255; _x++)
			{
				errorTable[1, _x + 255] = 8 * _x / 32;
				errorTable[2, _x + 255] = 4 * _x / 32;
				errorTable[3, _x + 255] = 2 * _x / 32;
				errorTable[4, _x + 255] = 4 * _x / 32;
				errorTable[5, _x + 255] = 8 * _x / 32;
				errorTable[6, _x + 255] = 4 * _x / 32;
				errorTable[7, _x + 255] = 2 * _x / 32;
			}
			int error = 0;
			long threshold = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					threshold += intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					_index++;
				}
			}
			// Example: a 2-pixel region with intensities 100 and 201 has mean 150.5, which
			// Math.Round takes to 150 (half to even).
			threshold = (int)Math.Round((double)threshold / (double)(_width * _height));
			_index = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					int intensity = intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					// diffusion scales the pending error by 10 / diffusion: 10 applies it fully,
					// 20 halves it, 5 doubles it. With integer math, pending 15 and diffusion 20
					// give 150 / 20 = 7.
					intensity = intensity + errors[0, _x] * 10 / diffusion;
					// Clamping keeps intensity in 0..255, so with a level of 0 or 255 the error
					// stays within -255..255 and error + 255 always indexes the tables.
					ClampInt(ref intensity);
					byte level = intensity < threshold ? (byte)0 : byte.MaxValue;
					SetPixelGray(pixels, i, level);
					error = intensity - level;
					if (_x < _width)
					{
						errors[0, _x + 1] += errorTable[1, error + 255];
					}
					if (_x < _width - 1)
					{
						errors[0, _x + 2] += errorTable[2, error + 255];
					}
					if (_y < _height)
					{
						if (_x > 2)
						{
							errors[1, _x - 2] += errorTable[3, error + 255];
						}
						if (_x > 1)
						{
							errors[1, _x - 1] += errorTable[4, error + 255];
						}
						errors[1, _x] += errorTable[5, error + 255];
						if (_x < _width)
						{
							errors[1, _x + 1] += errorTable[6, error + 255];
						}
						if (_x < _width - 1)
						{
							errors[1, _x + 2] += errorTable[7, error + 255];
						}
					}
					_index++;
				}
				// The next-line errors become the current line and the next line is cleared before
				// the following row.
				for (_x = 1; _x <= _width; _x++)
				{
					errors[0, _x] = errors[1, _x];
					errors[1, _x] = 0;
				}
			}
			errors = null;
		}

		/// <summary>
		/// Same scheme as BurkeBw with three error rows and weights over 42: 8 and 4 to the right,
		/// 2, 4, 8, 4, 2 on the next line and 1, 2, 4, 2, 1 on the line after, columns -2 to +2;
		/// the weights add to 42.
		/// </summary>
		private void StuckiBw(ref ColorPalettes.ColorARGB[] pixels, int diffusion)
		{
			// Rows 1 to 12 hold the weight shares at error + 255; an error of 84 gives 16, 8, 4
			// and 2 for weights 8, 4, 2 and 1.
			int[,] errorTable = new int[13, 511];
			byte[] intensityTable = new byte[766];
			int[,] errors = new int[3, _width + 1];
			for (_x = 0; _x <= 765; _x++)
			{
				intensityTable[_x] = (byte)(_x / 3);
			}
			for (_x = -255; _x <= 255; _x++)
			{
				errorTable[1, _x + 255] = 8 * _x / 42;
				errorTable[2, _x + 255] = 4 * _x / 42;
				errorTable[3, _x + 255] = 2 * _x / 42;
				errorTable[4, _x + 255] = 4 * _x / 42;
				errorTable[5, _x + 255] = 8 * _x / 42;
				errorTable[6, _x + 255] = 4 * _x / 42;
				errorTable[7, _x + 255] = 2 * _x / 42;
				errorTable[8, _x + 255] = 1 * _x / 42;
				errorTable[9, _x + 255] = 2 * _x / 42;
				errorTable[10, _x + 255] = 4 * _x / 42;
				errorTable[11, _x + 255] = 2 * _x / 42;
				errorTable[12, _x + 255] = 1 * _x / 42;
			}
			int error = 0;
			for (_x = 1; _x <= _width; _x++)
			{
				errors[0, _x] = 0;
				errors[1, _x] = 0;
				errors[2, _x] = 0;
			}
			long threshold = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					threshold += intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					_index++;
				}
			}
			threshold = (int)Math.Round((double)threshold / (double)(_width * _height));
			_index = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					int intensity = intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					intensity = intensity + errors[0, _x] * 10 / diffusion;
					ClampInt(ref intensity);
					byte level = intensity < threshold ? (byte)0 : byte.MaxValue;
					SetPixelGray(pixels, i, level);
					error = intensity - level;
					if (_x < _width)
					{
						errors[0, _x + 1] += errorTable[1, error + 255];
					}
					if (_x < _width - 1)
					{
						errors[0, _x + 2] += errorTable[2, error + 255];
					}
					if (_y < _height)
					{
						if (_x > 2)
						{
							errors[1, _x - 2] += errorTable[3, error + 255];
						}
						if (_x > 1)
						{
							errors[1, _x - 1] += errorTable[4, error + 255];
						}
						errors[1, _x] += errorTable[5, error + 255];
						if (_x < _width)
						{
							errors[1, _x + 1] += errorTable[6, error + 255];
						}
						if (_x < _width - 1)
						{
							errors[1, _x + 2] += errorTable[7, error + 255];
						}
					}
					if (_y < _height - 1)
					{
						if (_x > 2)
						{
							errors[2, _x - 2] += errorTable[8, error + 255];
						}
						if (_x > 1)
						{
							errors[2, _x - 1] += errorTable[9, error + 255];
						}
						errors[2, _x] += errorTable[10, error + 255];
						if (_x < _width)
						{
							errors[2, _x + 1] += errorTable[11, error + 255];
						}
						if (_x < _width - 1)
						{
							errors[2, _x + 2] += errorTable[12, error + 255];
						}
					}
					_index++;
				}
				// The three error rows shift up one place after each line, and the farthest row is
				// cleared.
				for (_x = 1; _x <= _width; _x++)
				{
					errors[0, _x] = errors[1, _x];
					errors[1, _x] = errors[2, _x];
					errors[2, _x] = 0;
				}
			}
		}

		/// <summary>
		/// Error diffusion with 7/16 of the error to the right and 3/16, 5/16 and 1/16 to the
		/// lower-left, lower and lower-right pixels, using the region's mean intensity as the
		/// threshold and the diffusion scaling of BurkeBw. Error rows 1 and 2 hold the current and
		/// next line; row 0 is unused.
		/// </summary>
		private void FloydSteinbergBwDither(ref ColorPalettes.ColorARGB[] pixels, int diffusion)
		{
			int[,] errors = new int[3, _width + 1];
			int[,] errorTable = new int[5, 511];
			byte[] intensityTable = new byte[766];
			for (_x = 0; _x <= 765; _x++)
			{
				intensityTable[_x] = (byte)(_x / 3);
			}
			for (_x = -255; _x <= 255; _x++)
			{
				// After truncation an error of 100 splits into 43, 18, 31 and 6, 98 in total.
				errorTable[1, _x + 255] = 7 * _x / 16;
				errorTable[2, _x + 255] = 3 * _x / 16;
				errorTable[3, _x + 255] = 5 * _x / 16;
				errorTable[4, _x + 255] = 1 * _x / 16;
			}
			int error = 0;
			for (_x = 1; _x <= _width; _x++)
			{
				errors[1, _x] = 0;
				errors[2, _x] = 0;
			}
			long threshold = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					threshold += intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					_index++;
				}
			}
			threshold = (int)Math.Round((double)threshold / (double)(_width * _height));
			_index = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int i = _index;
					int intensity = intensityTable[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
					intensity = intensity + errors[1, _x] * 10 / diffusion;
					ClampInt(ref intensity);
					byte level = intensity < threshold ? (byte)0 : byte.MaxValue;
					SetPixelGray(pixels, i, level);
					error = intensity - level;
					if (_x < _width)
					{
						errors[1, _x + 1] += errorTable[1, error + 255];
					}
					if (_y < _height)
					{
						if (_x > 1)
						{
							errors[2, _x - 1] += errorTable[2, error + 255];
						}
						errors[2, _x] += errorTable[3, error + 255];
						if (_x < _width)
						{
							errors[2, _x + 1] += errorTable[4, error + 255];
						}
					}
					_index++;
				}
				for (_x = 1; _x <= _width; _x++)
				{
					errors[1, _x] = errors[2, _x];
					errors[2, _x] = 0;
				}
			}
		}

		/// <summary>
		/// Whitens a 2x2 black block whose twelve surrounding pixels are all white, with the
		/// block's upper-left at the current pixel. Only source's blue channel is tested. The loops
		/// stop two short of the right and bottom edges so the ring's far column and row, at +2,
		/// stay inside the region.
		/// </summary>
		private void RemoveIsolatedBlack2x2(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 2; _y++)
			{
				for (_x = 2; _x <= _width - 2; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					if (source[_index].Blue == 0 && source[_index + 1].Blue == 0 && source[_index + _width].Blue == 0 && source[_index + _width + 1].Blue == 0 && source[_index - _width - 1].Blue == byte.MaxValue && source[_index - _width].Blue == byte.MaxValue && source[_index - _width + 1].Blue == byte.MaxValue && source[_index - _width + 2].Blue == byte.MaxValue && source[_index - 1].Blue == byte.MaxValue && source[_index + 2].Blue == byte.MaxValue && source[_index + _width - 1].Blue == byte.MaxValue && source[_index + _width + 2].Blue == byte.MaxValue && source[_index + _width * 2 - 1].Blue == byte.MaxValue && source[_index + _width * 2].Blue == byte.MaxValue && source[_index + _width * 2 + 1].Blue == byte.MaxValue && source[_index + _width * 2 + 2].Blue == byte.MaxValue)
					{
						SetPixelGray(target, _index, byte.MaxValue);
						SetPixelGray(target, _index + 1, byte.MaxValue);
						SetPixelGray(target, _index + _width, byte.MaxValue);
						SetPixelGray(target, _index + _width + 1, byte.MaxValue);
					}
				}
			}
		}

		/// <summary>
		/// 3x3 median per channel: the nine values of a channel around the pixel are sorted and the
		/// fifth, index 4, goes to target. Border pixels keep their copied values.
		/// </summary>
		private void Despeckle(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			byte[] blues = new byte[9];
			byte[] greens = new byte[9];
			byte[] reds = new byte[9];
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					// Channel numbers follow GetChannel: 2 is blue, 1 green, 0 red.
					FillNeighborhood(source, blues, 1, 2);
					FillNeighborhood(source, greens, 1, 1);
					FillNeighborhood(source, reds, 1, 0);
					SortBytes(ref blues);
					SortBytes(ref greens);
					SortBytes(ref reds);
					target[_index].Blue = blues[4];
					target[_index].Green = greens[4];
					target[_index].Red = reds[4];
				}
			}
		}

		/// <summary>
		/// 5x5 median per channel: 25 values are sorted and index 12 is taken. The loops start and
		/// end two pixels from each edge so the window stays inside; the two outer rows and columns
		/// keep their values.
		/// </summary>
		private void DespeckleMore(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			byte[] values = new byte[25];
			for (_y = 3; _y <= _height - 2; _y++)
			{
				for (_x = 3; _x <= _width - 2; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					// values is refilled in full for each channel, so the previous sort leaves
					// nothing behind.
					FillNeighborhood(source, values, 2, 2);
					Array.Sort(values);
					target[_index].Blue = values[12];
					FillNeighborhood(source, values, 2, 1);
					Array.Sort(values);
					target[_index].Green = values[12];
					FillNeighborhood(source, values, 2, 0);
					Array.Sort(values);
					target[_index].Red = values[12];
				}
			}
		}

		/// <summary>
		/// Grows black areas: each pixel black in source (blue 0) paints neighbours black in
		/// target. size 1 paints all eight neighbours, 2 the four orthogonal ones, 3 only the
		/// pixels above and below; any other size changes nothing. Reading from source keeps newly
		/// painted pixels from spreading further in the same pass.
		/// </summary>
		private void DilateBlack(int size, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			switch (size)
			{
			case 1:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == 0)
						{
							SetPixelGray(target, _index - _width - 1, 0);
							SetPixelGray(target, _index - _width, 0);
							SetPixelGray(target, _index - _width + 1, 0);
							SetPixelGray(target, _index - 1, 0);
							SetPixelGray(target, _index + 1, 0);
							SetPixelGray(target, _index + _width - 1, 0);
							SetPixelGray(target, _index + _width, 0);
							SetPixelGray(target, _index + _width + 1, 0);
						}
					}
				}
				break;
			case 2:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == 0)
						{
							SetPixelGray(target, _index - _width, 0);
							SetPixelGray(target, _index - 1, 0);
							SetPixelGray(target, _index + 1, 0);
							SetPixelGray(target, _index + _width, 0);
						}
					}
				}
				break;
			case 3:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == 0)
						{
							SetPixelGray(target, _index - _width, 0);
							SetPixelGray(target, _index + _width, 0);
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// Blackens a white pixel lying between two black ones: direction 1 tests left and right,
		/// direction 2 above and below; other values change nothing. Every test reads source's blue
		/// channel.
		/// </summary>
		private void FillHolesBlack(int direction, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			switch (direction)
			{
			case 1:
				for (_y = 1; _y <= _height; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == byte.MaxValue && source[_index - 1].Blue == 0 && source[_index + 1].Blue == 0)
						{
							SetPixelGray(target, _index, 0);
						}
					}
				}
				break;
			case 2:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 1; _x <= _width; _x++)
					{
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == byte.MaxValue && source[_index - _width].Blue == 0 && source[_index + _width].Blue == 0)
						{
							SetPixelGray(target, _index, 0);
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// Whitens a black run of exactly lineWidth pixels, 1 to 3, that has white on both ends.
		/// orientation 1 tests along rows, so it clears vertical strokes that thin; orientation 2
		/// tests down columns and clears horizontal ones. Other widths or orientations change
		/// nothing.
		/// </summary>
		private void RemoveLines(int orientation, int lineWidth, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			switch (lineWidth)
			{
			case 1:
				switch (orientation)
				{
				case 1:
					for (_y = 1; _y <= _height; _y++)
					{
						for (_x = 2; _x <= _width - 1; _x++)
						{
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - 1].Blue == byte.MaxValue && source[_index + 1].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
							}
						}
					}
					break;
				case 2:
					for (_y = 2; _y <= _height - 1; _y++)
					{
						for (_x = 1; _x <= _width; _x++)
						{
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - _width].Blue == byte.MaxValue && source[_index + _width].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
							}
						}
					}
					break;
				}
				break;
			case 2:
				switch (orientation)
				{
				case 1:
					for (_y = 1; _y <= _height; _y++)
					{
						for (_x = 2; _x <= _width - 2; _x++)
						{
							// A width-2 run is two black pixels with white before and after, so
							// index + 2 is the closing white pixel.
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - 1].Blue == byte.MaxValue && source[_index + 1].Blue == 0 && source[_index + 2].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
								SetPixelGray(target, _index + 1, byte.MaxValue);
							}
						}
					}
					break;
				case 2:
					for (_y = 2; _y <= _height - 2; _y++)
					{
						for (_x = 1; _x <= _width; _x++)
						{
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - _width].Blue == byte.MaxValue && source[_index + _width].Blue == 0 && source[_index + _width * 2].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
								SetPixelGray(target, _index + _width, byte.MaxValue);
							}
						}
					}
					break;
				}
				break;
			case 3:
				switch (orientation)
				{
				case 1:
					for (_y = 1; _y <= _height; _y++)
					{
						for (_x = 3; _x <= _width - 3; _x++)
						{
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - 1].Blue == byte.MaxValue && source[_index + 1].Blue == 0 && source[_index + 2].Blue == 0 && source[_index + 3].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
								SetPixelGray(target, _index + 1, byte.MaxValue);
								SetPixelGray(target, _index + 2, byte.MaxValue);
							}
						}
					}
					break;
				case 2:
					for (_y = 3; _y <= _height - 3; _y++)
					{
						for (_x = 1; _x <= _width; _x++)
						{
							_index = (_y - 1) * _width + _x - 1;
							if (source[_index].Blue == 0 && source[_index - _width].Blue == byte.MaxValue && source[_index + _width].Blue == 0 && source[_index + _width * 2].Blue == 0 && source[_index + _width * 3].Blue == byte.MaxValue)
							{
								SetPixelGray(target, _index, byte.MaxValue);
								SetPixelGray(target, _index + _width, byte.MaxValue);
								SetPixelGray(target, _index + _width * 2, byte.MaxValue);
							}
						}
					}
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Shrinks black areas: a pixel stays black only if it and its four orthogonal neighbours
		/// (size 1) or all eight neighbours (size 2) are black in source; otherwise target gets
		/// white. White pixels are simply rewritten as white. Border pixels, and every pixel for
		/// other sizes, are untouched.
		/// </summary>
		private void ErodeBlack(int size, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			switch (size)
			{
			case 1:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						bool keep = false;
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == 0 && source[_index - _width].Blue == 0 && source[_index + _width].Blue == 0 && source[_index + 1].Blue == 0 && source[_index - 1].Blue == 0)
						{
							keep = true;
						}
						if (!keep)
						{
							SetPixelGray(target, _index, byte.MaxValue);
						}
					}
				}
				break;
			case 2:
				for (_y = 2; _y <= _height - 1; _y++)
				{
					for (_x = 2; _x <= _width - 1; _x++)
					{
						bool keep = false;
						_index = (_y - 1) * _width + _x - 1;
						if (source[_index].Blue == 0 && source[_index - _width].Blue == 0 && source[_index + _width].Blue == 0 && source[_index + 1].Blue == 0 && source[_index - 1].Blue == 0 && source[_index - _width - 1].Blue == 0 && source[_index - _width + 1].Blue == 0 && source[_index + _width - 1].Blue == 0 && source[_index + _width + 1].Blue == 0)
						{
							keep = true;
						}
						if (!keep)
						{
							SetPixelGray(target, _index, byte.MaxValue);
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// Raises each channel, scaled to 0..1, to the power 100 / amount. amount 200 gives
		/// exponent 0.5 and lightens 64 to 128; amount 50 gives exponent 2 and darkens 64 to 16.
		/// amount 0 is treated as 1, giving exponent 100.
		/// </summary>
		private void Gamma(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			double[] table = new double[256];
			if (amount == 0)
			{
				amount = 1;
			}
			float gamma = (float)(amount / 100.0);
			double exponent = 1f / gamma;
			for (_x = 0; _x <= 255; _x++)
			{
				table[_x] = _x / 255.0;
			}
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					double red = Math.Pow(table[pixels[_index].Red], exponent);
					double green = Math.Pow(table[pixels[_index].Green], exponent);
					double blue = Math.Pow(table[pixels[_index].Blue], exponent);
					pixels[_index].Red = (byte)Math.Round(red * 255.0);
					pixels[_index].Green = (byte)Math.Round(green * 255.0);
					pixels[_index].Blue = (byte)Math.Round(blue * 255.0);
					_index++;
				}
			}
		}

		/// <summary>
		/// Moves each channel away from or toward the pixel's mean (R + G + B) / 3 by factor amount
		/// / 100, then clamps. amount 0 leaves pixels unchanged and -100 turns each pixel gray at
		/// its mean; with 100, (200, 100, 0) and mean 100 becomes 300, 100, -100, clamped to (255,
		/// 100, 0).
		/// </summary>
		private void Saturation(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			int[] intensityTable = new int[766];
			for (int level = 0; level <= 765; level++)
			{
				intensityTable[level] = level / 3;
			}
			float factor = (float)(amount / 100.0);
			for (int row = 1; row <= _height; row++)
			{
				for (int column = 1; column <= _width; column++)
				{
					int red = pixels[_index].Red;
					int green = pixels[_index].Green;
					int blue = pixels[_index].Blue;
					int intensity = intensityTable[red + green + blue];
					red = (int)Math.Round((double)(red + factor * (red - intensity)));
					green = (int)Math.Round((double)(green + factor * (green - intensity)));
					blue = (int)Math.Round((double)(blue + factor * (blue - intensity)));
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Adds independent random noise to each channel, uniform in [-amount, amount + 1) before
		/// rounding, then clamps; with amount 10 a channel of 100 can end anywhere from 90 to 111.
		/// </summary>
		private void AddNoise(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int red = (int)Math.Round((double)(pixels[_index].Red + ((amount * 2 + 1) * Microsoft.VisualBasic.VBMath.Rnd() - amount)));
					int green = (int)Math.Round((double)(pixels[_index].Green + ((amount * 2 + 1) * Microsoft.VisualBasic.VBMath.Rnd() - amount)));
					int blue = (int)Math.Round((double)(pixels[_index].Blue + ((amount * 2 + 1) * Microsoft.VisualBasic.VBMath.Rnd() - amount)));
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Stretches each channel independently so its lowest value becomes 0 and its highest 255.
		/// A channel with a single value across the region uses 0..255 as its range and so stays
		/// unchanged. Example red from 50 to 200: 50 maps to 0, 125 to 127.5 which rounds to 128,
		/// and 200 to 255.
		/// </summary>
		private void Stretch(ref ColorPalettes.ColorARGB[] pixels)
		{
			int minRed = 255;
			int maxRed = 0;
			int minGreen = 255;
			int maxGreen = 0;
			int minBlue = 255;
			int maxBlue = 0;
			int red;
			int green;
			int blue;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					red = pixels[_index].Red;
					green = pixels[_index].Green;
					blue = pixels[_index].Blue;
					if (red < minRed)
					{
						minRed = red;
					}
					if (red > maxRed)
					{
						maxRed = red;
					}
					if (green < minGreen)
					{
						minGreen = green;
					}
					if (green > maxGreen)
					{
						maxGreen = green;
					}
					if (blue < minBlue)
					{
						minBlue = blue;
					}
					if (blue > maxBlue)
					{
						maxBlue = blue;
					}
					_index++;
				}
			}
			if (maxRed == minRed)
			{
				maxRed = 255;
				minRed = 0;
			}
			if (maxGreen == minGreen)
			{
				maxGreen = 255;
				minGreen = 0;
			}
			if (maxBlue == minBlue)
			{
				maxBlue = 255;
				minBlue = 0;
			}
			// The first pass left _index at the end of the buffer, so it is reset for the mapping
			// pass.
			_index = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					red = pixels[_index].Red;
					green = pixels[_index].Green;
					blue = pixels[_index].Blue;
					red = (int)Math.Round((double)(255 * (red - minRed)) / (double)(maxRed - minRed));
					green = (int)Math.Round((double)(255 * (green - minGreen)) / (double)(maxGreen - minGreen));
					blue = (int)Math.Round((double)(255 * (blue - minBlue)) / (double)(maxBlue - minBlue));
					ClampInt(ref red);
					ClampInt(ref green);
					ClampInt(ref blue);
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Squeezes each row toward the center by an amount that follows a circle. For row y, curve
		/// = ((y - centerY) / centerY)^2 capped at 1, margin = round(centerX * (1 - sqrt(1 -
		/// curve))) - 1 and scale = (width - 2 * margin) / width; source pixels are copied into
		/// target columns around margin + x * scale, clamped to the row.
		/// </summary>
		private void MirrorRounded(bool fillWhite, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			if (fillWhite)
			{
				for (_y = 1; _y <= _height; _y++)
				{
					for (_x = 1; _x <= _width; _x++)
					{
						SetPixelGray(target, _index, byte.MaxValue);
						_index++;
					}
				}
				_index = 0;
			}
			int centerX = (int)Math.Round(_width / 2.0);
			int centerY = (int)Math.Round(_height / 2.0);
			int targetColumn = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				double curve = Math.Pow((double)(_y - centerY) / (double)centerY, 2.0);
				if (curve > 1.0)
				{
					curve = 1.0;
				}
				// For a 100 by 100 region: row 50 gives curve 0, margin -1 and scale 1.02, a
				// slight widening; row 1 gives curve 0.9604, margin 39 and scale 0.22, so the row
				// fits in about 22 columns; row 100 gives margin 49 and scale 0.02.
				int margin = (int)Math.Round(centerX * (1.0 - Math.Sqrt(1.0 - curve))) - 1;
				double scale = (double)(_width - 2 * margin) / (double)_width;
				for (_x = 1; _x <= _width; _x++)
				{
					if (targetColumn < 0)
					{
						targetColumn = 0;
					}
					else if (targetColumn > _width - 1)
					{
						targetColumn = _width - 1;
					}
					int targetIndex = (_y - 1) * _width + targetColumn;
					target[targetIndex].Red = source[_index].Red;
					target[targetIndex].Green = source[_index].Green;
					target[targetIndex].Blue = source[_index].Blue;
					// The column is computed after the copy, so pixel x is placed at the column
					// derived from x - 1, and the first pixel of a row uses the value left by the
					// previous row after clamping.
					targetColumn = (int)Math.Round(margin + _x * scale);
					_index++;
				}
			}
		}

		/// <summary>
		/// Rotates pixels around the region center by an angle that grows linearly with distance:
		/// angle = distance / maxSize * maxAngle, where maxSize is the larger side and maxAngle =
		/// amount / 10 * pi after amount is clamped to 1..100. With amount 10, maxAngle is pi, so a
		/// pixel half of maxSize from the center turns a quarter circle. Target pixels whose source
		/// falls outside are made white only when fillOutside is true.
		/// </summary>
		private void ApplyTwirl(double amount, bool fillOutside, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			int maxSize;
			if (_height > _width)
			{
				maxSize = _height;
			}
			else
			{
				maxSize = _width;
			}
			int centerX = (int)Math.Round(_width / 2.0);
			int centerY = (int)Math.Round(_height / 2.0);
			if (amount < 1.0)
			{
				amount = 1.0;
			}
			if (amount > 100.0)
			{
				amount = 100.0;
			}
			double maxAngle = amount / 10.0 * Math.PI;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					double distance = Math.Sqrt(Math.Pow((double)(_x - centerX), 2.0) + Math.Pow((double)(_y - centerY), 2.0));
					double angle = distance / maxSize * maxAngle;
					double sine = Math.Sin(angle);
					double cosine = Math.Cos(angle);
					// sourceY is computed only when sourceX is inside, since an outside x already
					// settles the pixel.
					int sourceX = (int)Math.Round(centerX + (_x - centerX) * cosine - (_y - centerY) * sine);
					if (sourceX < 1 | sourceX > _width)
					{
						if (fillOutside)
						{
							SetPixelGray(target, _index, byte.MaxValue);
						}
					}
					else
					{
						int sourceY = (int)Math.Round(centerY + (_y - centerY) * cosine + (_x - centerX) * sine);
						if (sourceY < 1 | sourceY > _height)
						{
							if (fillOutside)
							{
								SetPixelGray(target, _index, byte.MaxValue);
							}
						}
						else
						{
							int sourceIndex = (sourceY - 1) * _width + sourceX - 1;
							target[_index].Green = source[sourceIndex].Green;
							target[_index].Blue = source[sourceIndex].Blue;
							target[_index].Red = source[sourceIndex].Red;
						}
					}
					_index++;
				}
			}
		}

		/// <summary>
		/// Subtracts the 3x3 per-channel minimum of source from each interior target pixel. Target
		/// starts as a copy of source and each pixel is written once, so the value reduced is the
		/// source center, which is never below the window minimum; results stay in 0..255 and flat
		/// areas become 0.
		/// </summary>
		private void Connection(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					target[_index].Red = (byte)(target[_index].Red - GetNeighborhoodMinimum(source, 0));
					target[_index].Green = (byte)(target[_index].Green - GetNeighborhoodMinimum(source, 1));
					target[_index].Blue = (byte)(target[_index].Blue - GetNeighborhoodMinimum(source, 2));
				}
			}
		}

		/// <summary>
		/// Thresholds each pixel against a 4x4 table repeated across the region. The pixel's level
		/// is 1 + ((R + G + B) / 3) / 16, from 1 to 16, and it turns black when that level is below
		/// the table entry at its position. Example intensity 128: level 9, black at the seven
		/// cells holding 10 to 16, white at the other nine.
		/// </summary>
		private void OrderedDitherBw(ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[,] thresholds = new byte[5, 5];
			int[] levelTable = new int[766];
			thresholds[1, 1] = 1;
			thresholds[1, 2] = 9;
			thresholds[1, 3] = 3;
			thresholds[1, 4] = 11;
			thresholds[2, 1] = 13;
			thresholds[2, 2] = 5;
			thresholds[2, 3] = 15;
			thresholds[2, 4] = 7;
			thresholds[3, 1] = 4;
			thresholds[3, 2] = 12;
			thresholds[3, 3] = 2;
			thresholds[3, 4] = 10;
			thresholds[4, 1] = 16;
			thresholds[4, 2] = 8;
			thresholds[4, 3] = 14;
			thresholds[4, 4] = 6;
			for (_x = 0; _x <= 765; _x++)
			{
				levelTable[_x] = 1 + _x / 3 / 16;
			}
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					int level = levelTable[pixels[_index].Blue + pixels[_index].Green + pixels[_index].Red];
					// 1-based position inside the 4x4 cell, so column 5 maps back to 1.
					int column = 1 + (_x - 1) % 4;
					int row = 1 + (_y - 1) % 4;
					if (level < thresholds[column, row])
					{
						SetPixelGray(pixels, _index, 0);
					}
					else
					{
						SetPixelGray(pixels, _index, byte.MaxValue);
					}
					_index++;
				}
			}
		}

		/// <summary>
		/// Splits colorValue into three thresholds (low byte for blue, middle for green, high for
		/// red) and makes a pixel black only when all three channels are below them; any channel at
		/// or above its threshold gives white. With colorValue 8421504 every threshold is 128, so
		/// (100, 100, 100) turns black and (100, 200, 100) white.
		/// </summary>
		private void NearestColorBw(int colorValue, ref ColorPalettes.ColorARGB[] pixels)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (int row = 1; row <= _height; row++)
			{
				for (int column = 1; column <= _width; column++)
				{
					int i = _index;
					int red = pixels[i].Red;
					int green = pixels[i].Green;
					int blue = pixels[i].Blue;
					if (blue < lowByte & green < middleByte & red < highByte)
					{
						SetPixelGray(pixels, i, 0);
					}
					else
					{
						SetPixelGray(pixels, i, byte.MaxValue);
					}
					_index++;
				}
			}
		}

		/// <summary>
		/// Permutes colour channels by mode: 1 moves green to red, blue to green and red to blue; 2
		/// is the reverse rotation; 3 swaps red and green; 4 swaps red and blue; 5 swaps green and
		/// blue. Any other mode leaves pixels unchanged.
		/// </summary>
		private void SwapBank(int mode, ref ColorPalettes.ColorARGB[] pixels)
		{
			for (int row = 1; row <= _height; row++)
			{
				for (int column = 1; column <= _width; column++)
				{
					int i = _index;
					byte red = pixels[i].Red;
					byte green = pixels[i].Green;
					byte blue = pixels[i].Blue;
					switch (mode)
					{
					case 1:
						pixels[i].Red = green;
						pixels[i].Green = blue;
						pixels[i].Blue = red;
						break;
					case 2:
						pixels[i].Red = blue;
						pixels[i].Green = red;
						pixels[i].Blue = green;
						break;
					case 3:
						pixels[i].Red = green;
						pixels[i].Green = red;
						pixels[i].Blue = blue;
						break;
					case 4:
						pixels[i].Red = blue;
						pixels[i].Green = green;
						pixels[i].Blue = red;
						break;
					case 5:
						pixels[i].Red = red;
						pixels[i].Green = blue;
						pixels[i].Blue = green;
						break;
					}
					_index++;
				}
			}
		}

		/// <summary>
		/// Spreads channel values away from the region's mean intensity by (amount + 100) / 100,
		/// then brings each pixel back into range by moving overflow between its channels instead
		/// of clipping one channel alone.
		/// </summary>
		private void Contrast(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			int[] table = new int[766];
			for (_x = 0; _x <= 765; _x++)
			{
				table[_x] = _x / 3;
			}
			double mean = 0.0;
			double count = 0.0;
			int red;
			int green;
			int blue;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					red = pixels[_index].Red;
					green = pixels[_index].Green;
					blue = pixels[_index].Blue;
					mean += table[blue + green + red];
					count += 1.0;
					_index++;
				}
			}
			// Int floors the mean, so 100.7 becomes 100.
			mean = Microsoft.VisualBasic.Conversion.Int(mean / count);
			float factor = (float)((amount + 100) / 100.0);
			for (_x = 0; _x <= 255; _x++)
			{
				// The first 256 entries of the same table are reused for the stretch and may fall
				// outside 0..255: with mean 100 and amount 100 (factor 2), 240 maps to 380 and 20
				// to -60.
				table[_x] = (int)Math.Round((_x - mean) * factor + mean);
			}
			_index = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 1; _x <= _width; _x++)
				{
					red = table[pixels[_index].Red];
					green = table[pixels[_index].Green];
					blue = table[pixels[_index].Blue];
					// A channel below 0 passes half of its deficit to the other two and becomes 0;
					// one above 255 passes half its excess. Example (380, 100, 100): 125 / 2 = 62
					// goes to each other channel, giving (255, 162, 162). When all channels are at
					// or below 0, or at or above 255, they are set to black or white outright.
					while (red < 0 | red > 255 | green < 0 | green > 255 | blue < 0 | blue > 255)
					{
						if (red <= 0 & green <= 0 & blue <= 0)
						{
							red = 0;
							green = 0;
							blue = 0;
						}
						if (red >= 255 & green >= 255 & blue >= 255)
						{
							red = 255;
							green = 255;
							blue = 255;
						}
						if (red < 0)
						{
							green += red / 2;
							blue += red / 2;
							red = 0;
						}
						if (red > 255)
						{
							green += (red - 255) / 2;
							blue += (red - 255) / 2;
							red = 255;
						}
						if (green < 0)
						{
							red += green / 2;
							blue += green / 2;
							green = 0;
						}
						if (green > 255)
						{
							red += (green - 255) / 2;
							blue += (green - 255) / 2;
							green = 255;
						}
						if (blue < 0)
						{
							green += blue / 2;
							red += blue / 2;
							blue = 0;
						}
						if (blue > 255)
						{
							green += (blue - 255) / 2;
							red += (blue - 255) / 2;
							blue = 255;
						}
					}
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
					_index++;
				}
			}
		}

		/// <summary>
		/// Writes |pixel - lower-right neighbour + offset| per channel, in place, with the offset
		/// split from colorValue as in Engrave. The difference runs the other way from Engrave; the
		/// blue result is stored in Red and the red result in Blue, and the last row and column
		/// keep their values.
		/// </summary>
		private void Emboss(int colorValue, ref ColorPalettes.ColorARGB[] pixels)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (_y = 1; _y <= _height - 1; _y++)
			{
				for (_x = 1; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = Math.Abs(pixels[_index].Red - pixels[_index + 1 + _width].Red + highByte);
					int green = Math.Abs(pixels[_index].Green - pixels[_index + 1 + _width].Green + middleByte);
					int blue = Math.Abs(pixels[_index].Blue - pixels[_index + 1 + _width].Blue + lowByte);
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					pixels[_index].Red = (byte)blue;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)red;
				}
			}
		}

		/// <summary>
		/// Weights the center by 24 + amount, subtracts twice the sum of the eight neighbours and
		/// divides by 8 + amount. A flat area is unchanged since (24 + a)c - 16c = (8 + a)c.
		/// Example amount 0, center 100, neighbours 80: (2400 - 1280) / 8 = 140. It works in place,
		/// so left and upper neighbours already hold sharpened values.
		/// </summary>
		private void Sharpen(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			int centerWeight = 24 + amount;
			int divisor = 8 + amount;
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = GetNeighborSum(pixels, 0);
					red = (centerWeight * pixels[_index].Red - 2 * red) / divisor;
					int green = GetNeighborSum(pixels, 1);
					green = (centerWeight * pixels[_index].Green - 2 * green) / divisor;
					int blue = GetNeighborSum(pixels, 2);
					blue = (centerWeight * pixels[_index].Blue - 2 * blue) / divisor;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
				}
			}
		}

		/// <summary>
		/// Horizontal gradient over three rows: the right column minus the left column of source's
		/// 3x3 window, plus the split colour offset, clamped; flat areas become the offset. As in
		/// Engrave, the blue result is stored in Red and the red result in Blue.
		/// </summary>
		private void EngraveMore(int colorValue, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = source[_index + 1 - _width].Red - source[_index - 1 - _width].Red + source[_index + 1].Red - source[_index - 1].Red + source[_index + 1 + _width].Red - source[_index - 1 + _width].Red + highByte;
					int green = source[_index + 1 - _width].Green - source[_index - 1 - _width].Green + source[_index + 1].Green - source[_index - 1].Green + source[_index + 1 + _width].Green - source[_index - 1 + _width].Green + middleByte;
					int blue = source[_index + 1 - _width].Blue - source[_index - 1 - _width].Blue + source[_index + 1].Blue - source[_index - 1].Blue + source[_index + 1 + _width].Blue - source[_index - 1 + _width].Blue + lowByte;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					target[_index].Red = (byte)blue;
					target[_index].Green = (byte)green;
					target[_index].Blue = (byte)red;
				}
			}
		}

		/// <summary>
		/// Like EngraveMore with the difference reversed: the left column minus the right column.
		/// </summary>
		private void EmbossMore(int colorValue, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = source[_index - 1 - _width].Red - source[_index + 1 - _width].Red + source[_index - 1].Red - source[_index + 1].Red + source[_index - 1 + _width].Red - source[_index + 1 + _width].Red + highByte;
					int green = source[_index - 1 - _width].Green - source[_index + 1 - _width].Green + source[_index - 1].Green - source[_index + 1].Green + source[_index - 1 + _width].Green - source[_index + 1 + _width].Green + middleByte;
					int blue = source[_index - 1 - _width].Blue - source[_index + 1 - _width].Blue + source[_index - 1].Blue - source[_index + 1].Blue + source[_index - 1 + _width].Blue - source[_index + 1 + _width].Blue + lowByte;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					target[_index].Red = (byte)blue;
					target[_index].Green = (byte)green;
					target[_index].Blue = (byte)red;
				}
			}
		}

		/// <summary>
		/// Fills the region with averages of size by size blocks, size 3 when 0 or less. The
		/// average is recomputed where (_x - 1) is a multiple of size, with size 3 at _x = 1, 4, 7,
		/// covering size columns from the block start and size rows from the row's block; between
		/// recomputations the last average repeats. Cells with column not below _width or row
		/// beyond _height are skipped, and a count of 0 leaves the sums as they are.
		/// </summary>
		private void Pixelize(int size, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			if (size <= 0)
			{
				size = 3;
			}
			int red = 0;
			int green = 0;
			int blue = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				for (_x = 0; _x <= _width - 1; _x++)
				{
					if ((_x - 1) % size == 0)
					{
						int blockX = (_x - 1) / size * size + 1;
						int blockY = (_y - 1) / size * size + 1;
						red = 0;
						green = 0;
						blue = 0;
						int count = 0;
						for (int column = blockX; column <= blockX + size - 1; column++)
						{
							for (int row = blockY; row <= blockY + size - 1; row++)
							{
								if (column < _width & row <= _height)
								{
									red += source[(row - 1) * _width + column].Red;
									green += source[(row - 1) * _width + column].Green;
									blue += source[(row - 1) * _width + column].Blue;
									count++;
								}
							}
						}
						if (count > 0)
						{
							red /= count;
							green /= count;
							blue /= count;
						}
					}
					target[_index].Blue = (byte)blue;
					target[_index].Green = (byte)green;
					target[_index].Red = (byte)red;
					_index++;
				}
			}
		}

		/// <summary>
		/// Writes 8 times the center minus the sum of its eight neighbours, plus the split colour
		/// offset, clamped, reading source and writing target. Flat areas give just the offset;
		/// sharp changes give large values that clamp to 0 or 255.
		/// </summary>
		private void Contour(int colorValue, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			int lowByte = 0;
			int middleByte = 0;
			int highByte = 0;
			SplitColor(colorValue, ref lowByte, ref middleByte, ref highByte);
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = 8 * source[_index].Red - GetNeighborSum(source, 0) + highByte;
					int green = 8 * source[_index].Green - GetNeighborSum(source, 1) + middleByte;
					int blue = 8 * source[_index].Blue - GetNeighborSum(source, 2) + lowByte;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					target[_index].Red = (byte)red;
					target[_index].Green = (byte)green;
					target[_index].Blue = (byte)blue;
				}
			}
		}

		/// <summary>
		/// Replaces each interior pixel with the mean of its eight neighbours, the center excluded,
		/// in place; border pixels stay.
		/// </summary>
		private void Blur(ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = GetNeighborSum(pixels, 0) / 8;
					int green = GetNeighborSum(pixels, 1) / 8;
					int blue = GetNeighborSum(pixels, 2) / 8;
					pixels[_index].Red = (byte)red;
					pixels[_index].Green = (byte)green;
					pixels[_index].Blue = (byte)blue;
				}
			}
		}

		/// <summary>
		/// Directional difference from upper-left to lower-right (weights 2, 1, 1 against 1, 1, 2),
		/// averaged with the center and raised by 50. In a flat area the weights cancel, so a
		/// center of 100 gives 100 / 2 + 50 = 100.
		/// </summary>
		private void Relief(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = 2 * source[_index - 1 - _width].Red + source[_index - 1].Red + source[_index - _width].Red - source[_index + _width].Red - source[_index + 1].Red - 2 * source[_index + _width + 1].Red;
					int green = 2 * source[_index - 1 - _width].Green + source[_index - 1].Green + source[_index - _width].Green - source[_index + _width].Green - source[_index + 1].Green - 2 * source[_index + _width + 1].Green;
					int blue = 2 * source[_index - 1 - _width].Blue + source[_index - 1].Blue + source[_index - _width].Blue - source[_index + _width].Blue - source[_index + 1].Blue - 2 * source[_index + _width + 1].Blue;
					red = (source[_index].Red + red) / 2 + 50;
					green = (source[_index].Green + green) / 2 + 50;
					blue = (source[_index].Blue + blue) / 2 + 50;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					target[_index].Red = (byte)red;
					target[_index].Green = (byte)green;
					target[_index].Blue = (byte)blue;
				}
			}
		}

		/// <summary>
		/// Per-channel minimum of source's 3x3 window, center included, so darker areas grow;
		/// border pixels keep their copied values.
		/// </summary>
		private void Erode(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					target[_index].Red = GetNeighborhoodMinimum(source, 0);
					target[_index].Green = GetNeighborhoodMinimum(source, 1);
					target[_index].Blue = GetNeighborhoodMinimum(source, 2);
				}
			}
		}

		/// <summary>
		/// Per-channel maximum of source's 3x3 window, center included, so lighter areas grow;
		/// border pixels keep their copied values.
		/// </summary>
		private void Dilate(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					target[_index].Red = GetNeighborhoodMaximum(source, 0);
					target[_index].Green = GetNeighborhoodMaximum(source, 1);
					target[_index].Blue = GetNeighborhoodMaximum(source, 2);
				}
			}
		}

		/// <summary>
		/// Sets all three channels to the rounded mean (R + G + B) / 3 through a 766-entry table,
		/// so (255, 0, 0) becomes gray 85; alpha stays.
		/// </summary>
		private void Grayscale(ref ColorPalettes.ColorARGB[] pixels)
		{
			byte[] table = new byte[766];
			for (_x = 0; _x <= 765; _x++)
			{
				table[_x] = (byte)Math.Round(_x / 3.0);
			}
			while (_index < _width * _height)
			{
				int i = _index;
				byte gray = table[pixels[i].Blue + pixels[i].Green + pixels[i].Red];
				SetPixelGray(pixels, i, gray);
				_index++;
			}
		}

		/// <summary>
		/// Like Sharpen with weight 9 + amount on the center, the plain neighbour sum subtracted,
		/// over 1 + amount; flat areas keep their value since (9 + a)c - 8c = (1 + a)c. It works in
		/// place on interior pixels.
		/// </summary>
		private void Edge(int amount, ref ColorPalettes.ColorARGB[] pixels)
		{
			int centerWeight = 9 + amount;
			int divisor = 1 + amount;
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					int red = GetNeighborSum(pixels, 0);
					red = (centerWeight * pixels[_index].Red - red) / divisor;
					int green = GetNeighborSum(pixels, 1);
					green = (centerWeight * pixels[_index].Green - green) / divisor;
					int blue = GetNeighborSum(pixels, 2);
					blue = (centerWeight * pixels[_index].Blue - blue) / divisor;
					ClampInt(ref blue);
					ClampInt(ref green);
					ClampInt(ref red);
					pixels[_index].Blue = (byte)blue;
					pixels[_index].Green = (byte)green;
					pixels[_index].Red = (byte)red;
				}
			}
		}

		/// <summary>
		/// For each pixel at least two from every edge, each channel takes the mean of whichever of
		/// four overlapping 3x3 windows around it is most uniform; the bounds keep every window
		/// inside the region.
		/// </summary>
		private void Aqua(ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 3; _y <= _height - 2; _y++)
			{
				for (_x = 3; _x <= _width - 2; _x++)
				{
					_index = (_y - 1) * _width + _x - 1;
					target[_index].Red = GetAquaChannel(source, 0);
					target[_index].Blue = GetAquaChannel(source, 2);
					target[_index].Green = GetAquaChannel(source, 1);
				}
			}
		}

		/// <summary>
		/// Examines the four 3x3 windows that have the current pixel as a corner: quadrant 1
		/// up-left, 2 up-right, 3 down-left, 4 down-right. Each gets an integer mean and the sum of
		/// absolute deviations from it, and the mean of the window with the smallest sum is
		/// returned, the earliest quadrant winning ties. Arrays are indexed 1 to 4.
		/// </summary>
		private byte GetAquaChannel(ColorPalettes.ColorARGB[] source, int channel)
		{
			int[] means = new int[5];
			int[] deviations = new int[5];
			for (int quadrant = 1; quadrant <= 4; quadrant++)
			{
				int directionX = (quadrant == 1 || quadrant == 3) ? -1 : 1;
				int directionY = (quadrant <= 2) ? -1 : 1;
				int sum = 0;
				for (int row = 0; row <= 2; row++)
				{
					for (int column = 0; column <= 2; column++)
					{
						sum += GetChannel(source[_index + directionX * column + directionY * row * _width], channel);
					}
				}
				means[quadrant] = sum / 9;
				int deviation = 0;
				for (int row = 0; row <= 2; row++)
				{
					for (int column = 0; column <= 2; column++)
					{
						deviation += Math.Abs(GetChannel(source[_index + directionX * column + directionY * row * _width], channel) - means[quadrant]);
					}
				}
				deviations[quadrant] = deviation;
			}
			// 99999 exceeds the largest possible sum, 9 * 255 = 2295, so some quadrant is always
			// chosen.
			int lowestDeviation = 99999;
			int bestQuadrant = 0;
			for (int quadrant = 1; quadrant <= 4; quadrant++)
			{
				if (deviations[quadrant] < lowestDeviation)
				{
					lowestDeviation = deviations[quadrant];
					bestQuadrant = quadrant;
				}
			}
			return (byte)means[bestQuadrant];
		}

		/// <summary>
		/// Shifts each column by round(sin(step / period) * amplitude) rows, step being the 1-based
		/// column number; both parameters are raised to at least 1, and a positive shift moves
		/// pixels up. With period 10 and amplitude 5, the 16th column gives sin(1.6), about 0.9996,
		/// a shift of 5 rows. Pixels moved outside the buffer are dropped and uncovered target
		/// pixels keep their copied values.
		/// </summary>
		private void HorizontalWaves(double amplitude, double period, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			if (amplitude < 1.0)
			{
				amplitude = 1.0;
			}
			if (period < 1.0)
			{
				period = 1.0;
			}
			int step = 0;
			for (_x = 0; _x <= _width - 1; _x++)
			{
				step++;
				int shift = (int)Math.Round(Math.Sin(step / period) * amplitude);
				for (_y = 1; _y <= _height; _y++)
				{
					_index = (_y - 1) * _width + _x;
					int targetIndex = (_y - 1) * _width + _x - shift * _width;
					if (targetIndex >= 0 & targetIndex < _width * _height)
					{
						target[targetIndex].Red = source[_index].Red;
						target[targetIndex].Green = source[_index].Green;
						target[targetIndex].Blue = source[_index].Blue;
					}
				}
			}
		}

		/// <summary>
		/// Shifts each row by the same sine formula, step being the 1-based row number; a positive
		/// shift moves pixels left. Writes outside the buffer are dropped and uncovered target
		/// pixels keep their copied values.
		/// </summary>
		private void VerticalWaves(double amplitude, double period, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			if (amplitude < 1.0)
			{
				amplitude = 1.0;
			}
			if (period < 1.0)
			{
				period = 1.0;
			}
			int step = 0;
			for (_y = 1; _y <= _height; _y++)
			{
				step++;
				int shift = (int)Math.Round(Math.Sin(step / period) * amplitude);
				for (_x = 0; _x <= _width - 1; _x++)
				{
					_index = (_y - 1) * _width + _x;
					int targetIndex = (_y - 1) * _width + _x - shift;
					if (targetIndex >= 0 & targetIndex < _width * _height)
					{
						target[targetIndex].Red = source[_index].Red;
						target[targetIndex].Green = source[_index].Green;
						target[targetIndex].Blue = source[_index].Blue;
					}
				}
			}
		}

		/// <summary>
		/// Splits the low three bytes of colorValue: 1193046 gives low 86, middle 52 and high 18.
		/// Callers pair high with red, middle with green and low with blue.
		/// </summary>
		private void SplitColor(int colorValue, ref int lowByte, ref int middleByte, ref int highByte)
		{
			lowByte = colorValue % 256;
			middleByte = (colorValue & 65280) / 256 % 256;
			highByte = (colorValue & 16711680) / 65536;
		}

		/// <summary>
		/// Adds a separate offset to each channel and clamps; ApplyFilter passes param1 for red,
		/// param2 for green and param3 for blue.
		/// </summary>
		private void AdjustRgb(int redAmount, int greenAmount, int blueAmount, ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int i = _index;
				int blue = pixels[i].Blue + blueAmount;
				int green = pixels[i].Green + greenAmount;
				int red = pixels[i].Red + redAmount;
				ClampInt(ref blue);
				ClampInt(ref red);
				ClampInt(ref green);
				pixels[i].Blue = (byte)blue;
				pixels[i].Green = (byte)green;
				pixels[i].Red = (byte)red;
			}
		}

		/// <summary>
		/// Pattern replacement: where source's 3x3 window matches Matrix3x3xIN in red, green and
		/// blue of all nine cells, alpha ignored, the nine cells of Matrix3x3xOUT are written into
		/// target at the same places. Matches are found on source, and overlapping matches write in
		/// scan order, so a later one overwrites shared cells.
		/// </summary>
		private void ApplyMatrix(ref ColorPalettes.Matrix3x3xFilter matrix, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			for (_y = 2; _y <= _height - 1; _y++)
			{
				for (_x = 2; _x <= _width - 1; _x++)
				{
					bool matches = true;
					_index = (_y - 1) * _width + _x - 1;
					// Flat offsets of the nine cells, row by row from the upper-left, matching the
					// cell order of n3xPixelsMatrix.
					int[] offsets = new int[9] { -1 - _width, -_width, 1 - _width, -1, 0, 1, -1 + _width, _width, 1 + _width };
					for (int cell = 0; cell <= 8; cell++)
					{
						int position = _index + offsets[cell];
						if (!(source[position].Red == matrix.Matrix3x3xIN.n3xPixelsMatrix[cell].Red && source[position].Green == matrix.Matrix3x3xIN.n3xPixelsMatrix[cell].Green && source[position].Blue == matrix.Matrix3x3xIN.n3xPixelsMatrix[cell].Blue))
						{
							matches = false;
							break;
						}
					}
					if (matches)
					{
						for (int cell = 0; cell <= 8; cell++)
						{
							int position = _index + offsets[cell];
							target[position].Red = matrix.Matrix3x3xOUT.n3xPixelsMatrix[cell].Red;
							target[position].Green = matrix.Matrix3x3xOUT.n3xPixelsMatrix[cell].Green;
							target[position].Blue = matrix.Matrix3x3xOUT.n3xPixelsMatrix[cell].Blue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rotates pixels inside radius around the center by an extra angle of distance / (radius /
		/// amount), with amount clamped to 1..100 and radius 0 meaning half the diagonal. Example
		/// 200 by 100: radius is about 111.8; with amount 10 the divisor is 11.18, so a pixel 55.9
		/// from the center turns 5 radians. Pixels at or beyond the radius keep their copied
		/// values, sampled coordinates are clamped to the region, and alpha is copied too.
		/// </summary>
		private void Swirl(double amount, double radius, int unused, ref ColorPalettes.ColorARGB[] target, ref ColorPalettes.ColorARGB[] source)
		{
			int width = _width;
			int height = _height;
			if (radius == 0.0)
			{
				radius = Math.Sqrt((double)(width * width + height * height)) / 2.0;
			}
			if (amount < 1.0)
			{
				amount = 1.0;
			}
			if (amount > 100.0)
			{
				amount = 100.0;
			}
			amount = radius / amount;
			for (_x = 1; _x <= width; _x++)
			{
				for (_y = 1; _y <= height; _y++)
				{
					// Offsets are measured from the center with y pointing up, matching the minus
					// sign used when the new y is computed.
					int offsetX = (int)Math.Round(width / 2.0 - _x);
					int offsetY = (int)Math.Round(height / 2.0 - _y);
					double distance = Math.Sqrt((double)(offsetX * offsetX + offsetY * offsetY));
					_index = _x + (_y - 1) * _width - 1;
					if (distance < radius)
					{
						double angle = GetAngle(offsetY, offsetX);
						double newAngle = angle + distance / amount;
						offsetX = (int)Math.Round(width / 2.0 + distance * Math.Cos(newAngle));
						offsetY = (int)Math.Round(height / 2.0 - distance * Math.Sin(newAngle));
						if (offsetX < 1)
						{
							offsetX = 1;
						}
						if (offsetY < 1)
						{
							offsetY = 1;
						}
						if (offsetX > width)
						{
							offsetX = width;
						}
						if (offsetY > height)
						{
							offsetY = height;
						}
						int sourceIndex = offsetX - 1 + (offsetY - 1) * _width;
						int i = _index;
						target[i].Blue = source[sourceIndex].Blue;
						target[i].Green = source[sourceIndex].Green;
						target[i].Red = source[sourceIndex].Red;
						target[i].Alpha = source[sourceIndex].Alpha;
					}
				}
			}
		}

		/// <summary>
		/// Equalizes by intensity: builds a histogram of rounded (R + G + B) / 3, turns its running
		/// total into table[x] = 255 * cumulative[x] / pixelCount, and maps each channel separately
		/// through that table. Example four pixels of intensity 0, 0, 100 and 255: table[0] =
		/// 127.5, rounded to 128, table[100] = 191.25, rounded to 191, and table[255] = 255.
		/// </summary>
		private void EqualizeIntensity(ref ColorPalettes.ColorARGB[] pixels)
		{
			int[] histogram = new int[256];
			double[] cumulative = new double[256];
			byte[] table = new byte[256];
			double pixelCount = BuildIntensityHistogram(ref histogram, ref pixels);
			cumulative[0] = histogram[0];
			for (_x = 1; _x <= 255; _x++)
			{
				cumulative[_x] = cumulative[_x - 1] + histogram[_x];
			}
			for (_x = 0; _x <= 255; _x++)
			{
				double level = 255.0 * cumulative[_x] / pixelCount;
				ClampDouble(ref level);
				table[_x] = (byte)Math.Round(level);
			}
			_index = 0;
			// The loops run height then width; only their product matters, as _index walks the
			// buffer from 0.
			for (_x = 1; _x <= _height; _x++)
			{
				for (_y = 1; _y <= _width; _y++)
				{
					int i = _index;
					pixels[i].Blue = table[pixels[i].Blue];
					pixels[i].Green = table[pixels[i].Green];
					pixels[i].Red = table[pixels[i].Red];
					_index++;
				}
			}
		}

		/// <summary>
		/// Limits an int to the channel range 0..255 in place: 300 becomes 255 and -4 becomes 0.
		/// </summary>
		private void ClampInt(ref int value)
		{
			if (value < 0)
			{
				value = 0;
			}
			else if (value > 255)
			{
				value = 255;
			}
		}

		/// <summary>
		/// Same range for a double; callers round afterwards.
		/// </summary>
		private void ClampDouble(ref double value)
		{
			if (value < 0.0)
			{
				value = 0.0;
			}
			else if (value > 255.0)
			{
				value = 255.0;
			}
		}

		/// <summary>
		/// Adds one count per pixel at its rounded mean intensity, 0 to 255, and returns _index,
		/// which after the loop equals width * height, the pixel count. Counts are added, so
		/// histogram must start at zero.
		/// </summary>
		private int BuildIntensityHistogram(ref int[] histogram, ref ColorPalettes.ColorARGB[] pixels)
		{
			for (_index = 0; _index <= _width * _height - 1; _index++)
			{
				int level = (int)Math.Round((pixels[_index].Red + pixels[_index].Green + pixels[_index].Blue) / 3.0);
				histogram[level] = histogram[level] + 1;
			}
			return _index;
		}

		/// <summary>
		/// Angle of (x, y) from the arctangent of y / x. The origin gives 0, x = 0 is nudged to
		/// 0.0001 so (0, 5) gives about 1.5708, and a negative x adds 3 to the arctangent.
		/// </summary>
		private double GetAngle(double y, double x)
		{
			double result;
			if (x == 0.0 & y == 0.0)
			{
				result = 0.0;
			}
			else
			{
				if (x == 0.0)
				{
					x = 0.0001;
				}
				result = Math.Atan(y / x) + (x < 0.0 ? 3 : 0);
			}
			return result;
		}

		/// <summary>
		/// Channel selector for all helpers: 0 is red, 1 green and any other number blue.
		/// </summary>
		private static byte GetChannel(ColorPalettes.ColorARGB pixel, int channel)
		{
			switch (channel)
			{
			case 0:
				return pixel.Red;
			case 1:
				return pixel.Green;
			default:
				return pixel.Blue;
			}
		}

		/// <summary>
		/// Sum of one channel over the eight neighbours of _index, center excluded; _index must not
		/// lie on the region's border or the reads leave the row or the buffer. Eight values of 255
		/// sum to 2040.
		/// </summary>
		private int GetNeighborSum(ColorPalettes.ColorARGB[] pixels, int channel)
		{
			int sum = 0;
			for (int offsetY = -1; offsetY <= 1; offsetY++)
			{
				for (int offsetX = -1; offsetX <= 1; offsetX++)
				{
					if (offsetX != 0 || offsetY != 0)
					{
						sum += GetChannel(pixels[_index + offsetY * _width + offsetX], channel);
					}
				}
			}
			return sum;
		}

		/// <summary>
		/// Smallest value of one channel in the full 3x3 window at _index, center included; the
		/// same border rule as GetNeighborSum applies.
		/// </summary>
		private byte GetNeighborhoodMinimum(ColorPalettes.ColorARGB[] pixels, int channel)
		{
			int minimum = 255;
			for (int offsetY = -1; offsetY <= 1; offsetY++)
			{
				for (int offsetX = -1; offsetX <= 1; offsetX++)
				{
					int level = GetChannel(pixels[_index + offsetY * _width + offsetX], channel);
					if (level < minimum)
					{
						minimum = level;
					}
				}
			}
			return (byte)minimum;
		}

		/// <summary>
		/// Largest value of one channel in the full 3x3 window at _index, center included; starting
		/// from 0 means any window yields its true maximum.
		/// </summary>
		private byte GetNeighborhoodMaximum(ColorPalettes.ColorARGB[] pixels, int channel)
		{
			int maximum = 0;
			for (int offsetY = -1; offsetY <= 1; offsetY++)
			{
				for (int offsetX = -1; offsetX <= 1; offsetX++)
				{
					int level = GetChannel(pixels[_index + offsetY * _width + offsetX], channel);
					if (level > maximum)
					{
						maximum = level;
					}
				}
			}
			return (byte)maximum;
		}

		/// <summary>
		/// Copies one channel of the (2 * radius + 1)^2 window around _index into values, row by
		/// row from the upper-left. Radius 1 fills 9 entries and radius 2 fills 25, so values must
		/// be at least that long.
		/// </summary>
		private void FillNeighborhood(ColorPalettes.ColorARGB[] pixels, byte[] values, int radius, int channel)
		{
			int position = 0;
			for (int offsetY = -radius; offsetY <= radius; offsetY++)
			{
				for (int offsetX = -radius; offsetX <= radius; offsetX++)
				{
					values[position] = GetChannel(pixels[_index + offsetY * _width + offsetX], channel);
					position++;
				}
			}
		}

		/// <summary>
		/// Sets red, green and blue to one level and leaves alpha, which is how the black-and-white
		/// routines write their output.
		/// </summary>
		private static void SetPixelGray(ColorPalettes.ColorARGB[] pixels, int index, byte level)
		{
			pixels[index].Red = level;
			pixels[index].Green = level;
			pixels[index].Blue = level;
		}

		/// <summary>
		/// Ascending bubble sort of exactly the first nine bytes. Each pass stops at the last swap
		/// position of the pass before, since everything after it is already in order; a pass with
		/// no swap, or whose last swap was at index 0, ends the sort.
		/// </summary>
		public void SortBytes(ref byte[] values)
		{
			int limit = 8;
			int lastSwap;
			do
			{
				lastSwap = 0;
				for (int i = 0; i <= limit - 1; i++)
				{
					if (values[i] > values[i + 1])
					{
						lastSwap = i;
						byte temp = values[i];
						values[i] = values[i + 1];
						values[i + 1] = temp;
					}
				}
				limit = lastSwap;
			}
			while (lastSwap != 0);
		}

		/// <summary>
		/// Licence checking is on by default. Every public pixel operation then fails with
		/// InvalidLicense until LicenseChecker.IsLicensed accepts it.
		/// </summary>
		public FilterProcessor()
		{
			_licenseCheckEnabled = true;
		}
	}
}
