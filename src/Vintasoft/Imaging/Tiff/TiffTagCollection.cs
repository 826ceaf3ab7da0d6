using System;
using System.Collections;

namespace Vintasoft.Imaging.Tiff
{
    /// <summary>
    /// Represents the tags of a TIFF page.
    /// </summary>
    public sealed class TiffTagCollection : CollectionBase
    {
        /// <summary>
        /// Gets the tag at the specified index.
        /// </summary>
        public TiffTag this[int index]
        {
            get { return (TiffTag)List[index]; }
        }

        internal void Add(TiffTag tag)
        {
            List.Add(tag);
        }

        /// <summary>
        /// Returns the tag with the specified identifier, or <b>null</b>.
        /// </summary>
        [CLSCompliant(false)]
        public TiffTag FindTag(TiffTagId id)
        {
            foreach (TiffTag tag in List)
            {
                if (tag.Id == (ushort)id)
                    return tag;
            }
            return null;
        }
    }
}
