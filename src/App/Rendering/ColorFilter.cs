using System.Collections.Generic;
using TorreZo;

namespace App.Rendering
{
    /// <summary>One metadata (EXIF/TIFF) item of an image: its tag id, GDI+ property type and raw value.</summary>
    internal sealed class ColorFilter
    {
        /// <summary>
        /// Length is stored as given; nothing here ties it to Value.Length.
        /// </summary>
        public int TagId;
        public TagType TagType;
        public int Length;
        public byte[] Value;

        // The names of the common TIFF and EXIF tags, after the EXIF 2.3 standard.
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            { 0x00FE, "NewSubfileType" }, { 0x0100, "ImageWidth" }, { 0x0101, "ImageLength" }, { 0x0102, "BitsPerSample" },
            { 0x0103, "Compression" }, { 0x0106, "PhotometricInterpretation" }, { 0x010E, "ImageDescription" }, { 0x010F, "Make" },
            { 0x0110, "Model" }, { 0x0111, "StripOffsets" }, { 0x0112, "Orientation" }, { 0x0115, "SamplesPerPixel" },
            { 0x0116, "RowsPerStrip" }, { 0x0117, "StripByteCounts" }, { 0x011A, "XResolution" }, { 0x011B, "YResolution" },
            { 0x011C, "PlanarConfiguration" }, { 0x0128, "ResolutionUnit" }, { 0x0131, "Software" }, { 0x0132, "DateTime" },
            { 0x013B, "Artist" }, { 0x0140, "ColorMap" }, { 0x0201, "JPEGInterchangeFormat" }, { 0x0202, "JPEGInterchangeFormatLength" },
            { 0x0213, "YCbCrPositioning" }, { 0x5100, "FrameDelay" }, { 0x5101, "LoopCount" }, { 0x5090, "LuminanceTable" },
            { 0x5091, "ChrominanceTable" }, { 0x8298, "Copyright" }, { 0x829A, "ExposureTime" }, { 0x829D, "FNumber" },
            { 0x83BB, "IPTC" }, { 0x8769, "ExifIFDPointer" }, { 0x8773, "ICCProfile" }, { 0x8822, "ExposureProgram" },
            { 0x8825, "GPSInfoIFDPointer" }, { 0x8827, "ISOSpeedRatings" }, { 0x9000, "ExifVersion" }, { 0x9003, "DateTimeOriginal" },
            { 0x9004, "DateTimeDigitized" }, { 0x9101, "ComponentsConfiguration" }, { 0x9201, "ShutterSpeedValue" }, { 0x9202, "ApertureValue" },
            { 0x9204, "ExposureBiasValue" }, { 0x9205, "MaxApertureValue" }, { 0x9207, "MeteringMode" }, { 0x9208, "LightSource" },
            { 0x9209, "Flash" }, { 0x920A, "FocalLength" }, { 0x927C, "MakerNote" }, { 0x9286, "UserComment" },
            { 0xA000, "FlashpixVersion" }, { 0xA001, "ColorSpace" }, { 0xA002, "PixelXDimension" }, { 0xA003, "PixelYDimension" },
            { 0xA005, "InteroperabilityIFDPointer" }, { 0xA217, "SensingMethod" }, { 0xA300, "FileSource" }, { 0xA301, "SceneType" },
            { 0xA401, "CustomRendered" }, { 0xA402, "ExposureMode" }, { 0xA403, "WhiteBalance" }, { 0xA406, "SceneCaptureType" },
        };

        /// <summary>
        /// The caller always gets its own array, never null, so changing it never changes Value.
        /// </summary>
        public void GetData(ref byte[] data)
        {
            // A null Value gives an empty array; the copy has Value's own size, whatever Length
            // says.
            data = Value == null ? new byte[0] : (byte[])Value.Clone();
        }

        /// <summary>The tag's name, or its number in hexadecimal when the name is not known.</summary>
        public string ToDisplayString()
        {
            // For example, 0x0112 gives "Orientation" and an unknown 0x1234 gives "0x1234"; X4
            // pads to at least four digits.
            return names.TryGetValue(TagId, out string name) ? name : "0x" + TagId.ToString("X4");
        }
    }
}
