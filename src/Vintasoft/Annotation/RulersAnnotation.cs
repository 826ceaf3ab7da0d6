/*
 * Measures a polyline as the sum of its segment lengths and draws that total as a text label
 * beside the last vertex. RaiseGeometryChanged rebuilds the cached total before passing on to the
 * base class, and every property setter calls it, so Length follows the settings. Each segment is
 * converted into the chosen unit and multiplied by the calibration factor before it is added.
 * WriteXmlContent and ReadXmlContent use the same element layout as the single ruler: calibration,
 * format string, color, a font container and the unit.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;
using System.Drawing.Drawing2D;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Represents a multitude measuring instrument.
    /// </summary>
    public sealed class RulersAnnotation : LinesAnnotation, IRuler
    {
        #region Fields

        /// <summary>
        /// Running total over all segments in the current unit, calibration included. Only
        /// RaiseGeometryChanged writes it, and Render draws it as stored.
        /// </summary>
        float length;
        /// <summary>
        /// Label font; the Font setter stores the caller's instance as given.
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
        /// Multiplier applied to each segment after unit conversion.
        /// </summary>
        float calibration;

        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RulersAnnotation"/> class.
        /// </summary>
        public RulersAnnotation()
        {
            // The default label font is 12 points in the family named by the string table.
            font = new Font(StringTable.ReadText23(), 12);
            foreColor = Color.Black;
            unitsOfMeasure = UnitsOfMeasure.Pixels;
            formatString = StringTable.ReadText24();
            // Calibration starts at 1, so a new ruler reports the converted total unscaled.
            calibration = 1;
        }


        #endregion



        #region Properties

        /// <summary>
        /// Gets the length of the line annotation.
        /// </summary>
        public float Length
        {
            // Nothing recomputes the total here or in Render, so it reflects the vertices as of
            // the last RaiseGeometryChanged.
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
                // Every setter goes through RaiseGeometryChanged, which rebuilds the total before
                // the base class is notified.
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
        public UnitsOfMeasure UnitsOfMeasure
        {
            get
            {
                return unitsOfMeasure;
            }
            set
            {
                unitsOfMeasure = value;
                // Changing the unit changes every segment's converted value, so the total must be
                // rebuilt before Length is read again.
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
                formatString = value;
                // The string is stored as given and is only interpreted when Render formats the
                // total.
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
                calibration = value;
                // Calibration multiplies each segment, which gives the same total as scaling the
                // sum: segments of 3 and 4 with a calibration of 2 give 6 + 8 = 14.
                RaiseGeometryChanged(EventArgs.Empty);
            }
        }


        #endregion



        #region Methods

        // Recalcs ruler annotation length and raise parameter-changed event.
        internal override void RaiseGeometryChanged(EventArgs e)
        {
            // The local holds one segment while the field is zeroed and rebuilt from scratch on
            // each call, so repeated calls never accumulate. With fewer than two vertices the loop
            // body never runs and the total is 0.
            float length = 0;
            this.length = 0;

            for (int i = 1; i < Vertices.Count; i++)
            {
                // Each segment is converted and calibrated on its own, then added. For segments of
                // 96 px and 192 px, in inches at 96 pixels per inch, this gives 1 + 2 = 3.
                length = AnnotationBase.Distance(Vertices[i - 1], Vertices[i]);
                // Pixels matches no case and keeps the plain distance taken above, and so does any
                // other unit value.
                switch (UnitsOfMeasure)
                {
                    case UnitsOfMeasure.Inches:
                        length = DistanceInInches(Vertices[i - 1], Vertices[i]);
                        break;

                    case UnitsOfMeasure.Centimeters:
                        length = DistanceInInches(Vertices[i - 1], Vertices[i]) * 2.54f;
                        break;

                    case UnitsOfMeasure.Millimeters:
                        length = DistanceInInches(Vertices[i - 1], Vertices[i]) * 2.54f * 10;
                        break;
                }

                // Calibration is applied per segment before the segment is added.
                this.length = this.length + length * calibration;
            }

            // The total is ready before the base call, so anything the base class does that reads
            // Length sees the new value.
            base.RaiseGeometryChanged(e);
        }

        internal override void Render(Graphics graphics, float scale)
        {
            base.Render(graphics, scale);
            // The base class renders first, and the label is skipped when Visible is false.
            if (!Visible)
                return;
            // The label anchors at the last vertex. The total is not recomputed here, so the label
            // shows the value from the last RaiseGeometryChanged.
            PointF point = Vertices[Vertices.Count - 1];
            TransformToWorld(ref point, viewScale);

            using (GraphicsPath labelPath = new GraphicsPath())
            {
                // The invariant culture keeps '.' as the decimal separator in any locale, and the
                // path is built at the origin for the transform to place.
                labelPath.AddString(this.length.ToString(formatString, CultureInfo.InvariantCulture),
                                            font.FontFamily, (int)font.Style, font.Size,
                                            Point.Empty, StringFormat.GenericDefault);

                // transform is shared and is reset first, so an earlier transform is not compounded.
                transform.Reset();
                transform.Translate(point.X, point.Y);
                // The scale acts on the path points before the translation, so at viewScale 2 a
                // path point at (10, 0) lands at (point.X + 20, point.Y).
                transform.Scale(viewScale, viewScale);
                labelPath.Transform(transform);

                using (Brush fontBrush = new SolidBrush(foreColor))
                {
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
            // Base properties are written first, then each ruler value is formatted with the
            // invariant culture so that ReadXmlContent can parse it back.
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
            // Color is stored as a signed ARGB integer, which ReadXmlContent turns back with
            // Color.FromArgb.
            writer.WriteString(ForeColor.ToArgb().ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();

            // Font
            writer.WriteStartElement(StringTable.ReadText11());
            // The font container holds six children: the name, the size and four style flags.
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

            // This closes the font container, whose end tag stops the font loop in ReadXmlContent.
            writer.WriteEndElement();

            // unitsOfMeasure
            writer.WriteStartElement(StringTable.ReadText10());
            // The array order must match the enum numbering of Pixels, Inches, Centimeters and
            // Millimeters as 0 to 3 for the unit to read back as written.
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
            // isChanged decides whether the total is rebuilt once at the end; only the
            // annotation's own element and the unit element set it.
            bool isChanged = false;

            // if current element is the recipient of properties of this annotation
            if (reader.Name == StringTable.ReadText6())
                isChanged = true;

            base.ReadXmlContent(reader);

            // The name is taken after the base call, so the branches test whichever node the
            // reader is on once the base class has handled it.
            string elementName = reader.Name;

            // load calibration constant of RulersAnnotation
            if (elementName == StringTable.ReadText7())
            {
                // Read moves onto the text node, and text that fails to parse keeps the previous
                // calibration. This branch does not set isChanged, so the stored total is only
                // rebuilt if a later step raises a geometry change.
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
            // load formatString of RulersAnnotation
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
            // load ForeColor of RulersAnnotation
            else if (elementName == StringTable.ReadText9())
            {
                if (reader.Read())
                {
                    try
                    {
                        // This parses the signed ARGB integer written by WriteXmlContent; bad text
                        // leaves the color unchanged.
                        foreColor = Color.FromArgb(int.Parse(reader.Value, CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                    }
                }
            }
            // load unitsOfMeasure of RulersAnnotation
            else if (elementName == StringTable.ReadText10())
            {
                if (reader.Read())
                {
                    try
                    {
                        string uomValue = reader.Value;
                        // A string that matches none of the four leaves the unit unchanged, but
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
                // The font starts from the current name, size and style, so children absent from
                // the XML keep their current values.
                string fontName = Font.Name;
                float fontSize = Font.Size;
                FontStyle fontStyle = Font.Style;
                // The flags are only ORed into the current style, so a false flag never clears a
                // style the current font already has.
                bool isFontBold = false;
                bool isFontItalic = false;
                bool isFontStrikeouted = false;
                bool isFontUnderlined = false;

                // This reads up to the font container's end tag, skipping the children's end tags
                // and ignoring unknown children.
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

                // Assigning through the property raises a geometry change, so the total is rebuilt
                // here even when isChanged stays false.
                Font = new Font(fontName, fontSize, fontStyle);
            }

            // recalc length of the line annotation
            if (isChanged)
                RaiseGeometryChanged(EventArgs.Empty);
        }
        #endregion

        #endregion
    }
}
