using Vintasoft.Imaging;

namespace Vintasoft.Annotation
{
	/// <summary>
	/// The image viewer of the annotation layer; the licence provider keeps its saved key under
	/// this type.
	/// </summary>
	public class AnnotationViewer : ImageViewer
	{
	}
}
