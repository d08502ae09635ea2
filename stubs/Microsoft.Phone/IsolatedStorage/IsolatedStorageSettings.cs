// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the application's
// settings, kept in a file in its isolated storage, read when first used and written by Save.
// A value comes back as the type it was stored as (numbers, booleans, dates and strings).
using System.Collections.Generic;
using System.Globalization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings s_applicationSettings;

        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (s_applicationSettings == null)
                {
                    s_applicationSettings = new IsolatedStorageSettings();
                    // Settings reach the file only when Save is called; the phone also writes them
                    // itself when the application closes.
                    s_applicationSettings.Load();
                }
                return s_applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return m_values[key]; }
            set { m_values[key] = value; }
        }

        public bool Contains(string key)
        {
            return m_values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            m_values.Add(key, value);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (m_values.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// One line a setting: its key, the type code of its value and the value, escaped.
        /// </summary>
        public void Save()
        {
            // Each value goes through Convert by its TypeCode, so numbers, booleans, chars, dates
            // and strings come back as stored; the phone serializes any data-contract type.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
            {
                foreach (KeyValuePair<string, object> pair in m_values)
                {
                    writer.WriteLine(Uri.EscapeDataString(pair.Key) + "\t" + (int)Convert.GetTypeCode(pair.Value) + "\t"
                        + Uri.EscapeDataString(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
                }
            }
        }

        void Load()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fields = line.Split('\t');
                        m_values[Uri.UnescapeDataString(fields[0])] = Convert.ChangeType(Uri.UnescapeDataString(fields[2]),
                            (TypeCode)int.Parse(fields[1], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
