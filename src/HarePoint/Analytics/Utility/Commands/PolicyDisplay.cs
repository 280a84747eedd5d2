/*
 * Holds a policy field name and its joined values, printed as "name - value".
 */
namespace HarePoint.Analytics.Utility.Commands
{
	public class PolicyDisplay
	{
		public PolicyDisplay(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }

		public string Value { get; }

		public override string ToString()
		{
			return Name + " - " + Value;
		}
	}
}
