/*
 * Holds a database path and password whose equality and hash code both depend on the two strings.
 * Two instances with the same path and password therefore compare equal and hash alike, so they
 * can serve as dictionary or set keys.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase
{
    public class CyveTorDatabaseInfo
    {
        public string Path { get; private set; }

        public string Password { get; private set; }

        public CyveTorDatabaseInfo(string path, string password)
        {
            Path = path;
            Password = password;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so a derived instance never equals a base instance
            // even when both strings match.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((CyveTorDatabaseInfo)obj);
        }

        protected bool Equals(CyveTorDatabaseInfo other)
        {
            // The comparison is ordinal and case-sensitive, and two null values count as equal.
            return string.Equals(Path, other.Path) && string.Equals(Password, other.Password);
        }

        public override int GetHashCode()
        {
            // A null string contributes 0.
            return ((Path != null ? Path.GetHashCode() : 0) * 397) ^ (Password != null ? Password.GetHashCode() : 0);
        }
    }
}
