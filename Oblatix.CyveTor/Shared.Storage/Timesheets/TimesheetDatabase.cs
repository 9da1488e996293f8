/*
 * Stores timesheets as documents in the shared document database.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.Timesheets
{
    public class TimesheetDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public TimesheetDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            // Runs in the constructor, so the Timesheet document type is configured before any
            // Add.
            _documentDatabase.Configure(DocumentConfiguration.Create<Timesheet>());
        }

        public Task<Timesheet> Add(Timesheet timesheet, CancellationToken cancellationToken)
        {
            // Returns whatever timesheet the document database's create call yields.
            return _documentDatabase.CreateAsync(timesheet, cancellationToken);
        }
    }
}
