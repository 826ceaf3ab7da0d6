#pragma warning disable 1591

using System;
using System.Drawing.Imaging;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Rendering;

namespace TorreZo {
    
    
    public partial class GdViewer : System.Windows.Forms.UserControl, GdViewer._GdViewer
    {
        
        /// <summary>
        ///Indicates a nonthread-safe method to find a specified text within a PDF document. The search operation is performed on the current page only.
        ///</summary>
        public bool PdfSearchText(string Text, int Occurrence, bool CaseSensitive)
        {
            int PageLeft = default;
            int PageTop = default;
            int PageWidth = default;
            int PageHeight = default;
            int Left = default;
            int Top = default;
            int Width = default;
            int Height = default;
            float SearchLeft = 0;
            float SearchTop = 0;
            float SearchWidth = 0;
            float SearchHeight = 0;
            bool Found = default;
            bool SaveRectAvailable = default;
            int i = Occurrence;

            // Occurrence 0 highlights every match on the current page as a region and returns
            // whether any exists. Any other value moves the selection rectangle to that one match.
            // A negative value gets false.
            if (i == 0)
            {
                Found = false;
                SaveRectAvailable = IsRect();
                // The rectangle is saved because every SearchPageText call below moves it onto the
                // match just found.
                GetRectCoordinatesOnDocument(ref PageLeft, ref PageTop, ref PageWidth, ref PageHeight);
                i = 1;
                
                // The loop ends at the first index with no match. N matches therefore cost N + 1
                // full scans of the page.
                while (SearchPageText(this.currentPage, Text, i, CaseSensitive, false, ref SearchLeft, ref SearchTop, ref SearchWidth, ref SearchHeight))
                {
                    Found = true;
                    // This must run after the search call, since it reads the rectangle the search
                    // has just moved onto the match.
                    GetRectCoordinatesOnDocument(ref Left, ref Top, ref Width, ref Height);
                    // Conversion.Str puts a leading space before a positive number, so Trim is
                    // needed to get names like SearchRegion1, SearchRegion2 and so on.
                    AddRegion("SearchRegion" + Strings.Trim(Conversion.Str(i)), Left, Top, Width, Height, ForegroundMixMode.ForegroundMixModeMASKPEN, ARGB(255, 255, 255, 0));
                    i = i + 1;
                }
                
                // Puts back a rectangle that existed before the search. Otherwise it removes the
                // one left on the last match. If nothing was found and there was no rectangle, it
                // was never moved.
                if (SaveRectAvailable)
                {
                    SetRectCoordinatesOnDocument(PageLeft, PageTop, PageWidth, PageHeight);
                }
                else if (Found)
                {
                    ClearRect();
                }

                return Found;
            }
            else
            {
                // Negative occurrences reach SearchPageText and come back false there.
                return SearchPageText(this.currentPage, Text, Occurrence, CaseSensitive, false, ref SearchLeft, ref SearchTop, ref SearchWidth, ref SearchHeight);
            }
        }
        
