using Vintasoft.Imaging;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Drawing.Drawing2D;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// The controller for annotations in images.
    /// </summary>
    [LicenseProvider(typeof(VintasoftLicenseProvider))]  
    public sealed partial class AnnotationController : IDisposable
    {

        #region Fields

        /// <summary>
        /// Collection of images.
        /// </summary>
        private ImageCollection images;
        
        /// <summary>
        /// Hash table of annotation collection.
        /// </summary>
        private Hashtable hashTable;

        /// <summary>
        /// Currentlty selected annotation.
        /// </summary>
        internal AnnotationBase lastSelectedAnnotation = null;

        /// <summary>
        /// Collection of annotations for currently selected image.
        /// </summary>
        internal AnnotationCollection currentCollection;

        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationController"/> class.
        /// </summary>
        /// <param name="images">Collection of images.</param>
        public AnnotationController(ImageCollection images)
        {
            //init global settings
            Init();

            if (images == null)
                throw new ArgumentException(StringTable.ReadText76(),
                    StringTable.ReadText77());

            
            this.images = images;
            this.images.CollectionChanged += new CollectionChangeEventHandler(imageCollection_CollectionChanged);            

            hashTable = new Hashtable();
            if (this.images.Count > 0)
            {
                for (int i = 0; i < this.images.Count; i++)
                {
                    this.images[i].ImageSaving += new EventHandler(AnnotationController_ImageSaving);
                    // A null placeholder marks each known image. The collection is only built
                    // later, by the indexer.
                    hashTable.Add(this.images[i].Guid, null);
                }
            }
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets collection of images.
        /// </summary>
        /// <value>An <see cref="ImageCollection"/> representing collection of images.</value>
        public ImageCollection Images
        {
            get
            {
                return images;
            }
        }


        #region this[int index]

        /// <summary>
        /// Gets collection of annotations.
        /// </summary>        
        /// <value>An <see cref="AnnotationCollection"/> representing collection of annotations.</value>
        public AnnotationCollection this[int index]
        {
            get
            {
                // A null entry means no AnnotationCollection has been built yet for that image's
                // Guid. It is created on first access and loaded from the image's XMP annotation
                // data, if any.
                AnnotationCollection collection = (AnnotationCollection)hashTable[this.images[index].Guid];
                if (collection == null)
                {
                    collection = new AnnotationCollection();
                    AddResolution(index, collection);
                    byte[] xmpData = this.images[index].Metadata.XmpAnnotations;
                    if (xmpData != null)
                    {
                        MemoryStream stream = new MemoryStream(xmpData);
                        AnnotationSerializer.Load(stream, collection);
                        stream = null;
                    }
                    // The collection is stored under the Guid before the event handlers are
                    // attached, so events raised while loading are not forwarded.
                    hashTable[this.images[index].Guid] = collection;
                    collection.CollectionChanged += new CollectionChangeEventHandler(annotationCollection_AnnotationChanged);
                    collection.ContentChanged += new EventHandler(controller_AnnotationCollectionChanged);
                    collection.SelectionChanged += new EventHandler(collection_AnnotationSelected);
                }
                else
                {
                    // The resolution is refreshed on every access, so the collection follows any
                    // change to the image's DPI.
                    AddResolution(index, collection);
                }
                return collection;
            }
        }


        #region AddResolution

        /// <summary>
        /// Adds resolution for annotation rendering.
        /// </summary>
        /// <param name="index">Index of current collection.</param>
        /// <param name="collection">Annotation collection which should receive resolution.</param>
        private void AddResolution(int index, AnnotationCollection collection)
        {
            VintasoftImage image = images[index];
            int rX;
            // A resolution of 0 falls back to 96 DPI. Values are cut to whole numbers, so 299.7
            // becomes 299.
            if (image.HorizontalResolution != 0)
                rX = (int)image.HorizontalResolution;
            else
                rX = 96;

            int rY;
            if (image.VerticalResolution != 0)
                rY = (int)image.VerticalResolution;
            else
                rY = 96;

            collection.resolution = new Size(rX, rY); 
        } 
        #endregion


        #endregion


        #region SelectedCollection

        /// <summary>
        /// Gets currently selected annotation collection.
        /// </summary>
        /// <value>An <see cref="AnnotationCollection"/> representing currently selected annotation collection.</value>
        public AnnotationCollection SelectedCollection
        {
            get
            {
                return currentCollection;
            }
        }
        #endregion


        #endregion

        #region Events

        /// <summary>
        /// Occurs when collection of annotations is changed.
        /// </summary>
        public event AnnotationControllerChangedEventHandler ControllerChanged;

        /// <summary>
        /// Occurs when annotation is changed.
        /// </summary>
        internal event EventHandler SelectedAnnotationChanged;

        /// <summary>
        /// Occurs when an image is being saved or the selected collection is changed.
        /// </summary>
        internal event EventHandler AnnotationsSaving;

        #endregion



        #region Methods

        #region PUBLIC

        #region GetImageWithAnnotations

        /// <summary>
        /// Returns the copy of image with visible annotations.
        /// </summary>
        /// <param name="index">Index of image.</param>
        /// <returns>The copy of image with visible annotations.</returns>
        public Image GetImageWithAnnotations(int index)
        {
            Image img = images[index].GetImage();

            //create new temp image
            Bitmap temp = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            temp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
            
            //get Graphics for temp image
            Graphics gTemp = Graphics.FromImage(temp);

            //draw image
            gTemp.DrawImage(
                img,
                new Rectangle(0, 0, temp.Width, temp.Height),
                new Rectangle(0, 0, img.Width, img.Height),
                GraphicsUnit.Pixel);

            //unselect annotations
            this[index].SelectedAnnotation = null;

            //draw annotations
            this[index].Draw(gTemp);

            img.Dispose();
            img = null;

            GC.Collect();

            //return converted image (const memory)
            ConvertTo32bppArgb(ref temp);

            return temp;            
        } 

        #endregion


        #region MergeImageWithAnnotations



        /// <summary>
        /// Merges image at index with its annotations.
        /// </summary>
        /// <param name="index">System.Int32.</param>
        public void MergeImageWithAnnotations(int index)
        {
            Bitmap bt = (Bitmap)GetImageWithAnnotations(index);

            // This converts a second time, so the merged image carries the watermark twice.
            // Annotations are cleared only after the image is replaced.
            ConvertTo32bppArgb(ref bt);
            
            images[index].SetImage(bt);

            //clear annotations at current index
            ((AnnotationCollection)hashTable[images[index].Guid]).Clear();           
        }
        #endregion


        #endregion



        #region INTERNAL



        #region RaiseControllerChanged

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationController.ControllerChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        private void RaiseControllerChanged(AnnotationControllerChangeEventArgs e)
        {
            if (ControllerChanged != null)
                this.ControllerChanged(this, e);
        } 
        #endregion


        #region RaiseSelectedAnnotationChanged

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationController.SelectedAnnotationChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        internal void RaiseSelectedAnnotationChanged(EventArgs e)
        {
            if (SelectedAnnotationChanged != null)
                SelectedAnnotationChanged(this, e);
        } 
        #endregion


        #region OnImageSaving

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationController.AnnotationsSaving"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        internal void OnImageSaving(EventArgs e)
        {
            if (currentCollection != null)
                lastSelectedAnnotation = currentCollection.SelectedAnnotation;

            if (AnnotationsSaving != null)
                AnnotationsSaving(this, e);
        }
        #endregion


        #region SelectCollection

        /// <summary>
        /// Raise the event of changing the selected index.
        /// </summary>
        /// <param name="imageIndex">Index.</param>
        internal void SelectCollection(int imageIndex)
        {
            // Switching images raises AnnotationsSaving, so listeners can save the state of the
            // collection being left.
            OnImageSaving(EventArgs.Empty);

            if (imageIndex != -1)
                currentCollection = this[imageIndex];
            else
                currentCollection = null;
        }
        #endregion


        #region collection_CollectionChanged

        /// <summary>
        /// Raised when annotations in <see cref="Vintasoft.Annotation.AnnotationCollection">AnnotationCollection</see> are changed. 
        /// Measurement annotation might be added or removed in this case.
        /// </summary>
        /// <param name="sender">Collection of annotations.</param>
        /// <param name="e">Arguments.</param>
        private void annotationCollection_AnnotationChanged(object sender, CollectionChangeEventArgs e)
        {
            RaiseControllerChanged(new AnnotationControllerChangeEventArgs((AnnotationCollection)sender, e.Element, e.Action));
        }
        #endregion


        #region collection_CollectionChanged

        /// <summary>
        /// Raised when <see cref="ImageCollection"/> is changed.
        /// </summary>
        /// <param name="sender">Collection of images.</param>
        /// <param name="e">Arguments.</param>
        private void imageCollection_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            switch (e.Action)
            {
                case CollectionChangeAction.Add:
                    if (e.Element is VintasoftImage)
                    {
                        VintasoftImage img = (VintasoftImage)e.Element;
                        img.ImageSaving += new EventHandler(AnnotationController_ImageSaving);
                        // The key check avoids the exception Hashtable.Add throws on a duplicate
                        // Guid. The ImageSaving handler is still attached again each time.
                        if (!hashTable.ContainsKey(img.Guid))
                            hashTable.Add(img.Guid, null);
                    }
                    if (e.Element is VintasoftImage[])
                    {
                        VintasoftImage[] img = (VintasoftImage[])e.Element;
                        for (int i = 0; i < img.Length; i++)
                        {
                            img[i].ImageSaving += new EventHandler(AnnotationController_ImageSaving);
                            if (!hashTable.ContainsKey(img[i].Guid))
                                hashTable.Add(img[i].Guid, null);
                        }
                    }
                    break;
                case CollectionChangeAction.Remove:
                    if (e.Element is VintasoftImage)
                    {
                        VintasoftImage img = (VintasoftImage)e.Element;
                        hashTable.Remove(img.Guid);                        
                    }
                    // A Remove with a null element means all images were removed, so every entry
                    // is dropped.
                    if (e.Element == null)
                        hashTable.Clear();
                    break;
            }
        }

        void controller_AnnotationCollectionChanged(object sender, EventArgs e)
        {
            RaiseControllerChanged(new AnnotationControllerChangeEventArgs((AnnotationCollection)sender, null, CollectionChangeAction.Refresh));
        }

        #endregion


        #region AnnotationCollectionSelected

        /// <summary>
        /// Occurs whenever the selected annotation is changed.
        /// </summary>
        /// <param name="sender">Collection of annotations.</param>
        /// <param name="e">Arguments.</param>
        private void collection_AnnotationSelected(object sender, EventArgs e)
        {
            // Selection changes in collections of images that are not currently shown are ignored.
            if (sender == currentCollection)
            {
                lastSelectedAnnotation = currentCollection.SelectedAnnotation;
                RaiseSelectedAnnotationChanged(EventArgs.Empty);
            }
        }
        #endregion

        #endregion



        #region PRIVATE

        #region Dispose

        /// <summary>
        /// Dispose all annotations.
        /// </summary>
        public void Dispose()
        {
            IEnumerator keyEnumerator = hashTable.Keys.GetEnumerator();
            try
            {
                while (keyEnumerator.MoveNext())
                {
                    object element = keyEnumerator.Current;
                    AnnotationCollection collection = (AnnotationCollection)hashTable[element]; 
                    if (collection != null)
                        collection.Dispose();
                }
            }
            finally
            {
                IDisposable enumeratorToDispose = keyEnumerator as IDisposable;
                if (enumeratorToDispose != null)
                    enumeratorToDispose.Dispose();
            }

            GC.SuppressFinalize(this); 
        } 
        #endregion


        #region ConvertTo32bppArgb

        /// <summary>
        /// Converts Bitmap to format Format32bppArgb.
        /// </summary>
        /// <param name="bt">Bitmap which should be converted.</param>
        private void ConvertTo32bppArgb(ref Bitmap bt)
        {
            // 1-bit indexed bitmaps are returned unchanged, with no watermark.
            if (bt.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                return;

            int width = bt.Width;
            int height = bt.Height;

            int pixelSize = Image.GetPixelFormatSize(bt.PixelFormat);
            Bitmap temp;
            // Formats of 16 bits or fewer are widened to 24bpp RGB, because GDI+ cannot create a
            // Graphics on indexed formats.
            if (pixelSize <= 16)
                temp = new Bitmap (width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            else
                temp = new Bitmap(width, height, bt.PixelFormat);

            temp.SetResolution(bt.HorizontalResolution, bt.VerticalResolution);

            Graphics gTemp = Graphics.FromImage(temp);
            gTemp.SmoothingMode = SmoothingMode.AntiAlias;

            gTemp.DrawImageUnscaled(bt, 0, 0);
            DrawLicenseWarning(gTemp, width, height);
                        
            bt.Dispose();
            bt = null;
            bt = temp;
        }

        private void DrawLicenseWarning(Graphics g, int width, int height)
        {
            Font font = new Font(StringTable.ReadText23(), 10, FontStyle.Bold);

            GraphicsPath gp = new GraphicsPath();
            gp.AddString(StringTable.ReadLicenseWarningText(), font.FontFamily,
                (int)font.Style, font.Size, new PointF(0.0f, 0.0f), StringFormat.GenericDefault);
            RectangleF rect = gp.GetBounds();

            float ratio = 1.0f;
            //calculating ratio
            if (width >= height)
            {
                // The text is scaled to two fifths of the longer side, but its height is capped at
                // a quarter of the image height. For a 1000x800 image, the width target is 400 px
                // and the height cap is 200 px. Both divisions are integer divisions.
                ratio = (float)(width / 5 * 2) / rect.Width;
                if (rect.Height * ratio >= height / 4)
                    ratio = height / 4 / rect.Height;
            }
            else
            {
                ratio = (float)(height / 5 * 2) / rect.Width;
                if (rect.Height * ratio >= height / 4)
                    ratio = height / 4 / rect.Height;
            }

            //scaling text
            Matrix matrix = new Matrix();
            matrix.Scale(ratio, ratio);
            gp.Transform(matrix);

            //moving text
            rect = gp.GetBounds();
            matrix = new Matrix();
            // Centres the text horizontally, with a 6 px allowance that matches the 3 px inflate
            // on each side below.
            matrix.Translate((float)(width - rect.Width - 6) / 2, 0);
            gp.Transform(matrix);

            rect = gp.GetBounds();
            rect.Inflate(3, 3);
            g.FillRectangle(Brushes.White, rect);
            g.FillPath(Brushes.Black, gp);
        }
        #endregion


        #region Init

        /// <summary>
        /// Initialize the license for annotation control.
        /// </summary>
        private void Init()
        {
            // At runtime the license check runs under LicenseManager's context lock, so the lock
            // is held only while validating the license.
            if (LicenseManager.CurrentContext.UsageMode ==
                LicenseUsageMode.Runtime)
            {
                // lock type to ensure thread safety
                lock (typeof(LicenseManager))
                {
                    object lockObject = new object();
                    try
                    {
                        LicenseManager.LockContext(lockObject);

                        LicenseNow();
                    }
                    finally
                    {
                        LicenseManager.UnlockContext(lockObject);
                    }
                }
            }
            else
            {
                LicenseNow();
            }
        }
        #endregion


        #region LicenseNow

        /// <summary>
        /// Load license.
        /// </summary>
        private void LicenseNow()
        {
            //IsValid() will call VintasoftLicenseProvider to provide the license
            License license = null;
            LicenseManager.IsValid(typeof(AnnotationController), this, out license);

            if (license != null)
            {
                license.Dispose();
                license = null;
            }
        }
        #endregion


        #endregion



        #endregion

    }

    #region AnnotationControllerChangeEventArgs

    /// <summary>
    /// Arguments for event ControllerChanged.
    /// </summary>
    public sealed class AnnotationControllerChangeEventArgs : EventArgs
    {
        #region Fields

        private AnnotationCollection collection;
        private object element;
        private CollectionChangeAction action;

        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationControllerChangeEventArgs"/> class.
        /// </summary>
        /// <param name="collection">Collection of annotations.</param>
        /// <param name="element">Annotation.</param>
        /// <param name="action">Action.</param>
        public AnnotationControllerChangeEventArgs(AnnotationCollection collection, object element, CollectionChangeAction action)
        {
            this.collection = collection;
            this.element = element;
            this.action = action;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets collection of annotations.
        /// </summary>
        /// <value>An <see cref="AnnotationCollection"/> representing collection of annotations.</value>
        public AnnotationCollection AnnotationCollection
        {
            get
            {
                return this.collection;
            }
        }


        /// <summary>
        /// Gets annotation.
        /// </summary>
        /// <value>An <see cref="System.Object"/> representing annotation.</value>
        public object Element
        {
            get
            {
                return this.element;
            }
        }


        /// <summary>
        /// Gets action performed on <see cref="AnnotationCollection"/>.
        /// </summary>
        /// <value>Action performed on <see cref="AnnotationCollection"/>.</value>
        public CollectionChangeAction Action
        {
            get
            {
                return this.action;
            }
        }
        #endregion
    }
    #endregion

}
