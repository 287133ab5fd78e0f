// Stand-in for the import wizard host's resolver API: link and media resolvers and their result.
using CMSImport.Extensions.Providers.DataProviders;
using CMSImport.Extensions.State;

namespace CMSImport.Extensions.Resolvers
{
    public enum ResolverStatus
    {
        None,
        ValueUpdated,
        MediaFilePathResolved,
        MediaFilePathNotFound
    }

    public class ResolverResult
    {
        public ResolverStatus Status { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Rewrites links in a value to the items an earlier pass imported.
    /// </summary>
    public interface ILinkResolver
    {
        ResolverResult ResolveLinks(object value, string propertyEditorAlias, ImportState state);
    }

    /// <summary>
    /// Turns media references of the source into file paths and names the wizard can import.
    /// </summary>
    public interface IMediaResolver
    {
        DataProvider DataProvider { get; }

        ResolverResult ResolveMediaLinks(object value, string propertyEditorAlias, ImportState state);

        string ResolveMediaPath(string path);

        string ResolveMediaName(string fileName);
    }
}
