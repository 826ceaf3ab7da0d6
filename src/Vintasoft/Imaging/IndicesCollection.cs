using System.Collections.Generic;

namespace Vintasoft.Imaging
{
	/// <summary>
	/// Holds a collection of image indices.
	/// </summary>
	public sealed class IndicesCollection : List<int>
	{
		/// <summary>
		/// Initializes a new instance of the IndicesCollection class.
		/// </summary>
		public IndicesCollection()
		{
		}

		#region Sortered methods

		/// <summary>
		/// Gets the maximum value in collection.
		/// </summary>
		public int GetMax()
		{
			// An empty collection returns int.MinValue; test Count first.
			int max = int.MinValue;

			for (int i = 0; i < this.Count; i++)
			{
				if (max < this[i])
					max = this[i];
			}

			return max;
		}

		/// <summary>
		/// Gets the minimum value in collection.
		/// </summary>
		public int GetMin()
		{
			// An empty collection returns int.MaxValue; test Count first.
			int min = int.MaxValue;

			for (int i = 0; i < this.Count; i++)
			{
				if (min > this[i])
					min = this[i];
			}

			return min;
		}
  	    #endregion
	}
}