        /// <summary>
        /// Page is one-based and must be between 1 and pageCount, and Occurrence must be at least
        /// 1. The box comes back in inches, and the viewer's rectangle is not moved.
        /// </summary>
        public bool PdfSearchText(int Page, string Text, int Occurrence, bool CaseSensitive, ref float Left, ref float Top, ref float Width, ref float Height)
        {
            if (Occurrence > 0 & Page > 0 & Page <= this.pageCount)
            {
                return SearchPageText(Page, Text, Occurrence, CaseSensitive, true, ref Left, ref Top, ref Width, ref Height);
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Finds the Occurrence-th match of Text among the page's text records. It either returns
        /// the match's box in inches or moves the viewer's rectangle onto it. Page is one-based.
        /// Every call rescans the page from its first record.
        /// </summary>
        private bool SearchPageText(int Page, string Text, int Occurrence, bool CaseSensitive, bool ReturnInInchesUnits, ref float Left, ref float Top, ref float Width, ref float Height)
        {
            var Found = false;
            float foundLeft = 0;
            float foundTop = 0;
            float foundWidth = 0;
            float foundHeight = 0;
            int currentOccurence = 0;
            Text = Strings.Trim(Text);
            
            // A null, empty or all-space Text arrives here empty after Trim and returns false
            // without loading the page text.
            if (Occurrence > 0 & Strings.Len(Text) > 0)
            {
                // Called only to fill the pageInfos cache for this page; its returned string is
                // not used.
                PdfGetPageText(Page);
                
                // Start searching
                string pageText = pageInfos[Page - 1].Value;
                // Case-insensitive search upper-cases both sides, because CompareString and InStr
                // below compare binary.
                if(!CaseSensitive) {
                    pageText = Strings.UCase(pageText);
                    Text = Strings.UCase(Text);
                }
                
                // Splitting on a single space means two spaces in a row produce an empty word.
                var SearchArray = Strings.Split(Text, " ");
                var SearchArraySize = SearchArray.Length;
                var SearchArrayIndex = 0;
                
                // Pages whose cached text is two characters or fewer are not scanned. This
                // includes the single-space placeholder stored for blank pages.
                if (Strings.Len(pageText) > 2)
                {
                    currentOccurence = Occurrence;
                    // Records are separated by CRLF. Empty entries, such as the one after a
                    // trailing CRLF, are dropped, so a following word is always a whole record.
                    var SourceArray = pageText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // The scan resumes at the record after the candidate, not after the matched
                    // span. So "a a" is found twice in the records "a", "a", "a".
                    for ( ; SearchArrayIndex + 1 <= SourceArray.Length && currentOccurence > 0; SearchArrayIndex += 1)
                    {
                        Found = false;
                        var sourceItemText = GetRecordText(SourceArray[SearchArrayIndex]);
                        
                        // & binds tighter than |, so this reads as: the first word equals the
                        // whole record, or the search is a single word contained in the record.
                        // Multi-word searches need an exact first record.
                        if (Operators.CompareString(SearchArray[0], sourceItemText, false) == 0 | SearchArraySize == 1 & Strings.InStr(sourceItemText, SearchArray[0]) > 0)
                        {
                            var SearchArrayCount = 0;
                            float BaseLine = GetRecordY(SourceArray[SearchArrayIndex]);
                            float tmpLeft = 0, tmpTop = 0, tmpWidth = 0, tmpHeight = 0;
                            GetRecordBounds(SourceArray[SearchArrayIndex], ref tmpLeft, ref tmpTop, ref tmpWidth, ref tmpHeight, Page);
                            Found = true;
                            
                            // The box is captured when this record is the target occurrence,
                            // before the remaining words are checked. If those checks fail, the
                            // counter is not decremented and the next candidate overwrites the
                            // box.
                            if (currentOccurence - 1 == 0)
                            {
                                foundLeft = tmpLeft;
                                foundTop = tmpTop;
                                foundHeight = tmpHeight;
                                foundWidth = tmpWidth;
                            }
                            
                            if (SearchArraySize > 1)
                            {
                                // The remaining words need that many records left on the page.
                                // Without this test a match near the last record would index past
                                // the array.
                                if (SearchArrayIndex + SearchArraySize <= SourceArray.Length)
                                {
                                    while (SearchArrayCount + 1 < SearchArraySize)
                                    {
                                        SearchArrayCount = SearchArrayCount + 1;
                                        GetRecordBounds(SourceArray[SearchArrayIndex + SearchArrayCount], ref tmpLeft, ref tmpTop, ref tmpWidth, ref tmpHeight, Page);

                                        // Each following word must equal the next record exactly
                                        // and have exactly the same baseline value. A word whose
                                        // baseline differs by any fraction breaks the match. A
                                        // mismatch does not stop the loop, but Found cannot become
                                        // true again.
                                        if (!((Operators.CompareString(GetRecordText(SourceArray[SearchArrayIndex + SearchArrayCount]), SearchArray[SearchArrayCount], false) == 0) & (BaseLine == GetRecordY(SourceArray[SearchArrayIndex + SearchArrayCount]))))
                                        {
                                            Found = false;
                                        }
                                        else if (SearchArrayCount + 1 == SearchArraySize)
                                        {
                                            // The width stretches from the first word's left edge
                                            // to the last word's right edge. For example, a first
                                            // word at left 1.0 and a last word at left 2.5 with
                                            // width 0.5 give a width of 2.0. The height stays the
                                            // first word's.
                                            foundWidth = tmpLeft + tmpWidth - foundLeft;
                                        }
                                    }
                                }
                                else
                                {
                                    Found = false;
                                }
                            }
                        }

                        if(Found) {
                            // Occurrences are counted down. With Occurrence 3 the loop stops at
                            // the third matching record. In single-word mode a record containing
                            // the word twice still counts once.
                            currentOccurence = currentOccurence - 1;
                        }
                    }
                }
            
                // Found is needed as well as the counter: when the page text is too short to scan,
                // the counter is still 0 and Found is still false.
                if (Found & currentOccurence == 0)
                {
                    // In inch mode only the ref parameters are written and the viewer's rectangle
                    // is left alone. Otherwise the rectangle moves and the ref parameters are
                    // untouched. When nothing is found, neither happens.
                    if (ReturnInInchesUnits)
                    {
                        Left = foundLeft;
                        Top = foundTop;
                        Width = foundWidth;
                        Height = foundHeight;
                    }
                    else
                    {
                        SetRectCoordinatesOnDocumentInches(foundLeft, foundTop, foundWidth, foundHeight);
                    }
                }
                else
                {
                    Found = false;
                }
                
                return Found;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get all text on current page in a PDF document.
        ///</summary>
        public string PdfGetPageText()
        {
            return PdfGetPageText(this.currentPage);
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get all text on specified page in a PDF document.
        ///</summary>
        public string PdfGetPageText(int Page)
        {
            // Rebuilds readable text from the cached records in their stored order. Records on the
            // same baseline are joined by a space, and a new baseline starts a CRLF line. Returns
            // "" without a document or when Page exceeds pageCount.
            if (EnsurePageText(Page))
            {
                string pageText = pageInfos[Page - 1].Value;
                var arrayTextLines = Strings.Split(pageText, "\r\n");
                string result = "";
                float previousY = 0;
                int i = 1;
                int LineCount = arrayTextLines.Length;

                for (int LineIndex = i; LineIndex <= LineCount; LineIndex++)
                {
                    // A well-formed record has eight "|||" separators, at least 24 characters.
                    // Anything of 10 characters or fewer is skipped, including the blank-page
                    // placeholder and empty trailing entries.
                    if (Strings.Len(arrayTextLines[LineIndex - 1]) > 10)
                    {
                        var lineBaseline = GetRecordY(arrayTextLines[LineIndex - 1]);
                        
                        if (Strings.Len(result) > 0)
                        {
                            // Baselines are compared for exact float equality, so words on a
                            // visually level line with slightly different baselines end up on
                            // separate lines.
                            if (lineBaseline == previousY)
                            {
                                result += " ";
                            }
                            else
                            {
                                result += "\r\n";
                            }
                        }
                        
                        result += GetRecordText(arrayTextLines[LineIndex - 1]);
                        previousY = GetRecordY(arrayTextLines[LineIndex - 1]);
                    }
                }
                
                return result;
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get text in specified document area (by default in current page).
        ///</summary>
        public string PdfGetPageTextArea(ref float Left, ref float Top, ref float Width, ref float Height)
        {
            return PdfGetPageTextArea(this.currentPage, ref Left, ref Top, ref Width, ref Height);
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get text in specified document area (by default in current page).
        ///</summary>
        public string PdfGetPageTextArea(int Page, ref float Left, ref float Top, ref float Width, ref float Height)
        {
            string result = "";
            
            // The area is in inches, the same units GetRecordBounds returns. A record is taken
            // only when its whole box lies inside the area, so partly overlapping words are
            // dropped. The ref parameters are read but never written.
            if (EnsurePageText(Page))
            {
                var arrayTextLines = Strings.Split(pageInfos[Page - 1].Value, "\r\n");
                float tmpLeft = 0, tmpTop = 0, tmpWidth = 0, tmpHeight = 0;
                float lineLowerLeftY = 0;
                float previousLowerLeftY = 0;

                for (int LineIndex = 1; LineIndex <= arrayTextLines.Length; LineIndex++)
                {
                    if (Strings.Len(arrayTextLines[LineIndex - 1]) > 10)
                    {
                        GetRecordBounds(arrayTextLines[LineIndex - 1], ref tmpLeft, ref tmpTop, ref tmpWidth, ref tmpHeight, Page);
                        
                        if (tmpLeft >= Left & tmpTop >= Top & tmpTop + tmpHeight <= Top + Height & tmpLeft + tmpWidth <= Left + Width)
                        {
                            lineLowerLeftY = tmpTop;

                            if (Strings.Len(result) > 0)
                            {
                                // Lines are split on the Top value from GetRecordBounds (record
                                // field 5), not the field 1 baseline used by PdfGetPageText. The
                                // two methods can therefore break lines differently.
                                if (lineLowerLeftY == previousLowerLeftY)
                                {
                                    result = result + " ";
                                }
                                else
                                {
                                    result = result + "\r\n";
                                }
                            }
                            result = result + GetRecordText(arrayTextLines[LineIndex - 1]);
                            previousLowerLeftY = tmpTop;
                        }
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        ///Used internally to get text of the specified page.
        ///</summary>
        private bool EnsurePageText(int _pdfPageNumber)
        {
            // Returns false when no document is open or Page is outside 1 to pageCount.
            if (!(this.documentHandle == 0 | _pdfPageNumber < 1 | _pdfPageNumber > this.pageCount))
            {
                // An empty cache entry means this page's text has not been extracted yet. Every
                // later call reuses the stored text.
                if (Strings.Len(pageInfos[_pdfPageNumber - 1].Value) == 0)
                {
                    // The native layer works on one current document at a time. This viewer's
                    // document is made current before selecting a page, because another viewer may
                    // have switched it.
                    if (PdfNative.GetNativePDF() != this.documentHandle)
                    {
                        PdfNative.SetNativePDF(this.documentHandle);
                    }

                    // The page is selected first because GetText reads the selected page.
                    PdfNative.SelectPage(_pdfPageNumber);
                    pageInfos[_pdfPageNumber - 1].Value = ArrayUtils.PtrToString(PdfNative.GetText());
                    // A blank page is stored as a single space so the empty-means-not-loaded test
                    // above does not extract it again on every call.
                    if (Strings.Len(pageInfos[_pdfPageNumber - 1].Value) == 0) // blank pages
                    {
                        pageInfos[_pdfPageNumber - 1].Value = " ";
                    }

                    var docId = this.documentHandle;
                    double pageWidthInInches = 0;
                    double pageHeightInInches = 0;
                    PdfNative.GetPageSizeInches(docId, ref pageWidthInInches, ref pageHeightInInches, this.rotation, _pdfPageNumber);
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        ///Used internally to get item string on text line in pdf document.
        ///</summary>
        private string GetRecordText(string txt)
        {
            // A record has nine "|||"-separated fields with the text in the last one. Text that
            // itself contains "|||" splits into more fields and reads as "".
            var data = Strings.Split(txt, "|||");
            if (data.Length == 9) // text item well formated
                return Strings.Trim(data[8]);
            else
                return "";
        }
        
        private float GetRecordY(string txt)
        {
            var data = Strings.Split(txt, "|||");
            // Conversion.Val parses the leading number with "." as the decimal point regardless of
            // culture, and gives 0 for non-numeric text. The record needs at least two fields, or
            // indexing data[1] throws.
            return (float)Conversion.Val(data[1]); // baseline
        }
        
        /// <summary>
        /// Converts a record's box from points to inches, 72 points per inch; for example 144
        /// becomes 2.0. Fields 0 and 4 are the horizontal edges, fields 5 and 1 the vertical ones.
        /// The results go through the ref parameters and the return value is always 0.
        /// </summary>
        private float GetRecordBounds(string txt, ref float Left, ref float Top, ref float Width, ref float Height, int pageIndex)
        {
            var data = Strings.Split(txt, "|||");
            
            Left = (float)(Conversion.Val(data[0]) / 72); // left
            Top = (float)(Conversion.Val(data[5]) / 72); // bottom
            // The right edge is divided first and Left is already in inches. For example, fields 0
            // = 72 and 4 = 216 give Left 1.0 and Width 3.0 − 1.0 = 2.0.
            Width = (float)(Conversion.Val(data[4]) / 72) - Left; // width
            Height = (float)(Conversion.Val(data[1]) / 72) - Top; // height
            
            return 0;
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get version of PDF document.
        ///</summary>
        public string PdfGetVersion()
        {
            // With no document open, this and the info getters below return "" without calling
            // into the native layer.
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                // Description index 0 is the version. Indexes 1 to 8 are used by the author,
                // title, subject, keywords, creator, producer, creation date and modification date
                // getters below.
                return ArrayUtils.PtrToString(PdfNative.GetDescription(0));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get metadata of PDF document.
        ///</summary>
        public string PdfGetMetadata()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetMetadata());
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get author info section of PDF document.
        ///</summary>
        public string PdfGetAuthor()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(1));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get title info section of PDF document.
        ///</summary>
        public string PdfGetTitle()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(2));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get subject info section of PDF document.
        ///</summary>
        public string PdfGetSubject()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(3));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get keywords info section of PDF document.
        ///</summary>
        public string PdfGetKeywords()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(4));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get creator info section of PDF document.
        ///</summary>
        public string PdfGetCreator()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(5));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get producer info section of PDF document.
        ///</summary>
        public string PdfGetProducer()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(6));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get creation date info section of PDF document.
        ///</summary>
        public string PdfGetCreationDate()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(7));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Indicates a nonthread-safe method to get modification date info section of PDF document.
        ///</summary>
        public string PdfGetModificationDate()
        {
            if (this.documentHandle != 0)
            {
                if (PdfNative.GetNativePDF() != this.documentHandle)
                {
                    PdfNative.SetNativePDF(this.documentHandle);
                }
                return ArrayUtils.PtrToString(PdfNative.GetDescription(8));
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        ///Retrieves the current imagin area's top coordinate.
        ///</summary>
        public int GetDocumentTop()
        {
            // Math.Round rounds halves to the nearest even value, so 2.5 gives 2 and 3.5 gives 4.
            return (int)System.Math.Round(this.documentTop);
        }
        
        ///<summary>
        ///Retrieves the current imagin area's left coordinate.
        ///</summary>
        public int GetDocumentLeft()
        {
            return (int)System.Math.Round(this.documentLeft);
        }

        /// <summary>
        /// Retrieves the assembly version.
        /// <returns>The version number is a double value which can be different from all currently build assemblies.</returns>
        /// </summary>
        public double GetVersion()
        {
            return 6.2001d;
        }
        
        /// <summary>
        ///Clears the viewer's display area.
        ///</summary>
        public void Clear()
        {
            // isPrinting is reset first so Redraw2 really erases the back buffer.
            this.isPrinting = false;
            Redraw2();
        }
        
        /// <summary>
        ///Repaint the viewer area.
        ///</summary>
        private void Redraw2()
        {
            // While dragging, nothing is repainted or cleared, so a Clear during a drag only
            // resets isPrinting.
            if (!this.dragging)
            {
                if (!this.isPrinting)
                {
                    // While printing, the back buffer keeps its content; only the rectangle is
                    // removed and a repaint requested.
                    this.backGraphics.Clear(this.BackColor);
                }
                ClearRect();
                this.isCached = true;
                this.Invalidate();
            }
        }
        
        /// <summary>
        ///Finds the document's coordinates of the specified viewer's coordinates.
/// <paramref name="ViewerLeft">Position on X axis within the GdViewer's control coordinates</paramref>
/// <paramref name="ViewerTop">Position on Y axis within the GdViewer's control coordinates</paramref>
/// <paramref name="ImageLeft">Destination of returned position on the X axis within the document's coordinates</paramref>
/// <paramref name="ImageTop">Destination of returned position on the Y axis within the document's coordinates</paramref>
///</summary>
        public void CoordViewerToDocument(int ViewerLeft, int ViewerTop, ref int ImageLeft, ref int ImageTop)
        {
            // The out values are left as passed when currentZoom is 0. Y is also scaled by
            // documentResolution; X is not. For example, viewer (250, 150) with documentLeft and
            // documentTop at 50, base zoom 2 and resolution 1 gives (100, 50).
            if (this.currentZoom != 0)
            {
                ImageTop = (int)System.Math.Round((ViewerTop - this.documentTop) / GetBaseZoom() * this.documentResolution);
                ImageLeft = (int)System.Math.Round((ViewerLeft - this.documentLeft) / GetBaseZoom());
            }
        }
        
        /// <summary>
        /// Same formula as CoordViewerToDocument, rounded half-to-even into ints. The float and
        /// double overloads below keep the fraction.
        /// </summary>
        private void ConvertViewerToDocument(double viewerX, double viewerY, ref int outImageX, ref int outImageY)
        {
            if (this.currentZoom != 0)
            {
                outImageY = (int)System.Math.Round((viewerY - this.documentTop) / GetBaseZoom() * this.documentResolution);
                outImageX = (int)System.Math.Round((viewerX - this.documentLeft) / GetBaseZoom());
            }
        }
        
        private void ConvertViewerToDocument(double viewerX, double viewerY, ref float outImageX, ref float outImageY)
        {
            if (this.currentZoom != 0)
            {
                outImageY = (float)((viewerY - this.documentTop) / GetBaseZoom() * this.documentResolution);
                outImageX = (float)((viewerX - this.documentLeft) / GetBaseZoom());
            }
        }

        /// <summary>
        ///Finds the viewer's coordinates of the specified document's coordinates.
/// <paramref name="ImageLeft">Position on X axis within the document's coordinates</paramref>
/// <paramref name="ImageTop">Position on Y axis within the document's coordinates</paramref>
/// <paramref name="ViewerLeft">Destination of returned position on the X axis within the GdViewer's control coordinates</paramref>
/// <paramref name="ViewerTop">Destination of returned position on the Y axis within the GdViewer's control coordinates</paramref>
///</summary>
        public void CoordDocumentToViewer(int ImageLeft, int ImageTop, ref int ViewerLeft, ref int ViewerTop)
        {
            // This is the inverse of CoordViewerToDocument: (100, 50) maps back to (250, 150) with
            // the same settings. ViewerTop is left as passed when documentResolution is 0, but
            // ViewerLeft is always set.
            if (this.documentResolution != 0)
            {
                ViewerTop = (int)System.Math.Round(ImageTop * GetBaseZoom() / this.documentResolution + this.documentTop);
            }
            ViewerLeft = (int)System.Math.Round(ImageLeft * GetBaseZoom() + this.documentLeft);
        }
        
        /// <summary>
        /// Double counterpart of CoordDocumentToViewer, with no rounding. outViewerY stays
        /// unchanged when documentResolution is 0.
        /// </summary>
        private void ConvertDocumentToViewer(double imageX, double imageY, ref double outViewerX, ref double outViewerY)
        {
            if (this.documentResolution != 0)
            {
                outViewerY = imageY * GetBaseZoom() / this.documentResolution + this.documentTop;
            }
            outViewerX = imageX * GetBaseZoom() + this.documentLeft;
        }
        
        private void ConvertViewerToDocument(double viewerX, double viewerY, ref double outImageX, ref double outImageY)
        {
            if (this.currentZoom != 0)
            {
                outImageY = (viewerY - this.documentTop) / GetBaseZoom() * this.documentResolution;
                outImageX = (viewerX - this.documentLeft) / GetBaseZoom();
            }
        }
        
        /// <summary>
        ///Replaces a menu item caption.
/// <paramref name="MenuItemIdx">One-based menu item index to modify the new menu caption</paramref>
/// <paramref name="NewMenuCaption">The new menu caption</paramref>
///Syntax
///Public Named Syntax :
///    object.SetItemMenuCaption(byVal MenuItemIdx As Long, byVal NewMenuCaption As String)	  'Returns Void
///
///Public Unnamed Syntax : object.SetItemMenuCaption MenuItemIdx, NewMenuCaption
///Where the syntax parameters are as follows:
///Parameter	Description
///MenuItemIdx	One-based menu item index to modify the new menu caption
///NewMenuCaption	The new menu caption
///</summary>
        public void SetItemMenuCaption(int MenuItemIdx, string NewMenuCaption)
        {
            // Indexes 1 to 38 are one-based. Index 1 is FramesMenuItem and index n is MenuItem
            // numbered n − 1, so 2 is MenuItem01 and 38 is MenuItem37. Other values are ignored
            // silently.
            if (MenuItemIdx > 0 & MenuItemIdx <= 38)
            {
                switch (MenuItemIdx-1)
                {
                    case 0: FramesMenuItem.Text = NewMenuCaption; break;
                    case 1: MenuItem01.Text = NewMenuCaption; break;
                    case 2: MenuItem02.Text = NewMenuCaption; break;
                    case 3: MenuItem03.Text = NewMenuCaption; break;
                    case 4: MenuItem04.Text = NewMenuCaption; break;
                    case 5: MenuItem05.Text = NewMenuCaption; break;
                    case 6: MenuItem06.Text = NewMenuCaption; break;
                    case 7: MenuItem07.Text = NewMenuCaption; break;
                    case 8: MenuItem08.Text = NewMenuCaption; break;
                    case 9: MenuItem09.Text = NewMenuCaption; break;
                    case 10: MenuItem10.Text = NewMenuCaption; break;
                    case 11: MenuItem11.Text = NewMenuCaption; break;
                    case 12: MenuItem12.Text = NewMenuCaption; break;
                    case 13: MenuItem13.Text = NewMenuCaption; break;
                    case 14: MenuItem14.Text = NewMenuCaption; break;
                    case 15: MenuItem15.Text = NewMenuCaption; break;
                    case 16: MenuItem16.Text = NewMenuCaption; break;
                    case 17: MenuItem17.Text = NewMenuCaption; break;
                    case 18: MenuItem18.Text = NewMenuCaption; break;
                    case 19: MenuItem19.Text = NewMenuCaption; break;
                    case 20: MenuItem20.Text = NewMenuCaption; break;
                    case 21: MenuItem21.Text = NewMenuCaption; break;
                    case 22: MenuItem22.Text = NewMenuCaption; break;
                    case 23: MenuItem23.Text = NewMenuCaption; break;
                    case 24: MenuItem24.Text = NewMenuCaption; break;
                    case 25: MenuItem25.Text = NewMenuCaption; break;
                    case 26: MenuItem26.Text = NewMenuCaption; break;
                    case 27: MenuItem27.Text = NewMenuCaption; break;
                    case 28: MenuItem28.Text = NewMenuCaption; break;
                    case 29: MenuItem29.Text = NewMenuCaption; break;
                    case 30: MenuItem30.Text = NewMenuCaption; break;
                    case 31: MenuItem31.Text = NewMenuCaption; break;
                    case 32: MenuItem32.Text = NewMenuCaption; break;
                    case 33: MenuItem33.Text = NewMenuCaption; break;
                    case 34: MenuItem34.Text = NewMenuCaption; break;
                    case 35: MenuItem35.Text = NewMenuCaption; break;
                    case 36: MenuItem36.Text = NewMenuCaption; break;
                    case 37: MenuItem37.Text = NewMenuCaption; break;
                }
            }
        }

        /// <summary>
        ///En(dis)ables a menu item.
/// <paramref name="MenuItemIdx">One-based menu item index to modify the new menu caption and its associated mouse action</paramref>
/// <paramref name="Enable">True/False to en(dis)able the menu item and its associated mouse action</paramref>
///Syntax
///Public Named Syntax :
///    object.SetItemMenuEnabled(byVal MenuItemIdx As Long, byVal Enable As Boolean)			'Returns Void
///
///Public Unnamed Syntax : object.SetItemMenuEnabled MenuItemIdx, Enable
///Where the syntax parameters are as follows:
///Parameter	Description
///MenuItemIdx	One-based menu item index to modify the new menu caption and its associated mouse action
///Enable	True/False to en(dis)able the menu item and its associated mouse action
///</summary>
        public void SetItemMenuEnabled(int MenuItemIdx, bool Enable)
        {
            // Uses the same index mapping as SetItemMenuCaption; the two switches must stay in
            // step.
            if (MenuItemIdx > 0 & MenuItemIdx <= 38)
            {
                switch (MenuItemIdx - 1)
                {
                    case 0: FramesMenuItem.Enabled = Enable; break;
                    case 1: MenuItem01.Enabled = Enable; break;
                    case 2: MenuItem02.Enabled = Enable; break;
                    case 3: MenuItem03.Enabled = Enable; break;
                    case 4: MenuItem04.Enabled = Enable; break;
                    case 5: MenuItem05.Enabled = Enable; break;
                    case 6: MenuItem06.Enabled = Enable; break;
                    case 7: MenuItem07.Enabled = Enable; break;
                    case 8: MenuItem08.Enabled = Enable; break;
                    case 9: MenuItem09.Enabled = Enable; break;
                    case 10: MenuItem10.Enabled = Enable; break;
                    case 11: MenuItem11.Enabled = Enable; break;
                    case 12: MenuItem12.Enabled = Enable; break;
                    case 13: MenuItem13.Enabled = Enable; break;
                    case 14: MenuItem14.Enabled = Enable; break;
                    case 15: MenuItem15.Enabled = Enable; break;
                    case 16: MenuItem16.Enabled = Enable; break;
                    case 17: MenuItem17.Enabled = Enable; break;
                    case 18: MenuItem18.Enabled = Enable; break;
                    case 19: MenuItem19.Enabled = Enable; break;
                    case 20: MenuItem20.Enabled = Enable; break;
                    case 21: MenuItem21.Enabled = Enable; break;
                    case 22: MenuItem22.Enabled = Enable; break;
                    case 23: MenuItem23.Enabled = Enable; break;
                    case 24: MenuItem24.Enabled = Enable; break;
                    case 25: MenuItem25.Enabled = Enable; break;
                    case 26: MenuItem26.Enabled = Enable; break;
                    case 27: MenuItem27.Enabled = Enable; break;
                    case 28: MenuItem28.Enabled = Enable; break;
                    case 29: MenuItem29.Enabled = Enable; break;
                    case 30: MenuItem30.Enabled = Enable; break;
                    case 31: MenuItem31.Enabled = Enable; break;
                    case 32: MenuItem32.Enabled = Enable; break;
                    case 33: MenuItem33.Enabled = Enable; break;
                    case 34: MenuItem34.Enabled = Enable; break;
                    case 35: MenuItem35.Enabled = Enable; break;
                    case 36: MenuItem36.Enabled = Enable; break;
                    case 37: MenuItem37.Enabled = Enable; break;
                }
            }
        }
        
        /// <summary>
        ///Copy the actually loaded image to the Windows clipboard.
///Syntax
///Public Named Syntax :
///    object.CopyToClipboard	As Long	'Returns Long
///
///Public Unnamed Syntax : object.CopyToClipboard
///</summary>
        public TorreZoStatus CopyToClipboard()
        {
            // A failed license check is recorded as Aborted so GetStat reports it.
            if (!LicenseChecker.CheckFreeDll())
            {
                lastStatus = TorreZoStatus.Aborted;
                return lastStatus;
            }
            
            // Metafile documents are not copied and report NotImplemented.
            if (this.documentType != DocumentType.DocumentTypeMetaFile)
            {
                lastStatus = FrameCacheModule.CopyToClipboard(this.imageId);
                return lastStatus;
            }
            else
            {
                lastStatus = TorreZoStatus.NotImplemented;
                return lastStatus;
            }
        }
        
        /// <summary>
        ///Copy the provided region of the actually loaded image to the Windows clipboard.
/// <paramref name="SrcLeft">Specifies the x-coordinate of the upper-left corner of the region to acquire</paramref>
/// <paramref name="SrcTop">Specifies the y-coordinate of the upper-left corner of the region to acquire</paramref>
/// <paramref name="Width">Specifies the width of the region to acquire</paramref>
/// <paramref name="Height">Specifies the height of the region to acquire</paramref>
///Syntax
///Public Named Syntax :
///    object.CopyRegionToClipboard(byVal SrcLeft As Long, byVal SrcTop As Long, byVal Width As Long, byVal Height As Long) As Long   'Returns Long
///
///Public Unnamed Syntax : object.CopyRegionToClipboard SrcLeft, SrcTop, Width, Height
///Where the syntax parameters are as follows:
///Parameter	Description
///SrcLeft	Specifies the x-coordinate of the upper-left corner of the region to acquire
///SrcTop	Specifies the y-coordinate of the upper-left corner of the region to acquire
///Width	Specifies the width of the region to acquire
///Height	Specifies the height of the region to acquire
///</summary>
        public TorreZoStatus CopyRegionToClipboard(int SrcLeft, int SrcTop, int Width, int Height)
        {
            if (!LicenseChecker.CheckFreeDll())
            {
                lastStatus = TorreZoStatus.Aborted;
                return lastStatus;
            }
            
            PixelFormat pixelFormat = default;
            int cloneID = default;
            if (this.documentType != DocumentType.DocumentTypeMetaFile)
            {
                // With no image loaded, the copy reports GenericError.
                if (this.imageId != 0)
                {
                    PixelFormat sourcePixelFormat = pixelFormat;
                    lastStatus = FrameCacheModule.GetPixelFormat(this.imageId, ref sourcePixelFormat);
                    if (lastStatus == TorreZoStatus.OK)
                    {
                        lastStatus = FrameCacheModule.CopyRegion(SrcLeft, SrcTop, Width, Height, (int)sourcePixelFormat, this.imageId, ref cloneID);
                        if (lastStatus == TorreZoStatus.OK)
                        {
                            lastStatus = FrameCacheModule.CopyToClipboard(cloneID);
                            // The region clone is disposed right after the clipboard call,
                            // whatever status that call returned. If CopyRegion failed, no clone
                            // was made.
                            FrameCacheModule.ReleaseImage(cloneID);
                        }
                    }
                }
                else
                {
                    lastStatus = TorreZoStatus.GenericError;
                }

                return lastStatus;
            }
            else
            {
                lastStatus = TorreZoStatus.NotImplemented;
                return lastStatus;
            }
        }
        
        /// <summary>
        ///Retrieves status information about the last GDI+ operation executed using this interface.
///Syntax
///Public Named Syntax :
///    object.GetStat	As Long	'Returns Long
///
///Public Unnamed Syntax : object.GetStat
///</summary>
        public TorreZoStatus GetStat()
        {
            // Reports the status stored by the clipboard, Exif and IPTC methods of this control;
            // the printer methods keep their own status in PrintGetStat.
            return this.lastStatus;
        }
        
        /// <summary>
        ///Retrieves the count of Exif tags embedded with the last GdViewer loaded file.
///Syntax
///Public Named Syntax :
///    object.TagCount	As Long	'Returns Long
///
///Public Unnamed Syntax : object.TagCount
///</summary>
        public int TagCount()
        {
            int count = default;
            lastStatus = FrameCacheModule.GetMetadataCount(this.imageId, ref count);
            return count;
        }
        
        /// <summary>
        ///Retrieves the count of IPTC tags embedded with the last GdViewer loaded file.
///Syntax
///Public Named Syntax :
///    object.IPTCCount	As Long	'Returns Long
///
///Public Unnamed Syntax : object.IPTCCount
///</summary>
        public int IPTCCount()
        {
            int count = default;
            lastStatus = FrameCacheModule.GetIPTCTagCount(this.imageId, ref count);
            return count;
        }
        
        /// <summary>
        ///Retrieves the specified Exif tag ID. Count is equal to TagCount.
/// <paramref name="TagNo">One-based index of the specified tag</paramref>
///Syntax
///Public Named Syntax :
///    object.TagGetID(byVal TagNo As Long)	As gdExif	'Returns gdExif
///
///Public Unnamed Syntax : object.TagGetID TagNo
///Where the syntax parameters are as follows:
///Parameter	Description
///TagNo	One-based index of the specified tag
///</summary>
        public Tags TagGetID(int TagNo)
        {
            int tagId;
            if (this.imageId != 0)
            {
                // TagCount also overwrites lastStatus, so GetStat afterwards reflects this count
                // lookup.
                int tagCount = this.TagCount();
                // TagNo is one-based. Outside 1 to TagCount, or with no image, the result is 0
                // cast to Tags.
                if (tagCount >= TagNo & TagNo > 0)
                {
                    ColorFilter exifTag = FrameCacheModule.GetMetadataItem(this.imageId, TagNo, tagCount);
                    tagId = exifTag.TagId;
                }
                else
                {
                    tagId = 0;
                }
            }
            else
            {
                tagId = 0;
            }
            
            return (Tags)tagId;
        }
        
        /// <summary>
        ///Retrieves the specified IPTC tag ID. Count is equal to IPTCCount.
/// <paramref name="TagNo">One-based index of the specified tag</paramref>
///Syntax
///Public Named Syntax :
///    object.IPTCGetID(byVal TagNo As Long)	As gdTagsIPTC	'Returns gdTagsIPTC
///
///Public Unnamed Syntax : object.IPTCGetID TagNo
///Where the syntax parameters are as follows:
///Parameter	Description
///TagNo	One-based index of the specified tag
///</summary>
        public int IPTCGetID(int TagNo)
        {
            int tagId = default;
            byte[] data = null;
            // No range check is made here; the id and lastStatus come straight from
            // FrameCacheModule.
            lastStatus = FrameCacheModule.GetIPTCDataset(this.imageId, TagNo, ref tagId, ref data);
            return tagId;
        }
        
        /// <summary>
        ///Retrieves the specified Exif tag name. Count is equal to TagCount.
/// <paramref name="TagNo">One-based index of the specified tag</paramref>
///Syntax
///Public Named Syntax :
///    object.TagGetName(byVal TagNo As Long)	As String	'Returns String
///
///Public Unnamed Syntax : object.TagGetName TagNo
///Where the syntax parameters are as follows:
///Parameter	Description
///TagNo	One-based index of the specified tag
///</summary>
        public string TagGetName(int TagNo)
        {
            string result = "";
            if (this.imageId != 0)
            {
                int tagCount = this.TagCount();
                if (tagCount >= TagNo & TagNo > 0)
                {
                    ColorFilter exifTag = FrameCacheModule.GetMetadataItem(this.imageId, TagNo, tagCount);
                    result = exifTag.ToDisplayString();
                }
            }
            
            return result;
        }
        
        /// <summary>
        ///Retrieves the specified Exif tag value. Count is equal to TagCount.
/// <paramref name="TagNo">One-based index of the specified tag</paramref>
///Syntax
///Public Named Syntax :
///    object.TagGetValueString(byVal data As Long, byVal TagNo As Long)	As String	'Returns String
///
///Public Unnamed Syntax : object.TagGetValueString data, TagNo
///Where the syntax parameters are as follows:
///Parameter	Description
///TagNo	One-based index of the specified tag
///</summary>
        public string TagGetValueString(int TagNo)
        {
            // lastStatus is not updated, so GetStat still reports the previous call.
            return FrameCacheModule.GetExifTagValueAsFormattedString(this.imageId, TagNo);
        }
        
        /// <summary>
        ///Retrieves the specified IPTC tag value. Count is equal to IPTCCount.
/// <paramref name="TagNo">One-based index of the specified tag</paramref>
///Syntax
///Public Named Syntax :
///    object.IPTCGetValueString(byVal TagNo As Long)	As String	'Returns String
///
///Public Unnamed Syntax : object.IPTCGetValueString TagNo
///Where the syntax parameters are as follows:
///Parameter	Description
///TagNo	One-based index of the specified tag
///</summary>
        public string IPTCGetValueString(int TagNo)
        {
            string valString = "";
            // valString stays "" when FrameCacheModule gives nothing back; lastStatus carries the
            // outcome.
            lastStatus = FrameCacheModule.GetIPTCTagValueAsString(this.imageId, TagNo, ref valString);
            return valString;
        }
        
        /// <summary>
        ///Returns the color mode of the active printer. To display a Print Setting dialog, call Me.PrintDialog
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetColorMode()	 As PrinterColorMode	'Returns PrinterColorMode
        ///
        ///Public Unnamed Syntax : object.PrintGetColorMode
        ///</summary>
        public PrinterColorMode PrintGetColorMode()
        {
            return (PrinterColorMode)Printer.GetColorMode();
        }
        
        /// <summary>
        ///Sets the color mode of the active printer.
/// <paramref name="ColorMode">Must be PrinterColorMode_Monochrome to select the black &amp; white bin or PrinterColorMode_Color to select the color bin</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetColorMode(byVal ColorMode As PrinterColorMode)   'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetColorMode ColorMode
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///ColorMode	Must be PrinterColorMode_Monochrome to select the black &amp; white bin or PrinterColorMode_Color to select the color bin
        ///</summary>
        public void PrintSetColorMode(PrinterColorMode ColorMode)
        {
            Printer.SetColorMode((int)ColorMode);
        }
        
        /// <summary>
        ///Returns the document name of the printer tray.
/// <paramref name="Value">Specifies the document name which will be sent to the printer spooler</paramref>
///Syntax
///Public Named Syntax :
///    object.PrintGetDocumentName()	As String	'Returns String
///
///Public Unnamed Syntax : object.PrintGetDocumentName
///</summary>
        public string PrintGetDocumentName()
        {
            return Printer.DocumentName;
        }
        
        /// <summary>
        ///Sets the document name of the printer tray.
/// <paramref name="DocumentName">Specifies the document name which will be sent to the printer spooler</paramref>
///Syntax
///Public Named Syntax :
///    object.PrintSetDocumentName(byVal DocumentName As String)  'Returns Void
///
///Public Unnamed Syntax : object.PrintSetDocumentName DocumentName
///Where the syntax parameters are as follows:
///Parameter	Description
///DocumentName	Specifies the document name which will be sent to the printer spooler
///</summary>
        public void PrintSetDocumentName(string DocumentName)
        {
            Printer.DocumentName = DocumentName;
        }
        
        /// <summary>
        ///Sets the specified printer tray.
/// <paramref name="paperBin">Specifies the id of the printer bin</paramref>
/// <paramref name="Value">True if the printer tray has been successfully set.</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetPaperBin(byVal PaperBin As Long)	 As Boolean 'Returns Boolean
        ///
        ///Public Unnamed Syntax : object.PrintSetPaperBin PaperBin
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperBin	Specifies the id of the printer bin
        ///paperBin = One-based index Of wanted paper-Bin. Use printGetPaperBin To have the list of available And actually selected bins.
///Value = True if the printer tray has been successfully set.
///</summary>
        public bool PrintSetPaperBin(int PaperBin)
        {
            return Printer.SetPaperSource(PaperBin);
        }
        
        /// <summary>
        ///Returns the specified printer tray.
/// <paramref name="Value">Specifies the id of the printer bin</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetPaperBin()	 As Long	'Returns Long
        ///
        ///Public Unnamed Syntax : object.PrintGetPaperBin
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperBin	Specifies the id of the printer bin
        ///</summary>
        public int PrintGetPaperBin()
        {
            return Printer.GetPaperSourceKind();
        }
        
        /// <summary>
        ///Sets the print from-to pages.
/// <paramref name="FromPage">Range of pages to be printed - from page</paramref>
/// <paramref name="ToPage">Range of pages to be printed - to page, -1 if last page</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetFromToPage(byVal FromPage As Long, byVal ToPage As Long)	'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetFromToPage FromPage, ToPage
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///FromPage	Range of pages to be printed - from page
        ///ToPage	Range of pages to be printed - to page, -1 if last page
        ///</summary>
        public void PrintSetFromToPage(int FromPage, int ToPage)
        {
            Printer.SetPageRange(FromPage, ToPage);
        }
        
        /// <summary>
        ///Returns the quality of the active printer.
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetQuality()	 As PrintQuality	'Returns PrintQuality
        ///
        ///Public Unnamed Syntax : object.PrintGetQuality
        ///</summary>
        public PrintQuality PrintGetQuality()
        {
            return Printer.GetPrintQuality();
        }
        
        /// <summary>
        ///Sets the quality of the active printer.
/// <paramref name="Quality">Must be PrintQuality_NormalDuplex to print both side status on only one paper</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetQuality(byVal Quality As PrintQuality)  'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetQuality Quality
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///Quality	Must be PrintQuality_NormalDuplex to print both side status on only one paper
        ///</summary>
        public void PrintSetQuality(PrintQuality Quality)
        {
            Printer.SetPrintQuality(Quality);
        }
        
        /// <summary>
        ///Retrieves the status after a print dialog has been shown.
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetStat	As TorreZoStatus	'Returns TorreZoStatus
        ///
        ///Public Unnamed Syntax : object.PrintGetStat
        ///</summary>
        public TorreZoStatus PrintGetStat()
        {
            return Printer.GetStatus();
        }
        
        /// <summary>
        ///Sets the count of documents to be printed.
/// <paramref name="Copies">Specifies the count of documents to be printed</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetCopies(byVal Copies As Integer)	 'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetCopies Copies
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///Copies	Specifies the count of documents to be printed
        ///</summary>
        public void PrintSetCopies(short Copies)
        {
            Printer.SetCopies(Copies);
        }
        
        /// <summary>
        ///Gets the count of documents to be printed.
/// <paramref name="Value">Specifies the count of documents to be printed</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetCopies()	 As Integer	'Returns Integer
        ///
        ///Public Unnamed Syntax : object.PrintGetCopies
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///Copies	Specifies the count of documents to be printed
        ///</summary>
        public short PrintGetCopies()
        {
            return Printer.GetCopies();
        }
        
        /// <summary>
        ///Sets the duplex mode of the printer.
/// <paramref name="DuplexMode">Must be Duplex_Default to use printer default value, Duplex_Simplex to print one side status only, Duplex_Vertical or Duplex_Horizontal to print both side status</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetDuplexMode(byVal DuplexMode As Duplex)'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetDuplexMode DuplexMode
        ///</summary>
        public void PrintSetDuplexMode(System.Drawing.Printing.Duplex DuplexMode)
        {
            Printer.SetDuplex(DuplexMode);
        }
        
        /// <summary>
        ///Gets the duplex mode of the printer.
/// <paramref name="Value">Must be Duplex_Default to use printer default value, Duplex_Simplex to print one side status only, Duplex_Vertical or Duplex_Horizontal to print both side status</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetDuplexMode()	 As Duplex	'Returns Duplex
        ///
        ///Public Unnamed Syntax : object.PrintGetDuplexMode
        ///</summary>
        public System.Drawing.Printing.Duplex PrintGetDuplexMode()
        {
            return Printer.GetDuplex();
        }
        
        /// <summary>
        ///Sets the page orientation of the printer.
/// <paramref name="Orientation">Must be PrinterOrientation_Landscape or PrinterOrientation_Portrait</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetOrientation(byVal Orientation As PrinterOrientation) 'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetOrientation Orientation
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///Orientation	Must be PrinterOrientation_Landscape or PrinterOrientation_Portrait
        ///</summary>
        public void PrintSetOrientation(PrinterOrientation Orientation)
        {
            // Only the values 1 and 2 are passed on; anything else leaves the printer orientation
            // unchanged.
            if ((int)Orientation >= 1 & (int)Orientation <= 2)
            {
                Printer.SetOrientation((short)(int)Orientation);
            }
        }

        /// <summary>
        ///Gets the page orientation of the printer.
        ///<returns>Returns the Orientation set by the printer dialog or PrinterOrientation_Default if not.</returns>
        ///</summary>
        public PrinterOrientation PrintGetOrientation()
        {
            return (PrinterOrientation)Printer.GetOrientation();
        }
        
        /// <summary>
        ///Returns the name of the active printer.
///Syntax
///Public Named Syntax :
///    object.PrintGetActivePrinter()	 As String	'Returns String
///
///Public Unnamed Syntax : object.PrintGetActivePrinter
///</summary>
        public string PrintGetActivePrinter()
        {
            return Printer.GetPrinterName();
        }

        /// <summary>
        ///Sets the active printer.
/// <paramref name="PrinterName">Specifies the name of the printer which will be set active</paramref>
///Syntax
///Public Named Syntax :
///    object.PrintSetActivePrinter(byVal PrinterName As String) As Boolean	'Returns Boolean
///
///Public Unnamed Syntax : object.PrintSetActivePrinter(PrinterName)
///Where the syntax parameters are as follows:
///Parameter	Description
///PrinterName	Specifies the name of the printer which will be set active
///Example
///Printer.PrintSetActivePrinter("Printer Name")
///</summary>
        public bool PrintSetActivePrinter(string PrinterName)
        {
            return Printer.SelectPrinter(PrinterName);
        }
        
        /// <summary>
        ///Gets the count of installed printers.
///Syntax
///Public Named Syntax :
///    object.PrintGetPrintersCount()	 As Long	'Returns Long
///
///Public Unnamed Syntax : object.PrintGetPrintersCount
///</summary>
        public int PrintGetPrintersCount()
        {
            return Printer.GetPrinterCount();
        }
        
        /// <summary>
        ///Gets the name of the printer.
/// <paramref name="PrinterNo">Specifies index of the wanted printer.</paramref>
///Syntax
///Public Named Syntax :
///    object.PrintGetPrinterName(byVal PrinterNo As Long) As String	'Returns String
///
///Public Unnamed Syntax : object.PrintGetPrinterName(PrinterNo)
///Where the syntax parameters are as follows:
///Parameter	Description
///PrinterNo	Specifies index of the wanted printer
///</summary>
        public string PrintGetPrinterName(int PrinterNo)
        {
            return Printer.GetInstalledPrinter(PrinterNo);
        }
        
        /// <summary>
        ///Shows the print setting dialog.
///If the actual loaded image is a Meta-File file, PrintDialog_Fit is called.
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintDialog([owner])	 As Boolean	'Returns Boolean
        ///
        ///Public Unnamed Syntax : object.PrintDialog [owner]
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///owner	 Any Object that implements the IWin32Window interface that represents the top-level window that will own the modal dialog box.
///</summary>
        public bool PrintDialog()
        {
            // This control is passed as the owner of the modal dialog.
            return PrintDialog((System.Windows.Forms.IWin32Window)this);
        }
        
        /// <summary>
        ///Shows the print setting dialog.
///If the actual loaded image is a Meta-File file, PrintDialog_Fit is called.
/// <paramref name="owner">Any Object that implements the IWin32Window interface that represents the top-level window that will own the modal dialog box.</paramref>
        ///</summary>
        public bool PrintDialog(System.Windows.Forms.IWin32Window owner)
        {
            // IsPdfDocument is set before the ID is chosen and passed on. PDF documents are
            // identified by documentHandle, everything else by imageId.
            Printer.UseDocumentEngine = this.documentType == DocumentType.DocumentTypePDF;
            // Interaction.IIf evaluates both handles and returns an object, which
            // Conversions.ToInteger turns back into an int.
            int _docID = Conversions.ToInteger(Interaction.IIf(Printer.UseDocumentEngine, this.documentHandle, this.imageId));
            // The third argument is the only difference from PrintDialogFit: false here, true
            // there.
            return Printer.ShowPrintDialog(_docID, owner, false, 0f, 0f, 0f, 0f);
        }
        
        /// <summary>
        ///Shows the print setting dialog to fit the image format.
        ///</summary>
        public bool PrintDialogFit()
        {
            return PrintDialogFit((System.Windows.Forms.IWin32Window)this);
        }
        
        /// <summary>
        ///Same than PrintDialog except image is forced to be printed fitted to selected printer image-area.
/// <paramref name="owner">Any Object that implements the IWin32Window interface that represents the top-level window that will own the modal dialog box.</paramref>
        ///</summary>
        public bool PrintDialogFit(System.Windows.Forms.IWin32Window owner)
        {
            Printer.UseDocumentEngine = this.documentType == DocumentType.DocumentTypePDF;
            int _docID = Conversions.ToInteger(Interaction.IIf(Printer.UseDocumentEngine, this.documentHandle, this.imageId));
            return Printer.ShowPrintDialog(_docID, owner, true, 0f, 0f, 0f, 0f);
        }
        
        /// <summary>
        ///Prints the actually loaded image to default printer.
        ///</summary>
        public void Print()
        {
            Printer.UseDocumentEngine = this.documentType == DocumentType.DocumentTypePDF;
            int _docID = Conversions.ToInteger(Interaction.IIf(Printer.UseDocumentEngine, this.documentHandle, this.imageId));
            // With nothing loaded the ID is 0 and nothing is printed; no status is recorded.
            if (_docID != 0)
            {
                Printer.PrintDocument(_docID, false);
            }
        }
        
        /// <summary>
        ///Prints the actually loaded image to default printer.
///Print is forced to be fitted to printer image-area.
        ///</summary>
        public void PrintFit()
        {
            Printer.UseDocumentEngine = this.documentType == DocumentType.DocumentTypePDF;
            int _docID = Conversions.ToInteger(Interaction.IIf(Printer.UseDocumentEngine, this.documentHandle, this.imageId));
            if (_docID != 0)
            {
                Printer.PrintDocument(_docID, true);
            }
        }
        
        /// <summary>
        ///Sets the paper size of the printer.
/// <paramref name="PaperSize">Specifies a PaperKind or an index of a selected supported standard paper size. Skipping this setting defaults to Printer's selected size.</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetStdPaperSize(byVal PaperSize As Paper_Size)
        ///
        ///Public Unnamed Syntax : object.PrintSetStdPaperSize PaperSize
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperSize	Specifies a PaperKind or an index of a selected supported standard paper size. Skipping this setting defaults to Printer's selected size.
        ///</summary>
        public void PrintSetStdPaperSize(int PaperSize)
        {
            // Paper size values below 1 are ignored and the printer keeps its current size.
            if (PaperSize >= 1)
            {
                Printer.SetPaperSizeByRawKind(PaperSize);
            }
        }
        
        /// <summary>
        ///Sets custom paper size of the printer.
/// <paramref name="PaperWidth">Specifies the width of the paper.</paramref>
/// <paramref name="PaperHeight">Specifies the height of the paper.</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetUserPaperSize(byVal PaperWidth As Single, byVal PaperHeight As Single)
        ///
        ///Public Unnamed Syntax : object.PrintSetUserPaperSize PaperWidth, PaperHeight
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperWidth	Specifies the width of the paper.
        ///PaperHeight	Specifies the height of the paper.
        ///</summary>
        public void PrintSetUserPaperSize(float PaperWidth, float PaperHeight)
        {
            Printer.SetCustomPaperSize(PaperWidth, PaperHeight);
        }
        
        /// <summary>
        ///Gets the paper height of the printer selected paper size.
/// <paramref name="Value">Specifies the height of the paper in inches.</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetPaperHeight()	 As Single	'Returns Single
        ///
        ///Public Unnamed Syntax : object.PrintGetPaperHeight
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperHeight	Specifies the height of the paper in inches.
        ///</summary>
        public float PrintGetPaperHeight()
        {
            return Printer.GetPaperHeight();
        }
        
        /// <summary>
        ///Gets the paper width of the printer selected paper size.
/// <paramref name="Value">Specifies the Width of the paper in inches.</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetPaperWidth()	 As Single	'Returns Single
        ///
        ///Public Unnamed Syntax : object.PrintGetPaperWidth
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///PaperWidth	Specifies the Width of the paper in inches.
        ///</summary>
        public float PrintGetPaperWidth()
        {
            return Printer.GetPaperWidth();
        }
        
        /// <summary>
        ///Returns the image position mode of the printer.
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetAlignment	 As PrintAlignment	'Returns PrintAlignment
        ///
        ///Public Unnamed Syntax : object.PrintGetAlignment
        ///</summary>
        public PrintAlignment PrintGetAlignment()
        {
            return Printer.Alignment;
        }
        
        /// <summary>
        ///Set the image position mode of the printer.
/// <paramref name="ImageAlignment">Specifies the position mode of the printer</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetAlignment(byVal ImageAlignment As PrintAlignment)   'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetAlignment ImageAlignment
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///ImageAlignment	Specifies the position mode of the printer
        ///</summary>
        public void PrintSetAlignment(PrintAlignment ImageAlignment)
        {
            // Only alignment values 0 to 9 are applied; others are ignored silently.
            if ((int)ImageAlignment >= 0 & (int)ImageAlignment <= 9)
            {
                Printer.Alignment = ImageAlignment;
            }
        }
        
        /// <summary>
        ///Determines the auto-rotation mode of the printer to rotate image 90° or not if necessary.
/// <paramref name="AutoRotation">True if the image have to be rotated 90° automatically</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintSetAutoRotation(byVal AutoRotation As Boolean) 'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintSetAutoRotation AutoRotation
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///AutoRotation	True if the image have to be rotated 90° automatically
        ///</summary>
        public void PrintSetAutoRotation(bool AutoRotation)
        {
            Printer.AutoRotate = AutoRotation;
        }
        
        /// <summary>
        ///Returns the selected paper size from printer paper sizes list.
/// <paramref name="Value">One-based index of the selected paper size</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetPaperSize()	 As Long	'Returns Long
        ///
        ///Public Unnamed Syntax : object.PrintGetPaperSize
        ///</summary>
        public int PrintGetPaperSize()
        {
            return Printer.GetPaperSizeKind();
        }
        
        /// <summary>
        ///Gets the left and the top margins from the last HARD created dialog .
/// <paramref name="LeftMargin">Specifies the left margin in inches</paramref>
/// <paramref name="TopMargin">Specifies the top margin in inches</paramref>
        ///Syntax
        ///Public Named Syntax :
        ///    object.PrintGetMargins(byRef LeftMargin As Single, byRef TopMargin As Single)'Returns Void
        ///
        ///Public Unnamed Syntax : object.PrintGetMargins LeftMargin, TopMargin
        ///Where the syntax parameters are as follows:
        ///Parameter	Description
        ///LeftMargin	Specifies the left margin in inches
        ///TopMargin	Specifies the top margin in inches
        ///</summary>
        public void PrintGetMargins(ref float LeftMargin, ref float TopMargin)
        {
            Printer.GetHardMargins(ref LeftMargin, ref TopMargin);
        }
        
        /// <summary>
        /// An empty handler, so any event wired to it is consumed without effect.
        /// </summary>
        private void OnEventIgnored(object sender, System.EventArgs e)
        {
        }
        
        public delegate void AfterDocumentChangeEventHandler();
        
        public delegate void AfterPrintPageEventHandler(int Page, int PageLeft);
        
        public delegate void AfterZoomChangeEventHandler();
        
        /// <summary>
        /// A plain holder for a colour, a scale and a box. The defaults are black, scale 1 and an
        /// all-zero box.
        /// </summary>
        private class DragAnchor
        {
            
            private System.Drawing.Color colorValue = System.Drawing.Color.Black;

            private int scaleValue = 1;
            
            private double leftValue = 0;
            
            private double topValue = 0;
            
            private double widthValue = 0;
            
            private double heightValue = 0;
            
            public DragAnchor()
            {
            }
            
            public System.Drawing.Color TextColor
            {
                get
                {
                    return this.colorValue;
                }
                set
                {
                    this.colorValue = value;
                }
            }
            
            public int PageScale
            {
                get
                {
                    return this.scaleValue;
                }
                set
                {
                    this.scaleValue = value;
                }
            }
            
            public double Left
            {
                get
                {
                    return this.leftValue;
                }
                set
                {
                    this.leftValue = value;
                }
            }
            
            public double Top
            {
                get
                {
                    return this.topValue;
                }
                set
                {
                    this.topValue = value;
                }
            }
            
            public double Width
            {
                get
                {
                    return this.widthValue;
                }
                set
                {
                    this.widthValue = value;
                }
            }
            
            public double Height
            {
                get
                {
                    return this.heightValue;
                }
                set
                {
                    this.heightValue = value;
                }
            }
            
            /// <summary>
            /// All four box fields are set at once, bypassing the property setters. rX_ and rY_
            /// become Width and Height.
            /// </summary>
            public void SetBounds(double X_, double Y_, double rX_, double rY_)
            {
                this.leftValue = X_;
                this.topValue = Y_;
                this.widthValue = rX_;
                this.heightValue = rY_;
            }
        }
    }
}

#pragma warning restore 1591
