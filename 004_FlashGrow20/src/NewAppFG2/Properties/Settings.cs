using System.Configuration;

namespace NewAppFG2.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Milliseconds to wait for a frame from the imaging device.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("5000")]
        public int SnapTimeout => (int)this["SnapTimeout"];

        /// <summary>
        /// Where the About box opens the manuals.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("Documents")]
        public string DocumentsURL => (string)this["DocumentsURL"];
    }
}
