/*
 * Estimates how far an image's lines are tilted by a Hough transform. EstimateSkewAngle loads the
 * image's size and pixels through FrameCacheModule and fills sine and cosine tables for candidate
 * angles. AccumulateEdges then finds dark-to-light horizontal transitions, and Vote adds each one
 * to distance-by-angle cells. GetTopPeaks picks the strongest cells, and the mean of their angles
 * becomes AverageAngle. The tables, accumulator, size and pixel format are instance state that
 * EstimateSkewAngle must set before the private helpers run.
 */
namespace App.Rendering
{
	internal class HoughTransform
	{
		public float AngleRange;
		public float AverageAngle;
		private const float AngleStep = 0.2f;
		private const float DefaultAngleRange = 15f;
		private int angleCount;
		private int distanceCount;
		private double[] sinTable;
		private double[] cosTable;
		private int[] accumulator;
		private int height;
		private int width;
		private System.Drawing.Imaging.PixelFormat pixelFormat;
		private bool isGrayscale;
		public TorreZo.TorreZoStatus EstimateSkewAngle(int imageId)
		{
			ColorPalettes.ColorARGB[] pixels = new ColorPalettes.ColorARGB[1];
			if (!LicenseChecker.IsLicensed())
			{
				return TorreZo.TorreZoStatus.InvalidLicense;
			}
			FrameCacheModule.GetHeight(imageId, ref height);
			FrameCacheModule.GetWidth(imageId, ref width);
			AverageAngle = 0f;
			int last, index;
			double radians;
			TorreZo.TorreZoStatus status;
			ColorPalettes.RECT rect;
			ColorPalettes.BitmapData bitmapData = default(ColorPalettes.BitmapData);
			int peakCount;
			HoughTransform.Peak[] peaks;
			int lastPeak;
			double angleSum = default(double);
			int peakTotal = default(int);
			if (width > 50 & height > 50)
			{
				// With the default range of 15 this gives 30 / 0.2 = 150 angles, whose indices 0
				// to 149 map through GetAngle to -15.0 to 14.8 degrees.
				angleCount = (int)System.Math.Round((double)(AngleRange * 2f / AngleStep));
				sinTable = new double[angleCount - 1 + 1];
				cosTable = new double[angleCount - 1 + 1];
				int first = 0;
				last = angleCount - 1;
				index = first;
				for (; index <= last; index = index + 1)
				{
					radians = GetAngle(index) * System.Math.PI / 180.0;
					sinTable[index] = System.Math.Sin(radians);
					cosTable[index] = System.Math.Cos(radians);
				}
				pixelFormat = FrameCacheModule.GetPixelFormat(imageId);
				isGrayscale = FrameCacheModule.IsGrayscalePalette(imageId);
				status = ArrayUtils.AllocateArgbBuffer(ref pixels, width * height);
				if (status == TorreZo.TorreZoStatus.OK)
				{
					rect.Top = 0;
					rect.Bottom = height;
					rect.LeftRect = 0;
					rect.RightRect = width;
					bitmapData.stride = FrameCacheModule.GetAlignedStride(width, 32);
					// The lock's scan0 is set to the address of the pixels array, and
					// AccumulateEdges later reads that array as 32-bit premultiplied ARGB.
					bitmapData.scan0 = ArrayUtils.GetAddress(pixels);
					status = FrameCacheModule.LockBits(imageId, ref rect, 5, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ref bitmapData);
					if (status == TorreZo.TorreZoStatus.OK)
					{
						FrameCacheModule.UnlockBits(imageId, ref bitmapData);
						// Vote adds width to each distance, which keeps it non-negative across the
						// default range, and 2 * (width + height) distance rows cover the largest
						// shifted value. Any cell still outside the array is discarded there.
						distanceCount = 2 * (width + height);
						accumulator = new int[distanceCount * angleCount + 1];
						AccumulateEdges(ref pixels);
						peakCount = 20;
						peaks = GetTopPeaks(peakCount);
						int firstPeak = 0;
						lastPeak = peakCount - 1;
						for (index = firstPeak; index <= lastPeak; index++)
						{
							if (peaks[index].Votes > 0)
							{
								angleSum += peaks[index].Angle;
								peakTotal = peakTotal + 1;
							}
						}
						// Only peaks with votes count; with none, AverageAngle stays at 0.
						if (peakTotal > 0)
						{
							AverageAngle = (float)(angleSum / peakTotal);
						}
					}
				}
			}
			else
			{
				status = TorreZo.TorreZoStatus.Aborted;
			}
			// Dropping both references lets the large buffers be collected, while the angle tables
			// stay until the next call rebuilds them.
			pixels = null;
			accumulator = null;
			TorreZo.TorreZoStatus result = status;
			return result;
		}

