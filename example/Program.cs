// The start: does the import wizard host's part and no more. It loads the plug-in assembly, finds its
// data providers with their settings forms and its field providers by their attributes, asks each
// data provider whether it is supported, records the relations an earlier import would have recorded
// and runs the field providers registered for an editor alias on a value.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CMSImport.Extensions.Providers;
using CMSImport.Extensions.Providers.DataProviders;
using CMSImport.Extensions.Providers.FieldProviders;
using CMSImport.Extensions.Providers.ImportProviders;
using CMSImport.Extensions.State;
using CMSImportLibrary.Helpers;

internal static class Program
{
    // The content rows' primary key column, which the import definition records relations under.
    private const string PrimaryKeyColumn = "@id";

    private static int Main(string[] args)
    {
        var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CMSImport.UmbracoDataProvider.dll"));
        var types = plugin.GetTypes();

        var forms = types.SelectMany(t => t.GetCustomAttributes<DataProviderFormAttribute>().Select(a => new { a.DataProviderAlias, Type = t }))
            .ToDictionary(f => f.DataProviderAlias, f => f.Type);
        foreach (var type in types.Where(t => t.GetCustomAttribute<DataProviderAttribute>() != null))
        {
            var alias = type.GetCustomAttribute<DataProviderAttribute>().Alias;
            var provider = (DataProvider)Activator.CreateInstance(type);
            Type form;
            forms.TryGetValue(alias, out form);
            Console.WriteLine("Data provider \"{0}\" ({1}, settings form {2}): {3}", alias, type.FullName,
                form == null ? "none" : form.FullName, provider.IsSupported ? "offered" : "not offered under the trial licence");
        }

        var fieldProviders = types.SelectMany(t => t.GetCustomAttributes<FieldProviderAttribute>().Select(a => new { a.PropertyEditorAlias, Type = t })).ToList();
        if (args.Length < 2)
        {
            Console.WriteLine("Field providers: " + string.Join(", ", fieldProviders.Select(f => f.PropertyEditorAlias + " -> " + f.Type.Name)));
            Console.WriteLine("Usage: HostExample.exe EDITOR-ALIAS VALUE [OLD-ID=NEW-ID[:NEW-KEY] ...]");
            return args.Length == 0 ? 0 : 1;
        }

        var state = new ImportState { ImportProvider = new ImportProvider { Alias = "Content" } };
        foreach (var relation in args.Skip(2).Select(r => r.Split('=', ':')))
        {
            DataHelper.SaveRelation(state.FormatRelationValueWithoutParentIdentifier(PrimaryKeyColumn, int.Parse(relation[0])), state.ImportProvider.Alias,
                int.Parse(relation[1]), relation.Length > 2 ? Guid.Parse(relation[2]) : Guid.Empty);
        }

        object value = args[1];
        var options = new FieldProviderOptions { ImportState = state };
        foreach (var fieldProvider in fieldProviders.Where(f => f.PropertyEditorAlias == args[0]))
        {
            Console.WriteLine("Field provider: " + fieldProvider.Type.FullName);
            value = ((IFieldProvider)Activator.CreateInstance(fieldProvider.Type)).Parse(value, new CMSImport.Extensions.Providers.FieldProviders.PropertyInfo(), options);
            if (options.Break)
                break;
        }
        Console.WriteLine(value);
        return 0;
    }
}
