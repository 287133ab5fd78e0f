using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.UmbracoDictionary
{
    /// <summary>
    /// The dictionary entity class.
    /// </summary>
    public class DictionaryEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryEntity" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public DictionaryEntity(string connectionString)
        {
            this.SetConnectionString(connectionString);
        }

        /// <summary>
        /// Gets all items.
        /// </summary>
        /// <returns>All items.</returns>
        public DataTable GetAllItems()
        {
            StringBuilder cols = new StringBuilder();
            StringBuilder inString = new StringBuilder();

            // Every language in umbracoLanguage produces one pivot column.
            SetColumns(new LanguageEntities(ConnectionString).GetAll(), cols, inString);

            // The pivot returns one row per text, parent and id combination, with one value column
            // per language id; MAX picks the value when several match.
            return SqlServerHelper.GetData(string.Format(@"
                SELECT * FROM (
		                        SELECT text, parent, languageId, value, id
		                        FROM [cmsLanguageText]
                        ) AS xxx

                        PIVOT (
	                        MAX([value])
	                        FOR languageId IN ({1})
                        ) AS pvt
                ", cols, inString.ToString().TrimEnd(',')), ConnectionString);
        }

        /// <summary>
        /// Sets the columns.
        /// </summary>
        /// <param name="languages">The languages.</param>
        /// <param name="cols">The columns.</param>
        /// <param name="inString">In string.</param>
        private static void SetColumns(IEnumerable<LanguageEntity> languages, StringBuilder cols, StringBuilder inString)
        {
            foreach (LanguageEntity le in languages)
            {
                // GetAll already wraps the ISO code in brackets, so language 1 with code en-US
                // gives "[1] AS [[en-US]],".
                cols.AppendFormat("[{0}] AS [{1}],", le.LanguageId, le.LanguageIsoCode);
                inString.AppendFormat("[{0}],", le.LanguageId);
            }
        }

        #region Properties

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        #endregion
    }

    /// <summary>
    /// The language entities.
    /// </summary>
    public class LanguageEntities
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageEntities" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public LanguageEntities(string connectionString)
        {
            this.SetConnectionString(connectionString);
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns>All the available languages.</returns>
        public List<LanguageEntity> GetAll()
        {
            // Languages are read in the order the database returns them, with no explicit
            // ordering, and that order sets the order of the dictionary columns.
            return SqlServerHelper.GetData(@"SELECT id, languageISOCode FROM umbracoLanguage", ConnectionString).Rows.Cast<DataRow>().Select(r => new LanguageEntity(r["id"].ToInt(), string.Format("[{0}]", r["languageISOCode"])))
                                              .ToList();
        }

        #region Properties

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }
        private void SetConnectionString(string value) { ConnectionString = value; }

        #endregion
    }

    /// <summary>
    /// The language entity.
    /// </summary>
    public class LanguageEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageEntity" /> class.
        /// </summary>
        /// <param name="languageId">The language id.</param>
        /// <param name="languageIsoCode">The language ISO code.</param>
        public LanguageEntity(int languageId, string languageIsoCode)
        {
            this.SetLanguageId(languageId);
            this.SetLanguageIsoCode(languageIsoCode);
        }

        /// <summary>
        /// Gets the language id.
        /// </summary>
        /// <value>The language id.</value>
        public int LanguageId { get; private set; }
        private void SetLanguageId(int value) { LanguageId = value; }

        /// <summary>
        /// Gets the language ISO code.
        /// </summary>
        /// <value>The language ISO code.</value>
        public string LanguageIsoCode { get; private set; }
        private void SetLanguageIsoCode(string value) { LanguageIsoCode = value; }
    }
}
