using CMSImport.Extensions.Helpers;
using CMSImport.UmbracoDataProvider.Export.ValueParsers;
using System;
using System.Collections.Generic;
using System.Linq;
using Umbraco.Core;

namespace CMSImport.UmbracoDataProvider.Export
{
  public class ExportProviderFactory
  {
    private static readonly object _lockObj = new object();
    private static List<ValueParser> valueparsers = null;

    /// <summary>
    /// Runs every parser registered for the property's editor alias in discovery order, each
    /// getting the previous parser's output; with no match the value comes back unchanged.
    /// </summary>
    public static object Parse(UmbracoPropertyInfo propertyInfo, object value, string connectionstring)
    {
      foreach (var valueParser in EnsureValueParserSearch().Where(p => p.PropertyEditorAliasses.Contains(propertyInfo.PropertyEditorAlias)))
      {
        value = valueParser.Parse(propertyInfo, value, connectionstring);
      }

      return value;
    }

    /// <summary>
    /// Rebuilds the whole list under the lock, so a parser class without a ValueParserAttribute
    /// stops discovery with an exception; the list is handed out only once it is complete.
    /// </summary>
    static void FindValueParsers()
    {
      lock (_lockObj)
      {
        var found = new List<ValueParser>();

        //Find all the ValueParsers
        var types = TypeFinder.FindClassesOfType<ValueParser>();

        foreach (var type in types)
        {
          if (type != typeof(ValueParser))
          {
            var instance = Activator.CreateInstance(type) as ValueParser;

            var attributes = type.GetCustomAttributes(typeof(ValueParserAttribute), true);

            if (!attributes.Any())
              throw new AttributeMissingException(type.Name);

            found.Add(instance);
          }
        }

        valueparsers = found;
      }
    }

    static IEnumerable<ValueParser> EnsureValueParserSearch()
    {
      // The null check sits outside the lock, so two first callers can both rebuild the list; the
      // last assignment wins.
      if (valueparsers == null)
      {
        FindValueParsers();
      }

      return valueparsers;
    }
  }
}
