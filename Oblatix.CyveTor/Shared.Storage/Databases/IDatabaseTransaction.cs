using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases.Sql;

namespace Shared.Storage.Databases
{
    /// <summary>
    /// A transaction on a database: what runs through it is kept only when it is committed.
    /// </summary>
    public interface IDatabaseTransaction : IDisposable
    {
        /// <summary>Runs a statement; gives the number of rows it changed.</summary>
        Task<int> ExecuteAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        Task<IReadOnlyList<DbRow>> QueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        /// <summary>Adds rows to a table, each row holding a value for each of the table's columns.</summary>
        Task InsertAsync(SqlTable table, DbRow[] rows, CancellationToken cancellationToken);

        void Commit();
    }
}
