/*
 * Rewrites a DAMP value as a comma list of media file names. A value starting with an XML
 * declaration is read as XML through every Damp element, and any other value is read as a comma
 * list of ids. Each numeric id is loaded as an ExportNodeEntity and replaced by
 * MediaHelper.GetFileName. Null or blank input is returned unchanged.
 */
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using CMSImportLibrary.TypeExtensions;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.DAMPAlias)]
  public class DampValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value != null)
      {
        var val = value.ToString();
        if (!string.IsNullOrWhiteSpace(val))
        {
          // The declaration check ignores case, and it alone decides which of the two formats is
          // parsed.
          if (val.StartsWith(@"<?xml", System.StringComparison.CurrentCultureIgnoreCase))
          {
            value = ParseXml(val, connectionstring);
          }
          else
          {
            value = ParseClean(val, connectionstring);
          }
        }
      }

      return value;
    }

    private static object ParseXml(string val, string connectionstring)
    {
      StringBuilder result = new StringBuilder();

      foreach (var xEl in XElement.Parse(val).XPathSelectElements("//Damp"))
      {
        ExportNodeEntity exportednodeEntity;

        int mediaId;
        // A numeric id adds output only when its node has a name; an element whose id is not
        // numeric adds its text with no comma before it.
        if (int.TryParse(xEl.GetAttributeValue("id"), out mediaId))
        {
          exportednodeEntity = new ExportNodeEntity(mediaId, connectionstring);
          if (!string.IsNullOrWhiteSpace(exportednodeEntity.Name))
          {
            if (result.Length > 0)
              result.Append(',');

            result.Append(Export.Helpers.MediaHelper.GetFileName(exportednodeEntity, connectionstring));
          }
        }
        else
        {
          result.Append(xEl.Value);
        }
      }

      return result.ToString();
    }

    private static object ParseClean(string val, string connectionstring)
    {
      StringBuilder result = new StringBuilder();

      var ids = val.Split(',').ToList();

      foreach (var id in ids)
      {
        ExportNodeEntity exportednodeEntity;

        int mediaId;
        if (int.TryParse(id, out mediaId))
        {
          exportednodeEntity = new ExportNodeEntity(mediaId, connectionstring);

          // Unlike ParseXml, the comma is written before the name check, and a node without a name
          // keeps its id. Non-numeric parts are dropped, so "12,x,34" with node 34 unnamed gives
          // the file of 12 followed by ",34".
          if (result.Length > 0)
            result.Append(',');

          if (!string.IsNullOrWhiteSpace(exportednodeEntity.Name))
          {
            result.Append(Export.Helpers.MediaHelper.GetFileName(exportednodeEntity, connectionstring));
          } else
          {
            result.Append(id);
          }
        }
      }

      return result.ToString();
    }
  }
}
