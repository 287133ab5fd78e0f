// Stand-in for the host's helper library: texts, relations, ids, media paths, JSON, XML,
// configuration and database types, with only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;

namespace CMSImport.Extensions.Helpers
{
    public static class AttributeHelper
    {
        public static IEnumerable<T> GetAttributes<T>(object instance, bool inherit) where T : Attribute
        {
            return instance.GetType().GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }
    }

    /// <summary>
    /// A class that must carry an attribute lacks it.
    /// </summary>
    public class AttributeMissingException : Exception
    {
        public AttributeMissingException(string typeName)
            : base(string.Format("The class {0} lacks its attribute.", typeName))
        {
        }
    }
}

namespace CMSImportLibrary.Helpers
{
    /// <summary>
    /// Texts of the wizard by key, from the language file (Texts/en.xml in the stand-ins); a key
    /// without text comes back as itself.
    /// </summary>
    public static class TextHelper
    {
        private static readonly Dictionary<string, string> texts = LoadTexts();

        private static Dictionary<string, string> LoadTexts()
        {
            using (var stream = typeof(TextHelper).Assembly.GetManifestResourceStream("Stubs.Texts.en.xml"))
            {
                return XDocument.Load(stream).Root.Elements("key")
                    .ToDictionary(e => (string)e.Attribute("alias"), e => e.Value);
            }
        }

        public static string GetText(this string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// A property panel's label: the key's text with the description's text below it.
        /// </summary>
        public static string GetTextWithDescrtiptionforPropertyPanel(this string key, string descriptionKey)
        {
            return string.Format("{0}<br /><small>{1}</small>", GetText(key), GetText(descriptionKey));
        }
    }

    /// <summary>
    /// The relations the host's import records: for an import provider and a relation value (see
    /// ImportState.FormatRelationValueWithoutParentIdentifier), the new item's id and key.
    /// </summary>
    public static class DataHelper
    {
        private static readonly Dictionary<string, KeyValuePair<int, Guid>> relations = new Dictionary<string, KeyValuePair<int, Guid>>();

        private static string RelationKey(string relationValue, string importProviderAlias)
        {
            return importProviderAlias + "/" + relationValue;
        }

        /// <summary>
        /// Records that the item with this relation value was imported as newId / newKey.
        /// </summary>
        public static void SaveRelation(string relationValue, string importProviderAlias, int newId, Guid newKey)
        {
            lock (relations)
                relations[RelationKey(relationValue, importProviderAlias)] = new KeyValuePair<int, Guid>(newId, newKey);
        }

        /// <summary>
        /// The new id recorded for the relation value, or the old id (the value's last part) when
        /// there is none.
        /// </summary>
        public static int FindRelatedIdFromRelation(string relationValue, string importProviderAlias)
        {
            var related = FindRelation(relationValue, importProviderAlias);
            if (related.HasValue)
                return related.Value.Key;
            int oldId;
            int.TryParse(relationValue.Substring(relationValue.LastIndexOf('|') + 1), out oldId);
            return oldId;
        }

        /// <summary>
        /// The new item's key recorded for the relation value, or null.
        /// </summary>
        public static Guid? FindRelatedGuidFromRelation(string relationValue, string importProviderAlias)
        {
            var related = FindRelation(relationValue, importProviderAlias);
            return related.HasValue ? related.Value.Value : (Guid?)null;
        }

        private static KeyValuePair<int, Guid>? FindRelation(string relationValue, string importProviderAlias)
        {
            KeyValuePair<int, Guid> related;
            lock (relations)
                return relations.TryGetValue(RelationKey(relationValue, importProviderAlias), out related) ? related : (KeyValuePair<int, Guid>?)null;
        }
    }

    public static class SelectControlsHelper
    {
        /// <summary>
        /// Selects the item with this value; the selection stays as it is when there is none.
        /// </summary>
        public static void SetSelectedValue(this ListControl control, string value)
        {
            var item = control.Items.FindByValue(value ?? string.Empty);
            if (item == null)
                return;
            control.ClearSelection();
            item.Selected = true;
        }
    }

    /// <summary>
    /// Umbraco ids (UDIs) of the form umb://entity-type/guid-without-dashes.
    /// </summary>
    public static class UmbracoIdHelper
    {
        private static readonly Regex udi = new Regex(@"^umb://[A-Za-z-]+/([0-9A-Fa-f]{32})$");

