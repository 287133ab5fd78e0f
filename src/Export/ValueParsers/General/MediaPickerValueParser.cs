/*
 * Clears a media picker value whose id has no existing node; blank values and ids of existing
 * nodes are returned unchanged.
 */
using CMSImport.Extensions.TypeExtensions;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.MediaPickerAlias)]
  public class MediaPickerValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (!string.IsNullOrWhiteSpace(value.AsString()))
      {
        // The text is converted by ToInt and that id is looked up.
        var exportnode = new ExportNodeEntity(value.ToInt(), connectionstring);
        if (!exportnode.Exists)
          value = null;
      }

      return value;
    }
  }
}
