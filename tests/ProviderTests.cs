/*
 * Checks the three data providers on their own: their support flag, the option summaries shown
 * before an import, and the tables their GetData readers return from fixture databases.
 */
using System;
using System.Data;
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
            // A provider created with no settings reports IsSupported as false, for all three
            // provider types.
            Assert.False(new UmbracoContentDataProvider().IsSupported);
            Assert.False(new UmbracoMemberDataProvider().IsSupported);
            Assert.False(new UmbracoDictionaryProvider().IsSupported);
        }

        [Fact]
        public void ConfirmOptionsHideThePasswordAndNameTheChoices()
        {
            const string source = "Data Source=/tmp/site.db;Password=secret;Pooling=false";
            // The password is masked as five asterisks whatever its length, here six letters, and
            // the rest of the connection string is left in place.
            const string hidden = "Data Source=/tmp/site.db;Password=*****;Pooling=false";

            var content = new UmbracoContentDataProvider { DataSource = source, ContentTypeAlias = "textPage", StartNode = 1050, ImportStartNodeAlso = true };
            // A nonzero StartNode adds two entries: the node id and the ImportStartNodeAlso flag
            // as True.
            Assert.Equal(new[] { hidden, "textPage", "1050", "True" }, content.GetConfirmOptions().Select(o => o.Value));
            content.StartNode = 0;
            // StartNode 0 drops both, leaving only the database and the content type.
            Assert.Equal(new[] { hidden, "textPage" }, content.GetConfirmOptions().Select(o => o.Value));

            var members = new UmbracoMemberDataProvider { DataSource = source, MemberTypeAlias = "premium" }.GetConfirmOptions();
            Assert.Equal(new[] { "Database", "Member type" }, members.Select(o => o.Label));
            Assert.Equal(new[] { hidden, "premium" }, members.Select(o => o.Value));

            Assert.Equal(new[] { hidden }, new UmbracoDictionaryProvider { DataSource = source }.GetConfirmOptions().Select(o => o.Value));
        }

        [Fact]
        public void DictionaryExportGivesARowAnItemWithAColumnALanguage()
        {
            var source = SourceDatabase.Create(
                "INSERT INTO umbracoLanguage (id, languageISOCode) VALUES (1, 'en-US'), (2, 'nl-NL')",
                "INSERT INTO cmsLanguageText (id, languageId, text, parent, value) VALUES (100, 1, 'greeting', 7, 'Hello'), (100, 2, 'greeting', 7, 'Hallo'), (101, 1, 'bye', 7, 'Goodbye')");

            var table = new DataTable();
            // GetData returns a reader, and DataTable.Load reads all of it into columns and rows.
            table.Load(new UmbracoDictionaryProvider { DataSource = source }.GetData());

            // After the item's text, parent and id comes one column per language, named by the
            // language id.
            Assert.Equal(new[] { "text", "parent", "id", "1", "2" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Rows are sorted before comparing because the reader's order is not asserted. Item
            // 101 has no nl-NL text, so its last cell joins as empty.
            Assert.Equal(new[] { "bye|7|101|Goodbye|", "greeting|7|100|Hello|Hallo" },
                table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).OrderBy(r => r));
        }

        [Fact]
        public void ContentAndMemberExportStatementsAreRefusedAsSqlServerRefusesThem()
        {
            var source = SourceDatabase.Create(SourceDatabase.Members.Concat(new[]
            {
                "INSERT INTO cmsContentType (nodeId, alias) VALUES (1100, 'textPage'), (1300, 'premium')",
                "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias) VALUES (20, 1100, 'bodyText', 'Umbraco.TinyMCEv3'), (30, 1300, 'bio', 'Umbraco.TextboxMultiple')"
            }).ToArray());

            // Both readers fail while executing, and the database error reaches the caller as an
            // InvalidOperationException. Only the start of each message is checked.
            Assert.StartsWith("Incorrect syntax", Assert.Throws<InvalidOperationException>(
                () => new UmbracoContentDataProvider { DataSource = source, ContentTypeAlias = "textPage" }.GetData()).Message);
            // The member statement is valid T-SQL; its property pivot still lists id and loginName.
            Assert.StartsWith("The column name \"id\" specified in the PIVOT operator conflicts", Assert.Throws<InvalidOperationException>(
                () => new UmbracoMemberDataProvider { DataSource = source, MemberTypeAlias = "premium" }.GetData()).Message);
        }
    }
}
