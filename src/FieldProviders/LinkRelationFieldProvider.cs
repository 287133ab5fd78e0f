using CMSImport.Extensions.Providers.FieldProviders;
using CMSImport.Extensions.Providers.ImportProviders;
using CMSImport.Extensions.TypeExtensions;
using CMSImportLibrary.Helpers;
using CMSImportLibrary.TypeExtensions;
using System.Collections.Generic;
namespace CMSImport.UmbracoDataProvider.FieldProviders
{
  /// <summary>
  /// Relate one content item and/or media item to another content or media item
  /// 
  /// If an item relates to another, the relation cannot be saved by Umbraco (no relation found).
  /// Detecting it here will enable the possibility of providing it as a new result, so the item
  /// can be imported in a second attempt. By reusing a clean alias key, the second relation it was found
  /// classified as import issue can be build pretty easy.
  /// </summary>
  [FieldProvider(PropertyEditorAlias = "173a96ae-00ed-4a7c-9f76-4b53d4a0a1b9", Priority = FieldProviderPrio.Optional)]
  [FieldProvider(PropertyEditorAlias = "Umbraco.MultiNodeTreePicker", Priority = FieldProviderPrio.Optional)]
  [FieldProvider(PropertyEditorAlias = "7e062c13-7c41-4ad9-b389-41d88aeef87c", Priority = FieldProviderPrio.Optional)]
  [FieldProvider(PropertyEditorAlias = "158aa029-24ed-4948-939e-c3da209e5fba", Priority = FieldProviderPrio.Optional)]
  [FieldProvider(PropertyEditorAlias = "Umbraco.ContentPickerAlias", Priority = FieldProviderPrio.Optional)]
  public class LinkRelationFieldProvider : IFieldProvider
  {
    /// <summary>
    /// Maps old ids to ids recorded by an earlier import pass; ids that map to themselves are
    /// dropped.
    /// </summary>
    public object Parse(object value, PropertyInfo property, FieldProviderOptions fieldProviderOptions)
    {
      var ids = new List<int>();

      foreach (var id in value.ToNumericList())
      {
        var foundId = DataHelper.FindRelatedIdFromRelation(fieldProviderOptions.ImportState.FormatRelationValueWithoutParentIdentifier(Constants.ImportStateKey, id), fieldProviderOptions.ImportState.ImportProvider.Alias);
        if (foundId != id)
          ids.Add(foundId);
      }

      // When any mapping is found, the CSV result replaces the value and Break stops later
      // providers; otherwise the value is passed on unchanged.
      if (ids.ContainsItems())
      {
        value = ids.ToCsv();
        fieldProviderOptions.Break = true;
      }

      return value;
    }
  }
}
