/*
 * Plain data holder: a value, a weight, and min and max bounds.
 */
namespace Decked.Lib.Misc
{
	public class Distribution
	{
		public int Value { get; set; }
		public int Weight { get; set; }
		public int Min { get; set; }
		public int Max { get; set; }
	}
}
