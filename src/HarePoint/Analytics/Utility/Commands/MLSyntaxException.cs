/*
 * Exception type with no data of its own beyond an optional message.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	public class MLSyntaxException : Exception
	{
		public MLSyntaxException()
		{ }

		public MLSyntaxException(string message)
			: base(message)
		{ }
	}
}
