/*
 * Integer codes for four entity kinds, held as named constants.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase
{
    public static class EntityTypes
    {
        public const int Activity = 1;
        public const int Group = 2;
        public const int GroupList = 3;
        public const int Folder = 4;
    }
}
