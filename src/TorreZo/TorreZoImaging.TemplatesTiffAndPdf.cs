/*
 * Wraps template identification, multi-page TIFF editing, single-image PDF export and drawing into
 * PDF documents held in numbered slots, all on top of FrameCacheModule, TemplateManager, an OCR
 * engine and PdfDocument. The TIFF-editing and export methods share the lastStatus field: each
 * writes its outcome there, and several return it as well. Most editing and export methods first
 * call LicenseChecker.IsLicensed and stop with InvalidLicense, or with an identifier of 0, when it
 * fails. File-based helpers load a temporary image, work on its identifier and release it when
 * they no longer need it. The slot-based PDF methods validate a 1-based slot number, convert
 * caller units to points with UnitsToPoints, and forward the call to that slot's PdfDocument.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Rendering;

namespace TorreZo
{
    public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
    {
        /// <summary>
        /// Delegates straight to TemplateManager.Identify and returns its template identifier
        /// unchanged. It neither checks the license nor touches lastStatus, so a failed
        /// identification shows only in the returned value.
        /// </summary>
        public int ADRGetCloserTemplateForTorreZoImage(int ImageID)
        {
            int templateId = this.TemplateManager.Identify(ImageID);
            return templateId;
        }

        /// <summary>
        /// Loads the file as a temporary image, identifies its template, then frees the image.
        /// lastStatus keeps the load result, so a caller can check it after receiving the template
        /// identifier.
        /// </summary>
        public int ADRGetCloserTemplateForFile(string FilePath)
        {
            int imageId = 0;
            // The image created here is owned by this method alone and is freed below once
            // identification is done.
            this.lastStatus = FrameCacheModule.CreateImageFromFile(ref imageId, FilePath, false, false, true, null, false, true);
            int templateId = this.ADRGetCloserTemplateForTorreZoImage(imageId);
            // An identifier of 0 means no image was created, so ReleaseImage is skipped in that
            // case.
            bool hasImage = imageId != 0;
            if (hasImage)
            {
                FrameCacheModule.ReleaseImage(imageId);
            }
            return templateId;
        }

        /// <summary>
        /// Same load, identify and release sequence as ADRGetCloserTemplateForFile. The template
        /// identifier comes back, and the load status is left in lastStatus.
        /// </summary>
        public int ADRGetCloserTemplateForFileICM(string FilePath)
        {
            int imageId = 0;
            // This variant passes true as the third load flag, where the plain variant passes
            // false.
            this.lastStatus = FrameCacheModule.CreateImageFromFile(ref imageId, FilePath, true, false, true, null, false, true);
            int templateId = this.ADRGetCloserTemplateForTorreZoImage(imageId);
            bool hasImage = imageId != 0;
            if (hasImage)
            {
                FrameCacheModule.ReleaseImage(imageId);
            }
            return templateId;
        }

        /// <summary>
        /// Reads TemplateManager.GetScore for the given template identifier. It does not check the
        /// license or change lastStatus.
        /// </summary>
        public double ADRGetLastConfidenceFromTemplate(int TemplateID)
        {
            double confidence = this.TemplateManager.GetScore(TemplateID);
            return confidence;
        }

        /// <summary>
        /// Returns TemplateManager.GetBestScore without naming a template. Like the method above,
        /// it leaves lastStatus alone.
        /// </summary>
        public double ADRGetLastConfidence()
        {
            double confidence = this.TemplateManager.GetBestScore();
            return confidence;
        }

        /// <summary>
        /// pageCount starts at 0 and is filled by reference, so it stays 0 if GetPageCount does not
        /// set it. The status goes to lastStatus. The append methods use this count plus 1 as their
        /// insert position.
        /// </summary>
        public int TiffGetPageCount(int ImageID)
        {
            int pageCount = 0;
            this.lastStatus = FrameCacheModule.GetPageCount(ImageID, ref pageCount);
            return pageCount;
        }

        public int TiffGetCurrentPage(int ImageID)
        {
            // GetActiveTiffPage gives a 0-based index and the +1 turns it into a 1-based page
            // number, matching TiffSelectPage. For example, an active index of 0 is returned as
            // page 1.
            int page = FrameCacheModule.GetActiveTiffPage(ImageID) + 1;
            return page;
        }

        /// <summary>
        /// Pages are 1-based here and converted to 0-based before being passed to SelectTiffPage. Single-page
        /// images are rejected with UnsupportedImageFormat.
        /// </summary>
        public TorreZoStatus TiffSelectPage(int ImageID, int Page)
        {
            // The license check runs before the image is inspected at all, so an unlicensed call
            // never reaches FrameCacheModule.
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isMultiPage = FrameCacheModule.IsMultiPageTiff(ImageID);
                if (isMultiPage)
                {
                    // For example, Page 3 is passed to SelectTiffPage as index 2.
                    this.lastStatus = FrameCacheModule.SelectTiffPage(ImageID, Page - 1);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        public bool TiffIsMultiPage(int ImageID)
        {
            return FrameCacheModule.IsMultiPageTiff(ImageID);
        }

        /// <summary>
        /// Only stores the flag in PreserveFormat; no image is opened or changed by this call.
        /// </summary>
        public void TiffOpenMultiPageAsReadOnly(bool OpenAsReadOnly)
        {
            this.PreserveFormat = OpenAsReadOnly;
        }

        /// <summary>
        /// Loads the file and returns an editable multi-page identifier. An image that is already
        /// editable is returned as it is. Otherwise a new multi-page image is built from it, and
        /// the loaded source is freed once that succeeds. The result is 0 when the license check
        /// fails, when the load fails, or when the conversion returns 0.
        /// </summary>
        public int TiffCreateMultiPageFromFile(string FilePath)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            int result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = 0;
            }
            else
            {
                int imageId = 0;
                // Unlike the template helpers, this load passes false as the fifth flag.
                this.lastStatus = FrameCacheModule.CreateImageFromFile(ref imageId, FilePath, false, false, false, null, false, true);
                int multiPageId = 0;
                // Anything other than OK leaves multiPageId at 0, so a failed load returns 0 and
                // its status stays in lastStatus.
                bool loaded = this.lastStatus == TorreZoStatus.OK;
                if (loaded)
                {
                    bool isEditable = this.TiffIsEditableMultiPage(imageId);
                    if (isEditable)
                    {
                        // The loaded image itself becomes the result here, so ownership passes to
                        // the caller and nothing is released.
                        multiPageId = imageId;
                    }
                    else
                    {
                        // This call repeats the license check and overwrites lastStatus with the
                        // creation status.
                        multiPageId = this.TiffCreateMultiPageFromTorreZoImage(imageId);
                        bool created = multiPageId != 0;
                        if (created)
                        {
                            // The source is released only when a separate multi-page identifier
                            // exists, so the caller is left holding just the returned identifier.
                            FrameCacheModule.ReleaseImage(imageId);
                        }
                    }
                }
                int createdId = multiPageId;
                result = createdId;
            }
            return result;
        }

        /// <summary>
        /// Same flow as TiffCreateMultiPageFromFile, except that the third load flag is true.
        /// </summary>
        public int TiffCreateMultiPageFromFileICM(string FilePath)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            int result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = 0;
            }
            else
            {
                int imageId = 0;
                this.lastStatus = FrameCacheModule.CreateImageFromFile(ref imageId, FilePath, true, false, false, null, false, true);
                int multiPageId = 0;
                bool loaded = this.lastStatus == TorreZoStatus.OK;
                if (loaded)
                {
                    bool isEditable = this.TiffIsEditableMultiPage(imageId);
                    if (isEditable)
                    {
                        multiPageId = imageId;
                    }
                    else
                    {
                        multiPageId = this.TiffCreateMultiPageFromTorreZoImage(imageId);
                        bool created = multiPageId != 0;
                        if (created)
                        {
                            FrameCacheModule.ReleaseImage(imageId);
                        }
                    }
                }
                int createdId = multiPageId;
                result = createdId;
            }
            return result;
        }

        /// <summary>
        /// Asks FrameCacheModule.CreateMultiPageTiff for a new multi-page identifier built from
        /// ImageID. The identifier starts at 0 and is filled by reference. The result is 0 when the
        /// license check fails or when the call does not set it, and the creation status goes to
        /// lastStatus.
        /// </summary>
        public int TiffCreateMultiPageFromTorreZoImage(int ImageID)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            int result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = 0;
            }
            else
            {
                int multiPageId = 0;
                this.lastStatus = FrameCacheModule.CreateMultiPageTiff(ImageID, ref multiPageId);
                int createdId = multiPageId;
                result = createdId;
            }
            return result;
        }

        /// <summary>
        /// Plain query with no license check. Every page-editing and multi-page save method below
        /// uses the same IsEditableTiff test as its gate.
        /// </summary>
        public bool TiffIsEditableMultiPage(int ImageID)
        {
            return FrameCacheModule.IsEditableTiff(ImageID);
        }

        /// <summary>
        /// Appending is an insert at position page count + 1. For example, with 3 pages the new
        /// page goes to position 4. TiffGetPageCount writes lastStatus first, then the insert
        /// overwrites it.
        /// </summary>
        public TorreZoStatus TiffAppendPageFromFile(int ImageID, string FilePath)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                TorreZoStatus torreZoStatus = this.TiffInsertPageFromFile(ImageID, this.TiffGetPageCount(ImageID) + 1, FilePath);
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Same as TiffAppendPageFromFile, but the new page comes from an existing image identifier
        /// instead of a file.
        /// </summary>
        public TorreZoStatus TiffAppendPageFromTorreZoImage(int ImageID, int ImageToAddID)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                TorreZoStatus torreZoStatus = this.TiffInsertPageFromTorreZoImage(ImageID, this.TiffGetPageCount(ImageID) + 1, ImageToAddID);
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Position goes to InsertTiffPageFromFile unchanged, with no 1-to-0 conversion. Images
        /// that are not editable multi-page TIFFs get UnsupportedImageFormat without any attempt.
        /// </summary>
        public TorreZoStatus TiffInsertPageFromFile(int ImageID, int Position, string FilePath)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isEditable = FrameCacheModule.IsEditableTiff(ImageID);
                if (isEditable)
                {
                    this.lastStatus = FrameCacheModule.InsertTiffPageFromFile(ImageID, Position, FilePath, false);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Same gate and Position handling as TiffInsertPageFromFile. ImageToAddID is passed
        /// unchanged to InsertTiffPage.
        /// </summary>
        public TorreZoStatus TiffInsertPageFromTorreZoImage(int ImageID, int Position, int ImageToAddID)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isEditable = FrameCacheModule.IsEditableTiff(ImageID);
                if (isEditable)
                {
                    this.lastStatus = FrameCacheModule.InsertTiffPage(ImageID, Position, ImageToAddID);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Both page numbers go to SwapTiffPages unchanged, and the result comes from that call.
        /// Images that are not editable get UnsupportedImageFormat.
        /// </summary>
        public TorreZoStatus TiffSwapPages(int ImageID, int Page1, int Page2)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isEditable = FrameCacheModule.IsEditableTiff(ImageID);
                if (isEditable)
                {
                    this.lastStatus = FrameCacheModule.SwapTiffPages(ImageID, Page1, Page2);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// License check, then the editable gate, then DeleteTiffPage. The resulting status is both
        /// stored in lastStatus and returned.
        /// </summary>
        public TorreZoStatus TiffDeletePage(int ImageID, int Page)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isEditable = FrameCacheModule.IsEditableTiff(ImageID);
                if (isEditable)
                {
                    // The page number is passed to DeleteTiffPage unchanged. This differs from
                    // TiffSelectPage, which subtracts 1 first.
                    this.lastStatus = FrameCacheModule.DeleteTiffPage(ImageID, Page);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Saving through SaveMultiPageTiff requires an editable multi-page image. Anything else
        /// gets UnsupportedImageFormat and no file is written.
        /// </summary>
        public TorreZoStatus TiffSaveMultiPageToFile(int ImageID, string FilePath, TiffCompression Compression)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool isEditable = FrameCacheModule.IsEditableTiff(ImageID);
                if (isEditable)
                {
                    this.lastStatus = FrameCacheModule.SaveMultiPageTiff(ImageID, FilePath, Compression);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.UnsupportedImageFormat;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Unlike TiffSaveMultiPageToFile, this method does not require an editable image; it only
        /// rejects an identifier of 0 with InvalidParameter. Compression is cast to its integer
        /// value for SaveAsTiffWithCompression.
        /// </summary>
        public TorreZoStatus TiffSaveAsMultiPageFile(int ImageID, string FilePath, TiffCompression Compression)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool hasImage = ImageID != 0;
                if (hasImage)
                {
                    this.lastStatus = FrameCacheModule.SaveAsTiffWithCompression(ImageID, FilePath, (int)Compression);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.InvalidParameter;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Both identifiers must be non-zero before AppendFrame is called. Otherwise the result is
        /// InvalidParameter.
        /// </summary>
        public TorreZoStatus TiffAddToMultiPageFile(int ImageID, int ImageToAddID)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool hasImages = ImageID != 0 && ImageToAddID != 0;
                if (hasImages)
                {
                    this.lastStatus = FrameCacheModule.AppendFrame(ImageID, ImageToAddID);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.InvalidParameter;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        /// <summary>
        /// Passes a non-zero identifier to FlushMultiPage and returns its status. An identifier of
        /// 0 gives InvalidParameter.
        /// </summary>
        public TorreZoStatus TiffCloseMultiPageFile(int ImageID)
        {
            bool notLicensed = !LicenseChecker.IsLicensed();
            TorreZoStatus result;
            if (notLicensed)
            {
                this.lastStatus = TorreZoStatus.InvalidLicense;
                result = this.lastStatus;
            }
            else
            {
                bool hasImage = ImageID != 0;
                if (hasImage)
                {
                    this.lastStatus = FrameCacheModule.FlushMultiPage(ImageID);
                }
                else
                {
                    this.lastStatus = TorreZoStatus.InvalidParameter;
                }
                TorreZoStatus torreZoStatus = this.lastStatus;
                result = torreZoStatus;
            }
            return result;
        }

        public TorreZoStatus TiffMerge2Files(string FilePath1, string FilePath2, string FileDest, TiffCompression Compression)
        {
            // The array holds three elements: the two paths, then a null. It is passed by
            // reference to TiffMergeFiles.
            string[] files = new string[]
            {
                FilePath1,
                FilePath2,
                null
            };
            // The status comes straight from TiffMergeFiles.
            return this.TiffMergeFiles(ref files, FileDest, Compression);
        }

        /// <summary>
        /// Splits on commas with a binary comparison and no trimming. For example, "a.tif, b.tif"
        /// yields "a.tif" and " b.tif" with a leading space.
        /// </summary>
        public TorreZoStatus TiffMergeFileList(string FilesList, string FileDest, TiffCompression Compression)
        {
            string[] files = Strings.Split(FilesList, ",", -1, CompareMethod.Binary);
            // The return value of TiffMergeFiles is discarded; the caller gets lastStatus instead.
            this.TiffMergeFiles(ref files, FileDest, Compression);
            return this.lastStatus;
        }

        /// <summary>
        /// Builds a flag set by OR-ing one PdfRight bit for each true argument onto
        /// PdfRightCanView. View is therefore always included and nothing is ever removed. For
        /// example, CanPrint and CanCopy set to true gives CanView | CanPrint | CanCopy.
        /// </summary>
        public PdfRight PdfCreateRights(bool CanPrint, bool CanModify, bool CanCopy, bool CanAddNotes, bool CanFillFields, bool CanCopyAccess, bool CanAssemble, bool CanprintFull)
        {
            PdfRight pdfRight = PdfRight.PdfRightCanView;
            if (CanPrint)
            {
                pdfRight |= PdfRight.PdfRightCanPrint;
            }
            if (CanModify)
            {
                pdfRight |= PdfRight.PdfRightCanModify;
            }
            if (CanCopy)
            {
                pdfRight |= PdfRight.PdfRightCanCopy;
            }
            if (CanAddNotes)
            {
                pdfRight |= PdfRight.PdfRightCanAddNotes;
            }
            if (CanFillFields)
            {
                pdfRight |= PdfRight.PdfRightCanFillFields;
            }
            if (CanCopyAccess)
            {
                pdfRight |= PdfRight.PdfRightCanCopyAccess;
            }
            if (CanAssemble)
            {
                pdfRight |= PdfRight.PdfRightCanAssemble;
            }
            if (CanprintFull)
            {
                pdfRight |= PdfRight.PdfRightCanPrintFull;
            }
            return pdfRight;
        }

        /// <summary>
        /// Overload without protection: PdfEncryptionNone, PdfRightUndefined, and empty user and
        /// owner passwords.
        /// </summary>
        public TorreZoStatus SaveAsPDF(int ImageID, string FilePath, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.WritePdfFromImage(ImageID, FilePath, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        /// <summary>
        /// Protected overload. It always passes false for PDF/A, because this signature has no PDFA
        /// parameter.
        /// </summary>
        public TorreZoStatus SaveAsPDF(int ImageID, string FilePath, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.WritePdfFromImage(ImageID, FilePath, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        /// <summary>
        /// Writes one image as a single-page PDF sized to the image's physical dimensions. Failures
        /// are reported through lastStatus, which is also the return value.
        /// </summary>
        private TorreZoStatus WritePdfFromImage(int imageId, string filePath, bool pdfA, string title, string author, string subject, string keywords, string creator, PdfEncryption encryption, PdfRight rights, string userPassword, string ownerPassword)
        {
            PdfDocument pdf = new PdfDocument();
            bool hasImage = imageId != 0;
            if (hasImage)
            {
                // Pixels divided by dots per inch, times 72, gives PDF points. For example, 2400
                // pixels at 300 dpi is 8 inches, so the page is 576 points wide.
                float pageWidth = this.GetWidth(imageId) / this.GetHorizontalResolution(imageId) * 72f;
                // The height uses the vertical resolution in the same way. For example, 3300
                // pixels at 300 dpi gives 792 points.
                float pageHeight = this.GetHeight(imageId) / this.GetVerticalResolution(imageId) * 72f;
                pdf.PageOrientation = PdfPageOrientation.PdfPageOrientationPortrait;
                pdf.JpegQuality = 75;
                // The owner password is passed before the user password, which is the reverse of
                // this method's own parameter order.
                this.lastStatus = pdf.BeginDocument(filePath, title, author, subject, keywords, creator, pdfA, encryption, rights, ownerPassword, userPassword);
                bool opened = this.lastStatus == TorreZoStatus.OK;
                if (opened)
                {
                    // The second argument 2 is the same one PdfAddImageFromTorreZoImage uses for
                    // image identifiers, while PdfAddImageFromFile passes 1 with a path. A result
                    // above 0 counts as success.
                    bool imageAdded = pdf.AddImage(imageId, 2) > 0;
                    if (imageAdded)
                    {
                        // The page size properties are set after BeginPage and before the image is
                        // drawn, so the drawing uses this page's size.
                        pdf.BeginPage();
                        pdf.PageHeight = pageHeight;
                        pdf.PageWidth = pageWidth;
                        int imageNo = 1;
                        // This document gets only this one image, which is drawn as image number 1
                        // from the origin at the full page size, so it fills the page exactly.
                        pdf.DrawImage(ref imageNo, 0f, 0f, pageWidth, pageHeight);
                    }
                    else
                    {
                        this.lastStatus = TorreZoStatus.PdfErrorAddingImage;
                    }
                    // EndDocument runs whenever BeginDocument succeeded, even when adding the image failed. This closes
                    // the document that BeginDocument opened on both paths.
                    pdf.EndDocument();
                }
            }
            else
            {
                // An identifier of 0 stops before BeginDocument, so no file is started.
                this.lastStatus = TorreZoStatus.InvalidParameter;
            }
            // On the success path this is BeginDocument's OK status, because the outcome of
            // EndDocument is not captured.
            return this.lastStatus;
        }

        /// <summary>
        /// Overload without protection that runs OCR and returns the text from WriteTextLayer. It
        /// passes PdfEncryptionNone, PdfRightUndefined and empty passwords.
        /// </summary>
        public string SaveAsPDFOCR(int ImageID, string FilePath, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, bool PDFA, string Title, string Author, string Subject, string Keywords, string Creator)
        {
            return this.WritePdfOcrFromImage(ImageID, FilePath, Dictionary, DictionaryPath, CharWhiteList, PDFA, Title, Author, Subject, Keywords, Creator, PdfEncryption.PdfEncryptionNone, PdfRight.PdfRightUndefined, "", "");
        }

        /// <summary>
        /// Protected overload. PDF/A is always false, just as in the protected SaveAsPDF overload.
        /// </summary>
        public string SaveAsPDFOCR(int ImageID, string FilePath, TesseractDictionary Dictionary, string DictionaryPath, string CharWhiteList, string Title, string Author, string Subject, string Keywords, string Creator, PdfEncryption Encryption, PdfRight Rights, string UserPassword, string OwnerPassword)
        {
            return this.WritePdfOcrFromImage(ImageID, FilePath, Dictionary, DictionaryPath, CharWhiteList, false, Title, Author, Subject, Keywords, Creator, Encryption, Rights, UserPassword, OwnerPassword);
        }

        /// <summary>
        /// Same page setup as WritePdfFromImage, plus an OCR pass whose characters are written as a
        /// text layer over the image. It returns the string from WriteTextLayer, or an empty string
        /// when the image is 0, BeginDocument fails or the image cannot be added. The status goes
        /// to lastStatus.
        /// </summary>
        private string WritePdfOcrFromImage(int imageId, string filePath, TesseractDictionary dictionary, string dictionaryPath, string charWhiteList, bool pdfA, string title, string author, string subject, string keywords, string creator, PdfEncryption encryption, PdfRight rights, string userPassword, string ownerPassword)
        {
            PdfDocument pdf = new PdfDocument();
            string result = "";
            bool hasImage = imageId != 0;
            if (hasImage)
            {
                this.lastStatus = TorreZoStatus.OK;
                float pageWidth = this.GetWidth(imageId) / this.GetHorizontalResolution(imageId) * 72f;
                float pageHeight = this.GetHeight(imageId) / this.GetVerticalResolution(imageId) * 72f;
                pdf.PageOrientation = PdfPageOrientation.PdfPageOrientationPortrait;
                pdf.JpegQuality = 75;
                this.lastStatus = pdf.BeginDocument(filePath, title, author, subject, keywords, creator, pdfA, encryption, rights, ownerPassword, userPassword);
                bool opened = this.lastStatus == TorreZoStatus.OK;
                if (opened)
                {
                    // The font is added before any page, and the number it returns is not kept
                    // here.
                    pdf.AddFont("Courier New", false, false);
                    bool imageAdded = pdf.AddImage(imageId, 2) > 0;
                    if (imageAdded)
                    {
                        // This one-element placeholder is what WriteTextLayer receives when recognition fails
                        // or finds no characters. In that case charCount stays 0.
                        TesseractPlugin.TESSERACTOCRPLUG_CHAR[] chars = new TesseractPlugin.TESSERACTOCRPLUG_CHAR[1];
                        IntPtr charsHandle = IntPtr.Zero;
                        int charCount = 0;
                        // Recognition covers the whole image, from (0,0) to its full width and
                        // height. It fills charsHandle and charCount by reference, and the last
                        // argument is the activeImageId field.
                        this.lastStatus = this.ocrEngine.Recognize(imageId, 0, 0, this.GetWidth(imageId), this.GetHeight(imageId), dictionary, dictionaryPath, charWhiteList, ref charsHandle, ref charCount, this.activeImageId);
                        // Characters are copied only when the status is OK and at least one
                        // character was found. Otherwise the page is still written, with charCount
                        // 0, and lastStatus keeps the Recognize status.
                        bool recognized = this.lastStatus == TorreZoStatus.OK && charCount > 0;
                        if (recognized)
                        {
                            KernelApi.GlobalLock(charsHandle);
                            // An upper bound of charCount - 1 gives exactly charCount elements.
                            chars = new TesseractPlugin.TESSERACTOCRPLUG_CHAR[charCount - 1 + 1];
                            // The byte count is one element's length as measured by Strings.Len,
                            // times charCount. For example, elements of 20 bytes and 50 characters
                            // copy 1000 bytes.
                            KernelApi.RtlMoveMemory(ArrayUtils.GetAddress(chars), charsHandle, Strings.Len(chars[0]) * charCount);
                            KernelApi.GlobalUnlock(charsHandle);
                            // FreeResults is called only after a successful copy, once the characters no
                            // longer come from the native buffer.
                            this.ocrEngine.FreeResults();
                        }
                        // Page size is set after BeginPage, as in WritePdfFromImage, so the image
                        // and the text layer both use this page's size.
                        pdf.BeginPage();
                        pdf.PageHeight = pageHeight;
                        pdf.PageWidth = pageWidth;
                        // Text mode 3 is set on the page before the image and the text layer are
                        // written.
                        pdf.SetTextMode(3);
                        int imageNo = 1;
                        pdf.DrawImage(ref imageNo, 0f, 0f, pageWidth, pageHeight);
                        // chars and pdf are passed by reference; the string returned here becomes
                        // the method's result.
                        result = this.ocrEngine.WriteTextLayer(ref chars, charCount, ref pdf, 1);
                        chars = null;
                    }
                    else
                    {
                        this.lastStatus = TorreZoStatus.PdfErrorAddingImage;
                    }
                    // Runs whenever BeginDocument succeeded, so the document is closed whether or
                    // not the image was added.
                    pdf.EndDocument();
                }
            }
            else
            {
                this.lastStatus = TorreZoStatus.InvalidParameter;
            }
            pdf = null;
            return result;
        }

        /// <summary>
        /// PdfID is a 1-based slot in PdfSlots. The &amp;&amp; chain checks the range before indexing,
        /// so an identifier of 0, a negative one, or one above PdfSlotCount never reaches the array. Only
        /// slots whose usage is PDFUsageStd are accepted. Invalid identifiers return 0 here, and
        /// the drawing methods below silently do nothing.
        /// </summary>
        public int PdfAddTrueTypeFont(int PdfID, string FontName, bool Bold, bool Italic)
        {
            int result = 0;
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                // Returns whatever AddFont returns for the slot's document. The text methods below
                // take a FontID argument.
                result = FrameCacheModule.PdfSlots[PdfID - 1].oPDF.AddFont(FontName, Bold, Italic);
            }
            return result;
        }

        /// <summary>
        /// Passes the path with a second argument of 1. The result is the value AddImage returns,
        /// or 0 for an invalid slot, and PdfDrawImage takes an image number as PdfImageNo.
        /// </summary>
        public int PdfAddImageFromFile(int PdfID, string ImagePath)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            int result;
            if (isValidPdf)
            {
                result = FrameCacheModule.PdfSlots[PdfID - 1].oPDF.AddImage(ImagePath, 1);
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Same as PdfAddImageFromFile, but with an image identifier and a second argument of 2, as
        /// in WritePdfFromImage.
        /// </summary>
        public int PdfAddImageFromTorreZoImage(int PdfID, int ImageID)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            int result;
            if (isValidPdf)
            {
                result = FrameCacheModule.PdfSlots[PdfID - 1].oPDF.AddImage(ImageID, 2);
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// DashOn and DashOff go to SetDash unchanged; they are not converted with UnitsToPoints
        /// the way coordinates are.
        /// </summary>
        public void PdfSetLineDash(int PdfID, float DashOn, float DashOff)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetDash(DashOn, DashOff);
            }
        }

        /// <summary>
        /// The enum is cast to its integer value for SetLineJoin.
        /// </summary>
        public void PdfSetLineJoin(int PdfID, PdfLineJoinStyle JoinType)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineJoin((int)JoinType);
            }
        }

        /// <summary>
        /// The enum is cast to its integer value for SetLineCap.
        /// </summary>
        public void PdfSetLineCap(int PdfID, PdfLineCapStyle CapType)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineCap((int)CapType);
            }
        }

        /// <summary>
        /// BorderWidth goes to SetLineWidth without unit conversion, while the coordinates are
        /// converted. The same pattern holds for every line width set in this file.
        /// </summary>
        public void PdfDrawArc(int PdfID, float DstX, float DstY, float Ray, float BorderWidth, Color PenColor, float StartAngle, float EndAngle, float Ratio, bool Pie)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(PenColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                // Position and radius go through UnitsToPoints, but the angles and the ratio are passed
                // unchanged.
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawArc(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), this.UnitsToPoints(Ray), StartAngle, EndAngle, Ratio, Pie, 0f, 1, PdfDocument.pdfPathOptions.Stroked);
            }
        }

        /// <summary>
        /// Position and size are converted with UnitsToPoints. PdfImageNo is passed by reference,
        /// and nothing happens for an invalid slot.
        /// </summary>
        public void PdfDrawImage(int PdfID, int PdfImageNo, float DstX, float DstY, float Width, float Height)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawImage(ref PdfImageNo, this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), this.UnitsToPoints(Width), this.UnitsToPoints(Height));
            }
        }

        /// <summary>
        /// Returns 0 for an invalid slot; otherwise the image height converted to caller units.
        /// </summary>
        public float PdfGetImageHeight(int PdfID, int PdfImageNo)
        {
            float result = 0f;
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                // The size is converted with PixelsToUnits, using the image's GetImageResolution value rounded to an integer.
                result = this.PixelsToUnits(FrameCacheModule.PdfSlots[PdfID - 1].oPDF.GetImageHeight(PdfImageNo), (int)Math.Round((double)FrameCacheModule.PdfSlots[PdfID - 1].oPDF.GetImageResolution(PdfImageNo)));
            }
            return result;
        }

        public float PdfGetImageWidth(int PdfID, int PdfImageNo)
        {
            float result = 0f;
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                // Math.Round uses banker's rounding, so a resolution of 299.6 becomes 300 while
                // 150.5 becomes 150.
                result = this.PixelsToUnits(FrameCacheModule.PdfSlots[PdfID - 1].oPDF.GetImageWidth(PdfImageNo), (int)Math.Round((double)FrameCacheModule.PdfSlots[PdfID - 1].oPDF.GetImageResolution(PdfImageNo)));
            }
            return result;
        }

        /// <summary>
        /// Fill-only rectangle. The converted values are copied into locals because DrawRectangle
        /// takes every argument by reference.
        /// </summary>
        public void PdfDrawFilledRectangle(int PdfID, float DstX, float DstY, float Width, float Height, Color FillColor, float RectAngle)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(FillColor);
                float x = this.UnitsToPoints(DstX);
                float y = this.UnitsToPoints(DstY);
                float width = this.UnitsToPoints(Width);
                float height = this.UnitsToPoints(Height);
                PdfDocument.pdfPathOptions options = PdfDocument.pdfPathOptions.Filled;
                // The angle is in degrees: unlike the coordinates, it is not a length for UnitsToPoints.
                float angle = RectAngle;
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawRectangle(ref x, ref y, ref width, ref height, ref options, ref angle);
            }
        }

        /// <summary>
        /// Filled and stroked rectangle. The fill color, the unconverted BorderWidth and the border
        /// color are all set before drawing.
        /// </summary>
        public void PdfDrawFilledRectangle(int PdfID, float DstX, float DstY, float Width, float Height, Color FillColor, float BorderWidth, Color BorderColor, float RectAngle)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(FillColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(BorderColor);
                float x = this.UnitsToPoints(DstX);
                float y = this.UnitsToPoints(DstY);
                float width = this.UnitsToPoints(Width);
                float height = this.UnitsToPoints(Height);
                PdfDocument.pdfPathOptions options = PdfDocument.pdfPathOptions.FilledAndStroked;
                float angle = RectAngle;
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawRectangle(ref x, ref y, ref width, ref height, ref options, ref angle);
            }
        }

        /// <summary>
        /// Outline-only circle. The centre and the radius are converted with UnitsToPoints.
        /// </summary>
        public void PdfDrawCircle(int PdfID, float DstX, float DstY, float Ray, float BorderWidth, Color PenColor)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(PenColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawCircle(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), this.UnitsToPoints(Ray), PdfDocument.pdfPathOptions.Stroked);
            }
        }

        /// <summary>
        /// Fill-only circle. The fill color is set, and no line width or stroke color is changed.
        /// </summary>
        public void PdfDrawFilledCircle(int PdfID, float DstX, float DstY, float Ray, Color FillColor)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(FillColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawCircle(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), this.UnitsToPoints(Ray), PdfDocument.pdfPathOptions.Filled);
            }
        }

        /// <summary>
        /// Filled and stroked circle. The fill color, the unconverted BorderWidth and the border
        /// color are set before DrawCircle.
        /// </summary>
        public void PdfDrawFilledCircle(int PdfID, float DstX, float DstY, float Ray, Color FillColor, float BorderWidth, Color BorderColor)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(FillColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(BorderColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawCircle(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), this.UnitsToPoints(Ray), PdfDocument.pdfPathOptions.FilledAndStroked);
            }
        }

        public void PdfDrawCurve(int PdfID, float DstX1, float DstY1, float DstX2, float DstY2, float DstX3, float DstY3, float BorderWidth, Color PenColor)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(PenColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                // The path starts at the first point, and that first point is passed again to CurveTo
                // along with the other two.
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.MoveTo(this.UnitsToPoints(DstX1), this.UnitsToPoints(DstY1));
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.CurveTo(this.UnitsToPoints(DstX1), this.UnitsToPoints(DstY1), this.UnitsToPoints(DstX2), this.UnitsToPoints(DstY2), this.UnitsToPoints(DstX3), this.UnitsToPoints(DstY3), PdfDocument.pdfPathOptions.Stroked);
            }
        }

        /// <summary>
        /// Draws a stroked line: MoveTo the first point, then LineTo the second.
        /// </summary>
        public void PdfDrawLine(int PdfID, float DstX1, float DstY1, float DstX2, float DstY2, float BorderWidth, Color PenColor)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(PenColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.MoveTo(this.UnitsToPoints(DstX1), this.UnitsToPoints(DstY1));
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.LineTo(this.UnitsToPoints(DstX2), this.UnitsToPoints(DstY2), PdfDocument.pdfPathOptions.Stroked);
            }
        }

        /// <summary>
        /// Outline-only rectangle drawn with the same by-reference locals as the filled variants.
        /// RectAngle is passed unconverted.
        /// </summary>
        public void PdfDrawRectangle(int PdfID, float DstX, float DstY, float Width, float Height, float BorderWidth, Color PenColor, float RectAngle)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetStrokeColor(PenColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetLineWidth(BorderWidth);
                float x = this.UnitsToPoints(DstX);
                float y = this.UnitsToPoints(DstY);
                float width = this.UnitsToPoints(Width);
                float height = this.UnitsToPoints(Height);
                PdfDocument.pdfPathOptions options = PdfDocument.pdfPathOptions.Stroked;
                float angle = RectAngle;
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawRectangle(ref x, ref y, ref width, ref height, ref options, ref angle);
            }
        }

        /// <summary>
        /// The enum is cast to its integer value for SetTextMode.
        /// </summary>
        public void PdfSetTextMode(int PdfID, PdfTextMode TextMode)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetTextMode((int)TextMode);
            }
        }

        /// <summary>
        /// The text color is set as the fill color. The text is always left-aligned, and the
        /// integer Rotation is passed as it is.
        /// </summary>
        public void PdfDrawText(int PdfID, float DstX, float DstY, string Text, int FontID, float FontSize, Color TextColor, int Rotation)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(TextColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawText(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), Text, FontID, FontSize, TextAlign.TextAlignLeft, Rotation);
            }
        }

        public float PdfGetTextWidth(int PdfID, string Text, int FontID, float FontSize)
        {
            float result = 0f;
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                // The measured width is converted back with PointsToUnits, so it is in the caller's units.
                result = this.PointsToUnits(FrameCacheModule.PdfSlots[PdfID - 1].oPDF.GetTextWidth(Text, FontID, FontSize));
            }
            return result;
        }

        /// <summary>
        /// Like PdfDrawText, but with the caller's alignment and a rotation fixed at 0.
        /// </summary>
        public void PdfDrawTextAlign(int PdfID, float DstX, float DstY, string Text, int FontID, float FontSize, Color TextColor, TextAlign TextAlign)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            if (isValidPdf)
            {
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.SetFillColor(TextColor);
                FrameCacheModule.PdfSlots[PdfID - 1].oPDF.DrawText(this.UnitsToPoints(DstX), this.UnitsToPoints(DstY), Text, FontID, FontSize, TextAlign, 0f);
            }
        }

        /// <summary>
        /// The same slot check as the other PDF methods decides between the slot's page and 0.
        /// </summary>
        public int PdfGetCurrentPage(int PdfID)
        {
            bool isValidPdf = PdfID > 0 && PdfID <= FrameCacheModule.PdfSlotCount && FrameCacheModule.PdfSlots[PdfID - 1].Usage == FrameCacheModule.PDFUsage.PDFUsageStd;
            int result;
            if (isValidPdf)
            {
                // Returns the current page as CurrentPage reports it, or 0 for an invalid identifier.
                result = FrameCacheModule.PdfSlots[PdfID - 1].oPDF.CurrentPage;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }
}
