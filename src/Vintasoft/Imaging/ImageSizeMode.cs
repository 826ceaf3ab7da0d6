namespace Vintasoft.Imaging
{
	/// <summary>
	/// Specifies how an image is positioned within <see cref="ImageViewer"/>.
	/// </summary>
	public enum ImageSizeMode
	{
		/// <summary>The image is shown at its size in inches on the screen.</summary>
		Normal,
		/// <summary>The image is fitted to the width of the viewer.</summary>
		FitToWidth,
		/// <summary>The image is fitted to the height of the viewer.</summary>
		FitToHeight,
		/// <summary>The whole image is fitted into the viewer, keeping its aspect ratio.</summary>
		BestFit,
		/// <summary>The image is shown at <see cref="ImageViewer.ImageScale"/> percent.</summary>
		Scale,
		/// <summary>One pixel of the image is one pixel of the screen.</summary>
		PixelToPixel
	}
}
