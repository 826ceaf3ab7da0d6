/*
 * Stores one colour as three 8-bit channels plus their complements (255 minus the channel). Every
 * setter masks its input to the low byte and rewrites the paired value so both views stay
 * consistent, and Argb packs and unpacks the three channels as one integer.
 */
namespace App.Rendering
{
	internal class ColorChannels
	{
		private int red;
		private int green;
		private int blue;
		private int invertedRed;
		private int invertedGreen;
		private int invertedBlue;

		/// <summary>
		/// Red sits in bits 0–7, green in bits 8–15 and blue in bits 16–23. No alpha is stored, so
		/// bits 24–31 are dropped on set and read back as zero. Example: 0xFF8040 gives Red 64,
		/// Green 128 and Blue 255, with inverted values 191, 127 and 0.
		/// </summary>
		public int Argb
		{
			get
			{
				int result = (red & 255) + (green & 255) * 256 + (blue & 255) * 65536;
				return result;
			}
			set
			{
				Red = value & 255;
				Green = (value & 65280) / 256;
				Blue = (value & 16711680) / 65536;
			}
		}

		public int Red
		{
			get
			{
				int result = red;
				return result;
			}
			set
			{
				red = value & 255;
				invertedRed = 255 - red;
			}
		}

		public int Green
		{
			get
			{
				int result = green;
				return result;
			}
			set
			{
				green = value & 255;
				invertedGreen = 255 - green;
			}
		}

		public int Blue
		{
			get
			{
				int result = blue;
				return result;
			}
			set
			{
				blue = value & 255;
				invertedBlue = 255 - blue;
			}
		}

		public int InvertedRed
		{
			get
			{
				int result = invertedRed;
				return result;
			}
			set
			{
				invertedRed = value & 255;
				red = 255 - invertedRed;
			}
		}

		public int InvertedGreen
		{
			get
			{
				int result = invertedGreen;
				return result;
			}
			set
			{
				invertedGreen = value & 255;
				green = 255 - invertedGreen;
			}
		}

		public int InvertedBlue
		{
			get
			{
				int result = invertedBlue;
				return result;
			}
			set
			{
				invertedBlue = value & 255;
				blue = 255 - invertedBlue;
			}
		}

		public void SetInvertedChannels(int invertedRedValue, int invertedGreenValue, int invertedBlueValue)
		{
			invertedRed = invertedRedValue & 255;
			invertedGreen = invertedGreenValue & 255;
			invertedBlue = invertedBlueValue & 255;
			red = 255 - invertedRed;
			green = 255 - invertedGreen;
			blue = 255 - invertedBlue;
		}
	}
}
