/*
 * Raised when a flag's text fails to convert; the message names the flag and the expected type.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	class NotSupportedParameterValueTypeException : Exception
	{
		public NotSupportedParameterValueTypeException(string parameter, Type type)
			: base("Parameter " + parameter + " should have a " + type.Name + " type.")
		{ }
	}
}
