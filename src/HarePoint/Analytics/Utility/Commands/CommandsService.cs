/*
 * Finds command classes by reflection, binds command-line arguments to their flagged properties,
 * runs them, and builds the help text. A command is a type in this namespace that carries
 * CommandAttribute, keyed by its name, and its parameters are public properties that carry
 * CommandParameter. ExecuteCommand picks the type by the first argument, creates it, converts and
 * assigns each flag's value, then calls Process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace HarePoint.Analytics.Utility.Commands
{
	class CommandsService
	{
		/// <summary>
		/// Two types with the same command name make ToDictionary throw, since attribute equality
		/// compares only the name.
		/// </summary>
		Dictionary<CommandAttribute, Type> GetExistingCommands()
		{
			return Assembly.GetExecutingAssembly().GetTypes()
				.Where(t=>t.FullName.StartsWith("HarePoint.Analytics.Utility.Commands"))
				.Where(t => t.GetCustomAttributes(true).Any(a => a is CommandAttribute))
				.ToList()
				.ToDictionary(c => c.GetCustomAttributes(true).Where(a => a is CommandAttribute).First() as CommandAttribute, c => c);
		}

		public void ExecuteCommand(string[] args)
		{
			// args must hold at least one element; an unknown command name runs nothing and
			// reports nothing.
			var foundCommand = GetExistingCommands().Where(c => c.Key.Command == args[0]);
			if (foundCommand.Any())
			{
				ExecuteCommand(foundCommand.First().Value, args);
			}
		}

		void ExecuteCommand(Type commandType, string[] args)
		{
			var commandParameters = GetCommandParameters(commandType);

			var commandExecutor = (CommandBase)Activator.CreateInstance(commandType);

			if (!commandParameters.Any())
			{
				commandExecutor.Process();
				return;
			}

			foreach (var parameterName in commandParameters.Keys)
			{
				CommandParameter parameter = commandParameters[parameterName];
				var property = commandType.GetProperty(parameterName, BindingFlags.Public | BindingFlags.Instance);
				// A flag is found anywhere in args by exact, case-sensitive match, and its value
				// is the argument that follows it.
				int parameterIndex = Array.IndexOf(args, parameter.Parameter);
				if (parameterIndex < 0)
				{
					if (parameter.IsRequired)
					{
						throw new RequireParameterException(parameter.Parameter);
					}
					continue;
				}

				string paramValue = null;

				if (args.Length > parameterIndex + 1)
				{
					paramValue = args[parameterIndex + 1];
					// A following argument that starts with a dash is taken as the next flag, so
					// this flag has no value; a negative number such as -5 is read the same way.
					if (paramValue.StartsWith("-"))
					{
						paramValue = null;
					}
					else if (parameter.AllowedValues != null
						&& !parameter.AllowedValues.Any(cp => cp.ToLower() == paramValue))
					{
						// Each allowed value is lowercased and then compared with the argument
						// exactly as typed.
						throw new NotSupportedParameterValueException(parameter.Parameter, parameter.AllowedValues);
					}
				}

				if (paramValue == null)
				{
					// A bare bool flag means true: for args ["use-default-theme", "-default"] the
					// flag is at index 1, no argument follows, and "True" converts to true.
					if (property.PropertyType == typeof(bool))
					{
						paramValue = true.ToString();
					}
					else
					{
						throw new RequireParameterValueException(parameter.Parameter);
					}
				}

				object valueObject = null;

				try
				{
					// For "-days 30" the text "30" becomes Int32 30 before it is set on Days; any
					// conversion failure is rethrown as a type error that names the flag.
					valueObject = ConvertStringToType(property.PropertyType, paramValue);
				}
				catch
				{
					throw new NotSupportedParameterValueTypeException(parameter.Parameter, property.PropertyType);
				}

				property.SetValue(commandExecutor, valueObject, null);
			}

			// Process runs only after every flagged property found in args has been set.
			commandExecutor.Process();
		}

		public string GetHelpMessage()
		{
			var commands = GetExistingCommands();

			StringBuilder commandsMsgBuilder = new StringBuilder();

			foreach (var command in commands)
			{

				commandsMsgBuilder.AppendLine("Command name " + command.Key.Command + ".");

				var parameters = GetCommandParameters(command.Value);

				foreach (var parameter in parameters)
				{
					commandsMsgBuilder.AppendLine("\tParameter " + parameter.Value.Parameter + ":");
					commandsMsgBuilder.AppendLine("\t\t" + GetParameterRequiredMsg(parameter.Value.IsRequired));
					if (parameter.Value.AllowedValues != null
						&& parameter.Value.AllowedValues.Length > 0)
					{
						commandsMsgBuilder.AppendLine("\t\t" + GetParameterAllowedValuesMsg(parameter.Value.AllowedValues));
					}
				}

				commandsMsgBuilder.AppendLine("");
			}

			return commandsMsgBuilder.ToString();
		}

		string GetParameterRequiredMsg(bool isRequired)
		{
			if (!isRequired)
			{
				return "Optional";
			}

			return "Required";
		}

		string GetParameterAllowedValuesMsg(string[] allowedValues)
		{
			if (allowedValues == null || !allowedValues.Any())
			{
				return string.Empty;
			}

			return "Allowed values: "+string.Join("; ", allowedValues);
		}

		object ConvertStringToType(Type type, string value)
		{
			if (type == typeof(bool))
			{
				return Convert.ToBoolean(value);
			}

			if (type == typeof(int))
			{
				return Convert.ToInt32(value);
			}

			if (type == typeof(Int64))
			{
				return Convert.ToInt64(value);
			}

			if (type == typeof(float))
			{
				return Convert.ToSingle(value);
			}

			if (type == typeof(double) || type == typeof(decimal))
			{
				return Convert.ToDouble(value);
			}

			return value.ToString();
		}

		Dictionary<string, CommandParameter> GetCommandParameters(Type commandType)
		{
			// GetProperties returns only public properties, so a flag on a non-public property is
			// ignored; the dictionary keeps the first property seen for each name.
			var properties = commandType.GetProperties().Where(p => p.GetCustomAttributes(true).Any(a => a is CommandParameter)).ToList();

			var commandParameters = new Dictionary<string, CommandParameter>();

			foreach (var property in properties)
			{
				if (commandParameters.ContainsKey(property.Name))
				{
					continue;
				}

				var propertyAttribute = property.GetCustomAttributes(true).Where(p => p is CommandParameter).FirstOrDefault() as CommandParameter;

				commandParameters.Add(property.Name, propertyAttribute);
			}

			return commandParameters;
		}
	}
}
