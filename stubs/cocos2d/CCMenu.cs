// Stand-in for cocos2d-xna's CCLabelBMFont, CCMenu, CCMenuItem and CCMenuItemImage. A label keeps
// its text. A menu takes the touch screen's raw touches from the director: a touch that goes
// down on an item selects it, and lifting it on the same item calls the item's handler. Menus
// that are hidden, or under a hidden node or scene, take no touches.
using Microsoft.Xna.Framework.Input.Touch;

namespace cocos2d
{
    public class CCLabelBMFont : CCNode
    {
        internal string m_sString;

        /// <summary>
        /// The font is not read: nothing is drawn.
        /// </summary>
        public static CCLabelBMFont labelWithString(string text, string fntFile)
        {
            CCLabelBMFont label = new CCLabelBMFont();
            label.m_sString = text;
            return label;
        }

        public void setString(string text)
        {
            m_sString = text;
        }
    }

    public class CCMenuItem : CCNode
    {
        internal SEL_MenuHandler m_pHandler;
        internal float m_fWidth, m_fHeight;

        /// <summary>
        /// Whether the screen point falls on the item.
        /// </summary>
        internal bool contains(float x, float y)
        {
            CCPoint centre = worldPosition();
            return x >= centre.x - m_fWidth / 2 && x <= centre.x + m_fWidth / 2
                && y >= centre.y - m_fHeight / 2 && y <= centre.y + m_fHeight / 2;
        }
    }

    /// <summary>
    /// An item of the size of its normal image; nothing is drawn, so the pressed image is not read.
    /// </summary>
    public class CCMenuItemImage : CCMenuItem
    {
        internal CCSprite m_pNormalImage;

        public static CCMenuItemImage itemFromNormalImage(string normalImage, string selectedImage, CCObject target, SEL_MenuHandler selector)
        {
            CCMenuItemImage item = new CCMenuItemImage();
            item.m_pNormalImage = CCSprite.spriteWithFile(normalImage);
            item.m_fWidth = item.m_pNormalImage.m_pFrame.m_obRect.width;
            item.m_fHeight = item.m_pNormalImage.m_pFrame.m_obRect.height;
            item.m_pHandler = selector;
            return item;
        }
    }

    public class CCMenu : CCNode
    {
        /// <summary>
        /// The item a touch went down on, and that touch, until it lifts.
        /// </summary>
        CCMenuItem m_pSelectedItem;
        int m_nTouchId = -1;

        /// <summary>
        /// A new menu sits at the centre of the screen.
        /// </summary>
        public static CCMenu menuWithItems(params CCMenuItem[] items)
        {
            CCMenu menu = new CCMenu();
            menu.position = new CCPoint(CCDirector.sharedDirector().winWidth / 2, CCDirector.sharedDirector().winHeight / 2);
            foreach (CCMenuItem item in items)
            {
                menu.addChild(item);
            }
            return menu;
        }

        /// <summary>
        /// Stacks the items top to bottom in their order, centred on the menu.
        /// </summary>
        public void alignItemsVerticallyWithPadding(float padding)
        {
            float height = -padding;
            foreach (CCMenuItem item in m_pChildren)
            {
                height += item.m_fHeight + padding;
            }
            float y = height / 2;
            foreach (CCMenuItem item in m_pChildren)
            {
                item.position = new CCPoint(0, y - item.m_fHeight / 2);
                y -= item.m_fHeight + padding;
            }
        }

        /// <summary>
        /// Lines the items up left to right in their order, centred on the menu.
        /// </summary>
        public void alignItemsHorizontallyWithPadding(float padding)
        {
            float width = -padding;
            foreach (CCMenuItem item in m_pChildren)
            {
                width += item.m_fWidth + padding;
            }
            float x = -width / 2;
            foreach (CCMenuItem item in m_pChildren)
            {
                item.position = new CCPoint(x + item.m_fWidth / 2, 0);
                x += item.m_fWidth + padding;
            }
        }

        /// <summary>
        /// Takes one touch at a screen point (y upwards); false when this menu does not want it.
        /// </summary>
        internal bool touch(TouchLocation touch, float x, float y)
        {
            if (touch.State == TouchLocationState.Pressed)
            {
                if (m_nTouchId != -1 || !isShown())
                {
                    return false;
                }
                m_pSelectedItem = itemAt(x, y);
                if (m_pSelectedItem == null)
                {
                    return false;
                }
                m_nTouchId = touch.Id;
                return true;
            }
            if (touch.Id != m_nTouchId)
            {
                return false;
            }
            if (touch.State == TouchLocationState.Moved)
            {
                return true;
            }
            m_nTouchId = -1;
            CCMenuItem item = isShown() ? itemAt(x, y) : null;
            if (item == m_pSelectedItem)
            {
                item.m_pHandler(item);
            }
            return true;
        }

        CCMenuItem itemAt(float x, float y)
        {
            foreach (CCMenuItem item in m_pChildren)
            {
                if (item.visible && item.contains(x, y))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
