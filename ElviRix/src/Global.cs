/*
 * Keeps one Settings object, built from SettingDefaults.Values, shared through a getter-only
 * static property.
 */
namespace ElviRix
{
    class Global
    {
        private static Settings m_settings = new Settings(SettingDefaults.Values);

        public static Settings Settings
        {
            get
            {
                return m_settings;
            }
        }
    }
}
