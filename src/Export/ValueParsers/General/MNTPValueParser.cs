/*
 * Normalises multi-node tree picker values into a comma list of node ids. It accepts either XML or
 * comma-separated text, loads each numeric id as an ExportNodeEntity and writes that entity's Id
 * back. Null or blank input is returned unchanged.
 */
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyMNTPAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.UcomponentsMNTPAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.MNTPAlias)]
  public class MNTPValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value != null)
      {
        var val = value.ToString();
        if (!string.IsNullOrWhiteSpace(val))
        {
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

      // Every descendant at any depth whose text parses as an int counts; an element with children
      // uses its joined child text, which parses only if it forms a number.
      foreach (var xEl in XElement.Parse(val).Descendants())
      {
        int id;
        if (int.TryParse(xEl.Value, out id))
        {
          var nodeEntity = new ExportNodeEntity(id, connectionstring);

          if (result.Length > 0)
            result.Append(',');

          // The entity's Id is written, not the parsed number.
          result.Append(nodeEntity.Id);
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
        ExportNodeEntity entity;

        int nodeId;
        // Non-numeric and empty parts are skipped, so "1,a,,3" yields entities for 1 and 3 only.
        if (int.TryParse(id, out nodeId))
        {
          entity = new ExportNodeEntity(nodeId, connectionstring);

          if (result.Length > 0)
            result.Append(',');

          result.Append(entity.Id);
        }
      }

      return result.ToString();
    }
  }
}
