/*
 * Replaces a single-select list value, stored as a prevalue id, with that prevalue's text; the
 * prevalues for the editor alias are loaded on every call.
 */
using CMSImport.UmbracoDataProvider.Export.ExportEntities.DataTypes;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyxPathDropdownAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyRadioListEditorAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.RadioListEditorAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.DropDownPropertyEditorAlias)]
  [ValueParser(PropertyEditorAlias = ExportConstants.General.LegacyDropdownPropertyEditorAlias)]
  public class SingleValueListParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value != null)
      {
        var prevs = new Prevalues(propertyInfo.PropertyEditorAlias, connectionstring);
        // The value is compared as text with the prevalue id; the last match wins.
        var prevResult = prevs.Items.FindLast(p => p.Id.ToString() == value.ToString());

        // With no matching id the value stays as given, so 7 with prevalue (7,"Blue") becomes
        // "Blue" while "Blue" itself passes through.
        if (prevResult != null)
          value = prevResult.Value;
      }

      return value;
    }
  }
}
