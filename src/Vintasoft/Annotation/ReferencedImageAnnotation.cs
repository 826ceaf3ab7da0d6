using System;
using System.Drawing;
using System.Xml;
using Localization;

namespace Vintasoft.Annotation
{
    #region ReferencedImageAnnotation

    /// <summary>
    /// Represents the annotation, which is an 
    /// image, loaded from a certain file on the disk.
    /// </summary>
    public sealed class ReferencedImageAnnotation : RectangleAnnotation
    {

        #region Fields

        Image image;
        string filename;

        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <b>ReferencedImageAnnotation</b> class.
        /// </summary>
        /// <param name="filename">Image file name.</param>
        public ReferencedImageAnnotation(string filename)
        {
            // Assigns through the property, so the image is loaded right away.
            Filename = filename;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferencedImageAnnotation"/> class.
        /// </summary>
        public ReferencedImageAnnotation()
        {
        }
        #endregion



        #region Properties

        /// <summary>
        /// Gets an <see cref="P:Vintasoft.Annotation.ReferencedImageAnnotation.Image"/> from file.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
        }

        /// <summary>
        /// Gets or sets file name containing image.
        /// </summary>
        public string Filename
        {
            set
            {
                this.filename = value;
                // Any assignment, even of the same name, marks the annotation modified before the
                // load is tried.
                ModifiedTime = DateTime.Now;

                // A missing or unreadable file is swallowed. The image then keeps whatever it held
                // before, which is null for a fresh instance.
                try
                {
                    this.image = Image.FromFile(this.filename);
                }
                catch { }
            }
            get
            {
                return this.filename;
            }
        }

        #endregion



        #region Methods

        protected override void DrawContent(Graphics g, Bitmap contentBitmap)
        {
            // Without an image nothing is drawn, border included.
            if (Image == null)
                return;

            // The image is stretched to fill the bitmap, ignoring its aspect ratio.
            g.DrawImage(Image, new RectangleF(0, 0, contentBitmap.Width, contentBitmap.Height));
            if (Border)
                DrawBorder(g, contentBitmap);
        }

        /// <summary>
        /// Read content of a referenced image annotation from XML.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        protected override void ReadXmlContent(XmlReader reader)
        {
            base.ReadXmlContent(reader);
            string name = reader.Name;
            if (name != null && name == StringTable.ReadFilenameElement())
            {
                if (reader.Read())
                {
                    // Sets the field directly, so reading does not update ModifiedTime. Load
                    // failures are swallowed as in Filename.
                    this.filename = reader.Value;
                    try
                    {
                        this.image = Image.FromFile(this.filename);
                    }
                    catch { }
                }
            }
        }
        
        /// <summary>
        /// Write content of a referenced image annotation to XML.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        protected override void WriteXmlContent(System.Xml.XmlWriter writer)
        {
            base.WriteXmlContent(writer);
            writer.WriteStartElement(StringTable.ReadFilenameElement());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(String).ToString());
            writer.WriteCData(Filename);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Releases all resources used by the <see cref="ReferencedImageAnnotation"/>.
        /// </summary>
        /// <param name="disposing">
        /// <b>True</b> to release both managed and unmanaged resources.<b>False</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The field is set to null afterwards, so a repeated call does not dispose the image
            // twice.
            if (!isDisposed && disposing && image != null)
            {
                this.image.Dispose();
                image = null;
            }
            base.Dispose(disposing);
        }

        #endregion

    }

    #endregion


}
