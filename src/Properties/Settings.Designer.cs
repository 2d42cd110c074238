using System.CodeDom.Compiler;
using System.Configuration;
using System.Windows.Forms;

namespace BattleMeister.Properties
{
    /// <summary>
    ///  Provides the application settings.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        ///  Hold the singleton instance of Settings.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        ///  Provides a trivial getter method.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
