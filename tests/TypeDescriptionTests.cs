/*
 * Checks how the export entities describe the source: content and member types with their
 * properties, member groups, languages, nodes and prevalues, each read from a fixture database
 * built for the test. The last test builds a database with an older column layout. It shows
 * EnvironmentHelper's probes switching the queries between the two layouts.
 */
using System.Linq;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Content;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.DataTypes;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.UmbracoDictionary;
using CMSImport.UmbracoDataProvider.Helper;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class TypeDescriptionTests
    {
        /// <summary>
        /// Every content type starts with these seven fixed attributes, in this order, before any
        /// real property.
        /// </summary>
        private static readonly string[] FixedContentAliases = { "@id", "@parentID", "@nodeName", "@createDate", "@updateDate", "@publishDate", "@expireDate" };

        [Fact]
        public void ContentTypeListsFixedOwnMasterAndCompositionProperties()
        {
            // textPage (1100) has basePage (1101) as master and seo (1102) as a composition. seo
            // also defines title, which basePage already gives.
            var source = SourceDatabase.Create(
                "INSERT INTO umbracoNode (id, text) VALUES (1100, 'Text page'), (1101, 'Base page'), (1102, 'SEO')",
                "INSERT INTO cmsContentType (nodeId, alias, masterContentType) VALUES (1100, 'textPage', 1101), (1101, 'basePage', NULL), (1102, 'seo', NULL)",
                "INSERT INTO cmsContentType2ContentType (parentContentTypeId, childContentTypeId) VALUES (1102, 1100)",
                "INSERT INTO cmsDataType (nodeId, propertyEditorAlias, dbType) VALUES (2010, 'Umbraco.TinyMCEv3', 'Ntext')",
                "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias, dataTypeId) VALUES " +
                "(20, 1100, 'bodyText', 'Umbraco.TinyMCEv3', 2010), (22, 1101, 'title', 'Umbraco.Textbox', NULL), (23, 1102, 'metaTitle', 'Umbraco.Textbox', NULL), (24, 1102, 'title', 'Umbraco.Textbox', NULL)");

            var type = new ContentTypeEntity(source, "textPage", "Text page");

            // The order is the fixed attributes, then the type's own bodyText, the master's title
            // and the composition's metaTitle. seo's second title is left out because that alias
            // is already listed.
            Assert.Equal(FixedContentAliases.Concat(new[] { "bodyText", "title", "metaTitle" }), type.Properties.Select(p => p.Alias));
            Assert.True(type.Properties.Take(7).All(p => p.FixedProperty));
            // Index 7 is bodyText, and its DBType Ntext comes from cmsDataType through dataTypeId
            // 2010.
            Assert.Equal("Umbraco.TinyMCEv3|Ntext", type.Properties[7].PropertyEditorAlias + "|" + type.Properties[7].DBType);
            // Every type is listed, each with its name from umbracoNode and its alias from
            // cmsContentType.
            Assert.Equal(new[] { "Text page|textPage", "Base page|basePage", "SEO|seo" },
                new ContentTypeEntities(source).ContentTypes.Select(t => t.ContentTypeName + "|" + t.ContentTypeAlias));
        }

        [Fact]
        public void MemberTypesGroupsAndLanguagesAreReadFromTheSource()
        {
            var source = SourceDatabase.Create(
                "INSERT INTO umbracoNode (id, text, nodeObjectType) VALUES (1300, 'Premium member', 'memberType'), (-3, 'Member groups', 'groups'), (3001, 'Gold', 'groups')",
                "INSERT INTO cmsContentType (nodeId, alias) VALUES (1300, 'premium')",
                "INSERT INTO cmsContentType2ContentType (parentContentTypeId, childContentTypeId) VALUES (-2, 1300)",
                "INSERT INTO cmsDataType (nodeId, propertyEditorAlias, dbType) VALUES (2011, 'Umbraco.TextboxMultiple', 'Ntext')",
                "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias, dataTypeId) VALUES (30, 1300, 'bio', 'Umbraco.TextboxMultiple', 2011)",
                "INSERT INTO umbracoLanguage (id, languageISOCode) VALUES (1, 'en-US'), (2, 'nl-NL')");

            // The member type is found through its link to parent -2 in
            // cmsContentType2ContentType.
            var memberType = new MemberTypeEntities(source).MemberTypes.Single();
            Assert.Equal("Premium member|premium", memberType.MemberTypeName + "|" + memberType.MemberTypeAlias);
            // The member groups property is added after the type's own properties, as Nvarchar.
            Assert.Equal(new[] { "bio|Ntext", "@memberGroups|Nvarchar" }, memberType.Properties.Select(p => p.Alias + "|" + p.DBType));
            // Both rows marked groups come back, -3 as well as 3001, and the member type row does
            // not.
            Assert.Equal(new[] { "-3 Member groups", "3001 Gold" }, new MemberGroupsInfo(source).MemberGroups.Select(g => g.GroupId + " " + g.GroupName));
            // Each language shows its ISO code in square brackets after its id.
            Assert.Equal(new[] { "1 [en-US]", "2 [nl-NL]" }, new LanguageEntities(source).GetAll().Select(l => l.LanguageId + " " + l.LanguageIsoCode));
        }

        [Fact]
        public void NodesAreFoundByIdOrKey()
        {
            var source = SourceDatabase.Create(SourceDatabase.Media);

            var byId = new ExportNodeEntity(1060, source);
            Assert.True(byId.Exists);
            // Path lists the ancestors from -1 down to the node itself.
            Assert.Equal("Beach|-1,1050,1060", byId.Name + "|" + byId.Path);
            // The key is given in upper case and the node is still found, so the match ignores
            // case.
            Assert.Equal(1061, new ExportNodeEntity(SourceDatabase.SunsetKey.ToUpperInvariant(), source).Id);
            // An unknown id gives an entity whose Exists is false rather than an exception.
            Assert.False(new ExportNodeEntity(999, source).Exists);
        }

        [Fact]
        public void SchemaProbesSteerTheQueriesToTheSourceVersion()
        {
            // In the current layout cmsDataType has propertyEditorAlias, so prevalues are found by
            // that alias.
            var current = SourceDatabase.Create(
                "INSERT INTO cmsDataType (nodeId, propertyEditorAlias) VALUES (2000, 'Umbraco.DropDown')",
                "INSERT INTO cmsDataTypePreValues (id, datatypeNodeId, value) VALUES (14, 2000, 'Green')");
            Assert.True(EnvironmentHelper.SupportsMasterDocumentType(current));
            Assert.True(EnvironmentHelper.SupportsPropertyEditorAliasColumn(current));
            Assert.Equal("14 Green", new Prevalues("Umbraco.DropDown", current).Items.Select(p => p.Id + " " + p.Value).Single());

            // CreateWithSchema replaces the default tables with an older layout. It has no
            // masterContentType column, uses controlId instead of propertyEditorAlias, and records
            // masters in cmsContentTypeAllowedContentType.
            var legacy = SourceDatabase.CreateWithSchema(
                "CREATE TABLE cmsContentType (nodeId INTEGER, alias TEXT);" +
                "CREATE TABLE cmsContentTypeAllowedContentType (nodeId INTEGER, parentContentTypeId INTEGER);" +
                "CREATE TABLE cmsPropertyType (id INTEGER, contentTypeId INTEGER, alias TEXT, controlId TEXT, dataTypeId INTEGER);" +
                "CREATE TABLE cmsDataType (nodeId INTEGER, controlId TEXT, dbType TEXT);" +
                "CREATE TABLE cmsDataTypePreValues (id INTEGER, datatypeNodeId INTEGER, value TEXT);",
                "INSERT INTO cmsContentType (nodeId, alias) VALUES (1100, 'textPage'), (1101, 'basePage')",
                "INSERT INTO cmsContentTypeAllowedContentType (nodeId, parentContentTypeId) VALUES (1100, 1101)",
                "INSERT INTO cmsPropertyType (id, contentTypeId, alias, controlId) VALUES (20, 1100, 'bodyText', 'tinymce'), (22, 1101, 'title', 'textbox')",
                "INSERT INTO cmsDataType (nodeId, controlId) VALUES (2000, 'a74ea9c9-8e18-4d2a-8cf6-73c6206c5da6')",
                "INSERT INTO cmsDataTypePreValues (id, datatypeNodeId, value) VALUES (14, 2000, 'Green')");
            Assert.False(EnvironmentHelper.SupportsMasterDocumentType(legacy));
            Assert.False(EnvironmentHelper.SupportsPropertyEditorAliasColumn(legacy));
            // textPage still gets basePage's title, read through cmsContentTypeAllowedContentType,
            // and each PropertyEditorAlias is filled from controlId.
            Assert.Equal(new[] { "bodyText|tinymce", "title|textbox" },
                new ContentTypeEntity(legacy, "textPage", string.Empty).Properties.Skip(7).Select(p => p.Alias + "|" + p.PropertyEditorAlias));
            // In this layout prevalues are found by the data type's controlId.
            Assert.Equal("Green", new Prevalues("a74ea9c9-8e18-4d2a-8cf6-73c6206c5da6", legacy).Items.Single().Value);
        }
    }
}
