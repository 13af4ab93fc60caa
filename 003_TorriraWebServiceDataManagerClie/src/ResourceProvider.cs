/*
 * Looks up localized strings through ResourceHelper using the assembly name, the resource set, the
 * two-letter language of the current thread's UI culture and the key. For example, "de-DE" looks
 * up "de". The stored CurrentCulture plays no part in the lookup.
 */
using Torrira.Common.Resources;
using System.Globalization;

namespace Torrira.WebService.DataManager.Client
{
  class ResourceProvider
  {
    private static ResourceHelper resourceHelper = new ResourceHelper();
    
    private static CultureInfo currentCulture;
    public static string GetString(string _name)
    {
      return resourceHelper.GetResourceString("Torrira.WebService.DataManager.Client", "Resources.DialogResources", System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, _name);
    }
    /// <summary>
    /// Same lookup, but from a named resource set instead of Resources.DialogResources.
    /// </summary>
    public static string GetString(string _name, string _resourcesName)
    {
      return resourceHelper.GetResourceString("Torrira.WebService.DataManager.Client", _resourcesName, System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, _name);
    }

    /// <summary>
    /// Only stores the value; the form creator copies it into the thread's UI culture.
    /// </summary>
    public static CultureInfo CurrentCulture
    {
      get { return currentCulture; }
      set
      {
        currentCulture = value;
      }
    }
  }
}
