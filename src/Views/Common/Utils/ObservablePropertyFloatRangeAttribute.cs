/*
 * Observable property attribute that adds Min and Max float bounds.
 */
namespace Assets.Views.Common.Utils
{
	public class ObservablePropertyFloatRangeAttribute : ObservablePropertyAttribute
	{
		public float Min;
		public float Max;
	}
}
