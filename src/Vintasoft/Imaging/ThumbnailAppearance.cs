/*
 * Holds the colours, border width and border style a thumbnail is drawn with, as plain properties
 * that store any value without checks.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Vintasoft.Imaging
{
    /// <summary>
    /// Represents a thumbnail look-and-feel.
    /// </summary>
    public sealed class ThumbnailAppearance
    {
        #region Properties

        private Color mBackgroundColor;
        [Description("Specifies the background color of the thumbnail.")]
        public Color BackColor
        {
            get { return mBackgroundColor; }
            set { mBackgroundColor = value; }
        }

        private Color mBorderColor;
        [Description("Specifies the border color of the thumbnail.")]
        public Color BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        /// <summary>
        /// Not validated: zero or negative widths are stored as given.
        /// </summary>
        private int mBorderWidth;
        [Description("Specifies the border width of the thumbnail.")]
        public int BorderWidth
        {
            get { return mBorderWidth; }
            set { mBorderWidth = value; }
        }

        /// <summary>
        /// A Windows Forms ButtonBorderStyle value such as Solid or Dashed.
        /// </summary>
        private ButtonBorderStyle mBorderStyle;
        [Description("Specifies the border style of the thumbnail.")]
        public ButtonBorderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set { mBorderStyle = value; }
        }

        #endregion
    }
}
