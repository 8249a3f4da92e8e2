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
		/// Sums heights of the cells above t in its column. With columns 7 and t 15, it adds cells
		/// 8 and 1. columns must be positive.
		/// </summary>
		public float GetTop(int t)
		{
			float num = 0f;
			checked
			{
				int num2 = t - columns;
				while (num2 > -1)
				{
					num += Pattern[num2].HightPercent;

					num2 -= columns;
				}

				return num;
			}
		}

		/// <summary>
		/// Sums widths of the cells left of l in its row, stopping at the row start. With columns 7
		/// and l 9, it adds cells 8 and 7.
		/// </summary>
		public float GetLeft(int l)
		{
			float num = 0f;
			checked
			{
				for (int num2 = l - 1; num2 > -1 && (num2 + 1) % columns != 0; num2--)
				{
					num += Pattern[num2].WidthPercent;
				}

				return num;
			}
		}
	}
}
