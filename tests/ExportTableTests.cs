/*
 * Checks the two DataTableHelper passes that turn exported rows into import values. ParseXmlValues
 * splits each node's XML into one column per property of a content type, and ParseValues passes
 * each cell through the parser chosen by its member-type property. Both read their lookups from
 * the shared Source database, which holds the media fixture, two types with their property types,
 * one stored node XML and the members fixture.
 */
using System;
using System.Data;
using System.Linq;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Content;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;
using CMSImport.UmbracoDataProvider.Export.Helpers;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class ExportTableTests
    {
        /// <summary>
        /// Type 1100 (textPage) owns bodyText and related, and type 1300 (premium) owns avatar and
        /// mentor. The cmsContentXml row gives node 1201 the XML that its null cell lacks in the
        /// first test.
        /// </summary>
        private static readonly string Source = SourceDatabase.Create(SourceDatabase.Media.Concat(new[]
        {
            "INSERT INTO cmsContentType (nodeId, alias) VALUES (1100, 'textPage'), (1300, 'premium')",
            "INSERT INTO cmsPropertyType (id, contentTypeId, alias, propertyEditorAlias) VALUES " +
            "(20, 1100, 'bodyText', 'Umbraco.TinyMCEv3'), (21, 1100, 'related', 'Umbraco.MultiNodeTreePicker'), " +
            "(30, 1300, 'avatar', 'ead69342-f06d-4253-83ac-28000225583b'), (31, 1300, 'mentor', '39F533E4-0551-4505-A64B-E0425C5CE775')",
            "INSERT INTO cmsContentXml (nodeId, xml) VALUES (1201, '<textPage id=\"1201\" parentID=\"1200\" nodeName=\"About\"><bodyText>World</bodyText><related>1061</related></textPage>')"
        }).Concat(SourceDatabase.Members).ToArray());

        [Fact]
        public void NodeXmlBecomesOneParsedColumnAProperty()
        {
            var rows = new DataTable();
            rows.Columns.Add("id", typeof(int));
            rows.Columns.Add("XmlData", typeof(string));
            rows.Rows.Add(1200, "<node id=\"1200\" parentID=\"-1\" nodeName=\"Home\"><data alias=\"bodyText\">Hello</data><data alias=\"related\">1050,1060</data></node>");
            // The expected second row matches the cmsContentXml record of node 1201, so a null XML
            // cell is read by the id column instead.
            rows.Rows.Add(1201, null);

            var table = DataTableHelper.ParseXmlValues(rows, new ContentTypeEntity(Source, "textPage", string.Empty), Source, "XmlData", "id");

            // The seven fixed attributes come first, even though neither XML carries the date
            // ones, and the type's properties follow in their order.
            Assert.Equal(new[] { "@id", "@parentID", "@nodeName", "@createDate", "@updateDate", "@publishDate", "@expireDate", "bodyText", "related" },
                table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // All values come back as text, and the picker value 1050,1060 is kept as written.
            Assert.Equal(new object[] { "1200", "-1", "Home", "Hello", "1050,1060" }, Values(table.Rows[0]));
            Assert.Equal(new object[] { "1201", "1200", "About", "World", "1061" }, Values(table.Rows[1]));
        }

        private static object[] Values(DataRow row)
        {
            return new[] { row["@id"], row["@parentID"], row["@nodeName"], row["bodyText"], row["related"] };
        }

        [Fact]
        public void RowValuesGoThroughTheParsersOfTheirProperties()
        {
            var rows = new DataTable();
            rows.Columns.Add("avatar", typeof(int));
            rows.Columns.Add("mentor", typeof(int));
            rows.Columns.Add("@memberGroups", typeof(string));
            rows.Columns.Add("bio", typeof(string));
            var bio = new string('b', 600);
            rows.Rows.Add(999, 4001, "3001,3002", bio);
            rows.Rows.Add(1060, 4002, "", null);

            var table = DataTableHelper.ParseValues(rows, new MemberTypeEntity(Source, "premium", "Premium member"), Source);

            // Avatar 999 becomes DBNull, mentor 4001 becomes jdoe and groups 3001,3002 become
            // Gold,Silver. The 600-character bio has no property on the premium type and is kept
            // whole.
            Assert.Equal(new object[] { DBNull.Value, "jdoe", "Gold,Silver", bio }, table.Rows[0].ItemArray);
            // The int cells become the strings 1060 and 4002, an empty group list stays empty, and
            // a null cell stays DBNull.
            Assert.Equal(new object[] { "1060", "4002", "", DBNull.Value }, table.Rows[1].ItemArray);
        }
    }
}
