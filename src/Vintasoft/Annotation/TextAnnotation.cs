/*
 * Adds text to a rectangle annotation: the text, font, fore color and transparency flag live in
 * fields, and a RichTextBox edits the text in place. AttachToControl copies the current values
 * into that box and adds it to a control near the cursor. When selection changes,
 * RaiseSelectedChanged copies the edited text back and detaches the box. DrawContent turns the
 * text into a GraphicsPath inside a border-inset rectangle and fills or outlines it with the
 * shared brush. ReadXmlContent and WriteXmlContent exchange color, text, font and transparency as
 * XML elements, with the font written as nested child elements.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Base class for marked annotations.
    /// </summary>    
    public class TextAnnotation : RectangleAnnotation
    {

        #region Fields

        /// <summary>
        /// Text box.
        /// </summary>
        private RichTextBox textBox;

        /// <summary>
        /// Text.
        /// </summary>
        private string text;

        /// <summary>
        /// Font.
        /// </summary>
        private Font font;

        /// <summary>
        /// Brush for paint a text.
        /// </summary>
        private Brush brush;

        /// <summary>
        /// Color.
        /// </summary>
        private Color color;

        /// <summary>
        /// Indicates whether the text is transparent.
        /// </summary>
        private bool fontTransparent;
        #endregion



        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextAnnotation"/> class.
        /// </summary>
        public TextAnnotation()
        {
            // Starts as empty rather than null, so DrawContent can pass it to AddString before any
            // text is set.
            text = "";
            this.textBox = new RichTextBox();
            // This fixed 300x200 size is what AttachToControl uses to keep the box inside the host
            // control.
            this.textBox.Size = new Size(300, 200);
            // Must come before the ForeColor assignment below, because that setter casts this
            // brush to SolidBrush and recolors it.
            brush = new SolidBrush(Color.Black);
            ForeColor = Color.Black;
            // Runs after the text box exists, because the Font setter also assigns the font to the
            // box.
            Font = new Font(StringTable.Χ(), 10);
        }

        #endregion



        #region Properties


        /// <summary>
        /// Gets the text box.
        /// </summary>
        /// <value>RichTextBox.</value>
        public RichTextBox TextBox
        {
            get
            {
                return this.textBox;
            }
        }
        

        /// <summary>
        /// Gets or sets the  text of annotation.
        /// </summary>        
        public string Text
        {
            get { return text; }
            set
            {
                // Any text change, including the one made when editing ends, updates ModifiedTime.
                text = value;
                ModifiedTime = DateTime.Now;
            }
        }
        
        /// <summary>
        /// Gets or sets the font of the annotation.
        /// </summary>        
        public Font Font
        {
            get { return font; }
            set
            {
                font = value;
                // Keeps the editing box in the same font as the drawn text.
                textBox.Font = value;
                ModifiedTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of annotation.
        /// </summary>        
        public Color ForeColor
        {
            get { return color; }
            set
            {
                // The field, the editor and the drawing brush are kept in step; the cast needs
                // brush to be a SolidBrush, which the constructor and ReadXmlContent both create.
                color = value;
                textBox.ForeColor = value;
                ((SolidBrush)brush).Color = value;
            }
        }

        /// <summary>
        /// Gets or sets of transparency for font.
        /// </summary>      
        public bool FontTransparent
        {
            get
            {
                return fontTransparent;
            }
            set
            {
                // DrawContent reads this flag to choose between a thin outline and a solid fill.
                fontTransparent = value;
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Shows the text-editing field.
        /// </summary>
        /// <param name="control">Control that must to contain the editing field</param>
        internal override void AttachToControl(Control control)
        {
            // The box is refreshed from the stored values each time it is shown, so editing starts
            // from the current text, color and font.
            textBox.BackColor = BackColor;
            textBox.Text = text;
            // The screen cursor position is turned into the control's client coordinates.
            textBox.Location = control.PointToClient(Cursor.Position);
            textBox.Font = font;
            textBox.ForeColor = color;
            // if banner go beyond right bounds of control 
            if (textBox.Location.X + textBox.Width > control.Width)
                {
                    // Shifts the box left by its overflow. Example: control width 500, X 350, box
                    // width 300 gives an overflow of 150, so X becomes 200. If the control is
                    // narrower than the box, X becomes negative.
                    textBox.Location = new Point(textBox.Location.X - 
                        (textBox.Location.X + textBox.Width - control.Width), textBox.Location.Y);
                }
            // if banner goes beyond the lower bounds of control
            if (textBox.Location.Y + textBox.Height > control.Height)
            {
                // Same correction vertically. Example: control height 400, Y 300, box height 200
                // gives an overflow of 100, so Y becomes 200.
                textBox.Location = new Point(textBox.Location.X,
                     textBox.Location.Y - (textBox.Location.Y + textBox.Height - control.Height));
            }
            // Add text box to control 
            control.Controls.Add(textBox);
        }

        /// <summary>
        /// Removes the text-editing field and keeps its text.
        /// </summary>
        /// <param name="e">Event data.</param>
        internal override void RaiseSelectedChanged(EventArgs e)
        {
            // The base handling runs first; the editor is only collected afterwards.
            base.RaiseSelectedChanged(e);
            
            // A parent is only present while the box is attached by AttachToControl, so this runs
            // only once per edit session.
            if (this.textBox.Parent != null)
            {
                // Goes through the Text property so ModifiedTime is updated.
                this.Text = this.textBox.Text;
                // Clearing the parent removes the box from the control it was added to.
                this.textBox.Parent = null;
            }
        }

        /// <summary>
        /// When overridden in a derived class, paints the content of the annotation.
        /// </summary>
        /// <param name="g">The Graphics object that paints annotation content.</param>
        /// <param name="contentBitmap">Image buffer where annotation content will be rendered.</param>
        protected override void DrawContent(Graphics g, Bitmap contentBitmap)
        {
            // Draw the background of the text-editing field
            g.FillRectangle(new SolidBrush(BackColor), 0, 0, Size.Width, Size.Height);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Draw text with properties font annotation
            GraphicsPath path = new GraphicsPath();
            // The text is inset by BorderWidth + 4 on every side. Example: a 200x100 annotation
            // with BorderWidth 2 gives the rectangle (6, 6, 188, 88).
            RectangleF textRect = new RectangleF(4 + BorderWidth, 4 + BorderWidth,
                Size.Width - 2 * (BorderWidth + 4), Size.Height - 2 * (BorderWidth + 4));
            // Passing a layout rectangle makes the path wrap the text inside textRect.
            path.AddString(text, font.FontFamily, (int)font.Style, font.Size, textRect, StringFormat.GenericDefault);

            // Only shrinking is applied; at scales of 1 or more the path stays at annotation size.
            // The scale works around the origin, so a scale of 0.5 also halves the inset.
            if (viewScale < 1)
            {
                transform.Reset();
                transform.Scale(viewScale, viewScale);
                path.Transform(transform);
            }
            // A transparent font is drawn as a 0.1-wide outline of the glyphs, otherwise the
            // glyphs are filled.
            if (fontTransparent)
                g.DrawPath(new Pen(brush, 0.1f), path);
            else
                g.FillPath(brush, path);
            path.Dispose();

            // Antialiasing is switched off again before the border is drawn.
            g.SmoothingMode = SmoothingMode.None;
            
            // Check on a border of annotation
            if (this.Border == true)
                DrawBorder(g, contentBitmap);
        }
        
        #region XML serialization

        /// <summary>
        /// Override method for reading of annotation data from XML document.
        /// </summary>
        /// <param name="reader">XMLReader that read template of annotation.</param>
        protected override void ReadXmlContent(XmlReader reader)
        {
            // The reader is positioned on one element, and its name selects which property is
            // read.
            string name = reader.Name;
            // The font element holds child elements; the loop reads them until it meets the font's
            // own end element.
            if (name == StringTable.ReadText11())
            {
                // Starts from the current font, so any child element that is missing keeps its
                // current value.
                string fontName = Font.Name;
                float fontSize = Font.Size;
                FontStyle fontStyle = Font.Style;
                // These flags are OR'ed into the current style, so a false value cannot remove a
                // style the current font already has.
                bool isBold = false;
                bool isItalic = false;
                bool isStrikeout = false;
                bool isUnderline = false;
                while (reader.Read())
                {
                    // End tags of child elements are skipped; only the font's end tag stops the
                    // loop.
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == StringTable.ReadText11())
                            break;
                        continue;
                    }
                    string elementName = reader.Name;
                    if (elementName == StringTable.ReadText16())
                    {
                        // Read moves from the child start tag to its text or CDATA node, whose
                        // Value holds the data.
                        if (reader.Read())
                            try
                            {
                                fontName = reader.Value;
                            }
                            catch
                            {
                            }
                    }
                    else if (elementName == StringTable.ReadText17())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                // The invariant culture matches the one used when the size is
                                // written, so a decimal point reads back the same in every locale.
                                fontSize = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (elementName == StringTable.ReadText18())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                // bool.Parse accepts the True/False text that bool.ToString
                                // writes; any parse failure is swallowed and leaves the flag
                                // unchanged.
                                isBold = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (elementName == StringTable.ReadText19())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isItalic = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (elementName == StringTable.ReadText20())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isStrikeout = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (elementName == StringTable.ReadText21())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isUnderline = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (isBold)
                    fontStyle |= FontStyle.Bold;
                if (isItalic)
                    fontStyle |= FontStyle.Italic;
                if (isStrikeout)
                    fontStyle |= FontStyle.Strikeout;
                if (isUnderline)
                    fontStyle |= FontStyle.Underline;
                // Goes through the Font setter, so the editing box and ModifiedTime are updated as
                // well.
                this.Font = new Font(fontName, fontSize, fontStyle);
            }
            else if (name == StringTable.ReadText9())
            {
                if (reader.Read())
                {
                    try
                    {
                        // Parses the ARGB integer written by WriteXmlContent. The text box color
                        // is not set here; AttachToControl copies it in later.
                        color = Color.FromArgb(int.Parse(reader.Value, CultureInfo.InvariantCulture));
                        brush = new SolidBrush(color);
                    }
                    catch
                    {
                    }
                }
            }
            else if (name == StringTable.Υ())
            {
                if (reader.Read())
                {
                    try
                    {
                        // Set through the field, so reading text from XML does not change
                        // ModifiedTime.
                        text = reader.Value;
                    }
                    catch
                    {
                    }
                }
            }
            else if (name == StringTable.Φ())
            {
                if (reader.Read())
                {
                    try
                    {
                        fontTransparent = bool.Parse(reader.Value);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Any element not handled here is passed on to the base class.
                base.ReadXmlContent(reader);
            }
        }

        /// <summary>
        /// Override method for writing annotation data into XML document.
        /// </summary>
        /// <param name="writer">Writes elements and attributes of annotation.</param>
        protected override void WriteXmlContent(XmlWriter writer)
        {

            // Write font color to XML
            writer.WriteStartElement(StringTable.ReadText9());
            // Each element carries an attribute naming the CLR type of its value.
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(int).ToString());
            writer.WriteString(ForeColor.ToArgb().ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            // Write text of annotation to XML
            writer.WriteStartElement(StringTable.Υ());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(string).ToString());
            // CDATA keeps markup characters in the text from being read as XML.
            writer.WriteCData(Text);
            writer.WriteEndElement();
            // Write properties of font to XML
            writer.WriteStartElement(StringTable.ReadText11());
            // The font is written as a parent element with one child per property, matching the
            // read loop in ReadXmlContent.
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(System.Drawing.Font).ToString());
            writer.WriteStartElement(StringTable.ReadText16());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(string).ToString());
            writer.WriteCData(Font.Name);
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.ReadText17());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(float).ToString());
            writer.WriteString(Font.Size.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.ReadText18());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
            // Each style flag is written as a separate boolean, which ReadXmlContent ORs back into
            // a FontStyle.
            writer.WriteString(Font.Bold.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.ReadText19());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
            writer.WriteString(Font.Italic.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.ReadText20());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
            writer.WriteString(Font.Strikeout.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement(StringTable.ReadText21());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
            writer.WriteString(Font.Underline.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            // Closes the font parent element.
            writer.WriteEndElement();

            // Write FontTransparency to XML
            writer.WriteStartElement(StringTable.Φ());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
            writer.WriteString(fontTransparent.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        #endregion

        #endregion
    }
}
