/*
 * Base for export value parsers. The constructor collects the PropertyEditorAlias of each
 * ValueParserAttribute on the concrete class, and ExportProviderFactory runs a parser for a
 * property when the property's editor alias is in that list. Because the attribute allows multiple
 * uses, one parser can serve several editors.
 */
using System;
using System.Collections.Generic;
using CMSImport.Extensions.Helpers;

namespace CMSImport.UmbracoDataProvider.Export.ValueParsers
{
  public abstract class ValueParser
  {
    private List<string> _propertyEditorAliasses;

    protected ValueParser()
    {
      this.PropertyEditorAliasses = new List<string>();

      var attribs = AttributeHelper.GetAttributes<ValueParserAttribute>(this, true);

      // With no attributes the list stays empty, so the parser never matches a property.
      if (attribs == null)
        return;

      foreach (var attrib in attribs)
      {
        PropertyEditorAliasses.Add(attrib.PropertyEditorAlias); 
      }
    }

    /// <summary>
    /// Receives the current value, possibly already changed by another matching parser, and returns
    /// the replacement.
    /// </summary>
    public abstract object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring);

    public List<string> PropertyEditorAliasses
    {
      get
      {
        return _propertyEditorAliasses;
      }
      private set
      {
        _propertyEditorAliasses = value;
      }
    }
  }

  #region ValueParserAttribute

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public class ValueParserAttribute : Attribute
  {
    private string _propertyEditorAlias;

    public ValueParserAttribute()
    {
    }

    public string PropertyEditorAlias
    {
      get
      {
        return _propertyEditorAlias;
      }
      set
      {
        _propertyEditorAlias = value;
      }
    }
  }

  #endregion
}
