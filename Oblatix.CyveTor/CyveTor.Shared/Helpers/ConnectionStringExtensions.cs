namespace CyveTor.Shared.Helpers
{
    public static class ConnectionStringExtensions
    {
        /// <summary>A password as a value of a connection string: quoted, so that ';', '=' and quotes stay in it.</summary>
        public static string EncodePassword(this string password)
        {
            return "'" + password.Replace("'", "''") + "'";
        }
    }
}
