/*
 * Holds one exported property: its id, alias, database type, editor alias and fixed flag, all set
 * once by the constructor through private setters. Value parsers are chosen by
 * PropertyEditorAlias, and DataTableHelper uses Alias as the column name.
 */
using CMSImportLibrary.DAL.Types;

namespace CMSImport.UmbracoDataProvider.Export
{
  public class UmbracoPropertyInfo
  {
    private int _propertyId;
    private string _dbType;
    private string _alias;
    private string _propertyEditorAlias;
    private bool _fixedProperty;

    public UmbracoPropertyInfo(int propertyId, string alias, string dbType, string propertyEditorId, bool fixedProperty)
    {
      this.PropertyID = propertyId;
      this.Alias = alias;
      // Stores the string that DBType.Parse returns for the raw type, not the raw text.
      this.DBType = CMSImportLibrary.DAL.Types.DBType.Parse(dbType);
      // The propertyEditorId argument becomes the editor alias that parsers are matched against.
      this.PropertyEditorAlias = propertyEditorId;
      this.FixedProperty = fixedProperty;
    }

    public int PropertyID
    {
      get { return _propertyId; }
      private set { _propertyId = value; }
    }

    public string DBType
    {
      get { return _dbType; }
      private set { _dbType = value; }
    }

    public string Alias
    {
      get { return _alias; }
      private set { _alias = value; }
    }

    public string PropertyEditorAlias
    {
      get { return _propertyEditorAlias; }
      private set { _propertyEditorAlias = value; }
    }

    public bool FixedProperty
    {
      get { return _fixedProperty; }
      private set { _fixedProperty = value; }
    }
  }
}
