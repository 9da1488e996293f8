/*
 * Reads the export settings stored in the source database and copies them one field at a time into
 * the new settings object, or gives null when the source holds none.
 */
using System.Threading;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Shared.Storage.QuickBooksSettings;

class QuickBooksSettingsMigrator
{
	public static QuickBooksSettings MigrateQuickBooksSettings(SourceDatabaseReader sourceDatabase, CancellationToken cancellationToken)
	{
		var sourceQuickBooksExportSettings = sourceDatabase.GetQuickBooksExportSettings(cancellationToken);
		// A null result tells the caller there is nothing to migrate, and no empty settings object
		// is made in that case.
		if (sourceQuickBooksExportSettings is null)
			return null;

		// Each property is assigned from the source property of the same name, with no conversion,
		// check or default.
		return new QuickBooksSettings
		       {
			       ApplicationId = sourceQuickBooksExportSettings.ApplicationId,
			       ApplicationSecret = sourceQuickBooksExportSettings.ApplicationSecret,
			       RealmId = sourceQuickBooksExportSettings.RealmId,
			       Environment = sourceQuickBooksExportSettings.Environment,
			       CustomerRef = sourceQuickBooksExportSettings.CustomerRef,
			       CustomerName = sourceQuickBooksExportSettings.CustomerName,
			       ItemRef = sourceQuickBooksExportSettings.ItemRef,
			       ItemName = sourceQuickBooksExportSettings.ItemName,
			       DepartmentRef = sourceQuickBooksExportSettings.DepartmentRef,
			       DepartmentName = sourceQuickBooksExportSettings.DepartmentName,
			       SkipLastNSeconds = sourceQuickBooksExportSettings.SkipLastNSeconds,
			       UnitPrice = sourceQuickBooksExportSettings.UnitPrice,
			       OutputFilePath = sourceQuickBooksExportSettings.OutputFilePath
		       };
	}
}
