using System.Configuration;

namespace dramenix.Properties
{
    internal sealed partial class Settings
    {
        public Settings()
        {
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }

        /// <summary>
        /// Mono's settings provider writes a user setting that still holds its default value as empty, which reads back
        /// as "" the next time; setting each user setting to its own value has it written out.
        /// </summary>
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (SettingsProperty property in this.Properties)
            {
                if (property.Attributes[typeof(UserScopedSettingAttribute)] != null)
                {
                    this[property.Name] = this[property.Name];
                }
            }
        }
    }
}
