/*
 * Pairs a field name with a day count and prints them as "name - days".
 */
namespace HarePoint.Analytics.Utility.Commands
{
	public class KeepDaysDisplay
	{
		public KeepDaysDisplay(string group, int value)
		{
			Group = group;
			Value = value;
		}

		public string Group { get;}

		public int Value { get; }

		public override string ToString()
		{
			return string.Format("{0} - {1}", Group, Value);
		}
	}
}
