using System;
using Vintasoft.Imaging;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Handles the <see cref="AnnotationController.ControllerChanged"/> event.
    /// </summary>
    public delegate void AnnotationControllerChangedEventHandler(object sender, AnnotationControllerChangeEventArgs e);

    public sealed partial class AnnotationController
    {
        /// <summary>
        /// Puts the annotations of an image that is being saved into its metadata, which the
        /// encoder writes with the image.
        /// </summary>
        private void AnnotationController_ImageSaving(object sender, EventArgs e)
        {
            VintasoftImage image = (VintasoftImage)sender;
            AnnotationCollection collection = (AnnotationCollection)hashTable[image.Guid];
            if (collection != null)
                image.Metadata.XmpAnnotations = AnnotationSerializer.Save(collection).ToArray();
            OnImageSaving(e);
        }
    }
}
