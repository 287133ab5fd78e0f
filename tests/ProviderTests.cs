using System;
using System.Linq;
using CMSImport.UmbracoDataProvider.Content;
using CMSImport.UmbracoDataProvider.Dictionary;
using CMSImport.UmbracoDataProvider.Members;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class ProviderTests
    {
        [Fact]
        public void TheTrialLicenceLeavesEveryProviderUnsupported()
        {
            Assert.False(new UmbracoContentDataProvider().IsSupported);
            Assert.False(new UmbracoMemberDataProvider().IsSupported);
            Assert.False(new UmbracoDictionaryProvider().IsSupported);
        }

        [Fact]
        public void ConfirmOptionsHideThePasswordAndNameTheChoices()
        {
            // Only the password value is masked. Every other setting stays as given.
            const string source = "Data Source=/tmp/site.db;Password=secret;Pooling=false";
            const string hidden = "Data Source=/tmp/site.db;Password=*****;Pooling=false";

            var content = new UmbracoContentDataProvider { DataSource = source, ContentTypeAlias = "textPage", StartNode = 1050, ImportStartNodeAlso = true };
            Assert.Equal(new[] { hidden, "textPage", "1050", "True" }, content.GetConfirmOptions().Select(o => o.Value));
            // Start node 0 drops both the start node and its import-also option.
            content.StartNode = 0;
            Assert.Equal(new[] { hidden, "textPage" }, content.GetConfirmOptions().Select(o => o.Value));

            var members = new UmbracoMemberDataProvider { DataSource = source, MemberTypeAlias = "premium" }.GetConfirmOptions();
            Assert.Equal(new[] { "Database", "Member type" }, members.Select(o => o.Label));
            Assert.Equal(new[] { hidden, "premium" }, members.Select(o => o.Value));

            Assert.Equal(new[] { hidden }, new UmbracoDictionaryProvider { DataSource = source }.GetConfirmOptions().Select(o => o.Value));
        }

        [Fact]
        public void ExportStatementsAreRefusedAsSqlServerRefusesThem()
        {
            var source = SourceDatabase.Create(
                "INSERT INTO umbracoLanguage (id, languageISOCode) VALUES (1, 'en-US')",
                "INSERT INTO cmsContentType (nodeId, alias) VALUES (1100, 'textPage'), (1300, 'premium')",
                "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias) VALUES (20, 1100, 'bodyText', 'Umbraco.TinyMCEv3'), (30, 1300, 'bio', 'Umbraco.TextboxMultiple')");

            // Each export's statement fails the stub's T-SQL parse, so the exception comes from
            // the stub before any row is read.
            foreach (var export in new Action[]
            {
                () => new UmbracoContentDataProvider { DataSource = source, ContentTypeAlias = "textPage" }.GetData(),
                () => new UmbracoMemberDataProvider { DataSource = source, MemberTypeAlias = "premium" }.GetData(),
                () => new UmbracoDictionaryProvider { DataSource = source }.GetData()
            })
            {
                Assert.StartsWith("Incorrect syntax", Assert.Throws<InvalidOperationException>(export).Message);
            }
        }
    }
}
