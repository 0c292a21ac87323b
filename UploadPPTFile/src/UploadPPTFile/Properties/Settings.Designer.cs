namespace UploadPPTFile.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Runtime.CompilerServices;

    [CompilerGenerated, GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static UploadPPTFile.Properties.Settings defaultInstance = ((UploadPPTFile.Properties.Settings)SettingsBase.Synchronized(new UploadPPTFile.Properties.Settings()));

        public static UploadPPTFile.Properties.Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
