namespace Vintasoft.Imaging.Print
{
	/// <summary>
	/// Specifies how <see cref="ImagePrintDocument"/> places an image on the page.
	/// </summary>
	public enum PrintScaleMode
	{
		/// <summary>Printed at its size in inches, over as many pages as it needs.</summary>
		None,
		/// <summary>Fitted into the margins, keeping its aspect ratio.</summary>
		BestFit,
		/// <summary>Stretched over the margins.</summary>
		Stretch,
		/// <summary>Printed at its size and cut at the margins.</summary>
		CropToPageSize,
		/// <summary>Several images a page, in <see cref="ImagePrintDocument.Rows"/> by <see cref="ImagePrintDocument.Columns"/> cells.</summary>
		Mosaic
	}

	/// <summary>
	/// Represents the method that handles the <see cref="ImagePrintDocument.PrintImage"/> event.
	/// </summary>
	public delegate void PrintImageEventDelegate(object sender, PrintImageEventArgs e);
}
