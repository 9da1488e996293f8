/*
 * Carries one Name string, saved as its own document type by LastActiveTagDatabase.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagController
    {
        public string Name { get; set; }

        public LastActiveTagController(string name)
        {
            Name = name;
        }
    }
}
