// Messages and constants of the library. The hidden members (Greek letters, ani) return a stable key
// of their own, their name; the others are written from what their names say.
namespace Localization
{
	/// <summary>
	/// Every member returns a constant literal, so repeated calls give equal strings and nothing
	/// here can fail or return null.
	/// </summary>
	internal static class ResourceStrings
	{
		/// <summary>
		/// JpegEncoder2 passes Α and ani as the paramName of ArgumentNullException, so their text
		/// appears as the parameter name.
		/// </summary>
		internal static string Α() { return "Α"; }
		internal static string ani() { return "ani"; }

		internal static string ArgumentName() { return "value"; }
		internal static string ArgumentOutOfRangeMessage() { return "Argument is out of range."; }
		internal static string DefaultErrorMessage() { return "TIFF file error."; }
		internal static string DecodingFailedMessage() { return "Decoding failed."; }
		internal static string EncodingFailedMessage() { return "Encoding failed."; }
		internal static string ImageIsNullMessage() { return "Image is null."; }
		internal static string InvalidByteOrderMessage() { return "Invalid byte order."; }
		internal static string InvalidOffsetMessage() { return "Invalid offset."; }
		internal static string InvalidPageDataMessage() { return "Invalid page data."; }
		internal static string InvalidSizeMessage() { return "Invalid size."; }
		internal static string InvalidStripDataMessage() { return "Invalid strip data."; }
		internal static string InvalidTagDataMessage() { return "Invalid tag data."; }
		internal static string PageNotAvailableMessage() { return "Page is not available."; }
		internal static string ReadFailedMessage() { return "Read failed."; }
		internal static string SeekFailedMessage() { return "Seek failed."; }
		internal static string StreamIsNullMessage() { return "Stream is null."; }
		internal static string UnknownCompressionMessage() { return "Unknown compression."; }
		internal static string UnknownErrorMessage() { return "Unknown error."; }
		internal static string UnsupportedBitDepthMessage() { return "Unsupported bit depth."; }
		internal static string UnsupportedColorModelMessage() { return "Unsupported color model."; }
		internal static string UnsupportedFormatMessage() { return "Unsupported format."; }
		internal static string UnsupportedPixelFormatMessage() { return "Unsupported pixel format."; }
		internal static string WriteFailedMessage() { return "Write failed."; }
		/// <summary>
		/// The registered MIME type for TIFF.
		/// </summary>
		internal static string TiffMimeType() { return "image/tiff"; }
		internal static string RationalSeparator() { return "/"; }
	}
}
