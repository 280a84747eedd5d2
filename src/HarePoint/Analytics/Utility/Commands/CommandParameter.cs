/*
 * Marks a public property as a command-line flag; a flag is required by default, and AllowedValues
 * stays null unless a list is given, which turns off value checking.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	class CommandParameter : Attribute
	{
		public string Parameter { get; }

		public bool IsRequired { get; }

		public string[] AllowedValues { get; }

		public CommandParameter(string parameter, bool isRequired = true, string[] allowedValues = null)
		{
			Parameter = parameter;
			IsRequired = isRequired;
			if (allowedValues != null)
			{
				AllowedValues = allowedValues;
			}
		}
	}
}
