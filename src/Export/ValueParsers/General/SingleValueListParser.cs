using CMSImport.UmbracoDataProvider.Export.ExportEntities.DataTypes;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.General
{
  [ValueParser(PropertyEditorAlias = "173a96ae-00ed-4a7c-9f76-4b53d4a0a1b9")]
  [ValueParser(PropertyEditorAlias = "a52c7c1c-c330-476e-8605-d63d3b84b6a6")]
  [ValueParser(PropertyEditorAlias = "Umbraco.RadioButtonList")]
  [ValueParser(PropertyEditorAlias = "Umbraco.DropDown")]
  [ValueParser(PropertyEditorAlias = "a74ea9c9-8e18-4d2a-8cf6-73c6206c5da6")]
  public class SingleValueListParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      if (value != null)
      {
        var prevs = new Prevalues(propertyInfo.PropertyEditorAlias, connectionstring);
        // The value is compared as text with the prevalue id; the last match wins.
        var prevResult = prevs.Items.FindLast(p => p.Id.ToString() == value.ToString());

        if (prevResult != null)
          value = prevResult.Value;
      }

      return value;
    }
  }
}
