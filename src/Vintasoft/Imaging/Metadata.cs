using System.Resources;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Manages meta data of image (such as annotation).
	/// </summary>
	public sealed partial class Metadata
	{
		#region Constructors

		/// <overloads>
		/// Initializes a new instance of the Metadata class.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the Metadata class.
		/// </summary>
		/// <param name="image">Parent image.</param>
		internal Metadata(VintasoftImage image)
		{
			// The owning image is kept for later annotation reads.
			this.parentImage = image;
		}

		#endregion



		#region Fields

		VintasoftImage parentImage;
		bool xmpAnnotationsReaded = false;
		byte[] xmpAnnotations;

		#endregion

		#region Properties

		#region XmpAnnotations

		/// <summary>
		/// Gets or sets the XMP annotations.
		/// </summary>
		/// <value>The XMP annotations.</value>
		public byte[] XmpAnnotations
		{
			get
			{
				// ReadAnnotations is called on every get. The setter stores the array as given and
				// leaves xmpAnnotationsReaded unchanged.
				ReadAnnotations();
				return this.xmpAnnotations;
			}
			set
			{
				this.xmpAnnotations = value;
			}
		}

		#endregion

		#endregion
	}
}
