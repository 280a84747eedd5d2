/*
 * Marks a command class with its command-line name and help text; equality and hashing use only
 * the name, so the attribute can serve as a dictionary key.
 */
using System;

namespace HarePoint.Analytics.Utility.Commands
{

	class CommandAttribute : Attribute
	{
		public string Command { get; }

		public string Description { get; }

		public CommandAttribute(string command, string description)
		{
			Command = command;
			Description = description;
		}

		public override int GetHashCode()
		{
			return Command.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is CommandAttribute))
			{
				return false;
			}
			return (Command.Equals((obj as CommandAttribute).Command));
		}
	}
}
