// Stand-in for the parts of the Umbraco CMS core the plug-in calls: finding classes in the loaded
// assemblies and reading an XML node's value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Umbraco.Core
{
    public static class TypeFinder
    {
        /// <summary>
        /// The concrete classes of T in the assemblies loaded into the application domain.
        /// </summary>
        public static IEnumerable<Type> FindClassesOfType<T>()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t))
                .ToList();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    public static class XmlHelper
    {
        /// <summary>
        /// The text of the node, an empty string when there is no node.
        /// </summary>
        public static string GetNodeValue(XmlNode node)
        {
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
