/*
 * Wraps a native TWAIN helper behind the TorreZoImaging API. It covers acquiring a page into a
 * library image, a packed DIB or a file, reading barcode results, and reading or writing
 * capabilities on the open source. TwainAcquireToTorreZoImage sets the shared keepRawTransfer flag
 * around TwainAcquireToDib so that raw pixel buffers survive, then builds an image from the DIB,
 * the raw buffer or the file the scanner wrote. The acquire methods share sourcePath and
 * lastStatus, and each acquisition overwrites both. The capability helpers follow one pattern:
 * confirm the native library is loaded, load the capability's values, then read one by 0-based
 * index, returning a fallback when the library is missing or the 1-based index is out of range.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Rendering;

namespace TorreZo
{
	public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
	{
		#region Public Methods
		/// <summary>
		/// Returns the text of the 1-based barcode BarCodeNo, or "" when it is 0, negative or above
		/// TwainBarCodeGetCount(). The native side counts from 0, so barcode 1 reads slot 0.
		/// Because &amp; does not short-circuit, the count is queried on every call, even for
		/// BarCodeNo 0.
		/// </summary>
		public string TwainBarCodeGetValue(int BarCodeNo)
		{
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				return ArrayUtils.PtrToString(TwainNative.BarCodeValue(BarCodeNo - 1));
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Uses the same 1-based range check as TwainBarCodeGetValue; an out-of-range number yields
		/// default(TwainBarCodeType), the zero value of the enum.
		/// </summary>
		public TwainBarCodeType TwainBarCodeGetType(int BarCodeNo)
		{
			TwainBarCodeType twainBarCodeType = default;
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				twainBarCodeType = (TwainBarCodeType)TwainNative.BarCodeType(BarCodeNo - 1);
			}
			return twainBarCodeType;
		}

		/// <summary>
		/// With 2 barcodes, BarCodeNo 2 reads native slot 1 and BarCodeNo 3 returns 0.
		/// </summary>
		public int TwainBarCodeGetXPos(int BarCodeNo)
		{
			int xPos = default;
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				xPos = TwainNative.BarCodeX(BarCodeNo - 1);
			}
			return xPos;
		}

		/// <summary>
		/// Y counterpart of TwainBarCodeGetXPos; returns 0 when BarCodeNo is out of range.
		/// </summary>
		public int TwainBarCodeGetYPos(int BarCodeNo)
		{
			int yPos = default;
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				yPos = TwainNative.BarCodeY(BarCodeNo - 1);
			}
			return yPos;
		}

		/// <summary>
		/// Returns 0 when BarCodeNo is out of range, the same value a barcode read with zero
		/// confidence would give.
		/// </summary>
		public int TwainBarCodeGetConfidence(int BarCodeNo)
		{
			int confidence = default;
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				confidence = TwainNative.BarCodeConfidence(BarCodeNo - 1);
			}
			return confidence;
		}

		/// <summary>
		/// An out-of-range BarCodeNo returns default(TwainBarCodeRotation).
		/// </summary>
		public TwainBarCodeRotation TwainBarCodeGetRotation(int BarCodeNo)
		{
			TwainBarCodeRotation twainBarCodeRotation = default;
			if ((TwainBarCodeGetCount() >= BarCodeNo) & (BarCodeNo > 0))
			{
				twainBarCodeRotation = (TwainBarCodeRotation)TwainNative.BarCodeRotation(BarCodeNo - 1);
			}
			return twainBarCodeRotation;
		}

		/// <summary>
		/// Acquires one page and returns the image identifier filled in by FrameCacheModule, or 0
		/// with lastStatus giving the reason.
		/// </summary>
		public int TwainAcquireToTorreZoImage(System.IntPtr HANDLE)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.InvalidLicense;
				return 0;
			}
			int result = 0;
			// TwainAcquireToDib keeps raw buffers only while this flag is true. Resetting it
			// straight after the call means direct callers of TwainAcquireToDib never receive raw
			// data.
			keepRawTransfer = true;
			IntPtr dib = TwainAcquireToDib(HANDLE);
			keepRawTransfer = false;
			PixelFormat pixelFormat = default;
			// Mode 1 is the file-transfer case handled in the else branch; any other mode delivers
			// memory in dib.
			if (TwainNative.LastTransferMode() != 1)
			{
				if (dib != IntPtr.Zero)
				{
					// A packed DIB (LastDibIsRaw 0) is converted directly. Otherwise the buffer
					// holds raw pixels described by LastRawWidth, LastRawHeight, LastRawStride and
					// LastRawBpp.
					if (TwainNative.LastDibIsRaw() == 0)
					{
						lastStatus = FrameCacheModule.CreateImageFromDib(ref result, dib, true);
					}
					else
					{
						// Maps bits per pixel to a GDI+ format, for example 24 to Format24bppRgb.
						// Any other depth, such as 2 or 12, leaves pixelFormat Undefined, and no
						// image is created.
						int pixelDepth = TwainNative.LastRawBpp();
						if (pixelDepth == 1)
						{
							pixelFormat = PixelFormat.Format1bppIndexed;
						}
						else if (pixelDepth == 4)
						{
							pixelFormat = PixelFormat.Format4bppIndexed;
						}
						else if (pixelDepth == 8)
						{
							pixelFormat = PixelFormat.Format8bppIndexed;
						}
						else if (pixelDepth == 16)
						{
							pixelFormat = PixelFormat.Format16bppRgb555;
						}
						else if (pixelDepth == 24)
						{
							pixelFormat = PixelFormat.Format24bppRgb;
						}
						else if (pixelDepth == 32)
						{
							pixelFormat = PixelFormat.Format32bppRgb;
						}
						else if (pixelDepth == 48)
						{
							pixelFormat = PixelFormat.Format48bppRgb;
						}
						else if (pixelDepth == 64)
						{
							pixelFormat = PixelFormat.Format64bppArgb;
						}
						if (pixelFormat != PixelFormat.Undefined)
						{
							lastStatus = FrameCacheModule.CreateImage(TwainNative.LastRawWidth(), TwainNative.LastRawHeight(), TwainNative.LastRawStride(), pixelFormat, dib, ref result, true);
							if (lastStatus == TorreZoStatus.OK)
							{
								// Resolution is applied only after a successful create, since
								// result is not a valid image otherwise.
								FrameCacheModule.SetResolution(result, (float)TwainNative.LastRawResX(), (float)TwainNative.LastRawResY(), false);
							}
						}
					}
					// The native buffer is freed here only when image creation did not succeed; on
					// success it is not freed by this method.
					if (lastStatus != TorreZoStatus.OK)
					{
						TwainNative.FreeNative(dib);
					}
				}
				else if (lastStatus == TorreZoStatus.OK)
				{
					// A null dib while lastStatus is still OK means the acquire failed without a
					// specific status, so the generic TwainError is reported. A status already set
					// by TwainAcquireToDib is kept.
					lastStatus = TorreZoStatus.TwainError;
				}
			}
			else
			{
				// File transfer: a user cancel or a transfer failure takes precedence. Otherwise
				// the file at sourcePath, which TwainAcquireToDib set to the reported path plus
				// "_", is loaded.
				if (TwainNative.UserClosedSource() != 0)
				{
					lastStatus = TorreZoStatus.TwainTransferCanceled;
				}
				else if (TwainNative.XferFail() != 0)
				{
					lastStatus = TorreZoStatus.TwainTransferError;
				}
				else
				{
					// The check below reads lastStatus as it stands after this load.
					result = CreateTorreZoImageFromFile(sourcePath);
					if (lastStatus == TorreZoStatus.OK)
					{
						FrameCacheModule.SetImageFilePath(result, sourcePath);
					}
				}
				try
				{
					// On any failure the transfer file is deleted if FindFile locates it, and
					// errors from the delete are swallowed so the caller sees the acquire status.
					// On success the file is kept, because the image's file path refers to it.
					if ((lastStatus != TorreZoStatus.OK) & (Operators.CompareString(ArrayUtils.FindFile(sourcePath), "", false) != 0))
					{
						FileSystem.Kill(sourcePath);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a packed DIB pointer, or IntPtr.Zero with lastStatus set. It also sets
		/// sourcePath, which TwainAcquireToTorreZoImage reads when the source switched to file
		/// mode.
		/// </summary>
		public IntPtr TwainAcquireToDib(System.IntPtr HANDLE)
		{
			IntPtr result = default;
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.InvalidLicense;
				return result;
			}
			IntPtr dib = default;
			// When the native library cannot be ensured, the result is WrongGdTwainVersion and
			// IntPtr.Zero.
			if (TwainNative.EnsureNativeLibrary())
			{
				TwainNative.Unlock(12543.0, 69.0, 13343.0, 1343.0);
				// Mode 0 is requested only when the state is exactly source-open; in any other
				// state the transfer mode is left as it is.
				if (TwainGetState() == TwainStatus.TWAIN_SOURCE_OPEN)
				{
					TwainNative.SetTransferMode(0);
				}
				// The path is registered before every acquisition; if the transfer ends in file
				// mode, the path the source reports is read back below. Longer paths are cut to
				// the first 255 characters, so a 300-character path keeps 255.
				sourcePath = ArrayUtils.GetTempFilePath();
				if (Strings.Len(sourcePath) > 255)
				{
					sourcePath = Strings.Mid(sourcePath, 1, 255);
				}
				string filePath = sourcePath;
				// A local copy is passed by ref, so the native call cannot reassign sourcePath
				// itself.
				TwainNative.SetFilePathTransfer(ref filePath);
				dib = TwainNative.AcquireNative(HANDLE);
				if (TwainNative.LastTransferMode() != 1)
				{
					// result is never assigned, so this compares dib with IntPtr.Zero.
					if (dib != result)
					{
						// This method only hands out packed DIBs; raw pixel data is freed here and
						// reported as TwainInvalidTransferMode, unless TwainAcquireToTorreZoImage
						// keeps it to build its image.
						if (TwainNative.LastDibIsRaw() == 0 | keepRawTransfer)
						{
							lastStatus = TorreZoStatus.OK;
						}
						else
						{
							KernelApi.GlobalFree(dib);
							dib = IntPtr.Zero;
							lastStatus = TorreZoStatus.TwainInvalidTransferMode;
						}
					}
					else if (TwainNative.UserClosedSource() != 0)
					{
						// With no buffer, the reason is chosen in order: the user closed the
						// source, then a transfer failure, then a generic TwainError.
						lastStatus = TorreZoStatus.TwainTransferCanceled;
					}
					else if (TwainNative.XferFail() != 0)
					{
						lastStatus = TorreZoStatus.TwainTransferError;
					}
					else
					{
						lastStatus = TorreZoStatus.TwainError;
					}
				}
				else
				{
					// The scanner wrote a file instead; the reported path plus "_" is stored in
					// sourcePath so TwainAcquireToTorreZoImage can load it, and the status still
					// reports the mode mismatch.
					sourcePath = ArrayUtils.PtrToString(TwainNative.GetFilePathTransfer()) + "_";
					lastStatus = TorreZoStatus.TwainInvalidTransferMode;
				}
			}
			else
			{
				lastStatus = TorreZoStatus.WrongGdTwainVersion;
			}
			return dib;
		}

		/// <summary>
		/// Acquires one page into FilePath and returns the same status it stores in lastStatus. A
		/// source must already be at least open, otherwise the result is BadTwainState.
		/// </summary>
		public TorreZoStatus TwainAcquireToFile(string FilePath, System.IntPtr HANDLE)
		{
			TorreZoStatus result;
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.InvalidLicense;
				result = lastStatus;
				return result;
			}
			IntPtr dib = default;
			if (TwainNative.EnsureNativeLibrary())
			{
				if (TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN)
				{
					TwainNative.Unlock(12543.0, 69.0, 13343.0, 1343.0);
					// File mode is only requested here. The check after AcquireNative confirms
					// that the source actually used it.
					TwainNative.SetTransferMode(1);
					sourcePath = ArrayUtils.GetTempFilePath();
					if (Strings.Len(sourcePath) > 255)
					{
						sourcePath = Strings.Mid(sourcePath, 1, 255);
					}
					string filePath = sourcePath;
					TwainNative.SetFilePathTransfer(ref filePath);
					dib = TwainNative.AcquireNative(HANDLE);
					if (TwainNative.LastTransferMode() == 1)
					{
						if (TwainNative.UserClosedSource() != 0)
						{
							lastStatus = TorreZoStatus.TwainTransferCanceled;
						}
						else if (TwainNative.XferFail() != 0)
						{
							lastStatus = TorreZoStatus.TwainTransferError;
						}
						else
						{
							// The same "_" suffix as in TwainAcquireToDib is appended. The file
							// must then be found at that path before it is copied.
							sourcePath = ArrayUtils.PtrToString(TwainNative.GetFilePathTransfer()) + "_";
							if (Operators.CompareString(ArrayUtils.FindFile(sourcePath), "", false) != 0)
							{
								// Copy then delete: if the copy fails the exception is swallowed
								// and the temporary file is left, and success is then judged by
								// whether the copy completed and FilePath exists.
								bool copied = false;
								try
								{
									FileSystem.FileCopy(sourcePath, FilePath);
									copied = true;
									FileSystem.Kill(sourcePath);
								}
								catch (Exception ex)
								{
									ProjectData.SetProjectError(ex);
									ProjectData.ClearProjectError();
								}
								if (copied & (Operators.CompareString(ArrayUtils.FindFile(FilePath), "", false) != 0))
								{
									lastStatus = TorreZoStatus.OK;
								}
								else
								{
									lastStatus = TorreZoStatus.TwainError;
								}
							}
							else
							{
								// The transfer reported no cancel or failure, but no file exists
								// at the returned path, so the result is TwainError.
								lastStatus = TorreZoStatus.TwainError;
							}
						}
					}
					else
					{
						// The source delivered memory instead of a file; any buffer is released so
						// it does not leak, and the mode mismatch is reported.
						if (dib != IntPtr.Zero)
						{
							KernelApi.GlobalFree(dib);
						}
						lastStatus = TorreZoStatus.TwainInvalidTransferMode;
					}
				}
				else
				{
					lastStatus = TorreZoStatus.BadTwainState;
				}
			}
			else
			{
				lastStatus = TorreZoStatus.WrongGdTwainVersion;
			}
			return lastStatus;
		}

		/// <summary>
		/// Returns true only when StartLog returns exactly 1. Unlike most methods here, it does not
		/// call EnsureNativeLibrary first.
		/// </summary>
		public bool TwainLogStart(string LogPath)
		{
			return TwainNative.StartLog(ref LogPath) == 1;
		}

		public void TwainLogStop()
		{
			TwainNative.StopLog();
		}

		/// <summary>
		/// Returns false both when the native close fails and when the library cannot be loaded.
		/// </summary>
		public bool TwainCloseSource()
		{
			bool result;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.CloseSource() == 1;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns false both when the native close fails and when the library cannot be loaded.
		/// </summary>
		public bool TwainCloseSourceManager(System.IntPtr HANDLE)
		{
			bool result;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.CloseSourceManager(HANDLE) == 1;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The bool is sent to the native side as 1 or 0. The call does nothing if the library is
		/// unavailable.
		/// </summary>
		public void TwainSetAutoSourceClose(bool AutoSourceClose)
		{
			if (TwainNative.EnsureNativeLibrary())
			{
				TwainNative.SetAutoSourceClose(Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(AutoSourceClose, 1, 0))));
			}
		}

		public bool TwainDisableSource()
		{
			bool result;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.DisableSource() == 1;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the native call returns exactly 1.
		/// </summary>
		public bool TwainEnableDuplex(bool Duplex)
		{
			bool result;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.EnableDuplex(Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(Duplex, 1, 0)))) == 1;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Registration is attempted only while the state is below source-enabled. Later calls are
		/// ignored without setting any status.
		/// </summary>
		public void TwainSetApplicationInfo(int MajorNumVersion, int MinorNumVersion, TwainLanguage LanguageID, TwainCountry CountryID, string VersionInfo, string CompanyName, string ProductFamily, string ProductName)
		{
			if (TwainNative.EnsureNativeLibrary() && TwainGetState() < TwainStatus.TWAIN_SOURCE_ENABLED)
			{
				TwainNative.RegisterApp(MajorNumVersion, MinorNumVersion, (int)LanguageID, (int)CountryID, ref VersionInfo, ref CompanyName, ref ProductFamily, ref ProductName);
			}
		}

		/// <summary>
		/// Returns false when the library is unavailable, as well as when the native flag is not
		/// exactly 1.
		/// </summary>
		public bool TwainUserClosedSource()
		{
			bool result = default;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.UserClosedSource() == 1;
			}
			return result;
		}

		/// <summary>
		/// Returns false when the library is unavailable, as well as when the native flag is not
		/// exactly 1.
		/// </summary>
		public bool TwainLastXferFail()
		{
			bool result = default;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.XferFail() == 1;
			}
			return result;
		}

		/// <summary>
		/// This and TwainEndXfer call the native side directly, without EnsureNativeLibrary.
		/// </summary>
		public bool TwainEndAllXfers()
		{
			return TwainNative.AbortAllPendingXfers() == 1;
		}

		public bool TwainEndXfer()
		{
			return TwainNative.EndXfer() == 1;
		}

		/// <summary>
		/// Counts the formats the source offers, or returns 0 when the library is missing.
		/// TwainGetAvailableImageFileFormatNo reloads the same list on each call, so an index is
		/// valid against the list as it is at that moment.
		/// </summary>
		public int TwainGetAvailableImageFileFormatCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4364, 1);
			}
			return result;
		}

		/// <summary>
		/// Number is 1-based. If the source offers 3 formats, Number 3 reads index 2, while Number
		/// 0 or 4 leaves value at -1 and returns (TwainImageFileFormats)(-1). Values come back as
		/// doubles and are rounded to the nearest integer.
		/// </summary>
		public TwainImageFileFormats TwainGetAvailableImageFileFormatNo(int Number)
		{
			int count = 0;
			double value = -1.0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4364, 1);
			}
			if ((count >= Number) & (Number > 0))
			{
				value = TwainNative.GetCapValueFromIdx(Number - 1);
			}
			return (TwainImageFileFormats)(int)Math.Round(value);
		}

		/// <summary>
		/// The item type is fetched first so that TwainSetCapCurrentNumeric can convert the value
		/// when the source stores it as FIX32.
		/// </summary>
		public bool TwainSetImageFileFormat(TwainImageFileFormats ImageFileFormat)
		{
			TwainCapabilities cap = TwainCapabilities.ICAP_IMAGEFILEFORMAT;
			TwainItemTypes itemType = TwainGetCapItemType(cap);
			return TwainSetCapCurrentNumeric(cap, itemType, (int)ImageFileFormat);
		}

		/// <summary>
		/// Returns -1 when the current value cannot be read.
		/// </summary>
		public TwainImageFileFormats TwainGetImageFileFormat()
		{
			TwainImageFileFormats result = (TwainImageFileFormats)(-1);
			double value = default;
			if (TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_IMAGEFILEFORMAT, ref value))
			{
				result = (TwainImageFileFormats)(int)Math.Round(value);
			}
			return result;
		}

		/// <summary>
		/// Uses the same item-type-then-set sequence as TwainSetImageFileFormat.
		/// </summary>
		public bool TwainSetCompression(TwainCompression Compression)
		{
			TwainCapabilities cap = TwainCapabilities.ICAP_COMPRESSION;
			TwainItemTypes itemType = TwainGetCapItemType(cap);
			return TwainSetCapCurrentNumeric(cap, itemType, (int)Compression);
		}

		/// <summary>
		/// Returns -1 when the current value cannot be read.
		/// </summary>
		public TwainCompression TwainGetCompression()
		{
			TwainCompression result = (TwainCompression)(-1);
			double value = default;
			if (TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_COMPRESSION, ref value))
			{
				result = (TwainCompression)(int)Math.Round(value);
			}
			return result;
		}

		public int TwainGetAvailableCompressionCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(256, 1);
			}
			return result;
		}

		/// <summary>
		/// Out-of-range numbers give (TwainCompression)(-1), as in the image file format lookup.
		/// </summary>
		public TwainCompression TwainGetAvailableCompressionNo(int Number)
		{
			int count = 0;
			double value = -1.0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(256, 1);
			}
			if ((count >= Number) & (Number > 0))
			{
				value = TwainNative.GetCapValueFromIdx(Number - 1);
			}
			return (TwainCompression)(int)Math.Round(value);
		}

		public int TwainGetAvailableBrightnessCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4353, 1);
			}
			return result;
		}

		/// <summary>
		/// Values are returned as doubles without rounding; the result is 0 when Number is out of
		/// range.
		/// </summary>
		public double TwainGetAvailableBrightnessNo(int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4353, 1);
			}
			double result = default;
			if ((count >= Number) & (Number > 0))
			{
				result = TwainNative.GetCapValueFromIdx(Number - 1);
			}
			return result;
		}

		public int TwainGetAvailableContrastCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4355, 1);
			}
			return result;
		}

		/// <summary>
		/// Values are returned as doubles without rounding; the result is 0 when Number is out of
		/// range.
		/// </summary>
		public double TwainGetAvailableContrastNo(int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4355, 1);
			}
			double result = default;
			if ((count >= Number) & (Number > 0))
			{
				result = TwainNative.GetCapValueFromIdx(Number - 1);
			}
			return result;
		}

		public int TwainGetAvailableBitDepthCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4395, 1);
			}
			return result;
		}

		/// <summary>
		/// The value is rounded to an int; the result is 0 when Number is out of range.
		/// </summary>
		public int TwainGetAvailableBitDepthNo(int Number)
		{
			int count = 0;
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4395, 1);
			}
			if ((count >= Number) & (Number > 0))
			{
				result = (int)Math.Round(TwainNative.GetCapValueFromIdx(Number - 1));
			}
			return result;
		}

		public int TwainGetAvailablePixelTypeCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(257, 1);
			}
			return result;
		}

		/// <summary>
		/// An out-of-range Number returns (TwainPixelType)0.
		/// </summary>
		public TwainPixelType TwainGetAvailablePixelTypeNo(int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(257, 1);
			}
			int value = default;
			if ((count >= Number) & (Number > 0))
			{
				value = (int)Math.Round(TwainNative.GetCapValueFromIdx(Number - 1));
			}
			return (TwainPixelType)value;
		}

		public int TwainGetAvailableXResolutionCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4376, 1);
			}
			return result;
		}

		/// <summary>
		/// The value is rounded to the nearest integer, so 299.6 becomes 300; the result is 0 when
		/// Number is out of range.
		/// </summary>
		public int TwainGetAvailableXResolutionNo(int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4376, 1);
			}
			int result = default;
			if ((count >= Number) & (Number > 0))
			{
				result = (int)Math.Round(TwainNative.GetCapValueFromIdx(Number - 1));
			}
			return result;
		}

		public int TwainGetAvailableYResolutionCount()
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.LoadCapValues(4377, 1);
			}
			return result;
		}

		/// <summary>
		/// Y counterpart of TwainGetAvailableXResolutionNo, with the same rounding and 0 fallback.
		/// </summary>
		public int TwainGetAvailableYResolutionNo(int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues(4377, 1);
			}
			int result = default;
			if ((count >= Number) & (Number > 0))
			{
				result = (int)Math.Round(TwainNative.GetCapValueFromIdx(Number - 1));
			}
			return result;
		}

		/// <summary>
		/// The string-valued capabilities listed in the condition are counted with LoadCapValuesS;
		/// every other capability is loaded as numeric.
		/// </summary>
		public int TwainGetAvailableCapValuesCount(TwainCapabilities Cap)
		{
			int result = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				if ((Cap == TwainCapabilities.ICAP_HALFTONES) | (Cap == TwainCapabilities.CAP_AUTHOR) | (Cap == TwainCapabilities.CAP_CAPTION) | (Cap == TwainCapabilities.CAP_TIMEDATE) | (Cap == TwainCapabilities.CAP_DEVICETIMEDATE) | (Cap == TwainCapabilities.CAP_PRINTERSTRING) | (Cap == TwainCapabilities.CAP_PRINTERSUFFIX) | (Cap == TwainCapabilities.CAP_SERIALNUMBER) | (Cap == TwainCapabilities.ICAP_HALFTONES))
				{
					result = TwainNative.LoadCapValuesS((int)Cap, 1);
				}
				else
				{
					result = TwainNative.LoadCapValues((int)Cap, 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Always loads the capability as numeric, so string-valued capabilities belong with
		/// TwainGetAvailableCapValueNoString. The result is 0 when Number is out of range.
		/// </summary>
		public double TwainGetAvailableCapValueNoNumeric(TwainCapabilities Cap, int Number)
		{
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValues((int)Cap, 1);
			}
			double result = default;
			if ((count >= Number) & (Number > 0))
			{
				result = TwainNative.GetCapValueFromIdx(Number - 1);
			}
			return result;
		}

		/// <summary>
		/// String lookup with the same 1-based check; the result is "" when Number is out of range
		/// or the library is missing.
		/// </summary>
		public string TwainGetAvailableCapValueNoString(TwainCapabilities Cap, int Number)
		{
			string result = "";
			int count = 0;
			if (TwainNative.EnsureNativeLibrary())
			{
				count = TwainNative.LoadCapValuesS((int)Cap, 1);
			}
			if ((count >= Number) & (Number > 0))
			{
				result = ArrayUtils.PtrToString(TwainNative.GetCapValueFromIdxS(Number - 1));
			}
			return result;
		}

		/// <summary>
		/// CurrentValue is reset to 0 first, so it reads 0 whenever false is returned. Success
		/// means the load in mode 2 returned at least one value, after which the current value is
		/// read.
		/// </summary>
		public bool TwainGetCapCurrentNumeric(TwainCapabilities Cap, ref double CurrentValue)
		{
			CurrentValue = 0.0;
			int count;
			checked
			{
				bool result = default;
				if (TwainNative.EnsureNativeLibrary())
				{
					count = TwainNative.LoadCapValues((int)Cap + 0, 2);
					result = count >= 1;
					if (result)
					{
						CurrentValue = TwainNative.GetLastCapValueCurrent();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The ref outputs are written only on success; on failure they keep whatever the caller
		/// passed in.
		/// </summary>
		public bool TwainGetCapRangeNumeric(TwainCapabilities Cap, ref double nMinValue, ref double nMaxValue, ref double nStepValue)
		{
			bool result = false;
			if (TwainNative.EnsureNativeLibrary() && TwainNative.LoadCapValuesRange((int)Cap) > 0)
			{
				nStepValue = TwainNative.GetLastStepCapValueRange();
				nMinValue = TwainNative.GetLastMinCapValueRange();
				nMaxValue = TwainNative.GetLastMaxCapValueRange();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// CurrentValue is "" whenever false is returned.
		/// </summary>
		public bool TwainGetCapCurrentString(TwainCapabilities Cap, ref string CurrentValue)
		{
			CurrentValue = "";
			int count;
			checked
			{
				bool result = default;
				if (TwainNative.EnsureNativeLibrary())
				{
					count = TwainNative.LoadCapValuesS((int)Cap + 0, 2);
					result = count >= 1;
					if (result)
					{
						CurrentValue = ArrayUtils.PtrToString(TwainNative.GetLastCapValueCurrentS());
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Probes by setting the feeder-enabled capability to 1, and reports a feeder if the source
		/// accepts it. The value read beforehand is then written back, rounded. If the capability
		/// cannot be read, the result is false. The probe does change the device setting briefly.
		/// </summary>
		public bool TwainHasFeeder()
		{
			bool result = false;
			double value = default;
			if (TwainNative.EnsureNativeLibrary() && TwainGetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, ref value))
			{
				if (TwainSetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, TwainGetCapItemType(TwainCapabilities.CAP_FEEDERENABLED), 1))
				{
					result = true;
				}
				TwainSetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, TwainGetCapItemType(TwainCapabilities.CAP_FEEDERENABLED), (int)Math.Round(value));
			}
			return result;
		}

		/// <summary>
		/// Probes by setting the feeder-enabled capability to 0, then restores the earlier value. A
		/// source that cannot report feeder-enabled at all is treated as a flatbed and returns
		/// true.
		/// </summary>
		public bool TwainHasFlatBed()
		{
			bool result = false;
			double value = default;
			if (TwainNative.EnsureNativeLibrary())
			{
				if (TwainGetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, ref value))
				{
					if (TwainSetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, TwainGetCapItemType(TwainCapabilities.CAP_FEEDERENABLED), 0))
					{
						result = true;
					}
					TwainSetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, TwainGetCapItemType(TwainCapabilities.CAP_FEEDERENABLED), (int)Math.Round(value));
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the current value is exactly 1.0.
		/// </summary>
		public bool TwainIsFeederSelected()
		{
			bool result = false;
			double value = default;
			if (TwainNative.EnsureNativeLibrary() && TwainGetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, ref value))
			{
				result = value == 1.0;
			}
			return result;
		}

		public bool TwainIsDeviceOnline()
		{
			bool result = false;
			double value = default;
			if (TwainNative.EnsureNativeLibrary() && TwainGetCapCurrentNumeric(TwainCapabilities.CAP_DEVICEONLINE, ref value))
			{
				result = value == 1.0;
			}
			return result;
		}

		/// <summary>
		/// The bool is sent as 1 or 0. Returns false when the library is missing or the source
		/// rejects the value.
		/// </summary>
		public bool TwainSelectFeeder(bool SelectFeeder)
		{
			bool result = false;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainSetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERENABLED, TwainGetCapItemType(TwainCapabilities.CAP_FEEDERENABLED), Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(SelectFeeder, 1, 0))));
			}
			return result;
		}

		public bool TwainIsFeederLoaded()
		{
			bool result = false;
			double value = default;
			if (TwainNative.EnsureNativeLibrary() && TwainGetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERLOADED, ref value))
			{
				result = value == 1.0;
			}
			return result;
		}

		/// <summary>
		/// For FIX32 item types, the integer is converted with ToFix32 before sending; other types
		/// are passed unchanged. Any nonzero native result counts as success.
		/// </summary>
		public bool TwainSetCapCurrentNumeric(TwainCapabilities Cap, TwainItemTypes ItemType, int NewValue)
		{
			checked
			{
				bool result = default;
				if (TwainNative.EnsureNativeLibrary())
				{
					if (ItemType == TwainItemTypes.TWTY_FIX32)
					{
						NewValue = TwainNative.ToFix32(NewValue);
					}
					result = (TwainNative.SetCapOneValue((int)Cap, (int)ItemType, NewValue) != 0);
				}
				return result;
			}
		}

		public bool TwainSetCapCurrentString(TwainCapabilities Cap, TwainItemTypes ItemType, string NewValue)
		{
			checked
			{
				bool result = default;
				if (TwainNative.EnsureNativeLibrary())
				{
					result = (TwainNative.SetCapOneValueS((int)Cap, (int)ItemType, ref NewValue) != 0);
				}
				return result;
			}
		}

		public bool TwainResetCap(TwainCapabilities Cap)
		{
			checked
			{
				bool result = default;
				if (TwainNative.EnsureNativeLibrary())
				{
					result = (TwainNative.Reset((int)Cap) != 0);
				}
				return result;
			}
		}

		/// <summary>
		/// Returns TWTY_INVALID when the library is unavailable, and the setters pass that value on
		/// unchanged.
		/// </summary>
		public TwainItemTypes TwainGetCapItemType(TwainCapabilities Cap)
		{
			TwainItemTypes result = TwainItemTypes.TWTY_INVALID;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = (TwainItemTypes)TwainNative.GetCapItemType((int)Cap);
			}
			return result;
		}

		/// <summary>
		/// IIf evaluates both arguments, so GetBitDepth is called even below source-open. Its value
		/// is returned only when the state is at least source-open, otherwise 0.
		/// </summary>
		public int TwainGetBitDepth()
		{
			return Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetBitDepth(), 0)));
		}

		public int TwainGetThreshold()
		{
			int result = -1;
			double value = default;
			if (TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_THRESHOLD, ref value))
			{
				result = (int)Math.Round(value);
			}
			return result;
		}

		public bool TwainSetThreshold(int Threshold)
		{
			TwainCapabilities cap = TwainCapabilities.ICAP_THRESHOLD;
			TwainItemTypes itemType = TwainGetCapItemType(cap);
			return TwainSetCapCurrentNumeric(cap, itemType, Threshold);
		}

		/// <summary>
		/// The return of the read is ignored. On failure value stays 0, so the result is false.
		/// </summary>
		public bool TwainHasCameraPreviewUI()
		{
			double value = default;
			TwainGetCapCurrentNumeric(TwainCapabilities.CAP_CAMERAPREVIEWUI, ref value);
			return value == 1.0;
		}

		public int TwainGetPlanarChunky()
		{
			int result = -1;
			double value = default;
			if (TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_PLANARCHUNKY, ref value))
			{
				result = (int)Math.Round(value);
			}
			return result;
		}

		public bool TwainSetPlanarChunky(int PlanarChunky)
		{
			TwainCapabilities cap = TwainCapabilities.ICAP_PLANARCHUNKY;
			TwainItemTypes itemType = TwainGetCapItemType(cap);
			return TwainSetCapCurrentNumeric(cap, itemType, PlanarChunky);
		}

		public TwainPixelFlavor TwainGetPixelFlavor()
		{
			TwainPixelFlavor result = TwainPixelFlavor.TwainPixelFlavorUndefined;
			double value = default;
			if (TwainGetCapCurrentNumeric(TwainCapabilities.ICAP_PIXELFLAVOR, ref value))
			{
				result = (TwainPixelFlavor)(int)Math.Round(value);
			}
			return result;
		}

		public bool TwainSetPixelFlavor(TwainPixelFlavor PixelFlavor)
		{
			TwainCapabilities cap = TwainCapabilities.ICAP_PIXELFLAVOR;
			TwainItemTypes itemType = TwainGetCapItemType(cap);
			return TwainSetCapCurrentNumeric(cap, itemType, (int)PixelFlavor);
		}

		/// <summary>
		/// Returns -99999 when no source is open. As with the other IIf getters, the native call
		/// runs regardless of state.
		/// </summary>
		public int TwainGetBrightness()
		{
			return Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetBrightness(), -99999)));
		}

		public int TwainGetContrast()
		{
			return Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetContrast(), -99999)));
		}

		public TwainPixelType TwainGetPixelType()
		{
			return (TwainPixelType)Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN, TwainNative.GetPixelType(), -1)));
		}

		public int TwainGetResolution()
		{
			// The resolution is rounded to an int; the result is -1 when no source is open.
			return Conversions.ToInteger(RuntimeHelpers.GetObjectValue(Interaction.IIf(TwainGetState() >= TwainStatus.TWAIN_SOURCE_OPEN, (int)Math.Round(TwainNative.GetCurrentResolution()), -1)));
		}

		/// <summary>
		/// Opens the source manager when the state is below SM-open and leaves it open. The name is
		/// then read whether or not that open succeeded.
		/// </summary>
		public string TwainGetCurrentSourceName(System.IntPtr HANDLE)
		{
			if (TwainGetState() < TwainStatus.TWAIN_SM_OPEN)
			{
				TwainNative.OpenSourceManager(HANDLE);
			}
			return ArrayUtils.PtrToString(TwainNative.GetCurrentSourceName());
		}

		public string TwainGetDefaultSourceName(System.IntPtr HANDLE)
		{
			if (TwainGetState() < TwainStatus.TWAIN_SM_OPEN)
			{
				TwainNative.OpenSourceManager(HANDLE);
			}
			return ArrayUtils.PtrToString(TwainNative.GetDefaultSourceName());
		}

		public int TwainGetDuplexMode()
		{
			int result;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = TwainNative.GetDuplexMode();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Calls the native side without EnsureNativeLibrary and returns true only when it returns
		/// 1.
		/// </summary>
		public bool TwainGetHideUI()
		{
			return TwainNative.GetHideUI() == 1;
		}

		/// <summary>
		/// Returns TWCC_BUMMER when the library cannot be loaded.
		/// </summary>
		public TwainConditionCode TwainGetLastConditionCode()
		{
			TwainConditionCode result = TwainConditionCode.TWCC_BUMMER;
			if (TwainNative.EnsureNativeLibrary())
			{
				result = (TwainConditionCode)TwainNative.GetLastConditionCode();
			}
			return result;
		}
		#endregion
	}
}
