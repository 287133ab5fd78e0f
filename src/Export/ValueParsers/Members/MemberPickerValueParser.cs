/*
 * Replaces a member id with the member's login name when the id is positive and the member exists;
 * any other value, including non-numeric text, is returned unchanged.
 */
using CMSImport.Extensions.TypeExtensions;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.Members
{
  [ValueParser(PropertyEditorAlias = ExportConstants.Members.MemberPickerAlias)]
  public class MemberPickerValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      var memberId = value.ToInt();

      if (memberId > 0)
      {
        var memberEntity = new MemberEntity(memberId, connectionstring);
        if (memberEntity.Exists())
        {
          value = memberEntity.UserLoginName;
        }
      }

      return value;
    }
  }
}
