/*
 * Maps media references to names and file paths using SQL held in Constants.DataHelper.
 * GetUmbracoPath builds a slash-separated path from the names of the parent ids found by a LIKE
 * match. GetUmbracoFileName tries one lookup and then GetCroppedUmbracoFileName, and returns the
 * input name when both fail. GetFileName resolves a node's file, or a related id, through
 * MediaRelation.GetUmbracoFile.
 */
using CMSImport.Extensions.TypeExtensions;
using CMSImportLibrary.Config;
using CMSImportLibrary.Helpers;
using System;
using System.Text;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using CMSImportLibrary.Umbraco.PackageActions.Helpers;
using CMSImportLibrary.DAL;

namespace CMSImport.UmbracoDataProvider.Export.Helpers
{
  public static class MediaHelper
  {
    public static string GetUmbracoPath(string path, string connectionString)
    {
      var result = new StringBuilder();

      // Backslashes become forward slashes and the path is wrapped in % for a contains match; the
      // scalar result is split into numbers by ToNumericList.
      var ids = SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetMediaParentIdList, connectionString,
        new System.Data.SqlClient.SqlParameter("@path", string.Format(@"%{0}%", NormalizePath(path)))).ToNumericList();

      // The loop stops before the last id, so that id never appears in the path, and ids of zero
      // or less are skipped; for example, ids 0,12,34 give "/" plus the name of 12.
      for (int i = 0; i < ids.Count - 1; i++)
      {
        if (ids[i] > 0)
          result.AppendFormat(@"/{0}", GetName(ids[i], connectionString));
      }

      return result.ToString();
    }

    #region GetUmbracoFileName

    public static string GetUmbracoFileName(string fileName, string connectionString)
    {
      // The configured import location is stripped so that only the remaining part of the name is
      // matched.
      var loc = fileName.Replace(CMSImportConfig.MediaImportLocation, string.Empty);

      var id = SqlServerHelper.ExecuteScalar<int?>(Constants.DataHelper.FindMediaByCropDataUrlTable, connectionString,
                       new System.Data.SqlClient.SqlParameter("@path", string.Format(@"%{0}%",
                         loc)));
      // With no match, the name passes to the second lookup, which returns it unchanged if that
      // lookup also finds nothing.
      if (!id.HasValue)
      {
        return GetCroppedUmbracoFileName(fileName, connectionString);
      }
      else
      {
        return GetName(id.Value, connectionString);
      }
    }

    public static string GetCroppedUmbracoFileName(string fileName, string connectionString)
    {
      var loc = fileName.Replace(CMSImportConfig.MediaImportLocation, string.Empty);

      var id = SqlServerHelper.ExecuteScalar<int?>(Constants.DataHelper.FindMediaByUmbracoFileTable, connectionString,
                       new System.Data.SqlClient.SqlParameter("@path", string.Format(@"%{0}%",
                         loc)));
      if (!id.HasValue)
      {
        return fileName;
      }
      else
      {
        return GetName(id.Value, connectionString);
      }
    }

    #endregion GetUmbracoFileName

    public static string GetFileName(ExportNodeEntity entity, string connectionString)
    {
      var fileName = SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetFileFromNodeId,
        connectionString,
        new System.Data.SqlClient.SqlParameter("@nodeid", entity.Id));

      // A node without its own file falls back to the relation table, and a related id found there
      // returns early.
      if (string.IsNullOrWhiteSpace(fileName))
      {
        //Check relation table if media file does not already exist
        //Used during second export run
        string relatedId = SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetRelationFromNodeId,
        connectionString,
        new System.Data.SqlClient.SqlParameter("@nodeid", entity.Id));

        //If found then return found file name to relation table, else it's up 
        //to the the import itself to do things
        if (!string.IsNullOrWhiteSpace(relatedId))
          return MediaRelation.GetUmbracoFile(relatedId);
      }

      if (!string.IsNullOrWhiteSpace(fileName))
        return MediaRelation.GetUmbracoFile(fileName);

      // Null results when neither the node nor a relation yields a file.
      return null;
    }

    private static string NormalizePath(string path)
    {
      return path.Replace('\\', '/');
    }

    private static string GetName(int id, string connectionString)
    {
      return SqlServerHelper.ExecuteScalar<string>(Constants.DataHelper.SqlGetMediaName, connectionString,
        new System.Data.SqlClient.SqlParameter("@nodeId", id));
    }
  }
}
