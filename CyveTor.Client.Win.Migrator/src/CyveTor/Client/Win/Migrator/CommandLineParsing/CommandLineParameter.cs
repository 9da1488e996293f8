/*
 * Describes one recognized option: the exact name to match in the arguments, and whether the next
 * argument is its value.
 */
namespace CyveTor.Client.Win.Migrator.CommandLineParsing
{
	public class CommandLineParameter
	{
		private readonly string _name;
		private readonly bool _hasValue;

		public string Name => _name;
		public bool HasValue => _hasValue;


		public CommandLineParameter(string name, bool hasValue)
		{
			_name = name;
			_hasValue = hasValue;
		}
	}
}
