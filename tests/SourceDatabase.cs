using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace CMSImport.UmbracoDataProvider.Tests
{
    /// <summary>
    /// A source database for one test: a new SQLite file with the stand-in's schema (or the given
    /// one) and the test's rows. The connection string carries a password, as a real one would.
    /// </summary>
    internal static class SourceDatabase
    {
        public const string MediaType = "B796F64C-1F99-4FFB-B886-4BF4BC011A9C";

        public static string Create(params string[] statements)
        {
            return CreateWithSchema(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(SourceDatabase).Assembly.Location), "SqlServer", "schema.sql")), statements);
        }

        public static string CreateWithSchema(string schema, params string[] statements)
        {
            var path = Path.Combine(Path.GetTempPath(), "source-" + Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                foreach (var sql in new[] { schema }.Concat(statements))
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
            }
            return "Data Source=" + path + ";Password=secret";
        }

        /// <summary>
        /// Media: folder Photos (1050) holding Beach (1060, a file path) and Sunset (1061, image
        /// cropper JSON with key SunsetKey), their file property type 5 (umbracoFile).
        /// </summary>
        public static readonly string[] Media =
        {
            "INSERT INTO umbracoNode (id, parentID, path, text, nodeObjectType, uniqueID) VALUES " +
            "(1050, -1, '-1,1050', 'Photos', '" + MediaType + "', '0b1f9c1e-5f35-4f0e-9a4f-1f0f4e6e1050')," +
            "(1060, 1050, '-1,1050,1060', 'Beach', '" + MediaType + "', '0b1f9c1e-5f35-4f0e-9a4f-1f0f4e6e1060')," +
            "(1061, 1050, '-1,1050,1061', 'Sunset', '" + MediaType + "', '" + SunsetKey + "')",
            "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias) VALUES (5, 1032, 'umbracoFile', 'Umbraco.UploadField')",
            "INSERT INTO cmsPropertyData (contentNodeId, propertytypeid, dataNvarchar, dataNtext) VALUES " +
            "(1060, 5, '/media/1060/beach.jpg', NULL), (1061, 5, NULL, '{\"src\": \"/media/1061/sunset.jpg\", \"crops\": []}')"
        };

        /// <summary>
        /// Member groups Gold (3001) and Silver (3002), of node -3's type, and member 4001 (jdoe).
        /// </summary>
        public static readonly string[] Members =
        {
            "INSERT INTO umbracoNode (id, text, nodeObjectType) VALUES (-3, 'Member groups', 'groups'), (3001, 'Gold', 'groups'), (3002, 'Silver', 'groups')",
            "INSERT INTO cmsMember (nodeId, LoginName) VALUES (4001, 'jdoe')"
        };

        public const string SunsetKey = "6d0e2f2a-3c51-4a3b-8c67-2b9d1d7e1061";
    }
}
