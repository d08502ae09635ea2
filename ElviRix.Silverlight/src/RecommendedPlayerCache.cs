/*
 * Holds a list of recommended players and persists it as XML in the application's isolated
 * storage. Save turns each item into a Player element carrying id, account, title, follow state
 * and photo URL attributes, then overwrites the stored file. Load reads that file back, parsing
 * each element into an OnlinePlayer appended to the collection. Both methods swallow every
 * exception, so a failed save or load gives the caller no error.
 */
using ElviRix.Features;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace ElviRix.Silverlight
{
    internal class RecommendedPlayerCache : ObservableCollection<Player>
    {
        private readonly string FileName = "NorroNexRecommendedPlayer.xml";
        public RecommendedPlayerCache()
            : base()
        {
        }

        public RecommendedPlayerCache(IEnumerable<Player> collection)
            : base(collection)
        {
        }

        public RecommendedPlayerCache(List<Player> list)
            : base(list)
        {
        }
        private XElement ConvertToXElement()
        {
            XElement rootElement = new XElement("RecommendedPlayer");
            for (int i = 0; i < Items.Count; i++)
            {
                Player player = this.Items[i];
                XElement pElement = new XElement("Player");
                // XAttribute rejects a null value, so a player with any of these five values null
                // makes the conversion throw; Save catches that exception.
                XAttribute ID = new XAttribute("Id", player.ID);
                pElement.Add(ID);
                XAttribute AccountName = new XAttribute("Account", player.AccountName);
                pElement.Add(AccountName);
                XAttribute NickTitle = new XAttribute("Title", player.Title);
                pElement.Add(NickTitle);
                XAttribute FollowState = new XAttribute("FollowState", player.FollowState);
                pElement.Add(FollowState);
                XAttribute PhotoUrl = new XAttribute("PhotoUrl", player.PhotoUrl);
                pElement.Add(PhotoUrl);


                rootElement.Add(pElement);
            }

            return rootElement;
        }

        private void ParseXml(XElement root)
        {
            string _id, _account, _title, _photo_url;
            FollowState _followState;

            foreach (XElement pElement in root.Elements("Player"))
            {
                // A missing attribute makes Attribute return null, and the Value access then
                // throws. Load catches that exception after any earlier players have already been
                // added.
                _id = pElement.Attribute("Id").Value;
                _account = pElement.Attribute("Account").Value;
                _title = pElement.Attribute("Title").Value;
                _photo_url = pElement.Attribute("PhotoUrl").Value;
                // Parsing ignores case and accepts the enum name that ConvertToXElement wrote.
                _followState = (FollowState)(Enum.Parse(typeof(FollowState), pElement.Attribute("FollowState").Value, true));

                // Every loaded entry becomes an OnlinePlayer, whatever Player subtype was saved.
                OnlinePlayer op = new OnlinePlayer(_id, _account, _title);
                op.PhotoUrl = _photo_url;
                op.FollowState = _followState;

                // Adding through Items bypasses ObservableCollection's change notifications, so
                // bound views are not told about loaded players. Existing items are kept, so each
                // Load appends to them.
                this.Items.Add(op);
            }
        }


        internal void Save()
        {
            try
            {
                // The XML is built before the old file is deleted, so a conversion failure leaves
                // the previous file in place.
                XElement root = ConvertToXElement();
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (iso.FileExists(FileName))
                    {
                        iso.DeleteFile(FileName);
                    }
                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(FileName, FileMode.Create, iso))
                    {
                        byte[] data = System.Text.Encoding.UTF8.GetBytes(root.ToString());
                        isoStream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        internal void Load()
        {
            try
            {
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // With no saved file, Load leaves the collection unchanged.
                    if (iso.FileExists(FileName))
                    {
                        using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(FileName, FileMode.Open, iso))
                        {
                            using (StreamReader sr = new StreamReader(isoStream))
                            {
                                string xml = sr.ReadToEnd();
                                ParseXml(XElement.Parse(xml));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
