/*
 * Gets and sets string values in the appSettings section of the program's own config file. A key
 * that is missing gives the default the caller passes in.
 */
using System;
using System.Configuration;

namespace CYNEVIA.DeviceLink.Common
{
    /// <summary>
    /// appSettings of the running program's .config file, read afresh on every call so that a
    /// value just set is seen.
    /// </summary>
    public static class ConfigurationHelper
    {
        public static string GetConfigValue(string key, string defaultValue)
        {
            KeyValueConfigurationElement setting = Open().AppSettings.Settings[key];
            return setting == null ? defaultValue : setting.Value;
        }

        public static void SetConfigValue(string key, string value)
        {
            System.Configuration.Configuration config = Open();
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // A key that is not yet in the file has to be added, because the indexer returns null
            // for it and its Value cannot be set.
            if (settings[key] == null)
            {
                settings.Add(key, value);
            }
            else
            {
                settings[key].Value = value;
            }
            // Modified mode writes only the changed elements. The file on disk is updated before
            // the call returns, so the next Open reads the new value.
            config.Save(ConfigurationSaveMode.Modified);
        }

        private static System.Configuration.Configuration Open()
        {
            // The mapped file is the AppDomain's own configuration file.
            // OpenMappedExeConfiguration loads it from disk each time instead of using a cached
            // copy.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
