namespace Vintasoft.Imaging
{
    public sealed partial class Metadata
    {
        /// <summary>
        /// Reads the XMP annotations of the parent image's source once (the XMP packet of its file,
        /// TIFF tag 700); a value set before the first read is kept.
        /// </summary>
        void ReadAnnotations()
        {
            if (xmpAnnotationsReaded)
                return;
            xmpAnnotationsReaded = true;
            if (xmpAnnotations == null && parentImage != null)
                xmpAnnotations = parentImage.SourceMetadataBytes;
        }
    }
}
