using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Oblatix.CyveTor.Shared.Database
{
    /// <summary>
    /// Runs SQL on an open connection; a parameter's name may be given with or without its '@'.
    /// </summary>
    public static class DbConnectionExtensions
    {
        /// <summary>The values of each row of a query by column position, null for a NULL column.</summary>
        public static IEnumerable<object[]> ExecuteReader(this IDbConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            foreach (var record in connection.Enumerate(sql, parameters))
            {
                var values = new object[record.FieldCount];
                record.GetValues(values);
                yield return Array.ConvertAll(values, value => value is DBNull ? null : value);
            }
        }

        /// <summary>The rows of a query, each while the reader stands on it.</summary>
        public static IEnumerable<IDataRecord> Enumerate(this IDbConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var command = CreateCommand(connection, sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    yield return reader;
                }
            }
        }

        /// <summary>The first column of the first row, or the default when there is none.</summary>
        public static T ExecuteScalar<T>(this IDbConnection connection, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var command = CreateCommand(connection, sql, parameters))
            {
                return ConvertValue<T>(command.ExecuteScalar());
            }
        }

        /// <summary>The value of the named column, or the default when it is null.</summary>
        public static T Get<T>(this IDataRecord record, string name)
        {
            return ConvertValue<T>(record[name]);
        }

        private static IDbCommand CreateCommand(IDbConnection connection, string sql, KeyValuePair<string, object>[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters)
            {
                var dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key.StartsWith("@") ? parameter.Key : "@" + parameter.Key;
                dbParameter.Value = parameter.Value ?? DBNull.Value;
                command.Parameters.Add(dbParameter);
            }

            return command;
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null || value is DBNull)
            {
                return default;
            }

            if (value is T typedValue)
            {
                return typedValue;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
