/*
 * Provides a key/value settings store kept in a dictionary and saved as XML in the application's
 * isolated storage, under a fixed file name. Constructing a Settings loads any given defaults and
 * then overlays the entries found in the file. SetValue changes the in-memory value and, while
 * AutoWrite is on, rewrites the whole file. The getters read the string form of a value and fall
 * back to an empty string, false or 0 when the key is missing. Every storage or XML error in Read,
 * Write and RestoreDefaults is swallowed. SettingKeys supplies the key names, and SettingDefaults
 * supplies the default rows passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xna.Framework;
using System.Net.NetworkInformation;

using NorroNex = ElviRix.Features;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml;

namespace ElviRix
{
    class Settings
    {
        #region Fields (8) 

        /// <summary>
        /// Holds strings loaded from defaults and from the file, and any object passed to SetValue;
        /// the getters see only each value's ToString.
        /// </summary>
        readonly Dictionary<string, object> m_list = new Dictionary<string, object>();
        /// <summary>
        /// Rows of {key, value}, where column 0 is the key and column 1 is the value; null means
        /// there are no defaults.
        /// </summary>
        string[,] m_defaultValues = null;
        /// <summary>
        /// Changing FilePath after construction does not reload; only the next Read or Write uses
        /// the new path.
        /// </summary>
        string m_filePath = string.Empty;
        /// <summary>
        /// While true, every SetValue rewrites the entire file.
        /// </summary>
        bool m_autoWrite = true;

        #endregion Fields 

        #region Constructors (2) 

        public Settings()
        {
            m_filePath = GetFilePath();
            // Reads immediately, so a new instance already reflects the file.
            Read();
        }

        public Settings(string[,] defaultValues)
        {
            m_defaultValues = defaultValues;
            m_filePath = GetFilePath();
            Read();
        }

        #endregion Constructors 

        #region Properties (2) 

        public bool AutoWrite
        {
            get { return m_autoWrite; }
            set { m_autoWrite = value; }
        }

        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
            }
        }

        #endregion Properties 

        #region Methods (8) 

        // Public Methods (7) 

        public bool GetBool(string key)
        {
            // Convert.ToBoolean accepts only "True" or "False" in any case. Other text such as
            // "yes" throws a FormatException that is not caught here, and a missing key or empty
            // value gives false.
            String value = GetString(key);
            if (value != System.String.Empty)
            {
                return System.Convert.ToBoolean(value);
            }
            return false;
        }

        public int GetInt(string key)
        {
            // "0" gives 0, while text such as "abc" throws FormatException and a number outside
            // int range throws OverflowException; neither is caught here.
            String value = GetString(key);
            if (value != System.String.Empty)
            {
                return System.Convert.ToInt32(value);
            }
            return 0;
        }
        /// <summary>
        /// A missing key, a null value and an empty string all come back as "", so callers cannot
        /// tell them apart.
        /// </summary>
        public string GetString(string key)
        {
            object value = null;
            if (m_list.TryGetValue(key, out value))
            {
                if (value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }
            return "";
        }

        public void Read()
        {
            try
            {
                // Clearing first discards any value set while AutoWrite was off and not yet
                // written.
                m_list.Clear();
                if (m_defaultValues != null)
                {
                    // Defaults go in first, so a matching key in the file overrides them; for
                    // duplicate keys in the file, the last one wins.
                    for (int i = 0; i < m_defaultValues.GetLength(0); i++)
                    {
                        m_list[m_defaultValues[i, 0]] = m_defaultValues[i, 1];
                    }
                }

                IsolatedStorageFile storeForApplication = IsolatedStorageFile.GetUserStoreForApplication();
                if (storeForApplication.FileExists(m_filePath))
                {
                    IsolatedStorageFileStream iStream = null;
                    try
                    {
                        // If the open fails, iStream stays null and only the defaults remain.
                        iStream = storeForApplication.OpenFile(m_filePath, FileMode.Open);
                    }
                    catch (IsolatedStorageException)
                    {
                    }

                    if (iStream != null)
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreComments = true;
                        settings.IgnoreProcessingInstructions = true;
                        settings.IgnoreWhitespace = true;
                        XmlReader xmlReader = XmlReader.Create(iStream, settings);
                        while (xmlReader.Read())
                        {
                            // Every element named "add" at any depth is taken. A missing value
                            // attribute stores null, which GetString reports as "".
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "add")
                            {
                                // A missing key attribute gives a null key, and the dictionary
                                // throws. The outer catch stops reading there, so only the entries
                                // before it are kept.
                                m_list[xmlReader.GetAttribute("key")] = xmlReader.GetAttribute("value");
                            }
                        }
                        xmlReader.Close();
                        iStream.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void RestoreDefaults()
        {
            try
            {
                // This deletes the file from the isolated store that Read and Write use, and any
                // exception it throws is swallowed.
                IsolatedStorageFile storeForApplication = IsolatedStorageFile.GetUserStoreForApplication();
                if (storeForApplication.FileExists(FilePath))
                {
                    storeForApplication.DeleteFile(FilePath);
                }
                // After the file is deleted, Read reloads only the defaults; nothing is written
                // until the next Write.
                Read();
            }
            catch (Exception)
            {
            }
        }

        public void SetValue(string key, object value)
        {
            // Adds the key or replaces it; for example, SetValue(SettingKeys.UrlCount, 3) stores
            // the int 3, which GetInt later reads back as "3" and then 3.
            m_list[key] = value;
            if (m_autoWrite)
            {
                Write();
            }
        }

        public void Write()
        {
            try
            {
                IsolatedStorageFile storeForApplication = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream iStream = null;
                // Write back to isolatedstoragefile.
                iStream = storeForApplication.OpenFile(m_filePath, FileMode.Create);
                if (iStream == null)
                {
                    return;
                }

                // The output has the form configuration, then appSettings, then one add element
                // per entry with key and value attributes, which is the layout Read expects.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                settings.NewLineOnAttributes = true;
                XmlWriter xmlTextWriter = XmlWriter.Create(iStream, settings);
                xmlTextWriter.WriteStartElement("configuration");
                {
                    xmlTextWriter.WriteStartElement("appSettings");
                    {
                        // Entries are written in the dictionary's enumeration order.
                        System.Collections.IDictionaryEnumerator idc = m_list.GetEnumerator();
                        while (idc.MoveNext())
                        {
                            xmlTextWriter.WriteStartElement("add");
                            // Write our app settings.
                            xmlTextWriter.WriteAttributeString("key", idc.Key.ToString());
                            // A null value is written without a value attribute, which Read
                            // turns back into null.
                            if (idc.Value != null)
                            {
                                xmlTextWriter.WriteAttributeString("value", idc.Value.ToString());
                            }
                            xmlTextWriter.WriteEndElement();
                        }
                    }
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();

                // The writer is flushed and closed before the stream so that buffered output
                // reaches the file.
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                iStream.Close();
            }
            catch (Exception)
            {
            }
        }

        // Private Methods (1) 

        string GetFilePath()
        {
            // A fixed relative name, so every Settings instance shares the same file.
            return "app.config";
        }

        #endregion Methods 
    }

    /// <summary>
    /// Constant names used both as dictionary keys and as the key attributes in the file.
    /// </summary>
    class SettingKeys
    {
        public const string AnonymousID = "AnonymousID";
        public const string PlayerID = "PlayerID";
        public const string AccountName = "AccountName";
        public const string Title = "Title";
        public const string Password = "Password";
        public const string PhotoUrl = "PhotoUrl";
        public const string Key = "Key";
        public const string IV = "IV";
        public const string UrlCount = "UrlCount";
        public const string SocialLoginSucessToken = "SocialLoginSucessToken";
        public const string PlayerType = "PlayerType";
    }

    class SettingDefaults
    {
        #region Fields (1) 

        /// <summary>
        /// Rows for the Settings(string[,]) constructor. Every value is empty except UrlCount,
        /// which is "0" so GetInt works, and PlayerType, which is "Anonymous", the name of a
        /// PlayerType enum member.
        /// </summary>
        public static string[,] Values = 
            {                        
                {SettingKeys.AnonymousID, ""},
                {SettingKeys.PlayerID, ""},
                {SettingKeys.AccountName, ""},
                {SettingKeys.Title, ""},
                {SettingKeys.Password, ""},
                {SettingKeys.PhotoUrl, ""},
                {SettingKeys.Key, ""},
                {SettingKeys.IV, ""},
                {SettingKeys.UrlCount, "0"},
                {SettingKeys.SocialLoginSucessToken, ""},
                {SettingKeys.PlayerType, "Anonymous"}
            };

        #endregion Fields 
    }
}
