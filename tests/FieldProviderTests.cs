/*
 * Checks that the link relation field providers swap old content ids for what an earlier import
 * recorded for them. Each test gets fresh options from ImportedOptions, whose relations map 7050
 * and 7051. It then parses a mapped value and an unmapped one, and checks both the result and the
 * options' Break flag.
 */
using System;
using CMSImport.Extensions.Providers.FieldProviders;
using CMSImport.Extensions.Providers.ImportProviders;
using CMSImport.Extensions.State;
using CMSImport.UmbracoDataProvider.FieldProviders;
using CMSImportLibrary.Helpers;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class FieldProviderTests
    {
        /// <summary>
        /// Keys recorded for the new items; the expected UDIs are these GUIDs in hex without
        /// hyphens.
        /// </summary>
        private static readonly Guid NewKey1 = new Guid("11111111-2222-3333-4444-555555555501");
        private static readonly Guid NewKey2 = new Guid("11111111-2222-3333-4444-555555555502");

        /// <summary>
        /// Options of a content import in which items 7050 and 7051 were imported as 8050 and 8051.
        /// </summary>
        private static FieldProviderOptions ImportedOptions()
        {
            var state = new ImportState { ImportProvider = new ImportProvider { Alias = "Content" } };
            // Each old id is recorded under its formatted state value, with "Content", the new id
            // and the new key.
            DataHelper.SaveRelation(state.FormatRelationValueWithoutParentIdentifier(Constants.ImportStateKey, 7050), "Content", 8050, NewKey1);
            DataHelper.SaveRelation(state.FormatRelationValueWithoutParentIdentifier(Constants.ImportStateKey, 7051), "Content", 8051, NewKey2);
            return new FieldProviderOptions { ImportState = state };
        }

        [Fact]
        public void LinkRelationsMapOldIdsToNewIds()
        {
            var options = ImportedOptions();
            Assert.Equal("8050,8051", new LinkRelationFieldProvider().Parse("7050,7051", new PropertyInfo(), options));
            // Break is expected to be set once a value was mapped, and to stay false when nothing
            // matched.
            Assert.True(options.Break);

            options = ImportedOptions();
            Assert.Equal("7060,7061", new LinkRelationFieldProvider().Parse("7060,7061", new PropertyInfo(), options));
            Assert.False(options.Break);
        }

        [Fact]
        public void UdiLinkRelationsMapOldIdsToContentUdis()
        {
            var options = ImportedOptions();
            // The unmapped 7060 is dropped when other ids map; only when none map does the input
            // come back unchanged.
            Assert.Equal("umb://document/11111111222233334444555555555501,umb://document/11111111222233334444555555555502",
                new UdiLinkRelationFieldProvider().Parse("7050,7060,7051", new PropertyInfo(), options));
            Assert.True(options.Break);

            options = ImportedOptions();
            Assert.Equal("7060", new UdiLinkRelationFieldProvider().Parse("7060", new PropertyInfo(), options));
            Assert.False(options.Break);
        }
    }
}
