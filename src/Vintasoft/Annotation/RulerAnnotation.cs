/*
 * Measures the straight distance between the first two vertices and draws that length as a text
 * label beside the second vertex. The length is kept in a field and recomputed by RecalcLength in
 * two places: when RaiseGeometryChanged runs, which every property setter triggers, and at the
 * start of each visible Render. RecalcLength converts the vertex distance into the chosen unit and
 * then multiplies it by the calibration factor. WriteXmlContent stores calibration, format string,
 * color, font and unit as child elements with a type attribute. ReadXmlContent restores whichever
 * of these elements the reader is on and raises a geometry change when the annotation's own
 * element or the unit element is read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using System.Drawing.Drawing2D;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Represents a single measuring instrument, which is used in graphical interface layers.
    /// </summary>
    public sealed class RulerAnnotation : LineAnnotation, IRuler
    {
        #region Fields

        /// <summary>
        /// Cached measurement in the current unit, calibration already applied. Only RecalcLength
        /// writes it, and Length returns it without recomputing.
        /// </summary>
        float length;
        /// <summary>
        /// Dispose disposes whatever instance is held here, including one handed to the Font
        /// setter, so this annotation owns it.
        /// </summary>
        Font font;
        Color foreColor;
        UnitsOfMeasure unitsOfMeasure;
        /// <summary>
        /// Numeric format passed to float.ToString with the invariant culture when the label is
        /// drawn.
        /// </summary>
        string formatString;
        /// <summary>
        /// Multiplier applied after unit conversion. For example, 1 leaves the value unchanged and
        /// 0.5 turns 200 pixels into 100.
        /// </summary>
        float calibration;

        #endregion



        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RulerAnnotation"/> class.
        /// </summary>
        public RulerAnnotation()
        {
            // The default label font is 12 points in the family named by the string table, and
            // Dispose releases it.
            font = new Font(StringTable.ReadText23(), 12);
            foreColor = Color.Black;
            unitsOfMeasure = UnitsOfMeasure.Pixels;
            formatString = StringTable.ReadText24();
            // Calibration starts at 1, so a new ruler reports the converted distance unscaled.
            calibration = 1;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets the length of the line annotation.
        /// </summary>
        public float Length
        {
            // The value reflects the vertices as of the last RecalcLength call, made from
            // RaiseGeometryChanged or Render.
            get
            {
                return length;
            }
        }

        /// <summary>
        /// Gets or sets the font of length of the line.
        /// </summary>
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
                // RecalcLength runs inside RaiseGeometryChanged, so raising it after each setter
                // keeps Length in step with the new settings.
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the color of the font of length of the line.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the unit of length of line annotation measure.
        /// </summary>
        [DefaultValue(UnitsOfMeasure.Pixels)]
        public UnitsOfMeasure UnitsOfMeasure
        {
            get
            {
                return unitsOfMeasure;
            }
            set
            {
                unitsOfMeasure = value;
                // Changing the unit changes the number Length reports, so the recalculation
                // triggered here must run before Length is read again.
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the format string.
        /// </summary>
        public string FormatString
        {
            get
            {
                return formatString;
            }
            set
            {
                // The string is stored as given and is only interpreted by float.ToString when
                // Render builds the label.
                formatString = value;
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }


        /// <summary>
        /// Gets or sets the calibration constant.
        /// </summary>
        public float Calibration
        {
            get
            {
                return calibration;
            }
            set
            {
                // Any value, zero or negative included, is stored as given and goes straight into
                // the product in RecalcLength. A calibration of 0 makes every measurement 0.
                calibration = value;
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }

        #endregion



        #region Methods

        // Raises parameter-changed event
        internal override void RaiseGeometryChanged(EventArgs e)
        {
            // The base call runs before RecalcLength, so anything it does that reads Length still
            // sees the previous value.
            base.RaiseGeometryChanged(e);
            RecalcLength();
        }

        // Recalcs ruler annotation length.
        void RecalcLength()
        {
            // This needs at least two vertices, and only the first two are measured. The plain
            // distance is used only by the Pixels and default branch.
            float length = AnnotationBase.Distance(Vertices[0], Vertices[1]);
            switch (UnitsOfMeasure)
            {
                case UnitsOfMeasure.Inches:
                    // _gridSize is used as pixels per inch, each direction at its own. For example,
                    // 192 px across at 96 gives 2 inches.
                    this.length = DistanceInInches(Vertices[0], Vertices[1]);
                    break;

                case UnitsOfMeasure.Centimeters:
                    // At 2.54 cm per inch, 192 px across at 96 gives 5.08 cm.
                    this.length = DistanceInInches(Vertices[0], Vertices[1]) * 2.54f;
                    break;

                case UnitsOfMeasure.Millimeters:
                    // 192 px across at 96 gives 50.8 mm.
                    this.length = DistanceInInches(Vertices[0], Vertices[1]) * 2.54f * 10;
                    break;

                // Any unit value not listed above falls through to the raw pixel distance.
                case UnitsOfMeasure.Pixels:
                default:
                    this.length = length;
                    break;
            }

            // Calibration is applied after conversion, so 5.08 cm with a calibration of 2 gives
            // 10.16.
            this.length = this.length * calibration;
        }

        internal override void Render(Graphics graphics, float scale)
        {
            // The base class renders first, and the label is skipped when Visible is false.
            base.Render(graphics, scale);
            if (!Visible)
                return;
            // Length is recomputed before every label draw, so the text matches the current
            // vertices whether or not RaiseGeometryChanged ran after they last changed.
            RecalcLength();
            // The label anchors at the second vertex, which TransformToWorld maps using viewScale.
            PointF point = Vertices[1];
            TransformToWorld(ref point, viewScale);

            using (GraphicsPath labelPath = new GraphicsPath())
            {
                // The invariant culture keeps '.' as the decimal separator in any locale. The path
                // is built at the origin, so the transform alone places it.
                labelPath.AddString(length.ToString(formatString, CultureInfo.InvariantCulture),
                                        font.FontFamily, (int)font.Style, font.Size,
                                        Point.Empty, StringFormat.GenericDefault);

                // transform is shared and is reset first, so an earlier transform is not compounded.
                // The text is placed at the second vertex and scaled by _transform.
                transform.Reset();
                transform.Translate(point.X, point.Y);
                // With the default prepend order, the scale acts on the path points before the
                // translation. The text therefore grows with viewScale while its origin stays on
                // the vertex; at viewScale 2, a path point at (10, 0) lands at (point.X + 20,
                // point.Y).
                transform.Scale(viewScale, viewScale);
                labelPath.Transform(transform);

                using (Brush fontBrush = new SolidBrush(foreColor))
                {
                    // The brush and the path are released by their using blocks after each draw.
                    graphics.FillPath(fontBrush, labelPath);
                }
            }
        }



        #region XML

        /// <summary>
        /// Writes properties of annotation in specified XML-writer.
        /// </summary>
        protected override void WriteXmlContent(XmlWriter writer)
        {
            // Base properties are written first. Each value below is formatted with the invariant
            // culture so that ReadXmlContent parses it the same way in any locale.
            base.WriteXmlContent(writer);

            // calibration
            writer.WriteStartElement(StringTable.ReadText7());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(float).ToString());
            writer.WriteString(Calibration.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // formatString
            writer.WriteStartElement(StringTable.ReadText8());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(string).ToString());
            writer.WriteString(FormatString);
            writer.WriteEndElement();

            // foreColor
            writer.WriteStartElement(StringTable.ReadText9());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(int).ToString());
            // Color is stored as a signed 32-bit ARGB integer, which ReadXmlContent turns back
            // with Color.FromArgb.
            writer.WriteString(ForeColor.ToArgb().ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // Font
            writer.WriteStartElement(StringTable.ReadText11());
            // The font is a container element with six children: the name, the size and four style
            // flags written as bool text.
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(Font).ToString());

            writer.WriteStartElement(StringTable.ReadText16());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(string).ToString());
            // CDATA keeps a font name that contains markup characters intact.
            writer.WriteCData(Font.Name);
            writer.WriteEndElement();

            writer.WriteStartElement(StringTable.ReadText17());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(float).ToString());
            writer.WriteString(Font.Size.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            writer.WriteStartElement(StringTable.ReadText18());
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(bool).ToString());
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

            // This closes the font container; the font loop in ReadXmlContent stops at this end
            // tag.
            writer.WriteEndElement();

            // unitsOfMeasure
            writer.WriteStartElement(StringTable.ReadText10());
            // This round-trips only if the enum numbers Pixels, Inches, Centimeters and
            // Millimeters as 0 to 3, matching the strings ReadXmlContent tests. Any other value
            // would index outside the four-element array.
            writer.WriteAttributeString(StringTable.ReadText22(), typeof(string).ToString());
            // The units are written as the table strings that ReadXmlContent compares with,
            // indexed by the enum's value.
            writer.WriteString(new string[] { StringTable.ReadText12(), StringTable.ReadText13(),
                StringTable.ReadText14(), StringTable.ReadText15() }[(int)unitsOfMeasure]);
            writer.WriteEndElement();
        }


        /// <summary>
        /// Reads properties of annotation from specified XML-reader.
        /// </summary>
        protected override void ReadXmlContent(XmlReader reader)
        {
            // isChanged decides whether one geometry change, and with it a length recalculation,
            // is raised at the end. Only the annotation's own element and the unit element set it.
            bool isChanged = false;

            // if current element is the recipient of properties of this annotation
            if (reader.Name == StringTable.ReadText6())
                isChanged = true;

            base.ReadXmlContent(reader);

            // The name is taken after the base call, so the branches below test whichever node the
            // reader is on once the base class has handled it.
            string elementName = reader.Name;

            // load calibration constant of RulerAnnotation
            if (elementName == StringTable.ReadText7())
            {
                // Read moves onto the element's text node. Text that fails to parse is dropped,
                // and the previous calibration stays.
                if (reader.Read())
                {
                    try
                    {
                        calibration = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }
            // load formatString of RulerAnnotation
            else if (elementName == StringTable.ReadText8())
            {
                if (reader.Read())
                {
                    try
                    {
                        formatString = reader.Value;
                    }
                    catch
                    {
                    }
                }
            }
            // load ForeColor of RulerAnnotation
            else if (elementName == StringTable.ReadText9())
            {
                if (reader.Read())
                {
                    try
                    {
                        // This parses the signed ARGB integer that WriteXmlContent stored; bad
                        // text leaves the color unchanged.
                        foreColor = Color.FromArgb(int.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                    }
                }
            }
            // load unitsOfMeasure of RulerAnnotation
            else if (elementName == StringTable.ReadText10())
            {
                if (reader.Read())
                {
                    try
                    {
                        string uomValue = reader.Value;
                        // A string that matches none of the four leaves the unit unchanged, yet
                        // isChanged is still set below.
                        if (uomValue == StringTable.ReadText12())
                            unitsOfMeasure = UnitsOfMeasure.Pixels;
                        else if (uomValue == StringTable.ReadText13())
                            unitsOfMeasure = UnitsOfMeasure.Inches;
                        else if (uomValue == StringTable.ReadText14())
                            unitsOfMeasure = UnitsOfMeasure.Centimeters;
                        else if (uomValue == StringTable.ReadText15())
                            unitsOfMeasure = UnitsOfMeasure.Millimeters;
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    isChanged = true;
                }
            }
            // load font of LineAnnotation
            else if (elementName == StringTable.ReadText11())
            {
                // The font starts from the current name, size and style, so children missing from
                // the XML keep their current values.
                string fontName = Font.Name;
                float fontSize = Font.Size;
                FontStyle fontStyle = Font.Style;
                // The flags only add styles to the current style with |=, so a false flag never
                // removes a style the current font has; a bold font read with Bold false stays
                // bold.
                bool isFontBold = false;
                bool isFontItalic = false;
                bool isFontStrikeouted = false;
                bool isFontUnderlined = false;

                // This reads node by node up to the font container's end tag. End tags of the
                // children are skipped, and unknown children are ignored.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == StringTable.ReadText11())
                            break;
                        continue;
                    }

                    string tagName = reader.Name;

                    // load font name
                    if (tagName == StringTable.ReadText16())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                fontName = reader.Value;
                            }
                            catch
                            {
                            }
                        }
                    }
                    // load font size
                    else if (tagName == StringTable.ReadText17())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                // The size is parsed with the invariant culture to match how it
                                // was written, and bad text keeps the current size.
                                fontSize = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // load a value that indicates whether font is bold
                    else if (tagName == StringTable.ReadText18())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                // bool.Parse accepts True or False in any letter case; other text
                                // is dropped and the flag stays false.
                                isFontBold = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // load a value that indicates whether font is italic
                    else if (tagName == StringTable.ReadText19())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isFontItalic = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // load a value that indicates whether font is strikeout
                    else if (tagName == StringTable.ReadText20())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isFontStrikeouted = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // load a value that indicates whether font is underlined
                    else if (tagName == StringTable.ReadText21())
                    {
                        if (reader.Read())
                        {
                            try
                            {
                                isFontUnderlined = bool.Parse(reader.Value);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (isFontBold)
                    fontStyle |= FontStyle.Bold;
                if (isFontItalic)
                    fontStyle |= FontStyle.Italic;
                if (isFontStrikeouted)
                    fontStyle |= FontStyle.Strikeout;
                if (isFontUnderlined)
                    fontStyle |= FontStyle.Underline;

                // Assigning through the property raises a geometry change, so the length is
                // recalculated here even when isChanged stays false.
                Font = new Font(fontName, fontSize, fontStyle);
            }

            // recalc length of the line annotation
            if (isChanged)
                RaiseGeometryChanged(EventArgs.Empty);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and – optionally – managed resources.
        /// </summary>
        /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The font is released only on an explicit dispose and only while isDisposed is false,
            // while base.Dispose runs in every case.
            if (!isDisposed && disposing)
            {
                font.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #endregion
    }
}
