using System.Collections.Generic;

namespace Dalberex.Common.Extensions.CalendarControl
{
    public class BackgroundPattern
	{
		protected int columns;

		public List<Pattern> Pattern;

		public BackgroundPattern(int columns)
		{
			this.columns = columns;
		}

		/// <summary>
		/// Sums heights of the cells above cellIndex in its column. With columns 7 and cellIndex 15,
		/// it adds cells 8 and 1. columns must be positive.
		/// </summary>
		public float GetTop(int cellIndex)
		{
			float top = 0f;
			checked
			{
				int index = cellIndex - columns;
				while (index > -1)
				{
					top += Pattern[index].HightPercent;

					index -= columns;
				}

				return top;
			}
		}

		/// <summary>
		/// Sums widths of the cells left of cellIndex in its row, stopping at the row start. With
		/// columns 7 and cellIndex 9, it adds cells 8 and 7.
		/// </summary>
		public float GetLeft(int cellIndex)
		{
			float left = 0f;
			checked
			{
				for (int index = cellIndex - 1; index > -1 && (index + 1) % columns != 0; index--)
				{
					left += Pattern[index].WidthPercent;
				}

				return left;
			}
		}
	}
}
