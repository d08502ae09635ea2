/*
 * Base layer for game screens: init draws a full-screen background from a batched texture, and
 * Scale applies the shared x and y scale factors to any node.
 */
using cocos2d;

namespace fish.Classes
{
    class Main : CCLayer
    {
        public const float sx = 1.5f;
        public const float sy = 1.6666666f;

        public static void Scale(CCNode sprite)
        {
            sprite.scaleY = Main.sy;
            sprite.scaleX = Main.sx;
        }

        public override bool init()
        {
            if (!base.init())
            {
                return false;
            }
            // Capacity 10, added at z -2 with tag 1 so it draws behind children added at the
            // default z.
            CCSpriteBatchNode pSprite = CCSpriteBatchNode.batchNodeWithFile("Images/pool", 10);
            CCSprite.spriteWithFile("Images/boss");
            this.addChild(pSprite, -2, 1);
            // Takes the rect (0, 0, 480, 800) of the texture and centres it at (240, 400), so it
            // covers a 480 by 800 screen.
            CCSprite bottom = CCSprite.spriteWithTexture(pSprite.Texture, new CCRect(0.0f, 0.0f, 480f, 800f));
            pSprite.addChild(bottom);
            bottom.position=new CCPoint(240f, 400f);
            base.schedule(step);
            return true;
        }

        public void step(float dt)
        {
        }
    }
}
