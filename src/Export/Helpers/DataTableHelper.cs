/*
 * Turns exported rows into all-string tables whose property values have passed through
 * ExportProviderFactory.Parse, which applies each value parser registered for the property's
 * editor alias. ParseValues copies an existing table and rewrites its property columns in the
 * copy. ParseXmlValues builds a new table with one column per property alias and reads each value
 * out of the node's XML, which comes from the row or else from cmsContentXml. Both return a new
 * table, and the input rows are read but not changed.
 */
using System.Data;
using System.Xml;
using CMSImport.UmbracoDataProvider.Export.ExportEntities;
using CMSImportLibrary.Helpers;
using CMSImport.Extensions.TypeExtensions;
using CMSImportLibrary.Umbraco.PackageActions.Helpers;

namespace CMSImport.UmbracoDataProvider.Export.Helpers
{
  public static class DataTableHelper
  {
    public static DataTable ParseValues(DataTable dt, IExportTypeInfo exportType, string connectionString)
    {
      // The copy turns every column into a string so a parser can replace a numeric id with a file
      // name or CSV text without a type error.
      var dtClone = CloneDataTable(dt);

      foreach (DataRow dr in dtClone.Rows)
      {
        foreach (UmbracoPropertyInfo prop in exportType.Properties)
        {
          // Each property alias must exist as a column of dt, because the DataRow indexer throws
          // for an unknown column name.
          dr[prop.Alias] = ExportProviderFactory.Parse(prop, dr[prop.Alias], connectionString);
        }
      }

      return dtClone;
    }

    public static DataTable ParseXmlValues(DataTable dt, IExportTypeInfo exportType, string connectionString, string xmlColumn, string nodeIdField)
    {
      DataTable dtNew = CreateExportDataTable(exportType);

      foreach (DataRow dr in dt.Rows)
      {
        //Create new DataRow from newtable
        DataRow newDr = dtNew.NewRow();

        XmlDocument xmlDoc;

        //Call function get XML from database and set value to OK (xmlValue)
        var nodeId = dr[nodeIdField].ToInt();
        var xml = dr[xmlColumn].AsString();
        
        //Check if xml is filled, else call method wich uses a document ID to search for
        //a xmldata row. Alsof document ID has to be parsed from the table (nodeId)
        if (string.IsNullOrWhiteSpace(xml))
          xml = SqlServerHelper.ExecuteScalar<string>("SELECT TOP 1 [xml] FROM cmsContentXml WHERE nodeId = @nodeId", connectionString, new System.Data.SqlClient.SqlParameter("@nodeId", nodeId));

        xmlDoc = CreateDataDocument(xml);

        foreach (UmbracoPropertyInfo prop in exportType.Properties)
        {
          // Nested content values are copied raw from the source row and skip the parsers, so the
          // source table needs a column with that alias.
          if (prop.PropertyEditorAlias == "Umbraco.NestedContent")
            newDr[prop.Alias] = dr[prop.Alias];
          else
            newDr[prop.Alias] = ExportProviderFactory.Parse(prop, GetXmlValue(xmlDoc, prop.Alias), connectionString);
        }

        dtNew.Rows.Add(newDr);
      }

      return dtNew;
    }

    private static XmlDocument CreateDataDocument(string xml)
    {
      var xmldoc = new XmlDocument();
      xmldoc.LoadXml(xml);

      return xmldoc;
    }

    private static string GetXmlValue(XmlDocument xmldoc, string path)
    {
      // An alias that starts with Constants.Xml.NodeIndicator reads an attribute of the document
      // element, named by the alias without its first character. Any other alias reads a child
      // element, through GenericNodePath when the document has a generic node and through NodePath
      // otherwise.
      if (IsNode(path))
        return XmlHelper.GetAttributeValueFromNode(xmldoc.DocumentElement, GetXPath(path));

      if (HasGenericNode(xmldoc))
        return global::Umbraco.Core.XmlHelper.GetNodeValue(xmldoc.SelectSingleNode(string.Format(Constants.Xml.GenericNodePath, path)));

      return global::Umbraco.Core.XmlHelper.GetNodeValue(xmldoc.SelectSingleNode(string.Format(Constants.Xml.NodePath, path)));
    }

    private static bool HasGenericNode(XmlDocument xmldoc)
    {
      return xmldoc.SelectSingleNode(Constants.Xml.GenericNode) != null;
    }

    private static bool IsNode(string path)
    {
      return path.Trim().StartsWith(Constants.Xml.NodeIndicator);
    }

    private static string GetXPath(string path)
    {
      return path.Trim().Substring(1);
    }

    private static DataTable CloneDataTable(DataTable dt)
    {
      var newDt = dt.Clone();

      foreach (DataColumn col in newDt.Columns)
      {
        // Every column becomes a writable string; a limited one gets at least 500 characters, so
        // parsed text such as file names or comma lists fits, and an unlimited one (-1) stays so.
        col.DataType = typeof(string);
        col.ReadOnly = false;

        if (col.MaxLength >= 0 && col.MaxLength < 500)
          col.MaxLength = 500;
      }

      foreach (DataRow row in dt.Rows)
      {
        newDt.ImportRow(row);
      }

      return newDt;
    }

    private static DataTable CreateExportDataTable(IExportTypeInfo exportType)
    {
      var dataTable = new DataTable();

      foreach (UmbracoPropertyInfo prop in exportType.Properties)
      {
        if (!dataTable.Columns.Contains(prop.Alias))
          dataTable.Columns.Add(new DataColumn()
          {
            DataType = typeof(string),
            ReadOnly = false,
            Caption = prop.Alias,
            ColumnName = prop.Alias,
            MaxLength = 8143392
          });
      }

      return dataTable;
    }
  }
}
