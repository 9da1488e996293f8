/*
 * Mutable saved rounding options for a time sheet: an on/off switch, an integer precision, a
 * RoundingOption from the shared time sheet namespace, and a flag about rounding to zero.
 */
using Oblatix.CyveTor.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
	public class SourceRoundViewSave
	{
		#region Fields

		private bool _EnableRounding;

		private int _RoundingPrecision;

		private RoundingOption _RoundingOption;

		/// <summary>
		/// Stored separately from EnableRounding; nothing here links the two.
		/// </summary>
		private bool _NeverRoundToZero;

		#endregion

		#region Properties

		public bool EnableRounding
		{
			get { return _EnableRounding; }
			set { _EnableRounding = value; }
		}

		public int RoundingPrecision
		{
			get { return _RoundingPrecision; }
			set { _RoundingPrecision = value; }
		}

		public RoundingOption RoundingOption
		{
			get { return _RoundingOption; }
			set { _RoundingOption = value; }
		}

		public bool NeverRoundToZero
		{
			get { return _NeverRoundToZero; }
			set { _NeverRoundToZero = value; }
		}

		#endregion
	}
}
