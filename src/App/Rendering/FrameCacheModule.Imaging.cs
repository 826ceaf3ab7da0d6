using System;
using TorreZo;

namespace App.Rendering
{
    /// <summary>
    /// Members of the image-id cache that TorreZoImaging calls: the table of open PDF documents
    /// (bti, btj) whose slot numbers from 1 are the PdfIDs of the Pdf* members.
    /// </summary>
    internal sealed partial class FrameCacheModule
    {
        internal enum PDFUsage
        {
            PDFUsageNone,
            PDFUsageStd,
            PDFUsageOCR,
            PDFUsageTwain
        }

        internal struct PdfSlot
        {
            public PDFUsage Usage;
            public PdfDocument oPDF;
        }

        internal static PdfSlot[] bti = new PdfSlot[0];
        internal static int btj;

        /// <summary>Puts pdf in the first free slot, growing the table when none is free; returns its PdfID.</summary>
        internal static int AddPdfSlot(PdfDocument pdf, PDFUsage usage)
        {
            lock (bti.SyncRoot)
            {
                int index = Array.FindIndex(bti, slot => slot.Usage == PDFUsage.PDFUsageNone);
                if (index < 0)
                {
                    index = btj;
                    btj++;
                    Array.Resize(ref bti, btj);
                }
                bti[index].Usage = usage;
                bti[index].oPDF = pdf;
                return index + 1;
            }
        }

        internal static void RemovePdfSlot(int pdfId)
        {
            if (pdfId > 0 && pdfId <= btj)
            {
                bti[pdfId - 1] = default(PdfSlot);
            }
        }
    }
}
