/*
 * Probes the database schema by running a query against a column and treating any exception as
 * meaning that column is absent. Each check returns true when its query runs and false on any
 * failure, including a connection error, so false does not tell a missing column apart from an
 * unreachable database.
 */
using CMSImportLibrary.Helpers;

namespace CMSImport.UmbracoDataProvider.Helper
{
    public static class EnvironmentHelper
    {
        public static bool SupportsMasterDocumentType(string connectionString)
        {
            try
            {
                SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetCmsDocumentTypeMasterContentTypeColumn, connectionString);
                return true;
            }
            catch
            {

            }

            return false;
        }

        public static bool SupportsPropertyEditorAliasColumn(string connectionString)
        {
            try
            {
                SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetDataTypePropertyEditorAliasColumn, connectionString);
                return true;
            }
            catch
            {

            }

            return false;
        }
    }
}
