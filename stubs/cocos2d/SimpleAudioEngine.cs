// Stand-in for CocosDenshion's SimpleAudioEngine, the sound effects player. Nothing in the game
// depends on a sound playing, and none is played.
namespace CocosDenshion
{
    public class SimpleAudioEngine
    {
        static readonly SimpleAudioEngine s_sharedEngine = new SimpleAudioEngine();

        public static SimpleAudioEngine sharedEngine()
        {
            return s_sharedEngine;
        }

        public void preloadEffect(string file)
        {
        }

        public int playEffect(string file)
        {
            return 0;
        }
    }
}
