using System;
using App.Rendering;
using Microsoft.VisualBasic;

namespace TorreZo
{
    // The PDF-writing members of _TorreZoImaging: a document opened by PdfNewPdf, PdfOCRStart or
    // TwainPdfStart is a PdfDocument in a FrameCacheModule.PdfSlots slot, and its PdfID is the slot's
    // number from 1. Each sequence only accepts ids of its own kind.
    public partial class TorreZoImaging
    {
        private PdfDocument PdfOf(int PdfID, FrameCacheModule.PDFUsage usage)
        {
            // An id of 0 from a failed start, an id past the slot count, or an id of another
            // sequence's kind all give null. For example, an OCR id passed to PdfNewPage is
            // rejected.
            return PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == usage ? FrameCacheModule.PdfSlots[PdfID - 1].oPDF : null;
        }

        /// <summary>
        /// Returns the new id, or 0 if BeginDocument fails, with the reason left in lastStatus.
        /// </summary>
        private int PdfStart(FrameCacheModule.PDFUsage usage, string filePath, bool pdfA, string title, string author, string subject, string keywords, string creator, PdfEncryption encryption, PdfRight rights, string userPassword, string ownerPassword)
        {
            PdfDocument pdf = new PdfDocument();
            pdf.PageOrientation = PdfPageOrientation.PdfPageOrientationPortrait;
            // Owner password before user password, as WritePdfFromImage passes them.
            this.lastStatus = pdf.BeginDocument(filePath, title, author, subject, keywords, creator, pdfA, encryption, rights, ownerPassword, userPassword);
            if (this.lastStatus != TorreZoStatus.OK)
            {
                return 0;
            }
            if (usage == FrameCacheModule.PDFUsage.PDFUsageOCR)
            {
                // The text layer's font, as WritePdfOcrFromImage adds it.
                pdf.AddFont("Courier New", false, false);
            }
            return FrameCacheModule.AddPdfSlot(pdf, usage);
        }

        /// <summary>
        /// An id that does not resolve to a document of this kind gives InvalidParameter and ends
        /// nothing. Otherwise the document is ended before its slot is removed.
        /// </summary>
        private TorreZoStatus PdfStop(int PdfID, FrameCacheModule.PDFUsage usage)
        {
            PdfDocument pdf = this.PdfOf(PdfID, usage);
            if (pdf == null)
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
                return this.lastStatus;
            }
            pdf.EndDocument();
            FrameCacheModule.RemovePdfSlot(PdfID);
            this.lastStatus = TorreZoStatus.OK;
            return this.lastStatus;
        }

        // A page of the image's physical size with the image over all of it, as WritePdfFromImage
        // writes its page.
        private TorreZoStatus PdfAddImagePage(PdfDocument pdf, int imageId)
        {
            if (imageId == 0)
            {
                return TorreZoStatus.InvalidParameter;
            }
            // Page size in points is pixels divided by dots per inch, times 72. For example, a
            // 3000-pixel-wide image at 300 dpi gives 3000 / 300 * 72 = 720 points, a 10-inch page.
            float pageWidth = this.GetWidth(imageId) / this.GetHorizontalResolution(imageId) * 72f;
            float pageHeight = this.GetHeight(imageId) / this.GetVerticalResolution(imageId) * 72f;
            int imageNo = pdf.AddImage(imageId, 2);
            // The image is added before BeginPage, so a failed add returns without leaving a
            // begun, empty page in the document.
            if (imageNo <= 0)
            {
                return TorreZoStatus.PdfErrorAddingImage;
            }
            pdf.BeginPage();
            pdf.PageHeight = pageHeight;
            pdf.PageWidth = pageWidth;
            pdf.DrawImage(ref imageNo, 0f, 0f, pageWidth, pageHeight);
            return TorreZoStatus.OK;
        }

