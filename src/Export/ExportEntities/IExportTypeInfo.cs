/*
 * Gives an export type a list of its property descriptions.
 */
using System.Collections.Generic;

namespace CMSImport.UmbracoDataProvider.Export.ExportEntities
{
    public interface IExportTypeInfo
    {
        List<UmbracoPropertyInfo> Properties { get; }
    }
}
