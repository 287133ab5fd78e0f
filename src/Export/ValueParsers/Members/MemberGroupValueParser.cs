/*
 * Turns a comma list of member group ids into CSV group names, loading all groups through
 * MemberGroupsInfo on every call.
 */
using CMSImport.Extensions.TypeExtensions;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Members;
using CMSImportLibrary.TypeExtensions;
using System.Collections.Generic;
using System.Linq;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers.Members
{
  [ValueParser(PropertyEditorAlias = ExportConstants.Members.MemberGroupPropertyAlias)]
  public class MemberGroupValueParser : ValueParser
  {
    public override object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      var result = new List<string>();

      var memberGroupsEntity = new MemberGroupsInfo(connectionstring);

      var ids = value.ToNumericList();
      foreach (var id in ids)
      {
        // Ids with no matching group are dropped, so "1,99" with only group 1 named "Editors"
        // gives "Editors".
        var memberGroup = memberGroupsEntity.MemberGroups.FirstOrDefault(p => p.GroupId == id);

        if (memberGroup != null)
          result.Add(memberGroup.GroupName);
      }

      return result.ToCsv();
    }
  }
}
