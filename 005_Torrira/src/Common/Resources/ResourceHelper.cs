using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Torrira.Common.Resources
{
	/// <summary>
	/// Reads the strings of the string tables an assembly embeds, one table per language, named
	/// "&lt;assembly&gt;.&lt;resources&gt;_&lt;language&gt;" (e.g. "...Resources.DialogResources_fr").
	/// </summary>
	public class ResourceHelper
	{
		private const string DEFAULT_LANGUAGE = "en";

		// null where the assembly has no table for that language
		private Dictionary<string, ResourceManager> m_resourceManagers = new Dictionary<string, ResourceManager>();

		/// <summary>
		/// Returns the text of _key in the table of _language (a two-letter language name), else in
		/// the English table, else the key itself.
		/// </summary>
		public string GetResourceString(string _assemblyName, string _resourcesName, string _language, string _key)
		{
			foreach (string language in new string[] { _language, DEFAULT_LANGUAGE })
			{
				ResourceManager resourceManager = GetResourceManager(_assemblyName, _resourcesName, language);
				string text = (resourceManager == null) ? null : resourceManager.GetString(_key, CultureInfo.InvariantCulture);
				if (text != null)
					return text;
			}
			return _key;
		}

		private ResourceManager GetResourceManager(string _assemblyName, string _resourcesName, string _language)
		{
			string baseName = _assemblyName + "." + _resourcesName + "_" + _language;
			lock (m_resourceManagers)
			{
				ResourceManager resourceManager;
				if (!m_resourceManagers.TryGetValue(baseName, out resourceManager))
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (assembly.GetName().Name == _assemblyName && Array.IndexOf(assembly.GetManifestResourceNames(), baseName + ".resources") >= 0)
							resourceManager = new ResourceManager(baseName, assembly);
					}
					m_resourceManagers[baseName] = resourceManager;
				}
				return resourceManager;
			}
		}
	}
}
