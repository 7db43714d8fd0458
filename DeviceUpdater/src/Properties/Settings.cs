/*
 * Keeps five user-scoped folder paths through ApplicationSettingsBase. Each property reads or
 * writes the settings indexer under its own name. Values start as "" until something is stored,
 * and they are written to the user's config file only when Save is called on Default.
 */
using System.Configuration;

namespace DeviceUpdater.Properties
{
    /// <summary>
    /// The folders the file dialogs last used, kept per user and saved when the main window closes.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ConfigOpenDirectory
        {
            get => (string)this["ConfigOpenDirectory"];
            set => this["ConfigOpenDirectory"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ConfigSaveDirectory
        {
            get => (string)this["ConfigSaveDirectory"];
            set => this["ConfigSaveDirectory"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FirmwareOpenDirectory
        {
            get => (string)this["FirmwareOpenDirectory"];
            set => this["FirmwareOpenDirectory"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BootloaderOpenDirectory
        {
            get => (string)this["BootloaderOpenDirectory"];
            set => this["BootloaderOpenDirectory"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BarcodeFirmwareOpenDirectory
        {
            get => (string)this["BarcodeFirmwareOpenDirectory"];
            set => this["BarcodeFirmwareOpenDirectory"] = value;
        }
    }
}
