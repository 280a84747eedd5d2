/*
 * Raised when a required flag is absent from the arguments; the message names the flag.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	class RequireParameterException : Exception
	{
		public RequireParameterException(string parameter)
			: base("Required parameter " + parameter+ " is missing.")
		{ }
	}
}