        public static string ToUID(string entityType, Guid key)
        {
            return string.Format("umb://{0}/{1:N}", entityType, key);
        }

        /// <summary>
        /// The GUID of a UDI in its dashed form, or null when the text is no UDI.
        /// </summary>
        public static string GetGUIDStringFromUDI(string value)
        {
            var match = udi.Match((value ?? string.Empty).Trim());
            return match.Success ? Guid.ParseExact(match.Groups[1].Value, "N").ToString() : null;
        }
    }

    /// <summary>
    /// Paths of media files as the import stores them.
    /// </summary>
    public static class MediaImportHelper
    {
        /// <summary>
        /// The path without the configured media import location.
        /// </summary>
        public static string ReplaceMediaFolder(string path)
        {
            return path.Replace(CMSImportLibrary.Config.CMSImportConfig.MediaImportLocation, string.Empty);
        }

        /// <summary>
        /// The path without the _WIDTHxHEIGHT suffix of a resized image, e.g. a_100x80.jpg -> a.jpg.
        /// </summary>
        public static string GetImageUrlWithoutDimensions(string path)
        {
            return Regex.Replace(path, @"_\d+x\d+(?=\.[^./\\]+$)", string.Empty);
        }

        public static string GetImageUrlWithoutExtension(string path)
        {
            return Regex.Replace(path, @"\.[^./\\]+$", string.Empty);
        }
    }

    public static class JSONHelper
    {
        /// <summary>
        /// The text of a JSON object's property, or null when it has none.
        /// </summary>
        public static string GetValue(string json, string key)
        {
            var token = Newtonsoft.Json.Linq.JToken.Parse(json).SelectToken(key);
            return token == null ? null : token.ToString();
        }
    }
}

namespace CMSImportLibrary.DAL
{
    /// <summary>
    /// Media files as the media relations and media properties store them.
    /// </summary>
    public static class MediaRelation
    {
        /// <summary>
        /// The file path of a stored media value: the "src" of image cropper JSON, else the value.
        /// </summary>
        public static string GetUmbracoFile(string value)
        {
            if (CMSImport.Extensions.TypeExtensions.ObjectExtensions.IsJSON(value))
                return CMSImportLibrary.Helpers.JSONHelper.GetValue(value, "src");
            return value;
        }
    }
}

namespace CMSImportLibrary.DAL.Types
{
    /// <summary>
    /// The database types of Umbraco properties.
    /// </summary>
    public static class DBType
    {
        public const string DataInt = "Integer";
        public const string DataNvarchar = "Nvarchar";
        public const string DataNtext = "Ntext";
        public const string DataDate = "Date";

        /// <summary>
        /// The type named by the text, ignoring case; Nvarchar for any other text.
        /// </summary>
        public static string Parse(string dbType)
        {
            return new[] { DataInt, DataNvarchar, DataNtext, DataDate }
                .FirstOrDefault(t => string.Equals(t, (dbType ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)) ?? DataNvarchar;
        }
    }
}

namespace CMSImportLibrary.Config
{
    /// <summary>
    /// The import's settings, read from the appSettings of the application's config file.
    /// </summary>
    public static class CMSImportConfig
    {
        public const string DefaultMediaImportLocation = "/media/";

        /// <summary>
        /// Where imported media files are placed (appSetting CMSImport.MediaImportLocation).
        /// </summary>
        public static string MediaImportLocation
        {
            get
            {
                var setting = ConfigurationManager.AppSettings["CMSImport.MediaImportLocation"];
                return string.IsNullOrWhiteSpace(setting) ? DefaultMediaImportLocation : setting;
            }
        }

        public static bool IsUsingDefaultMediaLocation()
        {
            return MediaImportLocation == DefaultMediaImportLocation;
        }
    }
}

namespace CMSImportLibrary.Umbraco.PackageActions.Helpers
{
    public static class XmlHelper
    {
        /// <summary>
        /// The value of the node's attribute, an empty string when it has none.
        /// </summary>
        public static string GetAttributeValueFromNode(XmlNode node, string attributeName)
        {
            var attribute = node.Attributes == null ? null : node.Attributes[attributeName];
            return attribute == null ? string.Empty : attribute.Value;
        }
    }
}
