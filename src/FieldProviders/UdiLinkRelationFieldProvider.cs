using CMSImport.Extensions.Providers.FieldProviders;
using CMSImport.Extensions.Providers.ImportProviders;
using CMSImport.Extensions.TypeExtensions;
using CMSImportLibrary.Helpers;
using CMSImportLibrary.TypeExtensions;
using System.Collections.Generic;
namespace CMSImport.UmbracoDataProvider.FieldProviders
{
  /// <summary>
  /// Relate one content item/media item to another content or media item using an Umbraco UDI
  /// 
  /// If an item relates to another, the relation cannot be saved by Umbraco (no relation found).
  /// Detecting it here will enable the possibility of providing it as a new result, so the item
  /// can be imported in a second attempt. By reusing a clean alias key, the second relation it was found
  /// classified as import issue can be build pretty easy.
  /// </summary>
  [FieldProvider(PropertyEditorAlias = "Umbraco.ContentPicker2", Priority = FieldProviderPrio.Optional)]
  [FieldProvider(PropertyEditorAlias = "Umbraco.MultiNodeTreePicker2", Priority = FieldProviderPrio.Optional)]
  public class UdiLinkRelationFieldProvider : IFieldProvider
  {
    /// <summary>
    /// Maps old ids to related GUIDs from earlier imports and formats them as content UDIs; ids
    /// without a relation are dropped.
    /// </summary>
    public object Parse(object value, PropertyInfo property, FieldProviderOptions fieldProviderOptions)
    {
      var uids = new List<string>();

      foreach (var id in value.ToNumericList())
      {
        var relatedId = DataHelper.FindRelatedGuidFromRelation(fieldProviderOptions.ImportState.FormatRelationValueWithoutParentIdentifier(Constants.ImportStateKey, id), fieldProviderOptions.ImportState.ImportProvider.Alias);

        if (relatedId.HasValue)
          uids.Add(UmbracoIdHelper.ToUID(Constants.UmbracoNodeTypes.GenericContentUDI, relatedId.Value));
      }

      // Break is set only when at least one UDI is produced, so later providers still run when
      // none match.
      if (uids.ContainsItems())
      {
        value = uids.ToCsv();
        fieldProviderOptions.Break = true;
      }

      return value;
    }
  }
}
