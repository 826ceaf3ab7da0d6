using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Vintasoft.Imaging.Decoders;

namespace Vintasoft.Imaging
{
    /// <summary>
    /// Represents a collection of <see cref="VintasoftImage"/> objects.
    /// </summary>
    public sealed class ImageCollection : IDisposable
    {
        ArrayList images = new ArrayList();

        /// <summary>
        /// Occurs when an image is added or removed; the element is a <see cref="VintasoftImage"/>,
        /// a <see cref="VintasoftImage"/> array (the frames of one file), or <b>null</b> when all are removed.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanged;

        /// <summary>
        /// Gets the number of images.
        /// </summary>
        public int Count
        {
            get { return images.Count; }
        }

        /// <summary>
        /// Gets the image at the specified index.
        /// </summary>
        public VintasoftImage this[int index]
        {
            get { return (VintasoftImage)images[index]; }
        }

        /// <summary>
        /// Adds a copy of an image to the end of the collection.
        /// </summary>
        public void Add(Image image)
        {
            Insert(images.Count, image);
        }

        /// <summary>
        /// Adds every frame or page of an image file to the end of the collection.
        /// </summary>
        public void Add(string filename)
        {
            DecoderBase decoder = AvailableDecoders.FindDecoder(filename);
            if (decoder == null)
                throw new ArgumentException(Localization.ResourceStrings.UnsupportedFormatMessage(), "filename");
            VintasoftImage[] frames = new VintasoftImage[decoder.FrameCount];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = new VintasoftImage(decoder, i);
            images.AddRange(frames);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, frames));
        }

        /// <summary>
        /// Inserts a copy of an image at the specified index.
        /// </summary>
        public void Insert(int index, Image image)
        {
            if (index < 0 || index > images.Count)
                throw new ArgumentOutOfRangeException("index");
            VintasoftImage vsImage = new VintasoftImage(image);
            images.Insert(index, vsImage);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, vsImage));
        }

        /// <summary>
        /// Removes and disposes the image at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            VintasoftImage vsImage = this[index];
            images.RemoveAt(index);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, vsImage));
            vsImage.Dispose();
        }

        /// <summary>
        /// Removes and disposes all images.
        /// </summary>
        public void Clear()
        {
            ArrayList old = images;
            images = new ArrayList();
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, null));
            foreach (VintasoftImage vsImage in old)
                vsImage.Dispose();
        }

        /// <summary>
        /// Releases all images.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
    }
}
