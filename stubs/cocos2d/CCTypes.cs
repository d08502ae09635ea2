// Stand-in for cocos2d-xna's base types: CCObject, the CCPoint and CCRect geometry, the menu and
// schedule callbacks and the device orientation. Only what the fish game calls.
namespace cocos2d
{
    public class CCObject
    {
    }

    /// <summary>
    /// A class, not a struct: the game writes through node.position.x.
    /// </summary>
    public class CCPoint
    {
        public float x;
        public float y;

        public CCPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct CCRect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public CCRect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public delegate void SEL_MenuHandler(CCObject sender);

    /// <summary>
    /// A scheduled selector; dt is the frame's time in seconds.
    /// </summary>
    public delegate void SEL_SCHEDULE(float dt);

    public enum ccDeviceOrientation
    {
        kCCDeviceOrientationPortrait
    }
}
