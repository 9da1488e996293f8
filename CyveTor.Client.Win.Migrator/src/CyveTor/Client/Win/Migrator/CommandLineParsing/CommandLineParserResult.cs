/*
 * Holds the parser's output: the command from the first argument, plus option values keyed by
 * declared name. Flag options are stored as empty strings.
 */
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
	public class CommandLineParserResult
	{
		private readonly string _command;
		private readonly IReadOnlyDictionary<string, string> _parameters;
		public string Command => _command;
		public IReadOnlyDictionary<string, string> Parameters => _parameters;


		public CommandLineParserResult(string command, IReadOnlyDictionary<string, string> parameters)
		{
			_command = command;
			_parameters = parameters;
		}
	}
}
