/*
 * Raised when a non-bool flag is given with no value after it.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	class RequireParameterValueException : Exception
	{
		public RequireParameterValueException(string parameter)
			: base("Missing value for parameter " + parameter + ".")
		{ }
	}
}
