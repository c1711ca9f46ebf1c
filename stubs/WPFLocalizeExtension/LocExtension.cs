// Stand-in for WPFLocalizeExtension's LocExtension (the package is not served here): it resolves a
// key "Assembly:Dictionary:Key" from the named assembly's Dictionary resources (a ResourceManager)
// for LocalizeDictionary.Instance.Culture.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// One localized value, named by its full key.
    /// </summary>
    public class LocExtension
    {
        private static readonly Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();

        private readonly string key;

        /// <summary>
        /// Takes the key as "Assembly:Dictionary:Key".
        /// </summary>
        public LocExtension(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// Looks the key up for the current culture, falling back to the neutral resources as a
        /// ResourceManager does. Returns false, with a null value, when the key is not found.
        /// </summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            string[] parts = this.key.Split(':');
            resolvedValue = null;
            if (parts.Length != 3)
            {
                return false;
            }

            resolvedValue = GetManager(parts[0], parts[1]).GetString(parts[2], LocalizeDictionary.Instance.Culture);
            return resolvedValue != null;
        }

        /// <summary>
        /// One ResourceManager per assembly and dictionary, made on first use.
        /// </summary>
        private static ResourceManager GetManager(string assemblyName, string dictionary)
        {
            string baseName = assemblyName + "." + dictionary;
            lock (managers)
            {
                ResourceManager manager;
                if (!managers.TryGetValue(baseName, out manager))
                {
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                                        ?? Assembly.Load(new AssemblyName(assemblyName));
                    manager = new ResourceManager(baseName, assembly);
                    managers.Add(baseName, manager);
                }

                return manager;
            }
        }
    }
}
