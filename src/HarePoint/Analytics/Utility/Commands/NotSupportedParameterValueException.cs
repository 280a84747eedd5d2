/*
 * Raised when a flag's value is not in its allowed list; the message lists the allowed values,
 * separated by commas.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	class NotSupportedParameterValueException: Exception
	{
		public NotSupportedParameterValueException(string parameter, string[] allowedValues)
			: base("Parameter " + parameter + " only supports next values " + string.Join(", ", allowedValues))
		{ }
	}
}
