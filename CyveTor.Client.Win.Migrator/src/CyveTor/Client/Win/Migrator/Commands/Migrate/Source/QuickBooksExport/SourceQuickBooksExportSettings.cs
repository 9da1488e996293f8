/*
 * An export's stored settings: application credentials, realm and environment, the customer, item
 * and department each as a reference plus a name, trailing seconds to skip, a unit price and an
 * output file path.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport
{
	public class SourceQuickBooksExportSettings
	{
		public string ApplicationId { get; set; }
		public string ApplicationSecret { get; set; }
		public string RealmId { get; set; }
		public string Environment { get; set; }
		public string CustomerRef { get; set; }
		public string CustomerName { get; set; }
		public string ItemRef { get; set; }
		public string ItemName { get; set; }
		public string DepartmentRef { get; set; }
		public string DepartmentName { get; set; }
		public int SkipLastNSeconds { get; set; }
		public decimal UnitPrice { get; set; }
		public string OutputFilePath { get; set; }
	}
}
