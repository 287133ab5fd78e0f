/*
 * Checks how ExportProviderFactory.Parse turns stored property values into exported text, one
 * property editor alias per case. All tests read one source database held in Source: the Media
 * rows, a checkbox list and a dropdown data type with their prevalues, and the Members rows. Ids
 * with no matching row are kept by some editors and dropped by others.
 */
using System.Linq;
using CMSImport.UmbracoDataProvider.Export;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class ValueParserTests
    {
        /// <summary>
        /// Static, so the SQLite file is created once for the class and shared by every test.
        /// </summary>
        private static readonly string Source = SourceDatabase.Create(SourceDatabase.Media.Concat(new[]
        {
            "INSERT INTO cmsDataType (nodeId, propertyEditorAlias) VALUES (2000, 'Umbraco.CheckBoxList'), (2001, 'Umbraco.DropDown')",
            "INSERT INTO cmsDataTypePreValues (id, datatypeNodeId, value) VALUES (12, 2000, 'Red'), (13, 2000, 'Blue'), (14, 2001, 'Green'), (15, 2001, 'Yellow')"
        }).Concat(SourceDatabase.Members).ToArray());

        private static object Parse(string propertyEditorAlias, object value)
        {
            // Only the editor alias varies; the other property info arguments are the same in
            // every case.
            return ExportProviderFactory.Parse(new UmbracoPropertyInfo(1, "alias", "Nvarchar", propertyEditorAlias, false), value, Source);
        }

        [Fact]
        public void TreePickerValuesBecomeIdLists()
        {
            Assert.Equal("1050,1060", Parse("Umbraco.MultiNodeTreePicker", "<?xml version=\"1.0\"?><MultiNodePicker type=\"content\"><nodeId>1050</nodeId><nodeId>1060</nodeId></MultiNodePicker>"));
            // The non-numeric entry x is dropped.
            Assert.Equal("1050,1061", Parse("7e062c13-7c41-4ad9-b389-41d88aeef87c", "1050,x,1061"));
        }

        [Fact]
        public void DampValuesBecomeMediaFileNames()
        {
            // 999 has no media node and stays as it is, while the DAMP XML form keeps the order of
            // its Damp ids.
            Assert.Equal("/media/1060/beach.jpg,999,/media/1061/sunset.jpg", Parse("ef94c406-9e83-4058-a780-0375624ba7ca", "1060,999,1061"));
            Assert.Equal("/media/1061/sunset.jpg,/media/1060/beach.jpg", Parse("ef94c406-9e83-4058-a780-0375624ba7ca",
                "<?xml version=\"1.0\"?><DAMP fullMedia=\"\"><mediaItem><Damp id=\"1061\" /></mediaItem><mediaItem><Damp id=\"1060\" /></mediaItem></DAMP>"));
        }

        [Fact]
        public void MediaPickerDropsAMissingNode()
        {
            // A missing node gives null instead of the input, while an existing id stays an id.
            Assert.Null(Parse("ead69342-f06d-4253-83ac-28000225583b", "999"));
            Assert.Equal("1060", Parse("ead69342-f06d-4253-83ac-28000225583b", "1060"));
        }

        [Fact]
        public void ListPrevalueIdsBecomeTheirTexts()
        {
            // Prevalue ids 12 to 15 map to their texts; an unknown id such as 77 is kept, and an
            // int value works like its text.
            Assert.Equal("Red,Blue,77", Parse("Umbraco.CheckBoxList", "12,13,77"));
            Assert.Equal("Yellow", Parse("Umbraco.DropDown", "15"));
            Assert.Equal("Green", Parse("Umbraco.DropDown", 14));
            Assert.Equal("77", Parse("Umbraco.DropDown", "77"));
        }

        [Fact]
        public void ImageCropperJsonBecomesItsSource()
        {
            Assert.Equal("/media/1061/sunset.jpg", Parse("Umbraco.ImageCropper", "{\"src\": \"/media/1061/sunset.jpg\", \"crops\": []}"));
            Assert.Equal("/media/a.jpg", Parse("Umbraco.ImageCropper", "/media/a.jpg"));
        }

        [Fact]
        public void MemberValuesBecomeNames()
        {
            // Group 9 has no node and is dropped, whereas the unknown member 4002 is kept.
            Assert.Equal("Gold,Silver", Parse("f885ed54-29a9-4522-b3c5-7f0d8d82ce7e", "3001,9,3002"));
            Assert.Equal("jdoe", Parse("39F533E4-0551-4505-A64B-E0425C5CE775", "4001"));
            Assert.Equal("4002", Parse("39F533E4-0551-4505-A64B-E0425C5CE775", "4002"));
        }
    }
}
