using System;
using System.ComponentModel;
using System.Drawing;
using Localization;

namespace Vintasoft.Annotation
{
    #region LinesAnnotation

    /// <summary>
    /// Represents the polylines, consists from more than one line segment.
    /// </summary>
    public class LinesAnnotation : LineAnnotationBase
    {
        #region Fields

        BuildingMode buildingMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LinesAnnotation"/> class.
        /// </summary>
        public LinesAnnotation()
        {
            buildingMode = BuildingMode.Points;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets polylines building mode.
        /// </summary>
        [Browsable(false), DefaultValue(BuildingMode.Points)]
        public BuildingMode BuildingMode
        {
            get
            {
                return buildingMode;
            }
            set
            {
                buildingMode = value;
            }
        }
        /// <summary>
        /// Gets an array of end points.
        /// </summary>
        public PointCollection Points
        {
            get
            {
                // Returns the live collection, not a copy, so edits through it change the shape
                // directly.
                return Vertices;
            }
        }

        
        #endregion



        /// <summary>
        /// Commits the rubber-band point: the last vertex is fixed at p, and a new last vertex is
        /// appended at the same spot for UpdateCreate to move.
        /// </summary>
        internal virtual void AddPoint(PointF p)
        {
            if (!isCreating)
                throw new InvalidOperationException(StringTable.ReadText27());

            TransformToLocal(ref p, viewScale);
            Vertices[Vertices.Count - 1] = p;
            Vertices.Add(p);

            RaiseGeometryChanged(EventArgs.Empty);
        }

        internal override void EndCreate(PointF p)
        {
            base.EndCreate(p);
            // A click without a drag leaves two identical points. Nudging the second by one unit
            // gives a segment of nonzero length, with a visible stroke and real bounds.
            if (Vertices.Count == 2)
                if ((Vertices[0].X == Vertices[1].X) && (Vertices[0].Y == Vertices[1].Y))
                    Vertices[1] = new PointF(Vertices[1].X + 1, Vertices[1].Y);
        }
    }

    #endregion


    #region PointCollection

    /// <summary>
    /// Represents points array.
    /// </summary>
    public sealed class PointCollection : System.Collections.CollectionBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <b>PointCollection</b> class.
        /// </summary>
        public PointCollection()
        {
        }
        #endregion



        #region Properties

        /// <summary>
        /// The setter replaces all points and ignores null. The getter returns a new array on each
        /// call, so changes to it must be assigned back.
        /// </summary>
        internal PointF[] PointArray
        {
            set
            {
                if (value != null)
                {
                    this.InnerList.Clear();
                    this.InnerList.AddRange(value);
                }
            }
            get
            {
                return (PointF[])this.InnerList.ToArray(typeof(PointF));
            }
        }

        /// <summary>
        /// Gets or sets the elements at the specified index.
        /// </summary>
        /// <param name="index">Zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> is less than zero.
        /// -or-
        /// <paramref name="index"/> is equal to or greater than <see cref="P:System.Collections.CollectionBase.Count"/>.
        /// </exception>
        public PointF this[int index]
        {
            set
            {
                this.List[index] = value;
            }
            get
            {
                return (PointF)this.List[index];
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Adds an point with the specified value to the collection.
        /// </summary>
        /// <param name="point">PointF structure.</param>
        public int Add(PointF point)
        {
            // Adding through List runs the CollectionBase validation and change hooks; the array
            // overload below writes to InnerList and skips them.
            return this.List.Add(point);
        }
        /// <summary>
        /// Copies the elements of the specified collection to the end of this points array.
        /// </summary>
        /// <param name="points">The PointF structure to be added to the end.</param>
        public void Add(PointF[] points)
        {
            this.InnerList.AddRange(points);
        }

        #endregion
    }

    #endregion


}
