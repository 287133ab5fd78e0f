/*
 * Replaces each comma-separated prevalue id of a multi-select list with the prevalue text, loading
 * the prevalues for the property's editor alias on every call. Null input is returned unchanged.
 */
using CMSImport.UmbracoDataProvider.Export.ExportEntities.DataTypes;
using System.Text;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.MultiDropdownAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyMultiDropdownAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyCheckboxPropertyEditorAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.CheckboxPropertyEditorAlias)]
  public class MultiValueListParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value != null)
      {
        var prevs = new Prevalues(propertyInfo.PropertyEditorAlias, connectionstring);

        StringBuilder result = new StringBuilder();

        string[] values = value.ToString().Split(',');
        for (int i = 0; i < values.Length; i++)
        {
          string mval = values[i];

          if (result.Length > 0)
            result.Append(',');

          // Ids are compared as text and the last match wins, so " 3" does not match 3; unmatched
          // parts stay as they are, so "3,99" with only 3 known as "Red" gives "Red,99".
          var prevResult = prevs.Items.FindLast(p => p.Id.ToString() == mval);
          result.Append(prevResult != null ? prevResult.Value : mval);
        }

        return result.ToString();
      }

      return value;
    }
  }
}
