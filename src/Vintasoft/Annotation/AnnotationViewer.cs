namespace Vintasoft.Annotation
{
    // Placeholder, only for the licence provider's typeof(AnnotationViewer) while the viewer of
    // issue 6 part 3 is written on its own branch; that branch's AnnotationViewer.cs replaces this file.
    public class AnnotationViewer
    {
    }
}
