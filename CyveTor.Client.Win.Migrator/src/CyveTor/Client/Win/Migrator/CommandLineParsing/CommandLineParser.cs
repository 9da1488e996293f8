/*
 * Splits raw arguments into a command and a map of option values. The first argument is the
 * command, and the remaining arguments are scanned for known option names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
	public class CommandLineParser
	{
		public static CommandLineParserResult Parse(string[] args, params CommandLineParameter[] commandLineParameters)
		{
			// With no arguments there is no command, so null is returned instead of a result, and
			// callers must check for it.
			if (args.Length < 1)
				return null;

			var command = args[0];
			var parameters = new Dictionary<string, string>();

			for (var i = 1; i < args.Length; i++)
			{
				var arg = args[i];

				// An argument that matches no known option is skipped. This includes stray values.
				var commandLineParameter = commandLineParameters.FirstOrDefault(p => string.Equals(p.Name, arg, StringComparison.OrdinalIgnoreCase));
				if (commandLineParameter == null)
					continue;

				string value = null;
				if (commandLineParameter.HasValue)
				{
					// Advancing i uses up the value token. For example, "migrate data-dir
					// logs-dir" stores data-dir as "logs-dir". A value option given as the last
					// argument gets null and is dropped.
					if (++i < args.Length)
						value = args[i];
				}
				else
				{
					value = string.Empty;
				}

				if (value == null)
					continue;

				// Only the first occurrence of a repeated option is kept. Keys use the declared
				// name, not the casing typed on the command line.
				if (!parameters.ContainsKey(commandLineParameter.Name))
					parameters.Add(commandLineParameter.Name, value);
			}

			return new CommandLineParserResult(command, parameters);
		}
	}
}
