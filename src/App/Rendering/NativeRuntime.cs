using System.Drawing;

namespace App.Rendering
{
    /// <summary>The native libraries under the image layer: GDI+ (libgdiplus under Mono) and FreeImage.</summary>
    internal static class NativeRuntime
    {
        public static void Initialize()
        {
            // Starts GDI+, so that flat-API calls made before any managed image work.
            using (new Bitmap(1, 1))
            {
            }
            FreeImageApi.IsAvailable();
        }
    }
}
