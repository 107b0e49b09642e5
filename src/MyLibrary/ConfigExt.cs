/*
 * Reads an appSettings entry by key; null when the key is absent.
 */
using System.Configuration;

namespace MyLibrary
{
    public static class ConfigExt
    {
        public static string GetAppConfig(string key) { return ConfigurationManager.AppSettings[key]; }
    }
}
