namespace Vintasoft.Imaging
{
	/// <summary>
	/// State of an image viewer; the viewers hold it in <see cref="ImageViewerBase"/> and name no value of it.
	/// </summary>
	public enum ViewerState
	{
	}
}
