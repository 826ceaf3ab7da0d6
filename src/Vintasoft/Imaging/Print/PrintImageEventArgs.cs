/*
 * Carries one exchange between ImagePrintDocument and its PrintImage handler: the image to print,
 * whether to cancel and whether further images follow.
 */
using System.Drawing;

namespace Vintasoft.Imaging.Print
{
    /// <summary>
    /// The arguments of <see cref="ImagePrintDocument.PrintImage"/> event.
    /// </summary>
    public sealed class PrintImageEventArgs
    {
        #region Properties

        bool mCancel;
        public bool Cancel
        {
            get { return mCancel; }
            set { mCancel = value; }
        }

        bool mHasMoreImages;
        public bool HasMoreImages
        {
            get { return mHasMoreImages; }
            set { mHasMoreImages = value; }
        }

        /// <summary>
        /// The handler must set this; if it is left null, ImagePrintDocument throws
        /// ArgumentNullException.
        /// </summary>
        private Image mImage;
        public Image Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        #endregion
    }
}