		/// <summary>
		/// Keeps the count highest cells in descending order. A cell enters only if it beats the
		/// smallest kept value; it replaces that value, and one upward pass of swaps moves it into
		/// place, because the rest are already sorted. Ties never displace an earlier cell, and
		/// empty cells never enter.
		/// </summary>
		private HoughTransform.Peak[] GetTopPeaks(int count)
		{
			HoughTransform.Peak[] peaks = new HoughTransform.Peak[count + 1];
			int lowerBound = Microsoft.VisualBasic.Information.LBound((System.Array)accumulator, 1);
			int upperBound = Microsoft.VisualBasic.Information.UBound((System.Array)accumulator, 1);
			int index = lowerBound;
			int position, angleIndex;
			HoughTransform.Peak swap;
			for (; index <= upperBound; index++)
			{
				if (accumulator[index] > peaks[count - 1].Votes)
				{
					peaks[count - 1].Votes = accumulator[index];
					peaks[count - 1].Index = index;
					position = count - 1;
					if (position > 0)
					{
						for (; position > 0; position--)
						{
							if (peaks[position].Votes > peaks[position - 1].Votes)
							{
								swap = peaks[position];
								peaks[position] = peaks[position - 1];
								peaks[position - 1] = swap;
							}
						}
					}
				}
			}
			int first = 0;
			int lastPeak = count - 1;
			index = first;
			for (; index <= lastPeak; index++)
			{
				// Cells are laid out as distanceIndex * angleCount + angle, so the remainder
				// recovers the angle. For example, with 150 angles cell 1503 is distance 10 and
				// angle index 3, which is -14.4 degrees.
				int distanceIndex = peaks[index].Index / angleCount;
				angleIndex = peaks[index].Index - distanceIndex * angleCount;
				peaks[index].Angle = GetAngle(angleIndex);
			}
			HoughTransform.Peak[] result = peaks;
			return result;
		}

		private void AccumulateEdges(ref ColorPalettes.ColorARGB[] pixels)
		{
			// Only the middle half of the rows is scanned, and columns run from 1 to width - 2 so
			// that offset + 1 stays in the same row.
			int startRow = (int)System.Math.Round((double)height / 4.0);
			int endRow = (int)System.Math.Round((double)height * 3.0 / 4.0);
			int row;
			// Each branch marks a pixel whose right neighbour crosses from dark to light. For
			// 1-bit images that is a zero red followed by a non-zero one, and for grayscale
			// palettes it is red at most 120 followed by red above 120. All other images use the
			// luminance test in IsDark.
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
			{
				row = startRow;
				for (int lastRow = endRow; row <= lastRow; row++)
				{
					int column = 1;
					for (int lastColumn = width - 2; column <= lastColumn; column++)
					{
						int offset = row * width + column;
						if (pixels[offset].Red == 0 && pixels[offset + 1].Red != 0)
						{
							Vote(column, row);
						}
					}
				}
			}
			else if (isGrayscale)
			{
				row = startRow;
				for (int lastRow = endRow; row <= lastRow; row++)
				{
					int column = 1;
					for (int lastColumn = width - 2; column <= lastColumn; column++)
					{
						int offset = row * width + column;
						if (pixels[offset].Red <= 120 && pixels[offset + 1].Red > 120)
						{
							Vote(column, row);
						}
					}
				}
			}
			else
			{
				row = startRow;
				for (int lastRow = endRow; row <= lastRow; row++)
				{
					int column = 1;
					for (int lastColumn = width - 2; column <= lastColumn; column++)
					{
						int offset = row * width + column;
						if (IsDark(ref pixels[offset]) && !IsDark(ref pixels[offset + 1]))
						{
							Vote(column, row);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds one vote per tabulated angle for the line through (x, y) at that angle, at signed
		/// distance y·cos − x·sin.
		/// </summary>
		private void Vote(int x, int y)
		{
			int first = 0;
			int last = angleCount - 1;
			for (int angle = first; angle <= last; angle++)
			{
				double distance = (double)y * cosTable[angle] - (double)x * sinTable[angle];
				int distanceIndex = (int)System.Math.Round(distance + (double)width);
				int cell = distanceIndex * angleCount + angle;
				if (cell >= 0 & cell <= Microsoft.VisualBasic.Information.UBound((System.Array)accumulator, 1))
				{
					accumulator[cell] = accumulator[cell] + 1;
				}
			}
		}

		private bool IsDark(ref ColorPalettes.ColorARGB pixel)
		{
			// Weights 0.299, 0.587 and 0.114 are the Rec. 601 luma coefficients, and values below
			// 140 count as dark.
			double luminance = (double)pixel.Red * 0.299 + (double)pixel.Green * 0.587 + (double)pixel.Blue * 0.114;
			bool result = luminance < 140.0;
			return result;
		}

		private double GetAngle(int index)
		{
			double angle = -AngleRange + index * AngleStep;
			return angle;
		}

		public HoughTransform()
		{
			AngleRange = DefaultAngleRange;
		}

		private struct Peak
		{
			public int Votes;
			public int Index;
			public double Angle;
		}
	}
}
