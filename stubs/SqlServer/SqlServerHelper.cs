// Stand-in for SQL Server and for the host's SqlServerHelper that sends the plug-in's statements to
// it. SQL Server can't run here: each statement is first parsed by the T-SQL parser
// (Microsoft.SqlServer.TransactSql.ScriptDom) and refused, as SQL Server refuses it, when it does not
// parse or uses a variable that no parameter declares; a statement that passes runs on SQLite
// (Mono.Data.Sqlite) against the file that the connection string's Data Source names. Only what
// SQLite lacks is rewritten: TOP n (to LIMIT n) and PIVOT over a derived table (to GROUP BY with one
// aggregate of CASE a pivoted column).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Mono.Data.Sqlite;

namespace CMSImportLibrary.Helpers
{
    public static class SqlServerHelper
    {
        public static DataTable GetData(string sql, string connectionString, params SqlParameter[] parameters)
        {
            using (var connection = Open(connectionString))
            using (var command = CreateCommand(connection, sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Like SqlClient, a repeated column name gets a number.
                    var name = reader.GetName(i);
                    for (int n = 1; table.Columns.Contains(name); n++)
                        name = reader.GetName(i) + n;
                    table.Columns.Add(name, typeof(object));
                }
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        /// <summary>
        /// The first column of the first row as T; default(T) when there is no row or it is NULL.
        /// </summary>
        public static T ExecuteScalar<T>(string sql, string connectionString, params SqlParameter[] parameters)
        {
            using (var connection = Open(connectionString))
            using (var command = CreateCommand(connection, sql, parameters))
            {
                var value = command.ExecuteScalar();
                if (value == null || value == DBNull.Value)
                    return default(T);
                if (typeof(T) == typeof(string))
                    return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The rows as a name/value collection: the key column's text with the value column's text.
        /// </summary>
        public static NameValueCollection GetList(string sql, string keyColumn, string valueColumn, string connectionString, params SqlParameter[] parameters)
        {
            var list = new NameValueCollection();
            foreach (DataRow row in GetData(sql, connectionString, parameters).Rows)
                list.Add(Convert.ToString(row[keyColumn], CultureInfo.InvariantCulture), Convert.ToString(row[valueColumn], CultureInfo.InvariantCulture));
            return list;
        }

        /// <summary>
        /// The first column of every row as text.
        /// </summary>
        public static List<string> GetStringList(string sql, string connectionString, params SqlParameter[] parameters)
        {
            return GetData(sql, connectionString, parameters).Rows.Cast<DataRow>()
                .Select(r => Convert.ToString(r[0], CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Whether the connection string opens a database; nothing is created.
        /// </summary>
        public static bool ValidateSqlConnection(string connectionString)
        {
            try
            {
                using (var connection = Open(connectionString))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT count(*) FROM sqlite_master";
                    command.ExecuteScalar();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string HidePasswordFromConnectionString(string connectionString)
        {
            return Regex.Replace(connectionString ?? string.Empty, @"(?i)\b(password|pwd)(\s*=\s*)(""[^""]*""|'[^']*'|[^;]*)", "$1$2*****");
        }

        private static SqliteConnection Open(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource) || !File.Exists(Convert.ToString(dataSource)))
                throw new InvalidOperationException("The connection string names no existing database.");
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Convert.ToString(dataSource), FailIfMissing = true }.ToString());
            connection.Open();
            return connection;
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, SqlParameter[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = ToSqlite(sql, parameters);
            foreach (var parameter in parameters)
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            return command;
        }

        /// <summary>
        /// Checks the statement as SQL Server would and gives the text SQLite runs.
        /// </summary>
        private static string ToSqlite(string sql, SqlParameter[] parameters)
        {
            IList<ParseError> errors;
            var fragment = new TSql160Parser(true).Parse(new StringReader(sql), out errors);
            if (errors.Count > 0)
                throw new InvalidOperationException("Incorrect syntax: " + string.Join("; ", errors.Select(e => string.Format("line {0}, column {1}: {2}", e.Line, e.Column, e.Message))));

            var visitor = new StatementVisitor();
            fragment.Accept(visitor);
            var undeclared = visitor.Variables.FirstOrDefault(v => !parameters.Any(p => string.Equals(p.ParameterName, v, StringComparison.OrdinalIgnoreCase)));
            if (undeclared != null)
                throw new InvalidOperationException(string.Format("Must declare the scalar variable \"{0}\".", undeclared));

            // TOP n of each query becomes LIMIT n at its end; edits run from the end of the text.
            var edits = new List<Tuple<int, int, string>>();
            foreach (var query in visitor.TopQueries)
            {
                var top = query.TopRowFilter;
                if (top.Percent || top.WithTies)
                    throw new NotSupportedException("TOP with PERCENT or WITH TIES");
                edits.Add(Tuple.Create(top.StartOffset, top.FragmentLength, string.Empty));
                edits.Add(Tuple.Create(query.StartOffset + query.FragmentLength, 0, " LIMIT " + sql.Substring(top.Expression.StartOffset, top.Expression.FragmentLength)));
            }
            foreach (var pivot in visitor.Pivots)
                edits.Add(Tuple.Create(pivot.StartOffset, pivot.FragmentLength, ToGroupBy(pivot, sql)));
            foreach (var edit in edits.OrderByDescending(e => e.Item1))
                sql = sql.Remove(edit.Item1, edit.Item2).Insert(edit.Item1, edit.Item3);
            return sql;
        }

        /// <summary>
        /// "(SELECT ...) AS s PIVOT (AGG(v) FOR p IN ([a], [b])) AS t" as "(SELECT other columns,
        /// AGG(CASE WHEN p = 'a' THEN v END) AS [a], ... FROM (SELECT ...) AS s GROUP BY other columns) AS t".
        /// </summary>
        private static string ToGroupBy(PivotedTableReference pivot, string sql)
        {
            var source = pivot.TableReference as QueryDerivedTable;
            var query = source == null ? null : source.QueryExpression as QuerySpecification;
            if (query == null || pivot.ValueColumns.Count != 1 || query.SelectElements.Any(e => !(e is SelectScalarExpression)))
                throw new NotSupportedException("PIVOT over anything but a derived table's listed columns");
            var pivotColumn = pivot.PivotColumn.MultiPartIdentifier.Identifiers.Last().Value;
            var valueColumn = pivot.ValueColumns[0].MultiPartIdentifier.Identifiers.Last().Value;
            var grouping = query.SelectElements.Cast<SelectScalarExpression>()
                .Select(e => e.ColumnName != null ? e.ColumnName.Value : ((ColumnReferenceExpression)e.Expression).MultiPartIdentifier.Identifiers.Last().Value)
                .Where(c => !c.Equals(pivotColumn, StringComparison.OrdinalIgnoreCase) && !c.Equals(valueColumn, StringComparison.OrdinalIgnoreCase)).ToList();
            var conflict = pivot.InColumns.FirstOrDefault(c => grouping.Contains(c.Value, StringComparer.OrdinalIgnoreCase));
            if (conflict != null)
                throw new InvalidOperationException(string.Format("The column name \"{0}\" specified in the PIVOT operator conflicts with the existing column name in the PIVOT argument.", conflict.Value));

            int number;
            var aggregate = string.Join(".", pivot.AggregateFunctionIdentifier.Identifiers.Select(i => i.Value));
            var columns = grouping.Select(Quote).Concat(pivot.InColumns.Select(c => string.Format("{0}(CASE WHEN {1} = {2} THEN {3} END) AS {4}",
                aggregate, Quote(pivotColumn), int.TryParse(c.Value, out number) ? c.Value : "'" + c.Value.Replace("'", "''") + "'", Quote(valueColumn), Quote(c.Value))));
            return string.Format("(SELECT {0} FROM {1}{2}) AS {3}", string.Join(", ", columns), sql.Substring(source.StartOffset, source.FragmentLength),
                grouping.Count == 0 ? string.Empty : " GROUP BY " + string.Join(", ", grouping.Select(Quote)), Quote(pivot.Alias.Value));
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private sealed class StatementVisitor : TSqlFragmentVisitor
        {
            public readonly List<QuerySpecification> TopQueries = new List<QuerySpecification>();
            public readonly List<PivotedTableReference> Pivots = new List<PivotedTableReference>();
            public readonly List<string> Variables = new List<string>();

            public override void Visit(QuerySpecification node)
            {
                if (node.TopRowFilter != null)
                    TopQueries.Add(node);
            }

            public override void Visit(PivotedTableReference node)
            {
                Pivots.Add(node);
            }

            public override void Visit(VariableReference node)
            {
                Variables.Add(node.Name);
            }
        }
    }
}
