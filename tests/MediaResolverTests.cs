/*
 * Checks how the content and member data providers, used as IMediaResolver, turn media ids, UDIs
 * and file paths into file paths, folder paths and names. Each test builds its own SQLite source
 * with SourceDatabase, so the expected paths come from those rows: Beach's stored file path and
 * Sunset's image cropper JSON.
 */
using CMSImport.Extensions.Resolvers;
using CMSImport.Extensions.State;
using CMSImport.UmbracoDataProvider.Content;
using CMSImport.UmbracoDataProvider.Members;
using Xunit;

namespace CMSImport.UmbracoDataProvider.Tests
{
    public class MediaResolverTests
    {
        /// <summary>
        /// Sunset's UDI, which is SourceDatabase.SunsetKey without hyphens.
        /// </summary>
        private const string SunsetUdi = "umb://media/6d0e2f2a3c514a3b8c672b9d1d7e1061";

        [Fact]
        public void ContentProviderResolvesMediaIdsAndUdisToFileNames()
        {
            IMediaResolver resolver = new UmbracoContentDataProvider { DataSource = SourceDatabase.Create(SourceDatabase.Media) };

            // 999 has no node and is skipped, the space is trimmed, and both the id and the UDI
            // resolve.
            var result = resolver.ResolveMediaLinks("1060, 999," + SunsetUdi, "Umbraco.MediaPicker", new ImportState());
            Assert.Equal(ResolverStatus.ValueUpdated, result.Status);
            Assert.Equal("/media/1060/beach.jpg,/media/1061/sunset.jpg", result.Value);

            Assert.Equal(ResolverStatus.None, resolver.ResolveMediaLinks("999", "Umbraco.MediaPicker", new ImportState()).Status);
            // A backslash path resolves to the path of the item's parent folder, Photos.
            Assert.Equal("/Photos", resolver.ResolveMediaPath(@"\media\1060\beach.jpg"));
            // A resized file name still resolves to Beach, while a path with no matching node
            // gives the text after /media/.
            Assert.Equal("Beach", resolver.ResolveMediaName("/media/1060/beach_100x80.jpg"));
            Assert.Equal("Sunset", resolver.ResolveMediaName("/media/1061/sunset.jpg"));
            Assert.Equal("404/gone.jpg", resolver.ResolveMediaName("/media/404/gone.jpg"));
        }

        [Fact]
        public void MemberProviderResolvesOneMediaIdToItsFile()
        {
            IMediaResolver resolver = new UmbracoMemberDataProvider { DataSource = SourceDatabase.Create(SourceDatabase.Media) };

            var result = resolver.ResolveMediaLinks("1061", "Umbraco.MediaPicker", new ImportState());
            // The member provider reports a single id with its own statuses rather than
            // ValueUpdated.
            Assert.Equal(ResolverStatus.MediaFilePathResolved, result.Status);
            Assert.Equal("/media/1061/sunset.jpg", result.Value);
            Assert.Equal(ResolverStatus.MediaFilePathNotFound, resolver.ResolveMediaLinks("999", "Umbraco.MediaPicker", new ImportState()).Status);
            Assert.Equal("/Photos", resolver.ResolveMediaPath("/media/1061/sunset.jpg"));
            Assert.Equal("Beach", resolver.ResolveMediaName("/media/1060/beach_100x80.png"));
        }

        [Fact]
        public void AMediaFileMissingFromTheSourceIsFoundThroughItsRecordedRelation()
        {
            // Node 1070 has no umbracoFile data, so the expected path can only come from the
            // comment on its relation to 2070.
            IMediaResolver resolver = new UmbracoMemberDataProvider
            {
                DataSource = SourceDatabase.Create(
                    "INSERT INTO umbracoNode (id, parentID, path, text) VALUES (1070, -1, '-1,1070', 'Moved')",
                    "INSERT INTO umbracoRelation (parentId, childId, comment) VALUES (1070, 2070, '/media/2070/moved.jpg')")
            };

            Assert.Equal("/media/2070/moved.jpg", resolver.ResolveMediaLinks("1070", "Umbraco.MediaPicker", new ImportState()).Value);
        }
    }
}
