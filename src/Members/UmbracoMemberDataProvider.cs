/*
 * Supplies member records from an Umbraco database to the import, and turns media references found
 * in them into file paths and names. The caller sets DataSource (a connection string) and
 * MemberTypeAlias before use. GetData passes both to a MembersEntity and returns its members as a
 * data reader. The media resolver methods look values up through MediaHelper against the same
 * DataSource, which they reach through DataProvider, and DataProvider returns this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CMSImport.Extensions.Providers;
using CMSImport.Extensions.Providers.DataProviders;
using CMSImport.Extensions.Resolvers;
using CMSImport.Extensions.State;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using CMSImport.UmbracoDataProvider.Export.Helpers;
using CMSImportCore;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;

namespace CMSImport.UmbracoDataProvider.Members
{
    /// <summary>
    ///     Responsible for
    ///     - Retrieving Umbraco data
    ///     - Resolving media links
    ///     - Providing data and paths
    /// </summary>
    [Serializable]
    [DataProvider(Alias = "Umbraco members",
        ExcludeForImportProviders = "Content"
        )]
    public class UmbracoMemberDataProvider : DataProvider, IMediaResolver
    {
        public override IDataReader GetData()
        {
            // A new entity is built on each call, so changes to DataSource or MemberTypeAlias
            // between calls take effect.
            var umbracoExportEntity = new MembersEntity(DataSource, MemberTypeAlias);
            return umbracoExportEntity.GetAllMembers().CreateDataReader();
        }

        public override List<ProviderConfirmOption> GetConfirmOptions()
        {
            // The connection string is shown with its password hidden, next to the chosen member
            // type alias.
            return new List<ProviderConfirmOption>
            {
                new ProviderConfirmOption(TextHelper.GetText("dpConfirmDatabase"),
                    SqlServerHelper.HidePasswordFromConnectionString(DataSource)),
                new ProviderConfirmOption(TextHelper.GetText("dpMemberType"), MemberTypeAlias)
            };
        }

        public string MemberTypeAlias { get; set; }

        public override bool IsSupported
        {
            // Unavailable while the product license is a trial.
            get { return !ProductLicense.Instance.IsTrial(); }
        }

        public ResolverResult ResolveMediaLinks(object value, string propertyEditorAlias, ImportState state)
        {
            // The value is read as a node id with ToInt and looked up in DataSource.
            var path = MediaHelper.GetFileName(new ExportNodeEntity(value.ToInt(), DataProvider.DataSource),
                DataProvider.DataSource);
            // A null or empty file name is reported as not found rather than returned as a path.
            if (!string.IsNullOrEmpty(path))
            {
                return new ResolverResult {Status = ResolverStatus.MediaFilePathResolved, Value = path};
            }
            return new ResolverResult { Status = ResolverStatus.MediaFilePathNotFound };
        }

        public string ResolveMediaPath(string path)
        {
            return MediaHelper.GetUmbracoPath(path, DataProvider.DataSource);
        }

        public string ResolveMediaName(string fileName)
        {
            return MediaHelper.GetUmbracoFileName(RemoveExtensionAndDimensions(fileName), DataProvider.DataSource);
        }

        private string RemoveExtensionAndDimensions(string path)
        {
            // The calls run innermost first: the media folder is replaced, then the dimensions are
            // removed, then the extension.
            return MediaImportHelper.GetImageUrlWithoutExtension(MediaImportHelper.GetImageUrlWithoutDimensions(MediaImportHelper.ReplaceMediaFolder(path)));
        }

        public DataProvider DataProvider
        {
            get { return this; }
        }

        public override bool StoreImportStateGuidOnDataSourceKey
        {
            // With false, the import state GUID is not stored on the data source key for this
            // provider.
            get { return false; }
        }
    }
}
