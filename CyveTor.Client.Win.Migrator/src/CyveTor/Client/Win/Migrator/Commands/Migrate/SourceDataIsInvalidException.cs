using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>The source database lacks what the migration needs.</summary>
    public class SourceDataIsInvalidException : Exception
    {
        public SourceDataIsInvalidException(string message)
            : base(message)
        {
        }
    }
}