        // An image page with the invisible text layer of its recognised text, as
        // WritePdfOcrFromImage writes its page; returns the text.
        private string PdfAddOcrPage(PdfDocument pdf, int imageId, TesseractDictionary dictionary, string dictionaryPath, string charWhiteList)
        {
            if (imageId == 0)
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
                return "";
            }
            float pageWidth = this.GetWidth(imageId) / this.GetHorizontalResolution(imageId) * 72f;
            float pageHeight = this.GetHeight(imageId) / this.GetVerticalResolution(imageId) * 72f;
            int imageNo = pdf.AddImage(imageId, 2);
            // The image is added before BeginPage, so a failed add leaves no empty page.
            // lastStatus is set because callers read the outcome from it, not from the returned
            // text.
            if (imageNo <= 0)
            {
                this.lastStatus = TorreZoStatus.PdfErrorAddingImage;
                return "";
            }
            // A one-element array, so WriteTextLayer still gets a non-null array when recognition
            // fails or finds no characters and the copy below is skipped.
            TesseractPlugin.TESSERACTOCRPLUG_CHAR[] chars = new TesseractPlugin.TESSERACTOCRPLUG_CHAR[1];
            IntPtr charsHandle = IntPtr.Zero;
            int charCount = 0;
            // The whole image is recognised, from its top-left corner to its full pixel size. On
            // success charsHandle refers to charCount records in the engine's buffer.
            this.lastStatus = this.ocrEngine.Recognize(imageId, 0, 0, this.GetWidth(imageId), this.GetHeight(imageId), dictionary, dictionaryPath, charWhiteList, ref charsHandle, ref charCount, this.activeImageId);
            if (this.lastStatus == TorreZoStatus.OK && charCount > 0)
            {
                KernelApi.GlobalLock(charsHandle);
                chars = new TesseractPlugin.TESSERACTOCRPLUG_CHAR[charCount];
                // The byte count is one record's length times charCount. The records are copied
                // into chars before FreeResults, so chars stays usable for WriteTextLayer
                // afterwards.
                KernelApi.RtlMoveMemory(ArrayUtils.GetAddress(chars), charsHandle, Strings.Len(chars[0]) * charCount);
                KernelApi.GlobalUnlock(charsHandle);
                this.ocrEngine.FreeResults();
            }
            pdf.BeginPage();
            pdf.PageHeight = pageHeight;
            pdf.PageWidth = pageWidth;
            // Invisible text mode is set before the text layer is written, so the recognised text
            // lies over the image without showing.
            pdf.SetTextMode((int)PdfTextMode.PdfTextModeInvisible);
            pdf.DrawImage(ref imageNo, 0f, 0f, pageWidth, pageHeight);
            return this.ocrEngine.WriteTextLayer(ref chars, charCount, ref pdf, 1);
        }

        /// <summary>
        /// 0 means the document could not be begun; lastStatus holds why.
        /// </summary>
        public int PdfNewPdf(string FilePath)
        {
            return this.PdfNewPdf(FilePath, false, "", "", "", "", "");
        }

        public int PdfNewPdf(string FilePath, bool PDFA)
        {
            return this.PdfNewPdf(FilePath, PDFA, "", "", "", "", "");
        }

        public int PdfNewPdf(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfNewPdf(FilePath, false, Title, Author, Subject, Keywords, Creator);
        }

        public int PdfNewPdf(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageStd, FilePath, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        /// <summary>
        /// This overload never writes PDF/A.
        /// </summary>
        public int PdfNewPdf(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageStd, FilePath, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        /// <summary>
        /// Returns the number of the page just begun, or 0 when the id is not a standard document.
        /// </summary>
        public int PdfNewPage(int PdfID)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf == null)
            {
                return 0;
            }
            pdf.BeginPage();
            return pdf.CurrentPage;
        }

        public int PdfNewPage(int PdfID, float Width, float Height)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf == null)
            {
                return 0;
            }
            pdf.BeginPage();
            // Width and height are in the unit set by PdfSetMeasurementUnit and are converted to
            // points.
            pdf.PageWidth = this.UnitsToPoints(Width);
            pdf.PageHeight = this.UnitsToPoints(Height);
            return pdf.CurrentPage;
        }

        public void PdfEndPdf(int PdfID)
        {
            this.PdfStop(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
        }

        /// <summary>
        /// Like the other setters, an id that is not a standard document is ignored without
        /// changing lastStatus.
        /// </summary>
        public void PdfSetPageOrientation(int PdfID, PdfPageOrientation Orientation)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.PageOrientation = Orientation;
            }
        }

        public void PdfSetJpegQuality(int PdfID, int Quality)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.JpegQuality = Quality;
            }
        }

        public void PdfSetPageDimensions(int PdfID, float Width, float Height)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.PageWidth = this.UnitsToPoints(Width);
                pdf.PageHeight = this.UnitsToPoints(Height);
            }
        }

        public void PdfSetMeasurementUnit(PdfMeasurementUnit UnitMode)
        {
            // The unit applies to this instance, not to one document. It affects only sizes and
            // spacings given after the call; values already set are not converted again.
            this.measurementUnit = UnitMode;
        }

        public void PdfSetCharSpacing(int PdfID, float CharSpacing)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.CharSpacing = this.UnitsToPoints(CharSpacing);
            }
        }

        public void PdfSetWordSpacing(int PdfID, float WordSpacing)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.WordSpacing = this.UnitsToPoints(WordSpacing);
            }
        }

        public void PdfSetTextHorizontalScaling(int PdfID, float TextHScaling)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                // Passed as given. Unlike the spacings, sizes and margins, it is not converted
                // from the measurement unit.
                pdf.HorizontalScaling = TextHScaling;
            }
        }

        public void PdfSetPageMargins(int PdfID, float Margin)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            if (pdf != null)
            {
                pdf.PageMargin = this.UnitsToPoints(Margin);
            }
        }

        /// <summary>
        /// False both for an id that is not a standard document and for metadata that SetMetadata
        /// rejects.
        /// </summary>
        public bool PdfSetMetadata(int PdfID, string XMP)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageStd);
            return pdf != null && pdf.SetMetadata(XMP);
        }

        public TorreZoStatus PdfCreateFromMultipageTIFF(int ImageID, string PdfFileDest, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfFromPages(ImageID, PdfFileDest, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        public TorreZoStatus PdfCreateFromMultipageTIFF(int ImageID, string PdfFileDest, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.PdfFromPages(ImageID, PdfFileDest, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        // One PDF page for each page of the image, in order.
        private TorreZoStatus PdfFromPages(int imageId, string filePath, bool pdfA, string title, string author, string subject, string keywords, string creator, PdfEncryption encryption, PdfRight rights, string userPassword, string ownerPassword)
        {
            if (imageId == 0)
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
                return this.lastStatus;
            }
            int pdfId = this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageStd, filePath, pdfA, title, author, subject, keywords, creator, encryption, rights, userPassword, ownerPassword);
            if (pdfId == 0)
            {
                return this.lastStatus;
            }
            // pdfId is non-zero here, so its slot holds the document just begun.
            PdfDocument pdf = FrameCacheModule.PdfSlots[pdfId - 1].oPDF;
            // Math.Max makes a page count of zero or less still write one page from the image as
            // it stands.
            int pageCount = Math.Max(1, this.TiffGetPageCount(imageId));
            TorreZoStatus status = TorreZoStatus.OK;
            for (int page = 1; page <= pageCount && status == TorreZoStatus.OK; page++)
            {
                // A single-page image is used as it is, without selecting a page.
                if (pageCount > 1)
                {
                    status = this.TiffSelectPage(imageId, page);
                }
                if (status == TorreZoStatus.OK)
                {
                    status = this.PdfAddImagePage(pdf, imageId);
                }
            }
            // The document is stopped even after a failed page, so the file is ended with the
            // pages written so far. The stop's own status is then overwritten by the first page
            // failure.
            this.PdfStop(pdfId, FrameCacheModule.PDFUsage.PDFUsageStd);
            this.lastStatus = status;
            return status;
        }

        public string PdfOCRCreateFromMultipageTIFF(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfOcrFromPages(ImageID, Dictionary, DictionaryPath, CharWhiteList, FilePath, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        public string PdfOCRCreateFromMultipageTIFF(int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.PdfOcrFromPages(ImageID, Dictionary, DictionaryPath, CharWhiteList, FilePath, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        // The text of every page, one after the other.
        private string PdfOcrFromPages(int imageId, TesseractDictionary dictionary, string dictionaryPath, string charWhiteList, string filePath, bool pdfA, string title, string author, string subject, string keywords, string creator, PdfEncryption encryption, PdfRight rights, string userPassword, string ownerPassword)
        {
            if (imageId == 0)
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
                return "";
            }
            int pdfId = this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageOCR, filePath, pdfA, title, author, subject, keywords, creator, encryption, rights, userPassword, ownerPassword);
            if (pdfId == 0)
            {
                // PdfStart has already set lastStatus.
                return "";
            }
            PdfDocument pdf = FrameCacheModule.PdfSlots[pdfId - 1].oPDF;
            int pageCount = Math.Max(1, this.TiffGetPageCount(imageId));
            // Page texts are joined without any separator.
            string text = "";
            TorreZoStatus status = TorreZoStatus.OK;
            for (int page = 1; page <= pageCount && status == TorreZoStatus.OK; page++)
            {
                if (pageCount > 1)
                {
                    status = this.TiffSelectPage(imageId, page);
                }
                if (status == TorreZoStatus.OK)
                {
                    text += this.PdfAddOcrPage(pdf, imageId, dictionary, dictionaryPath, charWhiteList);
                    // PdfAddOcrPage reports its outcome only through lastStatus, so it is read
                    // straight after the call. A failed image add or recognition ends the loop
                    // after that page.
                    status = this.lastStatus;
                }
            }
            this.PdfStop(pdfId, FrameCacheModule.PDFUsage.PDFUsageOCR);
            // On a failure, the text of the pages done so far is returned and lastStatus holds the
            // failure.
            this.lastStatus = status;
            return text;
        }

        /// <summary>
        /// An OCR document takes pages only through PdfAddTorreZoImageToPdfOCR and is ended by
        /// PdfOCRStop. The standard page and setter calls reject its id.
        /// </summary>
        public int PdfOCRStart(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageOCR, FilePath, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        public int PdfOCRStart(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageOCR, FilePath, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        /// <summary>
        /// Only ids from PdfOCRStart are accepted. The returned text is that of this page alone.
        /// </summary>
        public string PdfAddTorreZoImageToPdfOCR(int PdfID, int ImageID, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageOCR);
            if (pdf == null)
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
                return "";
            }
            return this.PdfAddOcrPage(pdf, ImageID, Dictionary, DictionaryPath, CharWhiteList);
        }

        public TorreZoStatus PdfOCRStop(int PdfID)
        {
            return this.PdfStop(PdfID, FrameCacheModule.PDFUsage.PDFUsageOCR);
        }

        public int TwainPdfStart(string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageTwain, FilePath, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        public int TwainPdfStart(string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.PdfStart(FrameCacheModule.PDFUsage.PDFUsageTwain, FilePath, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        public TorreZoStatus TwainAddTorreZoImageToPdf(int PdfID, int ImageID)
        {
            PdfDocument pdf = this.PdfOf(PdfID, FrameCacheModule.PDFUsage.PDFUsageTwain);
            // Unlike PdfAddImagePage itself, this records the outcome in lastStatus.
            this.lastStatus = pdf == null ? TorreZoStatus.InvalidParameter : this.PdfAddImagePage(pdf, ImageID);
            return this.lastStatus;
        }

        public TorreZoStatus TwainPdfStop(int PdfID)
        {
            return this.PdfStop(PdfID, FrameCacheModule.PDFUsage.PDFUsageTwain);
        }
    }
}
