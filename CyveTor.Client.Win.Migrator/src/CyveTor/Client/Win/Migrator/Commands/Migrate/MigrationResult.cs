/*
 * Process-wide static flag that any code can set, recording whether the migration completed.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    public static class MigrationResult
    {
        public static bool Completed { get; set; }
    }
}
