/*
 * Holds a scroll position as two bindable doubles, and each setter goes through
 * ObservableObject.Set, which raises PropertyChanged only when the new value differs.
 */
using GalaSoft.MvvmLight;
namespace ElneRex.Models
{
	public class Offset : ObservableObject
	{
		public double VerticalOffset
		{
			get
			{
				return this.verticalOffset;
			}
			set
			{
				base.Set<double>(() => this.VerticalOffset, ref this.verticalOffset, value);
			}
		}

		public double HorizontalOffset
		{
			get
			{
				return this.horizontalOffset;
			}
			set
			{
				base.Set<double>(() => this.HorizontalOffset, ref this.horizontalOffset, value);
			}
		}

		private double verticalOffset;

		private double horizontalOffset;
	}
}
