using System.Collections.Generic;
using System.Linq;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities.DataTypes
{
    /// <summary>
    /// The prevalue class.
    /// </summary>
    public class Prevalue
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; set; }
    }

    /// <summary>
    /// The prevalues class.
    /// </summary>
    public class Prevalues
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Prevalues" /> class.
        /// </summary>
        /// <param name="propertyEditorAlias">The property editor alias.</param>
        /// <param name="connectionString">The connection string.</param>
        public Prevalues(string propertyEditorAlias, string connectionString)
        {
            SetPrevalues(propertyEditorAlias, connectionString);
        }

        /// <summary>
        /// Sets the prevalues.
        /// </summary>
        /// <param name="propertyEditorAlias">The property editor alias.</param>
        /// <param name="connectionString">The connection string..</param>
        private void SetPrevalues(string propertyEditorAlias, string connectionString)
        {
            // The V6 or V4 query is chosen by whether the schema supports property editor aliases.
            // The list is loaded once in the constructor and never refreshed.
            var values = SqlServerHelper.GetData(Helper.EnvironmentHelper.SupportsPropertyEditorAliasColumn(connectionString) ? Queries.DataType.GetAllPrevaluesForDataTypeV6 : Queries.DataType.GetAllPrevaluesForDataTypeV4,
                connectionString, new System.Data.SqlClient.SqlParameter("@dataTypePropertyEditor", propertyEditorAlias)).Rows.Cast<System.Data.DataRow>().Select(r => new Prevalue
                {
                    Id = r["id"].ToInt(),
                    Value = r["value"].AsString()
                }).ToList();

            SetPrevalues(values);
        }

        #region Properties

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public List<Prevalue> Items { get; private set; }
        private void SetPrevalues(List<Prevalue> value) { Items = value; }

        #endregion
    }
}
