/*
 * Exports an image cropper value as only the src taken from its JSON; non-JSON values, and JSON
 * with a blank src, are returned as given.
 */
using CMSImport.Extensions.TypeExtensions;
using CMSImportLibrary.Helpers;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.ImageCropperAlias)]
  public class UmbracoImageCropperValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value.AsString().IsJSON())
      {
        var src = JSONHelper.GetValue(value.AsString(), "src");

        if (!string.IsNullOrWhiteSpace(src))
          return src;
      }

      return value;
    }
  }
}
