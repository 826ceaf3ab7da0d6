using System.Drawing;
using System.Drawing.Imaging;

namespace App.Rendering
{
    internal sealed partial class FrameCacheModule
    {
        /// <summary>
        /// The dimension a GIF's frames are kept under: Time, except under libgdiplus, which keeps the
        /// frames of a GIF without a loop count under Page.
        /// </summary>
        private static FrameDimension GifFrames(Image image)
        {
            return new FrameDimension(image.FrameDimensionsList[0]);
        }
    }
}
