/*
 * Base for console commands: Process runs the three overridable hooks in order, and results and
 * errors are written to standard output as text.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	public class CommandBase
	{
		protected virtual void BeginProcessing()
		{

		}

		protected virtual void ProcessRecord()
		{

		}

		protected virtual void EndProcessing()
		{

		}

		public void Process()
		{
			BeginProcessing();
			ProcessRecord();
			EndProcessing();
		}

		public void WriteObject(object obj)
		{
			Console.WriteLine(obj.ToString());
		}

		public void WriteError(Exception exception)
		{
			Console.WriteLine("ERROR: {0}", exception.Message);
		}
	}
}
