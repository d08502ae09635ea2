/*
 * A content manager that routes asset names by folder. Names under "Images" load from the embedded
 * Images resource set through a ResourceContentManager, while "Fonts" and every other name give
 * default(T). Any exception during loading is caught, so callers get default(T), which is null for
 * textures, instead of an error.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Forms;

namespace ElviRix
{
    public class NorroNexContentManager : ContentManager
    {
        NorroNexFormManager m_FormManager;
        ContentManager m_ImagesContentManager;

        public NorroNexContentManager(NorroNexFormManager FormManager)
            : base(FormManager.Game.Services) {
            if (FormManager == null) {
                throw new NullReferenceException("NorroNexFormManager can not be null");
            }
            m_FormManager = FormManager;
            m_ImagesContentManager = new ResourceContentManager(m_FormManager.Game.Services, ElviRix.Resources.Images.ResourceManager);

        }

        public override T Load<T>(string assetName) {
            T result = default(T);
            try {
                string ParentDirectory = Path.GetDirectoryName(assetName);
                string fileName = Path.GetFileName(assetName);
                // For "Images/NewGame_50" the folder is "Images" and the resource name looked up
                // is "NewGame_50".
                switch (ParentDirectory) {
                    case "Fonts":
                        break;
                    case "Images":
                        result = m_ImagesContentManager.Load<T>(fileName);
                        break;
                    default:
                        // The handler below catches this, so an unknown folder also ends as
                        // default(T).
                        throw new InvalidProgramException("Can not get valid resources Name");
                }
            }
            catch (Exception) {

            }

            return result;
        }
    }
}
