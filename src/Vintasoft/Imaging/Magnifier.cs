/*
 * Draws an enlarged region of a bitmap around a point onto a Graphics through native
 * StretchDIBits, then frames it with a border. Zoom is a percentage clamped to 100–500, and each
 * side of Size is at least 50. The border pen is rebuilt whenever its color or width changes and
 * is released by Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Localization;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Magnifying viewer
	/// </summary>
	public sealed class Magnifier : IDisposable
	{
		/// <summary>
		/// Fields are set directly, bypassing the property clamps; RecreatePen builds the first
		/// pen, which otherwise is built only by the border setters.
		/// </summary>
		public Magnifier()
		{
			m_Size = new Size(100, 100);
			m_Zoom = 250;
			m_BorderWidth = 1;
			m_BorderColor = Color.Black;

			RecreatePen();
		}		

		#region Magnify

		#region PArameters
		#region Zoom
		private int m_Zoom;
		/// <summary>
		/// The zoom level of the image in this Magnifier.
		/// </summary>
		[DefaultValue(250)]
		[Description("The zoom level of the image in this Magnifier.")]
		public int Zoom
		{
			get
			{
				return m_Zoom;			
			}
			set
			{
				// Percent values are clamped: 50 becomes 100 and 600 becomes 500.
				m_Zoom = value;
				if (m_Zoom<100)
				{
					m_Zoom = 100;
				}
				if (m_Zoom>500)
				{
					m_Zoom = 500;
				}
			}
		}
		#endregion


		#region Size
		private Size m_Size = new Size(100, 100);
		/// <summary>
		/// The size of the Magnifier in pixels
		/// </summary>
		[Description("The size of the Magnifier in pixels")]
		public Size Size
		{
			get
			{
				return m_Size;
			}
			set
			{
				// Each side is raised to at least 50 on its own, with no upper limit. Example:
				// (30, 200) becomes (50, 200).
				m_Size = value;
				if (m_Size.Width<50)
				{
					m_Size = new Size(50, m_Size.Height);
				}
				if (m_Size.Height<50)
				{
					m_Size = new Size(m_Size.Width, 50);
				}
			}
		}
		#endregion

		
		#region BorderColor
		private Color m_BorderColor = Color.Black;
		/// <summary>
		/// Specifies the border color of this Magnifier.
		/// </summary>
		[Description("Specifies the border color of this Magnifier.")]
		public Color BorderColor
		{
			get
			{
				return m_BorderColor;
			}
			set
			{
				m_BorderColor = value;
				RecreatePen();
			}
		}
		#endregion

		#region m_BorderWidth
		private int m_BorderWidth = 1;
		/// <summary>
		/// Specifies the border width of this Magnifier.
		/// </summary>
		[DefaultValue(1)]
		[Description("Specifies the border width of this Magnifier.")]
		public int BorderWidth
		{
			get
			{
				return m_BorderWidth;
			}
			set
			{
				m_BorderWidth = value;
				RecreatePen();
			}
		}
		#endregion
		#endregion
		
		#region ImagingMethods

		// Draws the magnified area of the image around the given point
		internal void DrawMagnifiedArea(Graphics g, 
			int x, 
			int y, 			
			Bitmap backgroundImage,
			BitmapBuffer map,
			int xRoi,
			int yRoi,
			float imageZoom)
		{
			IntPtr deviceContext = g.GetHdc();

			// Source region size in bitmap pixels is the magnifier size divided by the combined
			// zoom. Example: 100 pixels at Zoom 250 and imageZoom 1 gives 100 / 2.5 = 40 pixels;
			// each side is then kept at least 1.
			Size inputSize = new Size((int)(m_Size.Width/(m_Zoom/100f*imageZoom)), (int)(m_Size.Height/(m_Zoom/100f*imageZoom)));
			if (inputSize.Width>=1)
			{
				inputSize.Width = inputSize.Width;
			}
			else 
			{
				inputSize.Width = 1;
			}
			if (inputSize.Height>=1)
			{
				inputSize.Height = inputSize.Height;
			}
			else 
			{
				inputSize.Height = 1;
			}
			// The whole bitmap is locked to get a pixel pointer, and map is copied to unmanaged
			// memory so the native call can take it by pointer; both are released after drawing.
			BitmapData data = backgroundImage.LockBits(new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height), ImageLockMode.ReadWrite, backgroundImage.PixelFormat);
			IntPtr pBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(map));
			Marshal.StructureToPtr(map, pBuffer, true);


			#region Check ROI
			// Moves the region center away from the edges so the region stays inside the bitmap.
			// Example: width 1000 and region width 40 move xRoi 5 to 20 and xRoi 995 to 980.
			if (xRoi < inputSize.Width/2)
			{
				xRoi = inputSize.Width/2;
			}
			if (xRoi > backgroundImage.Width - inputSize.Width/2)
			{
				xRoi = backgroundImage.Width - inputSize.Width/2;
			}

			if (yRoi < inputSize.Height/2)
			{
				yRoi = inputSize.Height/2; 
			}
			if (yRoi > backgroundImage.Height - inputSize.Height/2)
			{
				yRoi = backgroundImage.Height - inputSize.Height/2;
			}
			#endregion

			// The destination is centered on (x, y); for a negative stride the pixel pointer is
			// moved to the last scan line, the lowest address of the pixel data.
			GdiNative.StretchDIBits( 
				deviceContext, x-m_Size.Width/2, y-m_Size.Height/2, this.Size.Width, this.Size.Height,
				xRoi - inputSize.Width/2, yRoi - inputSize.Height/2+inputSize.Height + 1,
				inputSize.Width, -inputSize.Height, data.Stride > 0 ? data.Scan0 : new IntPtr(data.Scan0.ToInt32() + data.Stride * (data.Height - 1)),
				pBuffer, 0, GdiNative.RasterOperation.SRCCOPY);
			// The HDC is released before the border is drawn because the Graphics cannot draw
			// while its HDC is held.
			Marshal.FreeHGlobal(pBuffer);
			backgroundImage.UnlockBits(data);
			g.ReleaseHdc(deviceContext);
			g.DrawRectangle(this.MagnifierPen, new Rectangle(x-m_Size.Width/2, y-m_Size.Height/2, this.Size.Width, this.Size.Height));
		}		
		#endregion
		#endregion


		#region Pen
		Pen mPen;

		// Recreate the pen
		void RecreatePen()
		{
			mPen = new Pen(m_BorderColor, m_BorderWidth);
		}

		// Common pen
		Pen MagnifierPen
		{
			get { return mPen; }
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Destructor. Called by garbage collector if user didn't call Dispose.
		/// </summary>
		~Magnifier()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases magnifier resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		bool disposedValue;

		void Dispose(bool disposing)
		{
			// disposedValue makes repeated calls harmless; the pen is disposed only on the
			// explicit Dispose path, not from the finalizer.
			if (!this.disposedValue)
			{
				if (disposing)
				{
					if (mPen != null)
					{
						mPen.Dispose();
						mPen = null;
					}
				}
						
				this.disposedValue = true;
			}
		}
		#endregion
	}
}
