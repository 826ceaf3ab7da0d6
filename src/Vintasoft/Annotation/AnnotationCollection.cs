using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Xml.Schema;
using Localization;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Contains collection of annotations.
    /// </summary>    
    public sealed class AnnotationCollection : CollectionBase, IDisposable
    {

        #region Fields

        /// <summary>
        /// Indicates whether this collection is being sorted
        /// </summary>
        private bool BeingSorted = false;

        /// <summary>
        /// Current selected annotation.
        /// </summary>
        private AnnotationBase selectedCurrentAnnotation = null;

        /// <summary>
        /// Resolution of the current image.
        /// </summary>
        internal Size resolution;
        
        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationCollection"/> class.
        /// </summary>
        public AnnotationCollection()
            : base()
        {
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets the selected annotation.
        /// </summary>
        /// <value>An <see cref="AnnotationBase"/> representing the selected annotation.</value>
        public AnnotationBase SelectedAnnotation
        {
            get
            {
                return selectedCurrentAnnotation;
            }
            set
            {
                // Null is allowed and means nothing is selected. Any other value must already be
                // in this collection.
                if ((value != null) && (!InnerList.Contains(value)))
                    throw new ArgumentException(
                        StringTable.ReadText75());

                // The old selection's flag is cleared before the field is replaced, so at most one
                // annotation carries the selected flag at a time.
                if (selectedCurrentAnnotation != null)
                    selectedCurrentAnnotation.IsSelected = false;

                selectedCurrentAnnotation = value;

                if (selectedCurrentAnnotation != null)
                    selectedCurrentAnnotation.IsSelected = true;

                // This runs even when the same value is assigned again, so listeners may receive
                // repeated notifications.
                RaiseSelectionChanged(EventArgs.Empty);
            }
        }

        #endregion



        #region Events

        /// <summary>
        /// Occurs when collection is changed.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanged;

        /// <summary>
        /// Occurs when collection is changing.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanging;

        /// <summary>
        /// Occurs when annotation is changed.
        /// </summary>
        internal event EventHandler ContentChanged;

        /// <summary>
        /// Occurs when annotation is selected.
        /// </summary>
        internal event EventHandler SelectionChanged;

        #endregion



        #region Methods

        #region PUBLIC


        #region Add

        /// <summary>
        /// Adds annotation to the end of collection.
        /// </summary>
        /// <param name="annotation">Annotation which is added.</param>
        public int Add(AnnotationBase annotation)
        {   
            //subscribe to the changes of the annotation
            annotation.GeometryChanged += new EventHandler(annotation_AnnotationDeleting);
            // The resolution is set before the Changing event is raised, so handlers of that event
            // already see the image's resolution on the annotation.
            annotation._gridSize = resolution; 

            //raise event 
            RaiseCollectionChanging(new CollectionChangeEventArgs(CollectionChangeAction.Add, annotation));

            //subscribe to event for annotation ZOrder changing
            annotation.ZOrderChanged += new EventHandler(annotation_ZOrderChanged);
            
            //add annotation to the end of the collection
            int index = List.Add(annotation);
            
            //sort collection
            InnerList.Sort();

            //raise event 
            RaiseCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, annotation));
            
            return index;
        } 

        #endregion


        #region Insert

        /// <summary>
        /// Inserts annotation at a specific index.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert annotation.</param>
        /// <param name="annotation">Annotation which is added.</param>
        public void Insert(int index, AnnotationBase annotation)
        {
            //subscribe to the changes of the annotation
            annotation.GeometryChanged += new EventHandler(annotation_AnnotationDeleting);
            // Same setup as in Add. Here the sort runs after CollectionChanged, so handlers of
            // that event see the list order from the insert, not the sorted order.
            annotation._gridSize = resolution; 
            
            //raise event
            RaiseCollectionChanging(new CollectionChangeEventArgs(CollectionChangeAction.Add, annotation));

            //subscribe to event for annotation ZOrder changing
            annotation.ZOrderChanged += new EventHandler(annotation_ZOrderChanged);

            //add annotation
            List.Insert(index, annotation);
            
            //raise event
            RaiseCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, annotation));

            //sort
            InnerList.Sort();
        } 

        #endregion


        #region Remove

        /// <summary>
        /// Removes annotation from the collection.
        /// </summary>
        /// <param name="annotation">Annotation.</param>
        public void Remove(AnnotationBase annotation)
        {
            // Selection is cleared first, so SelectedAnnotation is never left pointing at an item
            // that is no longer in the list.
            if (annotation == selectedCurrentAnnotation)
                SelectedAnnotation = null;

            // Only the change handler is detached here. The ZOrderChanged handler attached in
            // Add and Insert stays subscribed.
            annotation.GeometryChanged -= new EventHandler(annotation_AnnotationDeleting);

            RaiseCollectionChanging(new CollectionChangeEventArgs(CollectionChangeAction.Remove, annotation));

            List.Remove(annotation);

            RaiseCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, annotation));
        } 

        #endregion


        #region Sort

        /// <summary>
        /// Sorts the annotation collection.
        /// </summary>
        public void Sort()
        {
            InnerList.Sort();
        } 

        #endregion


        #region IndexOf

        /// <summary>
        /// Returns the index of annotation in annotation collection.
        /// </summary>
        /// <param name="annotation">Annotation which ZOrder property should be extracted.</param>
        public int IndexOf(AnnotationBase annotation)
        {
            return List.IndexOf(annotation);
        } 
        #endregion


        #region Indexer

        /// <summary>
        /// Gets or sets element at the specified index.
        /// </summary>
        /// <returns>The annotation at the specified index.</returns>
        public AnnotationBase this[int index]
        {
            get
            {
                return (AnnotationBase)List[index];
            }
            set
            {
                List[index] = value;
            }
        }



        #endregion


        #region Save

        /// <summary>
        /// Saves annotations data to the <see cref="XmlDocument"/>.
        /// </summary>        
        /// <returns>The <see cref="XmlDocument"/> object that contains annotation data.</returns>
        public System.Xml.XmlDocument Save()
        {
            var document = new System.Xml.XmlDocument();
            document.Load(AnnotationSerializer.Save(this));

            return document;
        }
        #endregion


        #region Load

        /// <summary>
        /// Loads annotations data from the specified <see cref="System.Xml.XmlDocument">XmlDocument</see>.
        /// </summary>
        /// <param name="doc">The <see cref="XmlDocument"/> object that contains annotation data.</param>        
        public void Load(System.Xml.XmlDocument doc)
        {
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            ms.Position = 0;
            AnnotationSerializer.Load(ms, this);
        }
        #endregion




        #endregion



        #region INTERNAL

        #region Draw

        /// <summary>
        /// Draws annotations.
        /// </summary>
        /// <param name="g">Graphics on which annotations should be drawn.</param>
        internal void Draw(Graphics g)
        {
            DrawAnnotations(g, 1.0f);
        } 

        #endregion


        #region DrawAnnotations

        /// <summary>
        /// Draws annotations.
        /// </summary>
        /// <param name="g">Graphics on which annotations should be drawn.</param>
        /// <param name="dpiRatio">Ratio of DPI of image and DPI of <see cref="Graphics"/> object.</param>
        internal void DrawAnnotations(Graphics g, float dpiRatio)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Render(g, dpiRatio);
            }

            // The selection is drawn last so its handles appear on top of every annotation. An
            // annotation still being created is drawn again here, at its own scale.
            if ((selectedCurrentAnnotation != null) && (selectedCurrentAnnotation.Visible))
            {
                if (selectedCurrentAnnotation.isCreating)
                    selectedCurrentAnnotation.Render(g, selectedCurrentAnnotation.viewScale); 

                selectedCurrentAnnotation.DrawHandles(g);
            }
        } 

        #endregion


        #region BringToBack

        /// <summary>
        /// Brings the speciafed annotation to back.
        /// </summary>
        /// <param name="annotation">An annotation.</param>
        public void BringToBack(AnnotationBase annotation)
        {
            RaiseCollectionChanging(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, null));

            // BeingSorted stops each ZOrder setter below from re-sorting InnerList in
            // annotation_ZOrderChanged. A sort partway through the loop would move items, so
            // this[i] and the saved index would stop matching.
            BeingSorted = true;
            int index = IndexOf(annotation);

            // Sets the moved annotation to ZOrder 0 before renumbering the rest. Items before it
            // shift up by one and items after it keep their index. For four items with the target
            // at index 2, the orders become 1,2,0,3, and after sorting the target comes first.
            annotation.ZOrder = 0;

            for (int i = 0; i < InnerList.Count; i++)
            {
                if (i != index)
                {
                    if (i > index)
                        this[i].ZOrder = i;
                    else
                        this[i].ZOrder = (i + 1);
                }
            }

            // The flag is cleared before the single sort, so the sort runs once, after every
            // ZOrder is consistent again.
            BeingSorted = false;
            InnerList.Sort();
            RaiseCollectionChanged(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, null));
        } 

        #endregion


        #region BringToFront

        /// <summary>
        /// Brings the speciafed annotation to front.
        /// </summary>
        /// <param name="annotation">An annotation.</param>
        public void BringToFront(AnnotationBase annotation)
        {
            RaiseCollectionChanging(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, null));

            // Same guard as in BringToBack: no re-sort happens while ZOrders are being renumbered
            // in place.
            BeingSorted = true;
            int index = IndexOf(annotation);

            // The target takes the last slot, Count - 1. Items after it shift down by one and
            // items before it keep their index. For four items with the target at index 1, the
            // orders become 0,3,1,2.
            annotation.ZOrder = Count - 1;

            for (int i = 0; i < InnerList.Count; i++)
            {
                if (i != index)
                {
                    if (i > index)
                        this[i].ZOrder = (i - 1);
                    else
                        this[i].ZOrder = i;
                }
            }

            BeingSorted = false;
            InnerList.Sort();
            RaiseCollectionChanged(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, null));            
        } 

        #endregion


        #endregion



        #region PRIVATE


        #region annotation_AnnotationDeleting

        private void annotation_AnnotationDeleting(object sender, EventArgs e)
        {
            // Only an IRuler is cast to LineAnnotationBase. Its Resolution is set again from the
            // collection before listeners are told the content changed.
            if (sender is IRuler)
            {
                LineAnnotationBase lineAnnotation = sender as Vintasoft.Annotation.LineAnnotationBase;
                lineAnnotation._gridSize = resolution; 
            }                

            RaiseContentChanged();
        }

        #endregion


        #region RaiseContentChanged

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationCollection.ContentChanged"/> event.
        /// </summary>
        private void RaiseContentChanged()
        {
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
        }

        #endregion


        #region RaiseCollectionChanged

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationCollection.CollectionChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        private void RaiseCollectionChanged(CollectionChangeEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        #endregion


        #region RaiseCollectionChanging

        /// <summary>
        /// Raises the <see cref="Vintasoft.Annotation.AnnotationCollection.CollectionChanging"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        private void RaiseCollectionChanging(CollectionChangeEventArgs e)
        {
            if (CollectionChanging != null)
                CollectionChanging(this, e);
        }

        #endregion


        #region annotation_ZOrderChanged

        void annotation_ZOrderChanged(object sender, EventArgs e)
        {
            // Any ZOrder change made outside BringToBack or BringToFront re-sorts the list
            // straight away.
            if (!BeingSorted)
                InnerList.Sort();
        }

        #endregion


        #region DisposeAnnotations

        /// <summary>
        /// Dispose all annotations.
        /// </summary>
        private void DisposeAnnotations()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Dispose();
            }
        } 

        #endregion


        #region OnClear

        /// <summary>
        /// Performs additional custom processes when clearing the contents of the <see cref="AnnotationCollection"/> instance.
        /// </summary>
        protected override void OnClear()
        {
            // The annotations are disposed before the list is emptied, because OnClear runs before
            // the base class clears the items.
            base.OnClear();
            DisposeAnnotations();
            RaiseCollectionChanging(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Remove, null));
        } 

        #endregion


        #region OnClearComplete

        /// <summary>
        /// Performs additional custom processes after clearing the contents of the <see cref="AnnotationCollection"/> instance.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            // The field is set directly so SelectionChanged is not raised. The cleared
            // annotation's selected flag is left unchanged.
            selectedCurrentAnnotation = null;
            RaiseCollectionChanged(new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Remove, null));

        } 

        #endregion


        #region RaiseSelectionChanged

        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">Arguments.</param>
        internal void RaiseSelectionChanged(EventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);

            // Every selection change also counts as a content change, so ContentChanged listeners
            // are notified too.
            RaiseContentChanged();
        }

        #endregion


        #region HitTest

        /// <summary>
        /// Mouse down.
        /// </summary>
        /// <param name="p">Mouse position.</param>
        /// <returns>Annotation which is selected.</returns>
        internal AnnotationBase HitTest(PointF p)
        {
            HitTestResult selectionPosition = HitTestResult.None;
            bool isAnnotationClicked = false;

            // When the point hits a handle of the current selection (any result other than None or
            // Inside), that selection keeps priority over other annotations.
            if ((selectedCurrentAnnotation != null) && (selectedCurrentAnnotation.Visible))
            {
                selectionPosition = selectedCurrentAnnotation.HitTest(p);
                switch (selectionPosition)
                {
                    case HitTestResult.None:
                        break;
                    case HitTestResult.Inside:
                        break;
                    default:
                        return selectedCurrentAnnotation;
                }
            }

            //iterating in the straight order
            for (int i = 0; i <= Count - 1; i++)
            {
                if (this[i].Visible)
                {
                    selectionPosition = this[i].HitTest(p);

                    if (selectionPosition != HitTestResult.None)
                    {
                        isAnnotationClicked = true;

                        //select annotation
                        SelectedAnnotation = this[i];
                        selectedCurrentAnnotation.IsSelected = true;

                        if (selectionPosition != HitTestResult.Inside)
                            break;
                    }
                }
            }

            //if annotation is not clicked, unselect annotation
            if ((!isAnnotationClicked) && (selectedCurrentAnnotation != null))
            {
                selectedCurrentAnnotation.IsSelected = false;
                selectedCurrentAnnotation = null;
            }

            return selectedCurrentAnnotation;
        }

        #endregion


        #region HitTestReverse

        /// <summary>
        /// Mouse double click.
        /// </summary>
        /// <param name="p">Mouse position.</param>
        internal void HitTestReverse(PointF p)
        {
            //currently selected annotation has priority over others
            if ((selectedCurrentAnnotation != null) && (selectedCurrentAnnotation.Visible))
            {
                HitTestResult selectionPosition = selectedCurrentAnnotation.HitTest(p);
                switch (selectionPosition)
                {
                    case HitTestResult.None:
                        break;
                    case HitTestResult.Inside:
                        break;
                    default:
                        return;
                }
            }

            //if it is not clicked on currently selected annotation, first check from front to rear 
            for (int i = (Count - 1); i >= 0; i--)
            {
                if (this[i].Visible)
                {
                    HitTestResult selectionPosition = this[i].HitTest(p);
                    switch (selectionPosition)
                    {
                        case HitTestResult.None:
                            break;
                        case HitTestResult.Inside:
                            break;
                        default:
                            return;
                    }
                }
            }            
        }

        #endregion

        #endregion


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            DisposeAnnotations();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
