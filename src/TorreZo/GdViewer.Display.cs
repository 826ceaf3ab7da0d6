using App.Rendering;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace TorreZo
{
	public partial class GdViewer
	{
		/// <summary>
		/// A private zoom mode outside the named ViewerZoomMode values, set by ZoomArea.
		/// </summary>
		private const ViewerZoomMode ZoomModeArea = (ViewerZoomMode)99999;

		/// <summary>
		/// Gets a HTTP file then display it from GdViewer
		/// </summary>
		/// <param name="Host">Host name</param>
		/// <param name="Path">Path to the ressource</param>
		/// <param name="HTTPPort">Service port</param>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus DisplayFromHTTP(string Host, string Path, int HTTPPort)
		{
            int contentLength = default;
            string headers = default;
            string verb = default;
            string accept = default;
            var bytes = new byte[1];
            
            if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
            // Any open PDF is closed before the viewer is reset.
            if (documentType == DocumentType.DocumentTypePDF)
			{
				CloseDocument2();
			}

			// A call made while a transfer is active does nothing and returns the previous status.
			if (!httpTransferActive)
			{
				ReceiverControl = new InternetClient();
				bool resetFlag = false;
				this.ResetViewer(false, ref resetFlag, false, false, false, false);

				if (ReceiverControl.SessionHandle != 0)
				{
					ReceiverControl.ConnectionFlags = connectionFlags;
					httpTransferActive = true;
					if (string.Compare(Strings.UCase(Strings.Mid(Strings.Trim(Host), 1, 7)), "HTTP://", false) == 0)
					{
						Host = Strings.Mid(Strings.Trim(Host), 8);
					}
					if (string.Compare(Strings.UCase(Strings.Mid(Strings.Trim(Host), 1, 8)), "HTTPS://", false) == 0)
					{
						Host = Strings.Mid(Strings.Trim(Host), 9);
					}
					// Backslashes become forward slashes so Windows-style paths form a URL path.
					Path = Strings.Replace(Path, @"\", "/", 1, -1, Constants.vbBinaryCompare);

					var client = this.ReceiverControl;
					verb = "GET";
					var port = HTTPPort;
					var service = WinInetApi.INETSERVICE.INTERNET_SERVICE_HTTP;
					accept = "*/*";
					if (client.OpenRequest(
                        ref verb,
                        ref Host,
                        ref Path,
                        (WinInetApi.INETPORT)port,
                        service,
                        ref accept) != 0)
                    {
                        headers = null;
                        string optional = null;
                        if (client.SendRequest(
                            ref headers,
                            ref optional) != 0)
						{
							// The body is read only when a positive Content-Length is reported. A
							// response without that header fails the query, and a zero length
							// gives InvalidFileLength.
							var queryFlags = WinInetApi.HTTPQUERY.HTTP_QUERY_CONTENT_LENGTH | WinInetApi.HTTPQUERY.HTTP_QUERY_FLAG_NUMBER;
							string s = null;
							if (client.QueryInfo(
                                queryFlags,
                                ref s,
                                ref contentLength) != 0)
                            {
                                if (contentLength > 0)
                                {
                                    if (this.ReceiverControl.ReadData(ref bytes, contentLength))
                                    {
                                        this.lastStatus = this.DisplayFromByteArray(ref bytes);
                                    }
                                    else
                                    {
                                        this.lastStatus = TorreZoStatus.InternetHttpTransferError;
                                    }
                                }
                                else
                                {
                                    this.lastStatus = TorreZoStatus.InternetHttpInvalidFileLength;
                                }
                            }
                            else
                            {
                                this.lastStatus = TorreZoStatus.InternetHttpQueryError;
                            }
                        }
						else
						{
							this.lastStatus = TorreZoStatus.InternetHttpSendRequestError;
						}
					}
					else
					{
						// A zero connect handle means the connection itself failed, not the
						// request.
						if (this.ReceiverControl.ConnectHandle == 0)
						{
							this.lastStatus = TorreZoStatus.InternetConnectError;
						}
						else
						{
							this.lastStatus = TorreZoStatus.InternetHttpOpenRequestError;
						}
					}
				}
				else
				{
					lastStatus = TorreZoStatus.InternetOpenError;
				}
				// Cleared on every path that reached the transfer, so a later call can start a new
				// one.
				httpTransferActive = false;
				ReceiverControl = null;
			}
            bytes = null;
            return lastStatus;
		}
		/// <summary>
		/// Display an image from an array of bytes
		/// </summary>
		/// <param name="arBytes">Byte Array</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromByteArray(ref byte[] arBytes)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			this.LoadFromByteArray(ref arBytes, false);
            return lastStatus;
		}
		/// <summary>
		/// Fast image display from an array of bytes
		/// </summary>
		/// <param name="arBytes">Byte Array</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromByteArrayICM(ref byte[] arBytes)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			this.LoadFromByteArray(ref arBytes, true);
			return lastStatus;
		}
		/// <summary>
		/// Display an image from a string (Binary)
		/// </summary>
		/// <param name="Data">Data</param>
		/// <returns></returns>
		public int DisplayFromString(string Data)
		{
			int length = Strings.Len(Data);
			if (length > 0)
			{
				// One character a byte, as SaveAsString gives it.
				byte[] data = Array.ConvertAll(Data.ToCharArray(), c => (byte)c);
				// UBound is the last index, so at least two bytes are needed. A one-character
				// string ends as GenericError.
				if (Information.UBound(data, 1) > 0)
				{
					this.DisplayFromByteArray(ref data);
				}
				else
				{
					lastStatus = TorreZoStatus.GenericError;
				}
				data = null;
			}
			else
			{
				lastStatus = TorreZoStatus.InvalidParameter;
			}
			return (int)lastStatus;
		}
		/// <summary>
		/// Fast image display from a string (Binary)
		/// </summary>
		/// <param name="Data">Data</param>
		/// <returns>New Status</returns>
		public int DisplayFromStringICM(string Data)
		{
			int length = Strings.Len(Data);
			if (length > 0)
			{
				byte[] data = Array.ConvertAll(Data.ToCharArray(), c => (byte)c);
				// As in DisplayFromString, at least two bytes are needed. A one-character string
				// gives GenericError.
				if (Information.UBound(data, 1) > 0)
				{
					this.DisplayFromByteArrayICM(ref data);
				}
				else
				{
					lastStatus = TorreZoStatus.GenericError;
				}
				data = null;
			}
			else
			{
				lastStatus = TorreZoStatus.InvalidParameter;
			}
			return (int)lastStatus;
		}
		/// <summary>
		/// Display an image from a file
		/// </summary>
		/// <param name="FilePath">Path of the file</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromFile(string FilePath)
		{
			return this.DisplayFromFile(FilePath, "");
		}

		/// <summary>
		/// Display an document from a file
		/// </summary>
		/// <param name="FilePath">Path of the document</param>
		/// <param name="PassWord">Password of the document if required</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromFile(string FilePath, string PassWord)
		{
			return this.OpenFileInternal(FilePath, PassWord, false);
		}
		/// <summary>
		/// Shared by the plain and ICM file loaders. useIcm reaches only the bitmap loader.
		/// </summary>
		private TorreZoStatus OpenFileInternal(string filePath, string password, bool useIcm)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF)
			{
				CloseDocument2();
			}
			bool resetFlag = false;
			this.ResetViewer(false, ref resetFlag, false, false, false, false);
			// A blank path opens a file prompt, and the chosen path then goes through the same
			// checks.
			if (Strings.Len(Strings.Trim(filePath)) == 0)
			{
				filePath = ArrayUtils.PromptForFile(this);
			}
			filePath = ArrayUtils.NormalizePath(filePath);
			// An empty name from GetExistingFileName is treated as a missing file and gives
			// FileNotFound.
			if (string.Compare(ArrayUtils.FindFile(filePath), "", false) != 0)
			{
				DocumentFormat documentFormat = FrameCacheModule.GetDocumentFormat(filePath);
				switch (documentFormat)
				{
					case DocumentFormat.DocumentFormatEMF:
					case DocumentFormat.DocumentFormatWMF:
						this.LoadMetaFile(filePath);
						break;

					case DocumentFormat.DocumentFormatPDF:
						this.LoadPdfFile(filePath, password, false);
						break;

					default:
						this.LoadBitmapFile(filePath, useIcm);
						break;
				}
				// A non-PDF file that failed to load as its detected format is retried as a
				// metafile, then silently as a PDF. Each try starts from OK because LoadPdfFile
				// reads lastStatus at its end. If both retries fail, the first error is returned
				// rather than the PDF one.
				if (!((lastStatus == TorreZoStatus.OK) | (documentFormat == DocumentFormat.DocumentFormatPDF)))
				{
					TorreZoStatus previousStatus = lastStatus;
					lastStatus = TorreZoStatus.OK;
					LoadMetaFile(filePath);
					if (lastStatus != TorreZoStatus.OK)
					{
						lastStatus = TorreZoStatus.OK;
						LoadPdfFile(filePath, password, true);
					}
					if (lastStatus != TorreZoStatus.OK)
					{
						lastStatus = previousStatus;
					}
				}
			}
			else
			{
				lastStatus = TorreZoStatus.FileNotFound;
			}
			return lastStatus;
		}
		private void LoadBitmapFile(string filePath, bool useIcm)
		{
			// With copyFileOnOpen, the file is copied to documentPath and loaded from there only
			// if the copy exists. isSaved marks the copy for deletion if loading fails.
			if (copyFileOnOpen)
			{
				FileSystem.FileCopy(filePath, documentPath);
				if (string.Compare(ArrayUtils.FindFile(documentPath), "", false) != 0)
				{
					isSaved = true;
					filePath = documentPath;
				}
			}
			lastStatus = FrameCacheModule.CreateImageFromFile(
                ref imageId,
                filePath,
                useIcm,
                false,
                true, null, true, true);
            if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeBitmap;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
            else if (isSaved)
            {
                DeleteTempFile();
            }
        }
		private void LoadMetaFile(string filePath)
		{
			// Same copy-and-load rule as LoadBitmapFile.
			if (copyFileOnOpen)
			{
				FileSystem.FileCopy(filePath, documentPath);
				if (string.Compare(ArrayUtils.FindFile(documentPath), "", false) != 0)
				{
					isSaved = true;
					filePath = documentPath;
				}
			}
			lastStatus = FrameCacheModule.CreateImageFromMetaFile(
                ref imageId,
                filePath, 0f, true);
            if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeMetaFile;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
            else if (isSaved)
            {
                DeleteTempFile();
            }
        }
        /// <summary>
        /// Loads a PDF through the native rasterizer. It runs only when the PDF plugin is licensed
        /// or no licence is registered at all; otherwise the status is InvalidLicense.
        /// silentOnError suppresses only the "corrupted" message box. The password prompt can still
        /// appear.
        /// </summary>
        private void LoadPdfFile(string filePath, string password, bool silentOnError)
		{
			if (LicenseChecker.IsPdfPluginLicensed() | !LicenseChecker.IsLicenseRegistered())
			{
				if (PdfNative.EnsureNativeLibrary())
				{
					PdfNative.ApplyLicense();
					password = Strings.Trim(password);
					if (allowZoom)
					{
						FileSystem.FileCopy(filePath, documentPassword);
						filePath = documentPassword;
						// The copy is deleted when the document closes (CloseDocument2).
						isReadOnly = true;
					}
					string fileName = Strings.Trim(filePath);
					if (PdfNative.LoadFromFile(ref fileName) == 1)
					{
						PdfNative.SetMainApp(2);
						documentHandle = PdfNative.GetNativePDF();

						// An encrypted file gets two tries: first the supplied password, then one
						// typed into an InputBox. The InputBox result replaces the password, and
						// InputBox returns an empty string on cancel. So a cancelled or empty
						// entry gives PasswordNeeded, and a wrong non-empty entry gives
						// BadPassword.
						if (PdfNative.HasEncryption() > 0)
						{
							var passwordAccepted = false;
							if (PdfNative.SetPassword(ref password) > 0)
							{
								passwordAccepted = true;
							}
							if (!passwordAccepted)
							{
								password = Interaction.InputBox("Password: ", "PDF password");
								if (PdfNative.SetPassword(ref password) > 0)
								{
									passwordAccepted = true;
								}
							}
							if (passwordAccepted)
							{
								if (PdfNative.Unencrypt() != 1)
								{
									CloseDocument2();
									lastStatus = TorreZoStatus.PdfRasterizerCanNotBeDecrypted;
									if (!showScrollBars)
									{
										Interaction.MsgBox("Can not decrypt this file.", MsgBoxStyle.Critical);
									}
								}
							}
							else if (Strings.Len(password) > 0)
							{
								CloseDocument2();
								lastStatus = TorreZoStatus.PdfRasterizerBadPassword;
								if (!showScrollBars)
								{
									Interaction.MsgBox("The password supplied is incorrect.", MsgBoxStyle.Critical);
								}
							}
							else
							{
								CloseDocument2();
								lastStatus = TorreZoStatus.PdfRasterizerPasswordNeeded;
								if (!showScrollBars)
								{
									Interaction.MsgBox("A password was required.", MsgBoxStyle.Critical);
								}
							}
						}
						// This method never sets lastStatus to OK, so it relies on the value being
						// OK on entry. A failed decrypt above also lands here and skips the page
						// setup.
						if (lastStatus == TorreZoStatus.OK)
						{
							documentType = DocumentType.DocumentTypePDF;
							pageCount = PdfNative.GetPageCount(documentHandle, showScrollBars);
							if (pageCount > 0)
							{
								// The array has one slot more than the page count so pages can be
								// indexed from 1. Three pages give an array of four.
								pageInfos = new StringEntry[pageCount + 1];
								this.SetCurrentPage(1);
								this.LoadImageInfo(0);
								this.ApplyZoomAndPosition(0);
							}
							else
							{
								lastStatus = TorreZoStatus.PdfRasterizerGenericError;
							}
						}
					}
					else
                    {
                        lastStatus = TorreZoStatus.PdfRasterizerCanNotOpenFile;
                        if (!(showScrollBars | silentOnError))
                        {
                            Interaction.MsgBox("This PDF seems to be corrupted.", MsgBoxStyle.Critical);
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.PdfRasterizerPluginNotLoaded;
                }
            }
            else
            {
                lastStatus = TorreZoStatus.InvalidLicense;
            }
        }

        /// <summary>
		/// Fast image display from a file
		/// </summary>
		/// <param name="FilePath">Path of the file</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromFileICM(string FilePath)
		{
			return this.DisplayFromFileICM(FilePath, "");
		}

		/// <summary>
		/// Fast image display from a file
		/// </summary>
		/// <param name="FilePath">Path of the file</param>
		/// <param name="PassWord">If the file is a PDF document, specifies the decryption password.</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromFileICM(string FilePath, string PassWord)
		{
			return this.OpenFileInternal(FilePath, PassWord, true);
		}
		/// <summary>
		/// Display an image from a Image ID of the OCX
		/// </summary>
		/// <param name="ImageID">Image ID</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromTorreZoImage(int ImageID)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF && ImageID != imageId)
			{
				this.CloseDocument2();
			}
			// The same id only redraws. A different id resets the viewer and adopts that image,
			// and an open PDF is closed only in that case. Zero is rejected with InvalidParameter.
			if (ImageID != imageId)
			{
				bool resetFlag = false;
				this.ResetViewer(false, ref resetFlag, false, false, false, false);
				if (ImageID != 0)
				{
					lastStatus = TorreZoStatus.OK;
					documentType = DocumentType.DocumentTypeBitmap;
					imageId = ImageID;
					imageChanged = true;
				}
				else
				{
					lastStatus = TorreZoStatus.InvalidParameter;
				}
				if (lastStatus == TorreZoStatus.OK)
				{
					this.LoadImageInfo(0);
					// The active JPEG and TIFF page indices are 0-based, while viewer pages are
					// 1-based.
					if (FrameCacheModule.IsAnimatedGif(imageId))
					{
						this.SetCurrentPage(FrameCacheModule.GetActiveGifFrame(imageId) + 1);
					}
					else if (FrameCacheModule.IsMultiPageTiff(imageId))
					{
						this.SetCurrentPage(FrameCacheModule.GetActiveTiffPage(imageId) + 1);
					}
					else
					{
						this.SetCurrentPage(1);
					}
					this.ApplyZoomAndPosition(0);
				}
			}
			else
			{
				this.Redraw();
			}
			return lastStatus;
		}
		/// <summary>
		/// Fast image display from a HBitmap
		/// </summary>
		/// <param name="Hbitmap">IntPtr</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromHBitmap(IntPtr Hbitmap)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF)
			{
				this.CloseDocument2();
			}
			bool resetFlag = false;
			this.ResetViewer(false, ref resetFlag, false, false, false, false);
			IntPtr hpalette = default;
			lastStatus = FrameCacheModule.CreateImageFromHBitmap(Hbitmap, hpalette, ref imageId);
			if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeBitmap;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Fast image display from a Hicon
		/// </summary>
		/// <param name="HICON">IntPtr</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromHICON(IntPtr HICON)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF)
			{
				this.CloseDocument2();
			}
			bool resetFlag = false;
			this.ResetViewer(false, ref resetFlag, false, false, false, false);
			lastStatus = FrameCacheModule.CreateImageFromHIcon(HICON, ref imageId);
			if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeBitmap;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Display an image from the windows Clipboard
		/// </summary>
		/// <returns></returns>
		public TorreZoStatus DisplayFromClipboard()
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF)
			{
				this.CloseDocument2();
			}
			bool resetFlag = false;
			this.ResetViewer(false, ref resetFlag, false, false, false, false);
			lastStatus = FrameCacheModule.CreateImageFromClipboard(ref imageId);
			if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeBitmap;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Display an image from a pointer of a DIB (Device Independant Bitmap) file
		/// </summary>
		/// <param name="Dib">IntPtr</param>
		/// <returns></returns>
		public TorreZoStatus DisplayFromDIB(IntPtr Dib)
		{
			if (!LicenseChecker.IsLicensed())
			{
				lastStatus = TorreZoStatus.Aborted;
				return lastStatus;
			}
			if (documentType == DocumentType.DocumentTypePDF)
			{
				this.CloseDocument2();
			}
			bool resetFlag = false;
			this.ResetViewer(false, ref resetFlag, false, false, false, false);
			lastStatus = FrameCacheModule.CreateImageFromDib(ref imageId, Dib, false);
			if (lastStatus == TorreZoStatus.OK)
			{
				documentType = DocumentType.DocumentTypeBitmap;
				this.SetCurrentPage(1);
				this.LoadImageInfo(0);
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Zoom in on the document
		/// </summary>
		/// <returns></returns>
		public TorreZoStatus ZoomIN()
		{
			if (imageId != 0)
			{
				// Grows the zoom by zoomStep/DEFAULT_ZOOM_MAX of its current value; with a ratio
				// of 0.25, 1.0 becomes 1.25. The cast makes the division floating point. The mode
				// becomes custom so a fit mode does not override the new value.
				this.SetZoomValue(currentZoom + currentZoom * ((double)zoomStep / DEFAULT_ZOOM_MAX));
				zoomMode = ViewerZoomMode.ZoomModeCustom;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Zoom out on the document
		/// </summary>
		/// <returns></returns>
		public TorreZoStatus ZoomOUT()
		{
			if (imageId != 0)
			{
				// Shrinks by the same fraction of the current value, so zooming in then out does
				// not cancel. With 0.25, 1.25 drops to 0.9375.
				this.SetZoomValue(currentZoom - currentZoom * ((double)zoomStep / DEFAULT_ZOOM_MAX));
				zoomMode = ViewerZoomMode.ZoomModeCustom;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Remove the rect from the viewer
		/// </summary>
		public void ClearRect()
		{
			dragState.SetBounds(0d, 0d, 0d, 0d);
			this.UpdateViewRect(true);
			imageWidth = 0;
			imageHeight = 0;
			dragOutsideX = true;
			dragOutsideY = true;
			rectActive = false;
		}
		/// <summary>
		/// Re-zoom on the original resolution of the document
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus SetZoom100()
		{
			// Only a change of mode rebuilds the view. Asking for the mode already in use returns
			// the last status unchanged.
			if (ZoomMode != ViewerZoomMode.ZoomMode100)
			{
				zoomMode = ViewerZoomMode.ZoomMode100;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}

		/// <summary>
		/// Resize the document to the viewer
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus SetZoomFitViewer()
		{
			if (ZoomMode != ViewerZoomMode.ZoomModeFitToViewer)
			{
				zoomMode = ViewerZoomMode.ZoomModeFitToViewer;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Resize the document to the width of the viewer
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus SetZoomWidthViewer()
		{
			if (ZoomMode != ViewerZoomMode.ZoomModeWidthViewer)
			{
				zoomMode = ViewerZoomMode.ZoomModeWidthViewer;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Resize the document to the height of the viewer
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus SetZoomHeightViewer()
		{
			if (ZoomMode != ViewerZoomMode.ZoomModeHeightViewer)
			{
				zoomMode = ViewerZoomMode.ZoomModeHeightViewer;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Resize the document to viewer (automatically change the ZoomMode FitToViewer, WidthViewer, HeightViewer according to the document and the viewer sizes)
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus SetZoomViewer()
		{
			if (ZoomMode != ViewerZoomMode.ZoomModeToViewer)
			{
				zoomMode = ViewerZoomMode.ZoomModeToViewer;
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Sets your license key
		/// </summary>
		/// <param name="Key">The license key</param>
		/// <returns>True if the license was successfully applied</returns>
		public bool SetLicenseNumber(string Key)
		{
			return LicenseChecker.RegisterKey(Key);
		}
		/// <summary>
		/// This method set the license key and then automatically upgrade it if an update license key is available.
		/// </summary>
		/// <param name="OldKey">The license key</param>
		/// <param name="UpgradeKey">he new license key</param>
		/// <returns>True if the license was successfully applied</returns>
		public bool SetLicenseNumberUpgrade(string OldKey, string UpgradeKey)
		{
			return LicenseChecker.RegisterUpgradeKey(OldKey, UpgradeKey);
		}
		/// <summary>
		/// Redraw the document
		/// </summary>
		/// <returns>TorreZoStatus</returns>
		public TorreZoStatus Redraw()
		{
			if (imageId != 0)
			{
				this.ReleaseArgbCopy();
				this.LoadImageInfo(0);
				if (documentType == DocumentType.DocumentTypeBitmap)
				{
					// The page is taken from the active frame, shifted from 0-based to 1-based.
					if (FrameCacheModule.IsAnimatedGif(imageId))
					{
						this.SetCurrentPage(FrameCacheModule.GetActiveGifFrame(imageId) + 1);
					}
					else if (FrameCacheModule.IsMultiPageTiff(imageId))
					{
						this.SetCurrentPage(FrameCacheModule.GetActiveTiffPage(imageId) + 1);
					}
					else
					{
						this.SetCurrentPage(1);
					}
				}
				this.ApplyZoomAndPosition(0);
			}
			return lastStatus;
		}
		/// <summary>
		/// Rotates, flips, or rotates and flips a TorreZoViewer control
		/// </summary>
		/// <param name="Rotation">A System.Drawing.RotateFlipType member that specifies the type of rotation and flipping to apply to the TorreZoViewer.</param>
		/// <returns></returns>
		/// <remarks>In the current version of TorreZo.NET, rotation is not available on all document formats.</remarks>
		public TorreZoStatus Rotate(RotateFlipType Rotation)
		{
			bool recreateCopy = default;
			if (Rotation != RotateFlipType.RotateNoneFlipNone)
			{
				int targetImageId;
				switch (documentType)
				{
					case DocumentType.DocumentTypeBitmap:
						// A multi-page bitmap whose format cannot be edited in place rotates the
						// copy held in argbCopyId. That copy is made first when the last
						// rendered page differs from the current one. Editable or single-page
						// images rotate imageId itself.
						if (pageCount > 1 & documentType == DocumentType.DocumentTypeBitmap)
						{
							if (!(FrameCacheModule.IsEditableGif(imageId) | FrameCacheModule.IsEditableTiff(imageId)))
							{
								if (lastRenderedPage != currentPage)
								{
									lastStatus = this.CreateArgbCopy();
								}
								targetImageId = argbCopyId;
							}
							else
							{
								// An existing copy is released so the rotation hits the source
								// image, and it is made again after the rotation.
								recreateCopy = !(argbCopyId == 0);
								this.ReleaseArgbCopy();
								targetImageId = imageId;
							}
						}
						else
						{
							recreateCopy = !(argbCopyId == 0);
							this.ReleaseArgbCopy();
							targetImageId = imageId;
						}
						// A zero target means no image or copy was available, and the result is
						// GenericError.
						if (targetImageId != 0)
						{
							lastStatus = FrameCacheModule.RotateFlipImage(targetImageId, Rotation, false);
							if (lastStatus != TorreZoStatus.OK)
							{
								break;
							}
							this.rotationHandler?.Invoke(Rotation);
							if (recreateCopy)
							{
								this.CreateArgbCopy();
							}
							this.LoadImageInfo(targetImageId);
							this.ApplyZoomAndPosition(targetImageId);
						}
						else
						{
							lastStatus = TorreZoStatus.GenericError;
						}
						break;

					case DocumentType.DocumentTypeMetaFile:
						lastStatus = TorreZoStatus.NotImplemented;
						break;

					case DocumentType.DocumentTypePDF:
						// PDF pages accept only plain quarter turns, and flips give
						// NotImplemented. The turn is added to the stored rotation and the current
						// page is rendered again.
						if ((Rotation == RotateFlipType.Rotate90FlipNone) | (Rotation == RotateFlipType.Rotate180FlipNone) | (Rotation == RotateFlipType.Rotate270FlipNone))
						{
							this.UpdateRotationState(Rotation);
							this.DisplayPageCore(currentPage, true);
						}
						else
						{
							lastStatus = TorreZoStatus.NotImplemented;
						}
						break;
				}

			}
			return lastStatus;
		}
		/// <summary>
		/// Adds a quarter turn to the stored PDF rotation modulo 360. For example, 90 then 270
		/// gives none, 180 then 180 gives none, and 270 then 180 gives 90. When a rotation is
		/// already stored, any value other than the three plain turns leaves it as it is.
		/// </summary>
		private void UpdateRotationState(RotateFlipType newRotation)
		{
			if (rotation != RotateFlipType.RotateNoneFlipNone)
			{
				switch (newRotation)
				{
					case RotateFlipType.Rotate90FlipNone:
						switch (rotation)
						{
							case RotateFlipType.Rotate90FlipNone:
								rotation = RotateFlipType.Rotate180FlipNone;
								break;

							case RotateFlipType.Rotate180FlipNone:
								rotation = RotateFlipType.Rotate270FlipNone;
								break;

							case RotateFlipType.Rotate270FlipNone:
								rotation = RotateFlipType.RotateNoneFlipNone;
								break;
						}
						break;

					case RotateFlipType.Rotate180FlipNone:
						switch (rotation)
						{
							case RotateFlipType.Rotate90FlipNone:
								rotation = RotateFlipType.Rotate270FlipNone;
								break;

							case RotateFlipType.Rotate180FlipNone:
								rotation = RotateFlipType.RotateNoneFlipNone;
								break;

							case RotateFlipType.Rotate270FlipNone:
								rotation = RotateFlipType.Rotate90FlipNone;
								break;
						}
						break;

					case RotateFlipType.Rotate270FlipNone:
						switch (rotation)
						{
							case RotateFlipType.Rotate90FlipNone:
								rotation = RotateFlipType.RotateNoneFlipNone;
								break;

							case RotateFlipType.Rotate180FlipNone:
								rotation = RotateFlipType.Rotate90FlipNone;
								break;

							case RotateFlipType.Rotate270FlipNone:
								rotation = RotateFlipType.Rotate180FlipNone;
								break;
						}
						break;
				}

			}
			else
			{
				rotation = newRotation;
			}
		}
		/// <summary>
		/// Returns the viewer document type
		/// </summary>
		/// <returns>Document type</returns>
		public DocumentType GetDocumentType()
		{
			return documentType;
		}
		/// <summary>
		/// Get the horizontal scroll bar max position
		/// </summary>
		/// <returns>The maximum position</returns>
		public int GetHScrollBarMaxPosition()
		{
			return hScrollMax;
		}
		/// <summary>
		/// Get the vertical scroll bar max position
		/// </summary>
		/// <returns>The maximum position</returns>
		public int GetVScrollBarMaxPosition()
		{
			return vScrollMax;
		}
		/// <summary>
		/// Returns the current horizontal scroll bar value
		/// </summary>
		/// <returns></returns>
		public int GetHScrollBarPosition()
		{
			return HorizontalScrollBar.Value;
		}
		/// <summary>
		/// Returns the current vertical scroll bar value
		/// </summary>
		/// <returns></returns>
		public int GetVScrollBarPosition()
		{
			return VerticalScrollBar.Value;
		}
		/// <summary>
		/// Sets the horizontal scroll bar position of the viewer
		/// </summary>
		/// <param name="NewPos">New position</param>
		public void SetHScrollBarPosition(int NewPos)
		{
			// ScrollBar.Value throws outside its range, so the position is clamped to
			// 0..hScrollMax first.
			if (NewPos < 0)
			{
				NewPos = 0;
			}
			if (NewPos > hScrollMax)
			{
				NewPos = hScrollMax;
			}
			printReverse = false;
			isEncrypted = true;
			HorizontalScrollBar.Value = NewPos;
			this.ApplyHorizontalScroll(NewPos);
		}
		/// <summary>
		/// Sets the vertical scroll bar position of the viewer
		/// </summary>
		/// <param name="NewPos">New position</param>
		public void SetVScrollBarPosition(int NewPos)
		{
			// Clamped to 0..vScrollMax for the same reason.
			if (NewPos < 0)
			{
				NewPos = 0;
			}
			if (NewPos > vScrollMax)
			{
				NewPos = vScrollMax;
			}
			printReverse = false;
			isEncrypted = true;
			VerticalScrollBar.Value = NewPos;
			this.ApplyVerticalScroll(NewPos);
		}
		/// <summary>
		/// Call only one time at drawing the viewer the SetHScrollBarPosition and SetVScrollBarPosition
		/// </summary>
		/// <param name="NewPosH">New horizontal position</param>
		/// <param name="NewPosV">New vertical position</param>
		public void SetHVScrollBarPosition(int NewPosH, int NewPosV)
		{
			// LockViewer is held while both values are set, and the view is rebuilt once
			// afterwards. That happens only if the caller had not already locked the viewer. A
			// locked caller keeps the lock and gets no rebuild.
			bool lockState = LockViewer;
			LockViewer = true;
			if (NewPosH < 0)
			{
				NewPosH = 0;
			}
			if (NewPosH > hScrollMax)
			{
				NewPosH = hScrollMax;
			}
			if (NewPosV < 0)
			{
				NewPosV = 0;
			}
			if (NewPosV > vScrollMax)
			{
				NewPosV = vScrollMax;
			}
			printReverse = false;
			isEncrypted = true;
			VerticalScrollBar.Value = NewPosV;
			HorizontalScrollBar.Value = NewPosH;
			if (!lockState)
			{
				hasAlpha = false;
				isMultiPage = false;
				LockViewer = false;
				this.ApplyZoomAndPosition(0);
			}
		}
		/// <summary>
		/// Zoom on the selected rect using the mouse selection
		/// </summary>
		/// <returns></returns>
		public TorreZoStatus ZoomRect()
		{
			bool savedDragging;
			int left = 0, top = 0, right = 0, bottom = 0;
			float Left = 0f, Top = 0f, Right = 0f, Bottom = 0f;

			if (IsRect())
			{
				// dragging is forced on while the rectangle is read and set again, then restored.
				// The rectangle's inch coordinates are saved before the zoom and reapplied after
				// it, so it keeps covering the same document area at the new scale.
				savedDragging = dragging;
				this.GetRectCoordinatesOnDocument(ref left, ref top, ref right, ref bottom);
				dragging = true;
				this.GetRectCoordinatesOnDocumentInches(ref Left, ref Top, ref Right, ref Bottom);
				this.ZoomArea(
                    left,
                    top,
                    right,
                    bottom);
				this.SetRectCoordinatesOnDocumentInches(Left, Top, Right, Bottom);
				dragging = savedDragging;
				this.CenterOnRect();
			}
			return lastStatus;
		}
		/// <summary>
		/// Zoom on the selected area of the document
		/// </summary>
		/// <param name="Left">Left left (pixels)</param>
		/// <param name="Top">Top left (pixels)</param>
		/// <param name="Width">Width (pixels)</param>
		/// <param name="Height">Height (pixels)</param>
		/// <returns></returns>
		public TorreZoStatus ZoomArea(int Left, int Top, int Width, int Height)
		{
			// Both sizes must be positive. Zero or negative sizes give InvalidParameter and leave
			// the view unchanged.
			if (Width > 0 & Height > 0)
			{
				// The area is kept in zoomAreaLeft, zoomAreaTop, zoomAreaWidth and
				// zoomAreaHeight under ZoomModeArea before the view is rebuilt.
				zoomMode = ZoomModeArea;
				zoomAreaLeft = Left;
				zoomAreaTop = Top;
				zoomAreaWidth = Width;
				zoomAreaHeight = Height;
				this.ApplyZoomAndPosition(0);
			}
			else
			{
				lastStatus = TorreZoStatus.InvalidParameter;
			}
			return lastStatus;
		}
		/// <summary>
		/// Center the document viewer on the selected rect using the mouse selection
		/// </summary>
		public void CenterOnRect()
		{
			double x;
			double y;
			if (IsRect())
			{
				// Half the client space left beside the rectangle, excluding a visible scroll bar.
				// An 800-pixel client, a 17-pixel bar and a 200-pixel rectangle give 291.5. The
				// scroll positions below are the negated offsets.
				x = (base.ClientRectangle.Width - Conversions.ToInteger(Interaction.IIf(VerticalScrollBar.Visible, VerticalScrollBar.Width, 0)) - dragState.Width) / 2d;
				y = (base.ClientRectangle.Height - Conversions.ToInteger(Interaction.IIf(HorizontalScrollBar.Visible, HorizontalScrollBar.Height, 0)) - dragState.Height) / 2d;
				int top = (int)Math.Round(y - (leftMargin * (double)this.GetBaseZoom() / documentResolution));
				int left = (int)Math.Round(x - (rectLeftInches * (double)this.GetBaseZoom()));
				this.SetHVScrollBarPosition(-left, -top);
			}
		}
		/// <summary>
		/// Returns the mouse cursor horizontal position (Left) on the drawing document
		/// </summary>
		/// <returns>Left of the mouse cursor in the document</returns>
		public int GetMouseLeftInDocument()
		{
			return mouseDocumentX;
		}
		/// <summary>
		/// Returns the mouse cursor vertical position (Top) on the drawing document
		/// </summary>
		/// <returns>Top of the mouse cursor in the document</returns>
		public int GetMouseTopInDocument()
		{
			return mouseDocumentY;
		}
		/// <summary>
		/// Rasterize the current page and returns the image identifier
		/// </summary>
		/// <param name="DPI">Resolution</param>
		/// <param name="Page">Page number</param>
		/// <returns>The TorreZo image identifier</returns>
		public int PdfRenderPageToTorreZoImage(int DPI, int Page)
		{
			int renderedImageId = default;
			// With no PDF open, the result is 0 and the status is Aborted. Rendering always uses
			// no rotation, whatever rotation the viewer shows.
			if (documentHandle != 0)
			{
				lastStatus = PdfNative.RenderPageToBitmap(
                    ref renderedImageId,
                    documentHandle,
                    Page, 1f, DPI, false, pdfFormFieldsDisplayed, RotateFlipType.RotateNoneFlipNone);
                return renderedImageId;
			}
			lastStatus = TorreZoStatus.Aborted;
            return renderedImageId;
		}
		/// <summary>
		/// Returns a thumbnail image of the document's page
		/// </summary>
		/// <param name="Width">Thumbnail width</param>
		/// <param name="Height">Thumbnail height</param>
		/// <param name="Page">Page number</param>
		/// <param name="BackColor">Background color</param>
		/// <returns>The TorreZo image identifier</returns>
		public int GetPageThumbnail(int Width, int Height, int Page, Color BackColor)
        {
            int renderedId = 0;
            int result = 0;
			var pageSwitched = false;
			switch (documentType)
			{
				case DocumentType.DocumentTypeBitmap:
				case DocumentType.DocumentTypeMetaFile:
					// A page other than the current one is selected in the TIFF or GIF
					// and thumbnailed. The current page is then selected back, 0-based, so the
					// shown page is unchanged. Out-of-range pages thumbnail the current
					// frame. Other formats give UnsupportedImageFormat.
					if (Page >= 1 & Page <= pageCount & !(Page == currentPage))
					{
						pageSwitched = true;
						switch (FrameCacheModule.GetDocumentFormat(imageId))
						{
							case DocumentFormat.DocumentFormatTIFF:
								lastStatus = FrameCacheModule.SelectTiffPage(imageId, Page - 1);
								break;

							case DocumentFormat.DocumentFormatGIF:
								lastStatus = FrameCacheModule.SelectGifFrame(imageId, Page - 1);
								break;

							default:
								lastStatus = TorreZoStatus.UnsupportedImageFormat;
								break;
						}

					}
					else
					{
						lastStatus = TorreZoStatus.OK;
					}
					if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CreateThumbnail(imageId, ref result, Width, Height, BackColor);
                    }
					if (pageSwitched)
					{
						switch (FrameCacheModule.GetDocumentFormat(imageId))
						{
							case DocumentFormat.DocumentFormatTIFF:
								FrameCacheModule.SelectTiffPage(imageId, currentPage - 1);
								break;

							case DocumentFormat.DocumentFormatGIF:
								FrameCacheModule.SelectGifFrame(imageId, currentPage - 1);
								break;
						}

					}
					break;

				case DocumentType.DocumentTypePDF:
					if (Page >= 1 & Page <= pageCount)
					{
						// The larger of the two scales is used, and CreateThumbnail then fits the
						// 96-DPI render into Width by Height. The temporary render is released
						// afterwards.
						double heightScale = PdfNative.ComputeHeightScale(
                            documentHandle, Height,
                            RotateFlipType.RotateNoneFlipNone,
                            Page);
                        double widthScale = PdfNative.ComputeWidthScale(
                            documentHandle, Width, RotateFlipType.RotateNoneFlipNone, Page);
                        double scale = (heightScale > widthScale) ? heightScale : widthScale;
                        lastStatus = PdfNative.RenderPageToBitmap(
                            ref renderedId,
                            documentHandle,
                            Page,
                            (float)scale,
                            96,
                            showScrollBars, pdfFormFieldsDisplayed,
                            RotateFlipType.RotateNoneFlipNone);

                        if (lastStatus == TorreZoStatus.OK)
						{
							lastStatus = FrameCacheModule.CreateThumbnail(renderedId, ref result, Width, Height, BackColor);
							FrameCacheModule.ReleaseImage(renderedId);
						}
					}
					else
					{
						lastStatus = TorreZoStatus.InvalidParameter;
					}
					break;

				default:
					lastStatus = TorreZoStatus.InvalidParameter;
					break;
			}
			// The result is 0 when no thumbnail was made, and lastStatus says why.
			return result;
		}
    }
}
