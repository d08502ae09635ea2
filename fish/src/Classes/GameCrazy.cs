/*
 * Runs a timed tilt-and-shake fishing round as a cocos2d layer on Windows Phone. Each
 * accelerometer reading steers the net through a low-pass filter, and three readings in a row with
 * a sharp drop in Z scoop it. The scoop tests hit boxes against the red, blue, gray and bad fish
 * and the turtle, scores with a combo bonus, and switches the net between plain, enhanced, big-net
 * and bang modes. The scheduled step method builds the scene once through loadgame, runs the 3-2-1
 * countdown and round clock, spawns bad-fish waves, reads pause taps and swims the fish. Both
 * paths share the timers and gameSuspended, and the handler's half-second waits spin on the
 * volatile timer_num that step advances.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Devices.Sensors;

using cocos2d;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using CocosDenshion;


namespace fish.Classes
{
    /// <summary>
    /// Keeps every sprite, timer and flag of a round as fields because two entry points share them:
    /// step, which the scheduler runs each frame, and accelerometer_ReadingChanged, which runs once
    /// per sensor reading. init creates only the loading sprite. The other sprites stay null until
    /// loadgame runs on the first step call, so nothing may touch them before then.
    /// </summary>
    class GameCrazy : Main
    {

        /// <summary>
        /// Created and started in loadgame. The two menu exits in step and gameOver detach the
        /// handler and call Stop before they leave the scene.
        /// </summary>
        public Accelerometer accelerometer;
        /// <summary>
        /// Counts consecutive readings in which Z fell by more than 0.08 from the previous reading.
        /// A scoop fires once it passes 2, so three such readings in a row are needed. Any reading
        /// without that drop sets it back to 0, and every scoop clears it.
        /// </summary>
        private int holding;

        


        

        

        


        /// <summary>
        /// Plays the catch, break and outcome effects. Each call is guarded by MainMenu.isMute.
        /// </summary>
        private CocosDenshion.SimpleAudioEngine sharedEngine = CocosDenshion.SimpleAudioEngine.sharedEngine();

        /// <summary>
        /// Batch nodes that own the fish sprites. loadgame adds each fish under a tag counting up
        /// from 1, and the catch loops fetch them back with getChildByTag(i). For blue, gray and
        /// bad fish, tag i pairs with index i - 1 of the matching visibility array.
        /// </summary>
        private cocos2d.CCSpriteBatchNode redspriteManager;
        private cocos2d.CCSpriteBatchNode bluespriteManager;
        private cocos2d.CCSpriteBatchNode grayspriteManager;
        private cocos2d.CCSpriteBatchNode badspriteManager;
        /// <summary>
        /// Only the textures of these two nodes are used, as sources of the tip animation frames.
        /// They are not added to the layer.
        /// </summary>
        private cocos2d.CCSpriteBatchNode tip1spriteManager;
        private cocos2d.CCSpriteBatchNode tip2spriteManager;

        /// <summary>
        /// Loop bounds for the blue and gray catch loops. They must equal the number of sprites
        /// loadgame adds under tags 1..n and the lengths of isBlueV and isGrayV.
        /// </summary>
        private int bluefish_num = 3;
        private int grayfish_num = 5;


        //全局变量
        volatile float timer_num; //计时
        /// <summary>
        /// Seconds since the net was last reset by a catch or a break. In normal mode a plain net
        /// shows its first crack after 3 s, its second after 7 s, and breaks after 8 s. The
        /// bad-fish contact check also waits until it passes 1.
        /// </summary>
        float timer_a;
        /// <summary>
        /// Seconds since the round started or was reset. It drives the countdown, the bad-fish
        /// waves at 0 to 1 s and 140 to 142 s, the thinning of gray and blue fish between 200 and
        /// 321 s, and the bad-fish speed-ups after 65 s. It keeps running while the game is paused.
        /// </summary>
        float timer_b;
        /// <summary>
        /// Round clock in seconds. It advances only while not paused, and counter is 60 minus its
        /// whole part.
        /// </summary>
        float timer_c;//计时
        /// <summary>
        /// Catches in a row without an empty scoop or a break. Each catch adds 50 * (combo_num - 1)
        /// to its base points. For example, the third catch in a row of a 100-point gray fish is
        /// worth 100 + 50 * 2 = 200.
        /// </summary>
        private int combo_num;
        private int iscombo;

        /// <summary>
        /// Move actions that carry the gold, combo and net popups from their start points up to y
        /// 830 over 2 s. The same instances are run again each time a popup is shown.
        /// </summary>
        private cocos2d.CCMoveTo comboMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(220, 830));
        private cocos2d.CCMoveTo comboLabelMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(320, 830));
        private cocos2d.CCMoveTo goldMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(380, 830));
        private cocos2d.CCMoveTo labelMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(440, 830));
        private cocos2d.CCMoveTo netMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(30, 830));
        private cocos2d.CCMoveTo netEnMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(30, 780));
        private cocos2d.CCMoveTo netlabelMove = cocos2d.CCMoveTo.actionWithDuration(2f, new CCPoint(70, 830));
        /// <summary>
        /// Slide the pause panel in 0.5 s between its shown spot at y 40 and the hidden spot at y
        /// -140, where loadgame places it.
        /// </summary>
        private cocos2d.CCMoveTo menuforward = cocos2d.CCMoveTo.actionWithDuration(0.5f, new CCPoint(240, 40));
        private cocos2d.CCMoveTo menubackward = cocos2d.CCMoveTo.actionWithDuration(0.5f, new CCPoint(240, -140));

        /// <summary>
        /// While true, both the handler and fish movement are blocked. It starts true, so nothing
        /// moves before the countdown ends at 3 s of timer_b. The handler sets it during a scoop
        /// and clears it at the end of every reading it processes.
        /// </summary>
        public bool gameSuspended = true;
        /// <summary>
        /// Whether the turtle and the red fish can still be hit by a bang. Only a bang hit clears
        /// these flags, and resetGame sets them again.
        /// </summary>
        bool isWuV = true;
        bool isRedV = true;
        /// <summary>
        /// Per-fish flags, at index i - 1 for sprite tag i. Blue and gray start true and are
        /// cleared only by a bang hit. Bad fish start false, are set true by step when a wave
        /// appears, and are cleared when a bang hits one.
        /// </summary>
        bool[] isBlueV = new bool[3];
        bool[] isGrayV = new bool[5];
        bool[] isBadV = new bool[3];
        /// <summary>
        /// Net modes granted by the turtle. Bang makes the next scoop kill everything near the net,
        /// and the big net widens the catch box. The handler tests bang first, then the big net,
        /// then falls back to the plain net.
        /// </summary>
        bool isBang;
        bool isBigNet;

        /// <summary>
        /// Set when an unenhanced net touches the red fish. For the rest of that scoop, the gray
        /// and blue loops count every fish as a miss. It is cleared when the scoop ends.
        /// </summary>
        bool isBroken;

        /// <summary>
        /// Reads the int values stored under "rateapp" and "tip". The callbacks write 0 back and
        /// save.
        /// </summary>
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Opens the platform's review page when the player accepts the rating prompt.
        /// </summary>
        private MarketplaceReviewTask _reviewM = new MarketplaceReviewTask();

        /// <summary>
        /// Seconds left on the round, recomputed on each unpaused frame as 60 - (int)timer_c. The
        /// round ends once it drops below 0, which first happens when timer_c reaches 61.
        /// </summary>
        private int counter = 60;

        //动画
        private cocos2d.CCAnimate ca_ani;
        private cocos2d.CCRepeatForever rca_ani;
        private cocos2d.CCAnimate sm_ani;

        

       
        //字符串
        private cocos2d.CCLabelBMFont scoreLabel;
        private cocos2d.CCLabelBMFont lifeLabel;
        private cocos2d.CCLabelBMFont addgoldLabel;
        private cocos2d.CCLabelBMFont addnetLabel;
        private cocos2d.CCLabelBMFont combonumeLabel1;
        private cocos2d.CCLabelBMFont combonumeLabel2;
        private cocos2d.CCLabelBMFont counter_str;

        private cocos2d.CCSprite num_3;
        private cocos2d.CCSprite num_2;
        private cocos2d.CCSprite num_1;

        //纹理
        private cocos2d.CCSprite caT;
        private cocos2d.CCSprite boss;
        private cocos2d.CCSprite smT;

        /// <summary>
        /// Cooldown counted in readings. Each processed reading lowers it by 1, with a floor of 0,
        /// and a scoop needs it at 0. Every scoop or break sets it to 20, so the next scoop can
        /// come no sooner than 20 readings later. It starts at 10.
        /// </summary>
        private int ca_count = 10;

        /// <summary>
        /// Full-screen overlay shown behind the popups, the pause panel, the countdown and the
        /// rating prompt.
        /// </summary>
        private cocos2d.CCSprite white;
        /// <summary>
        /// Blank sprite that plays the red flash animation ca_ani when the red fish is caught.
        /// </summary>
        private cocos2d.CCSprite caught;
        private cocos2d.CCSprite smile;


        private cocos2d.CCSprite fish1;
        private cocos2d.CCSprite fish2;
        private cocos2d.CCSprite fish3;
        private cocos2d.CCSprite fish4;
        private cocos2d.CCSprite fish5;
        private cocos2d.CCSprite fish6;
        private cocos2d.CCSprite fish7;
        private cocos2d.CCSprite fish8;
        private cocos2d.CCSprite fish9;
        private cocos2d.CCSprite fish10;
        private cocos2d.CCSprite fish11;
        private cocos2d.CCSprite fish12;
        private cocos2d.CCSprite net;
        private cocos2d.CCSprite net_broken1;
        private cocos2d.CCSprite net_broken2;
        private cocos2d.CCSprite net_flip;
        private cocos2d.CCSprite golds;
        private cocos2d.CCSprite net_icon;
        private cocos2d.CCSprite net_add;
        private cocos2d.CCSprite net_enhanced;
        private cocos2d.CCSprite blue_caught;
        private cocos2d.CCSprite gray_caught;
        private cocos2d.CCSprite nothing_caught;
        private cocos2d.CCSprite broken;
        private cocos2d.CCSprite gold;
        private cocos2d.CCSprite pause_icon;
        private cocos2d.CCSprite pausemenu;
        private cocos2d.CCSprite start_icon;
        private cocos2d.CCSprite restart_icon;
        private cocos2d.CCSprite backtomenu; 
        private cocos2d.CCSprite netEn_icon;
        private cocos2d.CCSprite rateball;
        private cocos2d.CCSprite loading;
        private cocos2d.CCMenu ratemenu;
        private cocos2d.CCSprite tip1;
        private cocos2d.CCSprite tip2;

        

        private cocos2d.CCSprite netm;
        private cocos2d.CCSprite netf;

        private cocos2d.CCMenu iknow;

        private cocos2d.CCSprite grayback;


        private cocos2d.CCSprite combo1;
        private cocos2d.CCSprite combo2;
        private cocos2d.CCSprite wugui;
        private cocos2d.CCSprite bang;
        private cocos2d.CCSprite bang_hit;
        private cocos2d.CCSprite bignet;
        private cocos2d.CCSprite bignet_flip;
        
        /// <summary>
        /// Per-sprite swim state used by fish_swim and wugui_swim. fish_velx and fish_vely are base
        /// speeds whose sign flips at the walls. vel_scalex and vel_scaley are phase counters that
        /// step by 2 each frame, and pe stretches the period of the sine that scales each axis. The
        /// add...vel methods raise min_velx and min_vely together with the speeds.
        /// </summary>
        public struct fish_vel
        {
            public float fish_velx;
            public float fish_vely;
            public int vel_scalex;
            public int vel_scaley;
            public int pe;
            public float min_velx;
            public float min_vely;
        };

        /// <summary>
        /// fishN_vel drives fishN, and fish13_vel drives the turtle. They are fields so that step
        /// can pass them by ref to the swim methods and the catch code can speed them up.
        /// </summary>
        public fish_vel fish1_vel = default(fish_vel);
        public fish_vel fish2_vel = default(fish_vel);
        public fish_vel fish3_vel = default(fish_vel);
        public fish_vel fish4_vel = default(fish_vel);
        public fish_vel fish5_vel = default(fish_vel);
        public fish_vel fish6_vel = default(fish_vel);
        public fish_vel fish7_vel = default(fish_vel);
        public fish_vel fish8_vel = default(fish_vel);
        public fish_vel fish9_vel = default(fish_vel);
        public fish_vel fish10_vel = default(fish_vel);
        public fish_vel fish11_vel = default(fish_vel);
        public fish_vel fish12_vel = default(fish_vel);
        public fish_vel fish13_vel = default(fish_vel);


        /// <summary>
        /// Z acceleration of the previous reading. It is compared with the current reading to
        /// detect a downward flick.
        /// </summary>
        float former_Y;
        /// <summary>
        /// Filtered net velocity in layer units per reading, carried over from one reading to the
        /// next.
        /// </summary>
        float net_velx;
        float net_vely;
        /// <summary>
        /// Score shown in scoreLabel and handed to GameCrazyOver when the round ends.
        /// </summary>
        int score_int;
        int life_int;


        public bool isaddGold;
        /// <summary>
        /// True while the pause panel is open. A tap then goes to the resume, restart and back
        /// buttons instead of the pause icon.
        /// </summary>
        public bool pauseTouched=false;
        /// <summary>
        /// Enhanced net. A blue catch or the big-net turtle outcome grants it. It stops the wear
        /// timer in normal mode and lets the net take the red fish. A gray catch, an empty scoop, a
        /// red catch, bad-fish contact or a turtle points outcome removes it.
        /// </summary>
        public bool isNetEn = false; 

        string score_str;
        string life_str;
        /// <summary>
        /// Static, so once the player answers the rating prompt, later rounds in the same process
        /// do not show it again.
        /// </summary>
        public static bool isRated = false;
        /// <summary>
        /// Whether the round is paused. It stops timer_c, and while it is set a back press leaves
        /// for the menu instead of pausing.
        /// </summary>
        bool ispaused=false;


        


        /// <summary>
        /// Factory used when building the scene. It returns the layer after a successful init,
        /// otherwise null.
        /// </summary>
        public static cocos2d.CCLayer node()
        {
            GameCrazy instance = new GameCrazy();
            if (instance.init())
            {
                return instance;
            }

            return null;
        }





        /// <summary>
        /// Sets up only the loading sprite and the starting flags, then schedules step. Sprites,
        /// actions and the sensor are built later by loadgame on the first step call. Returns false
        /// when the base init fails.
        /// </summary>
        public override
        bool init()
        {
            if (!base.init())
            {
                return false;
            }

            holding = 0;
            loading = CCSprite.spriteWithFile("Images/loading");
            loading.scaleX = 0.85714287f;
            loading.scaleY = 0.8333333f;
            this.loading.position = new cocos2d.CCPoint(240, 400); 
            this.addChild(loading);

            // Blue and gray fish start hittable. Bad fish stay unhittable until the first wave in
            // step sets their flags.
            this.isBlueV[0] = true;
            this.isBlueV[1] = true;
            this.isBlueV[2] = true;

            this.isGrayV[0] = true;
            this.isGrayV[1] = true;
            this.isGrayV[2] = true;
            this.isGrayV[3] = true;
            this.isGrayV[4] = true;

            this.isBadV[0] = false;
            this.isBadV[1] = false;
            this.isBadV[2] = false;

            this.isBang = false;
            this.isBigNet = false;

            this.isBroken = false;

            this.isWuV = true;
            this.isRedV = true;

            // While false, the next step call runs loadgame.
            this.isLoaded = false;
            this.timer_a = 0;
            this.timer_b = 0;
            this.combo_num = 0;
            // From now on, step runs every frame with the elapsed seconds as dt.
            schedule(step);

            return true;
        }


        public bool isLoaded;

        /// <summary>
        /// Shared source for net jumps in replaceNet and for the turtle outcome in wugui_caught.
        /// </summary>
        Random random = new Random();


        /// <summary>
        /// Runs for each accelerometer reading while play is not suspended. It first handles the
        /// current net mode: bang, big net, or the plain net with its bad-fish contact check and
        /// wear timer. In each mode a scoop fires when holding passes 2 and ca_count is 0. The
        /// scoop suspends play, tests each target's box, updates score and combo, then resets the
        /// net. Last, it filters the tilt into net velocity, moves and clamps the net, drags every
        /// net overlay to it, saves Z and resumes play.
        /// </summary>
        void accelerometer_ReadingChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {

            if (gameSuspended == false)
            {
                if (isBang == true)
                {
                    

                    if (gameSuspended == false)
                    {
                        // A fall of more than 0.08 in Z from the last reading counts toward a
                        // flick. Any other reading breaks the streak.
                        if ((former_Y - e.SensorReading.Acceleration.Z) > 0.08)
                        {
                            holding += 1;
                        }
                        else
                        {
                            holding = 0;
                        }

                        // Bang scoop. It kills every hittable target near the net, and only the
                        // bad fish score.
                        if (holding > 2 && ca_count == 0)
                        {

                            // Suspends play and turns taps off for the length of the scoop. The
                            // end of this reading turns both back on.
                            gameSuspended = true;
                            TouchPanel.EnabledGestures = GestureType.None;
                            bang.visible = false; 
                            net_broken1.visible = false;
                            net_broken2.visible = false;
                            netEn_icon.visible = false;
                            net_enhanced.visible = false;
                            bang_hit.visible = true;
                            if (MainMenu.isMute == false)
                                sharedEngine.playEffect("sounds/hit");
                            // Starts at 13, one per target tested: the turtle, the red fish, three
                            // blue, five gray and three bad. Each target not hit lowers it by 1,
                            // so 0 means the bang hit nothing and the streak ends.
                            int hiteffect = 13;
                           
                             // Box around the net centre: from 60 left to 20 right, and 60 below
                             // to 60 above. A turtle inside it is hidden and flagged, with no
                             // points.
                             if (net.position.x + 20 > wugui.position.x &&
                            net.position.x - 60 < wugui.position.x &&
                            net.position.y + 60 > wugui.position.y &&
                            net.position.y - 60 < wugui.position.y)
                            {
                                if (isWuV == true)
                                {
                                    if (MainMenu.isMute == false)
                                        sharedEngine.playEffect("sounds/bdead");
                                    wugui.visible = false;
                                    isWuV = false;
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                            // Runs once, for the red fish under tag 1. A bang kills it without
                            // points, even without an enhanced net.
                            for (int i = 1; i < 2; ++i)
                            {
                                CCSprite temp = (CCSprite)redspriteManager.getChildByTag(i);
                                if (net.position.x + 20 > temp.position.x &&
                                net.position.x - 60 < temp.position.x &&
                                net.position.y + 60 > temp.position.y &&
                                net.position.y - 60 < temp.position.y)
                                {
                                    // Once the red fish is hidden, later bangs count it as a miss.
                                    if (isRedV == true)
                                    {
                                        if (MainMenu.isMute == false)
                                            sharedEngine.playEffect("sounds/rdead");
                                        redspriteManager.getChildByTag(i).visible = false;
                                        isRedV = false;
                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            // Blue and gray fish hit by a bang disappear for the rest of the round
                            // and score nothing. resetGame brings them back.
                            for (int i = 1; i < bluefish_num + 1; ++i)
                            {
                                if (isBroken == false)
                                {
                                    CCSprite temp = (CCSprite)bluespriteManager.getChildByTag(i);
                                    // bang is moved onto net.position after every reading, so
                                    // these bounds give the same box as the net-based one above.
                                    if (net.position.x + 20 > temp.position.x &&
                                    bang.position.x - 60 < temp.position.x &&
                                    bang.position.y + 60 > temp.position.y &&
                                    bang.position.y - 60 < temp.position.y)
                                    {
                                        if (isBlueV[i - 1] == true)
                                        {
                                            if (MainMenu.isMute == false)
                                                sharedEngine.playEffect("sounds/bdead");
                                            bluespriteManager.getChildByTag(i).visible = false;
                                            isBlueV[i - 1] = false;
                                        }
                                        else
                                        {
                                            hiteffect -= 1;
                                        }
                                    }
                                    else
                                        hiteffect -= 1;
                                }else
                                        hiteffect -= 1;

                            }
                            for (int i = 1; i < grayfish_num + 1; ++i)
                            {
                                if (isBroken == false)
                                {
                                    CCSprite temp = (CCSprite)grayspriteManager.getChildByTag(i);
                                    if (net.position.x + 20 > temp.position.x &&
                                     bang.position.x - 60 < temp.position.x &&
                                    bang.position.y + 60 > temp.position.y &&
                                    bang.position.y - 60 < temp.position.y)
                                    {
                                        if (isGrayV[i - 1] == true)
                                        {
                                            if (MainMenu.isMute == false)
                                                sharedEngine.playEffect("sounds/gdead");
                                            grayspriteManager.getChildByTag(i).visible = false;
                                            isGrayV[i - 1] = false;
                                        }
                                        else
                                        {
                                            hiteffect -= 1;
                                        }
                                    }
                                    else
                                        hiteffect -= 1;
                                }
                                else
                                    hiteffect -= 1;
                            }



                            // Bad fish under tags 1 to 3. Each one hit is worth 1000 plus the
                            // combo bonus and shows the gold popup.
                            for (int i = 1; i < 4; ++i)
                            {
                                CCSprite temp = (CCSprite)badspriteManager.getChildByTag(i);
                                if (net.position.x + 20 > temp.position.x &&
                                bang.position.x - 60 < temp.position.x &&
                                bang.position.y + 60 > temp.position.y &&
                                bang.position.y - 60 < temp.position.y)
                                {
                                    if (isBadV[i - 1] == true)
                                    {
                                        badspriteManager.getChildByTag(i).visible = false;
                                        isBadV[i - 1] = false;
                                        // Example: if combo_num is 3 after this hit, the fish is
                                        // worth 1000 + 50 * 2 = 1100.
                                        int score_m = 1000;
                                        combo_num += 1;
                                        if (MainMenu.isMute == false)
                                            sharedEngine.playEffect("sounds/ydead");


                                        // The bonus is 50 for each earlier catch in the streak,
                                        // for any streak of 2 or more. A first catch scores only
                                        // its base.
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());

                                        this.addgold();
                                        // addredfishvel changes fish1 only, and only when it is
                                        // passed 1.
                                        addredfishvel(i);

                                        // After 65 s of timer_b, every catch also speeds up all
                                        // three bad fish.
                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }

                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }

                            // Nothing was hit, so the streak ends.
                            if (hiteffect == 0)
                            {
                                timer_num = 0f;
                                combo_num = 0;

                            }

                            // Spins for half a second so bang_hit stays on screen. timer_num is
                            // volatile and only step advances it, so the wait ends once step has
                            // added 0.5 s of frame time.
                            timer_num = 0f;
                            do { } while (timer_num < 0.5);
                            

                            score_str = score_int.ToString();
                            scoreLabel.setString(score_str);
                            // Restarts the cooldown and the wear clock. isBang is cleared below,
                            // so a bang lasts exactly one scoop.
                            ca_count = 20;
                            timer_a = 0;
                            net_broken2.visible = false;
                            net_broken1.visible = false;
                            net_flip.visible = false;
                            bang.visible = false;
                            bang_hit.visible = false;
                            isBang = false;
                            net.visible = true;
                            holding = 0;
                            isBroken = false;

                            // Streaks of 2 or 3 show combo1, and longer streaks show combo2. A
                            // single catch shows neither.
                            if (combo_num > 1 && combo_num < 4)
                            {
                                combonumeLabel1.setString(combo_num.ToString());
                                this.addcombo1();
                            }
                            else if (combo_num > 3)
                            {

                                combonumeLabel2.setString(combo_num.ToString());
                                this.addcombo2();
                            }



                        }











                    }
                }
                else if (isBigNet == true)
                {


                    if ((former_Y - e.SensorReading.Acceleration.Z) > 0.08)
                    {
                        holding += 1;
                    }
                    else
                    {
                        holding = 0;
                    }

                    // Big-net scoop. The box runs from 130 left to 80 right and 130 below to 130
                    // above the net, and the catch rules are those of the plain net.
                    if (holding > 2 && ca_count == 0)
                    {
                        gameSuspended = true;
                        TouchPanel.EnabledGestures = GestureType.None;
                        // The plain net stays hidden during this scoop. Only bignet_flip is shown.
                        net_flip.position = net.position;
                        net.visible = false; 
                        net_broken1.visible = false;
                        net_broken2.visible = false;
                        netEn_icon.visible = false;
                        net_enhanced.visible = false;

                        net_flip.visible = false;
                        bignet.visible = false;
                        bignet_flip.visible = true;

                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/WaterOut");
                        // Starts at 10, one per target: the red fish, five gray, three blue and
                        // the turtle. Bad fish are not tested in this mode. It reaches 0 only when
                        // every target missed.
                        int hiteffect = 10;
                        bool moveNetAfter = false;
                        for (int i = 1; i < 2; ++i)
                        {
                            CCSprite temp = (CCSprite)redspriteManager.getChildByTag(i);
                            if (net.position.x + 80 > temp.position.x &&
                            net.position.x - 130 < temp.position.x &&
                            net.position.y + 130 > temp.position.y &&
                            net.position.y - 130 < temp.position.y)
                            {
                                if (isRedV == true)
                                {
                                    // The red fish needs an enhanced net. The big-net turtle
                                    // outcome sets isNetEn, so a fresh big net can take it.
                                    if (isNetEn == true)
                                    {
                                        // Red catch: 1000 plus the combo bonus, with the red flash
                                        // run on caught. The enhanced net and the big net both
                                        // end.
                                        int score_m = 1000;
                                        white.visible = true;
                                        caught.runAction(ca_ani);
                                        combo_num += 1;
                                        if (MainMenu.isMute == false)
                                            sharedEngine.playEffect("sounds/nani");


                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());

                                        this.addgold();
                                        addredfishvel(i);

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }


                                        timer_num = 0f;
                                        do { } while (timer_num < 0.5);


                                        moveNetAfter = true;
                                        white.visible = false;
                                        isNetEn = false;
                                        isBigNet = false;
                                        net_enhanced.visible = false;
                                        netEn_icon.visible = false;
                                    }
                                    else
                                    {
                                        // Without enhancement the red fish breaks the net. The
                                        // streak ends, and isBroken makes the gray and blue loops
                                        // below count misses.
                                        white.visible = true;
                                        broken.visible = true;
                                        timer_num = 0f;
                                        combo_num = 0;
                                        do { } while (timer_num < 0.5);
                                        white.visible = false;
                                        broken.visible = false;


                                        timer_a = 0;
                                        net_broken2.visible = false;
                                        net_broken1.visible = false;
                                        isBroken = true;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        
                        // Every gray fish inside the box is caught in the same scoop. Gray fish
                        // stay on screen and only speed up. The catch ends the big net and any
                        // enhancement.
                        for (int i = 1; i < grayfish_num + 1; ++i)
                        {
                            if (isBroken == false)
                            {
                                CCSprite temp = (CCSprite)grayspriteManager.getChildByTag(i);
                                if (net.position.x + 80 > temp.position.x &&
                                net.position.x - 130 < temp.position.x &&
                                 net.position.y + 130 > temp.position.y &&
                                 net.position.y - 130 < temp.position.y)
                                {
                                    if (isGrayV[i - 1] == true)
                                    {
                                        // Example: the first catch after a break makes combo_num
                                        // 1, so the fish scores its base 100.
                                        int score_m = 100;
                                        combo_num += 1;
                                        white.visible = true;

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());

                                        this.addgold();
                                        this.addgrayfishvel(i);

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }
                                        addnetLabel.setString("1");
                                        gray_caught.visible = true;
                                        timer_num = 0f;
                                        // Holds gray_caught on screen for 0.5 s of frame time.
                                        do { } while (timer_num < 0.5);


                                        moveNetAfter = true;
                                        isBigNet = false;


                                        if (isNetEn == true)
                                        {
                                            isNetEn = false;
                                            net_enhanced.visible = false;
                                            netEn_icon.visible = false;
                                        }

                                        white.visible = false;
                                        gray_caught.visible = false;

                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        // Blue catch: 300 plus the bonus, and it grants enhancement. The gray loop
                        // runs before this one, so a gray caught in the same scoop cannot cancel
                        // the enhancement granted here.
                        for (int i = 1; i < bluefish_num + 1; ++i)
                        {
                            if (isBroken == false)
                            {
                                CCSprite temp = (CCSprite)bluespriteManager.getChildByTag(i);
                                if (net.position.x + 80 > temp.position.x &&
                                net.position.x - 130 < temp.position.x &&
                                 net.position.y + 130 > temp.position.y &&
                                 net.position.y - 130 < temp.position.y)
                                {
                                    if (isBlueV[i - 1] == true)
                                    {
                                        int score_m = 300;
                                        combo_num += 1;
                                        white.visible = true;
                                        blue_caught.visible = true;

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());
                                        addnetLabel.setString("1");
                                        this.addgold();
                                        addbluefishvel(i);
                                        // addNetEn also hides the plain net and its wear overlays.
                                        this.addNetEn();
                                        isNetEn = true;

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }

                                        timer_num = 0f;
                                        do { } while (timer_num < 0.5);
                                        moveNetAfter = true;
                                        isBigNet = false;


                                        netEn_icon.visible = true;
                                        white.visible = false;
                                        blue_caught.visible = false;

                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        // Turtle inside the box. The big net ends, and wugui_caught picks a random
                        // outcome, which may grant a new mode.
                        if (net.position.x + 80 > wugui.position.x &&
                            net.position.x - 130 < wugui.position.x &&
                            net.position.y + 130 > wugui.position.y &&
                            net.position.y - 130 < wugui.position.y)
                        {

                            isBigNet = false;
                            if (isWuV == true)
                            {
                                this.wugui_caught();
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }
                        else
                        {
                            hiteffect -= 1;
                        }

                        // Empty scoop. The streak, the big net and any enhancement end.
                        if (hiteffect == 0)
                        {
                            white.visible = true;
                            nothing_caught.visible = true;
                            timer_num = 0f;
                            combo_num = 0;
                            do { } while (timer_num < 0.5);
                            nothing_caught.visible = false;
                            isBigNet = false;
                            if (isNetEn == true)
                            {
                                isNetEn = false;
                                net_enhanced.visible = false;
                                netEn_icon.visible = false;
                            }
                            white.visible = false;
                        }

                        score_str = score_int.ToString();
                        scoreLabel.setString(score_str);

                        ca_count = 20;


                        timer_a = 0;
                        net_broken2.visible = false;
                        net_broken1.visible = false;
                        bignet_flip.visible = false;
                        // Any catch moves the net to a random spot. The next reading clamps it
                        // back inside the play area.
                        if (moveNetAfter)
                        {
                            this.replaceNet();
                        }
                        // The plain net shows only when no mode is active. Otherwise the mode's
                        // own sprite stands in for it.
                        if (isNetEn == false && isBigNet == false && isBang == false)
                        {
                            net.visible = true;
                            bignet.visible = false;
                        }
                        else
                        {
                            net.visible = false;
                        }
                        holding = 0;
                        isBroken = false;

                        if (combo_num > 1 && combo_num < 4)
                        {
                            combonumeLabel1.setString(combo_num.ToString());
                            this.addcombo1();
                        }
                        else if (combo_num > 3)
                        {

                            combonumeLabel2.setString(combo_num.ToString());
                            this.addcombo2();
                        }



                    }
                }
                else if (gameSuspended == false)
                {

                    // Plain-net mode. Once the round has run and the net has been out for more
                    // than 1 s, a hittable bad fish inside a box 80 left to 40 right and 60 up or
                    // down of the net breaks it. The break ends the streak and any enhancement,
                    // and moves the net.
                    if (timer_b > 0 && timer_a > 1 && gameSuspended == false)
                    {
                        for (int i = 1; i < 4; ++i)
                        {
                            if (Math.Abs(net.position.x - 20 - badspriteManager.getChildByTag(i).position.x) < 60 &&
                                Math.Abs(net.position.y - badspriteManager.getChildByTag(i).position.y) < 60 &&
                                isBadV[i - 1] == true)
                            {
                                gameSuspended = true;
                                TouchPanel.EnabledGestures = GestureType.None;
                                white.visible = true;
                                broken.visible = true;
                                timer_num = 0f;
                                combo_num = 0;
                                do { } while (timer_num < 0.5);
                                white.visible = false;
                                broken.visible = false;


                                timer_a = 0;
                                net_broken2.visible = false;
                                net_broken1.visible = false;
                                if (isNetEn == true)
                                {
                                    isNetEn = false;
                                    net_enhanced.visible = false;
                                    net.visible = true;
                                    netEn_icon.visible = false;
                                }

                                ca_count = 20;
                                this.replaceNet();



                                // One break per reading is enough, so the remaining bad fish are
                                // not tested.
                                break;
                            }
                        }
                    }



                    // Wear applies only to an unenhanced net: the first crack shows after 3 s, the
                    // second after 7 s, and after 8 s the net breaks. The break ends the streak
                    // and restarts the wear clock and the cooldown.
                    if (gameSuspended == false && isNetEn == false)
                    {
                        if (timer_a > 3)
                        {
                            net_broken1.visible = true;
                        }


                        if (timer_a > 7)
                        {
                            net_broken2.visible = true;
                        }

                        if (timer_a > 8)
                        {
                            gameSuspended = true;

                            TouchPanel.EnabledGestures = GestureType.None;
                            white.visible = true;
                            broken.visible = true;
                            timer_num = 0f;
                            combo_num = 0;
                            do { } while (timer_num < 0.5);
                            white.visible = false;
                            broken.visible = false;
                            timer_a = 0;
                            net_broken2.visible = false;
                            net_broken1.visible = false;

                            ca_count = 20;
                        }
                    }

                    if ((former_Y - e.SensorReading.Acceleration.Z) > 0.08)
                    {
                        holding += 1;
                    }
                    else
                    {
                        holding = 0;
                    }

                    // Plain scoop. The red box runs from 50 left to 40 right and 50 up or down.
                    // The gray and blue boxes run from 60 left to 40 right and 60 up or down.
                    if (holding > 2 && ca_count == 0)
                    {
                        gameSuspended = true;
                        TouchPanel.EnabledGestures = GestureType.None;
                        net_flip.position = net.position;
                        net.visible = false;
                        net_broken1.visible = false;
                        net_broken2.visible = false;
                        netEn_icon.visible = false;
                        net_enhanced.visible = false;
                        net_flip.visible = true;
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/WaterOut");
                        int hiteffect = 10;
                        bool moveNetAfter = false;
                        // Red fish under tag 1. The rule is the same as with the big net: points
                        // with enhancement, a break without it.
                        for (int i = 1; i < 2; ++i)
                        {
                            CCSprite temp = (CCSprite)redspriteManager.getChildByTag(i);
                            if (net.position.x + 40 > temp.position.x &&
                            net.position.x - 50 < temp.position.x &&
                            net.position.y + 50 > temp.position.y &&
                            net.position.y - 50 < temp.position.y)
                            {
                                if (isRedV == true)
                                {
                                    if (isNetEn == true)
                                    {
                                        int score_m = 1000;
                                        white.visible = true;
                                        caught.runAction(ca_ani);
                                        combo_num += 1;
                                        if (MainMenu.isMute == false)
                                            sharedEngine.playEffect("sounds/nani");


                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());
                                        addnetLabel.setString("2");
                                        this.addgold();
                                        addredfishvel(i);

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }


                                        // Holds the red flash on screen for 0.5 s of frame time
                                        // before play resumes.
                                        timer_num = 0f;
                                        do { } while (timer_num < 0.5);


                                        moveNetAfter = true;
                                        white.visible = false;
                                        isNetEn = false;
                                        net_enhanced.visible = false;
                                        netEn_icon.visible = false;
                                    }
                                    else
                                    {
                                        white.visible = true;
                                        broken.visible = true;
                                        timer_num = 0f;
                                        combo_num = 0;
                                        do { } while (timer_num < 0.5);
                                        white.visible = false;
                                        broken.visible = false;


                                        timer_a = 0;
                                        net_broken2.visible = false;
                                        net_broken1.visible = false;
                                        isBroken = true;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        
                        // Example: with two gray fish in the box and combo_num at 0, they score
                        // 100, then 100 + 50 = 150.
                        for (int i = 1; i < grayfish_num + 1; ++i)
                        {
                            if (isBroken == false)
                            {
                                CCSprite temp = (CCSprite)grayspriteManager.getChildByTag(i);
                                if (net.position.x + 40 > temp.position.x &&
                                net.position.x - 60 < temp.position.x &&
                                 net.position.y + 60 > temp.position.y &&
                                 net.position.y - 60 < temp.position.y)
                                {
                                    if (isGrayV[i - 1] == true)
                                    {
                                        int score_m = 100;
                                        combo_num += 1;
                                        white.visible = true;

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());

                                        this.addgold();
                                        this.addgrayfishvel(i);

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }
                                        addnetLabel.setString("1");
                                        gray_caught.visible = true;
                                        timer_num = 0f;
                                        do { } while (timer_num < 0.5);


                                        // Unlike the big-net path, a gray catch here touches no
                                        // mode flag except enhancement.
                                        moveNetAfter = true;


                                        if (isNetEn == true)
                                        {
                                            isNetEn = false;
                                            net_enhanced.visible = false;
                                            netEn_icon.visible = false;
                                        }

                                        white.visible = false;
                                        gray_caught.visible = false;

                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        // A blue catch grants enhancement after the gray loop has already run, so
                        // the enhancement survives the rest of the scoop.
                        for (int i = 1; i < bluefish_num + 1; ++i)
                        {
                            if (isBroken == false)
                            {
                                CCSprite temp = (CCSprite)bluespriteManager.getChildByTag(i);
                                if (net.position.x + 40 > temp.position.x &&
                                net.position.x - 60 < temp.position.x &&
                                 net.position.y + 60 > temp.position.y &&
                                 net.position.y - 60 < temp.position.y)
                                {
                                    if (isBlueV[i - 1] == true)
                                    {
                                        int score_m = 300;
                                        combo_num += 1;
                                        white.visible = true;
                                        blue_caught.visible = true;

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }
                                        else if (combo_num > 3)
                                        {
                                            score_m += (50 * (combo_num - 1));
                                        }

                                        score_int += score_m;
                                        addgoldLabel.setString(score_m.ToString());
                                        addnetLabel.setString("1");
                                        this.addgold();
                                        addbluefishvel(i);
                                        this.addNetEn();
                                        isNetEn = true;

                                        if (timer_b > 65)
                                        {
                                            this.addbadfishvel();
                                        }

                                        timer_num = 0f;
                                        do { } while (timer_num < 0.5);
                                        moveNetAfter = true;

                                        netEn_icon.visible = true;

                                        white.visible = false;
                                        blue_caught.visible = false;

                                    }
                                    else
                                    {
                                        hiteffect -= 1;
                                    }
                                }
                                else
                                {
                                    hiteffect -= 1;
                                }
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }

                        // Turtle box: from 80 left to 60 right, and 80 below to 80 above.
                        if (net.position.x + 60 > wugui.position.x &&
                            net.position.x - 80 < wugui.position.x &&
                            net.position.y + 80 > wugui.position.y &&
                            net.position.y - 80 < wugui.position.y)
                        {
                            if (isWuV == true)
                            {
                                this.wugui_caught();
                            }
                            else
                            {
                                hiteffect -= 1;
                            }
                        }
                        else
                        {
                            hiteffect -= 1;
                        }

                        // Empty scoop. The streak and any enhancement end.
                        if (hiteffect == 0)
                        {
                            white.visible = true;
                            nothing_caught.visible = true;
                            timer_num = 0f;
                            combo_num = 0;
                            do { } while (timer_num < 0.5);
                            nothing_caught.visible = false;
                            if (isNetEn == true)
                            {
                                isNetEn = false;
                                net_enhanced.visible = false;
                                netEn_icon.visible = false;
                            }
                            white.visible = false;
                        }

                        score_str = score_int.ToString();
                        scoreLabel.setString(score_str);

                        ca_count = 20;


                        timer_a = 0;
                        net_broken2.visible = false;
                        net_broken1.visible = false;
                        net_flip.visible = false;
                        if (moveNetAfter)
                        {
                            this.replaceNet();
                        }
                        // Bang hides the plain net, because the bang sprite itself follows the net
                        // position.
                        if (isNetEn == false && isBang == false)
                            net.visible = true;
                        else
                        {
                            net.visible = false;
                        }
                        holding = 0;
                        isBroken = false;

                        if (combo_num > 1 && combo_num < 4)
                        {
                            combonumeLabel1.setString(combo_num.ToString());
                            this.addcombo1();
                        }
                        else if (combo_num > 3)
                        {

                            combonumeLabel2.setString(combo_num.ToString());
                            this.addcombo2();
                        }



                    }
                }
                // Low-pass filter: keeps 10% of the last velocity and adds 90% of the tilt times
                // 50. From rest, a steady X of 0.2 gives 0.9 * 0.2 * 50 = 9 units, then 0.1 * 9 +
                // 9 = 9.9 on the next reading.
                const float XYfactor = 0.1f;
                //根据设备重力感应来计算朝向和线速度
                net_velx = net_velx * XYfactor + e.SensorReading.Acceleration.X * (1 - XYfactor) * 50;
                net_vely = net_vely * XYfactor + e.SensorReading.Acceleration.Y * (1 - XYfactor) * 50;


                net.position.x += net_velx;
                net.position.y += net_vely;
                // Keeps the net centre inside x 50..430 and y 40..710. This also pulls back a net
                // that replaceNet placed near an edge.
                if (net.position.x > 430)
                {
                    net.position.x = 430;
                }
                if (net.position.x < 50)
                {
                    net.position.x = 50;
                }
                if (net.position.y > 710)
                {
                    net.position.y = 710;
                }
                if (net.position.y < 40)
                {
                    net.position.y = 40;
                }



                // Every net variant follows the net, so a mode switch shows the new sprite in
                // place.
                net_broken1.position = net.position;
                net_broken2.position = net.position;
                netEn_icon.position = net.position;
                bang.position = net.position;
                bang_hit.position = bang.position;
                bignet.position = net.position;
                bignet_flip.position = bignet.position;

                // Saved after the scoop tests, so the next reading compares against this one.
                former_Y = e.SensorReading.Acceleration.Z;
                ca_count -= 1;
                if (ca_count < 0)
                {
                    ca_count = 0;
                }
                // Turns taps back on and resumes play, even when a scoop suspended it during this
                // reading.
                TouchPanel.EnabledGestures = GestureType.Tap;
                gameSuspended = false;
            }

        }





        /// <summary>
        /// Per-frame driver. It handles the back button, builds the scene on the first call,
        /// advances the clocks and runs the countdown. It ends the round when counter drops below 0
        /// and keeps the tip overlay up while the setting asks for it. It also spawns and thins
        /// fish by timer_b, reads taps for the pause panel, and swims every fish while play runs.
        /// </summary>
        private void step(float dt)
        {


            // The first back press opens the pause panel. A back press while paused stops the
            // sensor and pushes the main menu scene over this one.
            if (MainMenu.isback == true)
            {


                if (ispaused == false)
                {
                    this.ispaused = true;
                    gameSuspended = true;
                    // Same pause setup as a tap on the pause icon.
                    white.visible = true;
                    pausemenu.runAction(menuforward);
                    pause_icon.visible = false;
                    start_icon.visible = true;
                    restart_icon.visible = true;
                    backtomenu.visible = true;
                    pauseTouched = true;
                }
                else
                {
                    this.ispaused = false;
                    accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
                    accelerometer.Stop();
                    CCScene scene = CCScene.node();
                    scene.addChild((CCLayer)MainMenu.node());
                    CCDirector.sharedDirector().pushScene(scene);
                }
            }
            // One-time build of sprites, actions and the sensor. timer_b restarts so the countdown
            // counts from this frame.
            if (this.isLoaded == false)
            {

                loadgame();
                isLoaded = true;
                loading.visible = false;
                num_3.visible = true;
                timer_b = 0;

                
            }

            
            // timer_num is also the clock that the handler's half-second waits spin on.
            timer_num = timer_num + dt;
            timer_a += dt;
            timer_b += dt;

            // Combo popups hide 4 s after the last reset of timer_num, which every catch and break
            // performs.
            if (timer_num > 4 )
            {
                combo1.visible = false;
                combo2.visible = false;
                combonumeLabel1.visible = false;
                combonumeLabel2.visible = false;
            }

            // Countdown: 3 shows from load, 2 after 1 s and 1 after 2 s. Between 3 and 4 s play
            // starts, and the clocks are zeroed on every frame of that second, so the round clock
            // effectively starts at 4 s.
            if (timer_b>1 && timer_b < 2)
            {
                num_3.visible = false;
                num_2.visible = true;
            }
            else if (timer_b > 2 && timer_b < 3)
            {
                num_2.visible = false;
                num_1.visible = true;
            }
            else if (timer_b > 3 && timer_b < 4)
            {
                num_1.visible = false;
                white.visible = false;
                gameSuspended = false;
                
                timer_c = 0;
                timer_a = 0;
                timer_num = 0;

                counter_str.visible = true;
            }
            // counter_str counts down from 60 in whole seconds of unpaused play.
            if(ispaused==false)
            {
                timer_c += dt;
                counter = 60- (int)timer_c;
                counter_str.setString(counter.ToString());
            }
            

            // Round over. If "rateapp" holds 1, the prompt has not been answered, and the score is
            // over 2000, the rating prompt suspends the game. Once a callback clears
            // gameSuspended, the next frame reaches gameOver.
            if (counter < 0)
            {
                counter_str.visible = false;
                boss.visible = true;
                object tip;
                int m=0;



                // If the key is absent, m stays 0 and no prompt appears.
                if (settings.TryGetValue<object>("rateapp", out tip))
                {
                    m = (int)tip;

                }
                
                if (m == 1 && isRated == false && score_int > 2000)
                {
                    gameSuspended = true;
                    white.visible = true;
                    rateball.visible = true;
                    ratemenu.visible = true;
                }
                if (gameSuspended == false)
                    this.gameOver();
                
            }
            object temp;
            int t = 0;
            // If the key is absent, t stays 0 and the tip overlay stays closed.
            if (settings.TryGetValue<object>("tip", out temp))
            {
                t = (int)temp;
                
            }
            // This runs on every frame until ikonwCallback stores 0. It keeps play suspended and
            // timer_a and timer_c at 0, so neither the net wears nor the round clock runs behind
            // the overlay.
            if (t == 1)
            {
                
                gameSuspended = true;
                grayback.visible = true;
                tip1.visible = true;
                tip2.visible = true;
                netm.visible = true;
                netf.visible = true;
                iknow.visible = true;
                
                timer_a = 0;
                timer_c = 0;
            }
            // First wave: the three bad fish appear and become hittable during the first second of
            // timer_b.
            if (timer_b > 0 && timer_b < 1f)
            {
                fish10.visible = true;
                fish11.visible = true;
                fish12.visible = true;
                isBadV[0] = true;
                isBadV[1] = true;
                isBadV[2] = true;
            }


            // Second wave, between 140 and 142 s, brings back bad fish that a bang removed.
            if (timer_b > 140 && timer_b < 142)
            {
                fish10.visible = true;
                fish11.visible = true;
                fish12.visible = true;
                isBadV[0] = true;
                isBadV[1] = true;
                isBadV[2] = true;
            }
            // Thinning: gray tags from 6 - floor((t - 200) / 60) up to 5 and blue tags from 4 -
            // floor((t - 200) / 120) up to 3 are hidden. At t = 270 the gray start is 5, hiding
            // tag 5. At t = 320.5 the gray start is 4 and the blue start is 3, hiding gray 4 and 5
            // and blue 3.
            if (timer_b < 321 && timer_b > 200)
            {
                for (int i = 6 - (int)((timer_b - 200) / 60); i < 6; ++i)
                {
                    grayspriteManager.getChildByTag(i).visible = false;
                }
                for (int i = 4 - (int)((timer_b - 200) / 120); i < 4; ++i)
                {
                    bluespriteManager.getChildByTag(i).visible = false;
                }
            }
            // timer_num starts again from 0 after 30 s.
            if (timer_num > 30)
            {
                timer_num = 0;
            }
            // Drains every queued gesture each frame. Touch Y counts down from the top, so 800 - Y
            // turns it into the layer's upward Y before the 75-unit test around each icon.
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                switch (gesture.GestureType)
                {
                    case GestureType.DoubleTap:
                        break;
                    case GestureType.Tap:
                        // When not paused, only the pause icon responds to taps.
                        if (pauseTouched == false)
                        {
                            if (Math.Abs(gesture.Position.X - pause_icon.position.x) < 75 &&
                                Math.Abs(800 - gesture.Position.Y - pause_icon.position.y) < 75)
                            {
                                
                                this.ispaused = true;
                                gameSuspended = true;
                                white.visible = true;
                                pausemenu.runAction(menuforward);
                                pause_icon.visible = false;
                                start_icon.visible = true;
                                restart_icon.visible = true;
                                backtomenu.visible = true;
                                pauseTouched = true;
                            }
                        }
                        else
                        {
                            // pause_icon and start_icon share (80, 90), so a tap there while
                            // paused resumes through the start icon.
                            if (Math.Abs(gesture.Position.X - pause_icon.position.x) < 75 &&
                                Math.Abs(800 - gesture.Position.Y - pause_icon.position.y) < 75)
                            {
                                
                                white.visible = false;
                                pausemenu.runAction(menubackward);
                                pause_icon.visible = true;
                                start_icon.visible = false;
                                restart_icon.visible = false;
                                backtomenu.visible = false;
                                gameSuspended = false;
                                pauseTouched = false;
                                this.ispaused = false;
                            }
                            else if (Math.Abs(gesture.Position.X - restart_icon.position.x) < 75 &&
                                Math.Abs(800 - gesture.Position.Y - restart_icon.position.y) < 75)
                            {
                                // resetGame also closes the panel and restarts the countdown.
                                resetGame();
                                this.ispaused = false;
                               
                            }
                            else if (Math.Abs(gesture.Position.X - backtomenu.position.x) < 75 &&
                                Math.Abs(800 - gesture.Position.Y - backtomenu.position.y) < 75)
                            {
                               
 
                                // Detaches and stops the sensor first, so this layer's handler
                                // stops receiving readings once the menu is pushed.
                                this.ispaused = false;
                                accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
                                accelerometer.Stop();
                                CCScene scene = CCScene.node();
                                scene.addChild((CCLayer)MainMenu.node());
                                CCDirector.sharedDirector().pushScene(scene);
                            }
                        }
                        break;
                }
            }
            // Fish move only while play runs. Scaling by dt keeps speeds in units per second.
            if ( gameSuspended == false)
            {
                net.rotation = 0;
                fish_swim(fish1, dt, ref fish1_vel);
                fish_swim(fish2, dt, ref fish2_vel);
                fish_swim(fish3, dt, ref fish3_vel);
                fish_swim(fish4, dt, ref fish4_vel);
                fish_swim(fish5, dt, ref fish5_vel);
                fish_swim(fish6, dt, ref fish6_vel);
                fish_swim(fish7, dt, ref fish7_vel);
                fish_swim(fish8, dt, ref fish8_vel);
                fish_swim(fish9, dt, ref fish9_vel);
                fish_swim(fish10, dt, ref fish10_vel);
                fish_swim(fish11, dt, ref fish11_vel);
                fish_swim(fish12, dt, ref fish12_vel);
                wugui_swim(wugui, dt, ref fish13_vel);
            }
        }


        /// <summary>
        /// Moves one fish for one frame. Each axis speed is scaled by a sine of its phase counter
        /// whose size is forced to at least 0.7 while its sign is kept, so the fish speeds up,
        /// slows down and reverses along each axis. Walls at x 27..453 and y 70..720 reflect it by
        /// negating the speed and clamping the position. Example for fish5 (pe 9) on its first
        /// frame: vel_scalex 33 gives sin(33 * 3.14 / 1080), about 0.096. That is raised to 0.7, so
        /// x moves 120 * 0.7 * dt, or 1.4 units at 60 frames per second.
        /// </summary>
        void fish_swim(CCSprite fish, float dt, ref fish_vel fish_vel)
        {

            fish_vel.vel_scalex += 2;
            fish_vel.vel_scaley += 2;
            double sinA = Math.Sin(fish_vel.vel_scalex * 3.14 / (120 * fish_vel.pe));
            
            // A size under 0.7 becomes +0.7 or -0.7 and an exact 0 becomes 0.7, so no axis stalls.
            if (Math.Abs(sinA) < 0.7 && Math.Abs(sinA) > 0)
            {
                sinA = 0.7 * sinA / Math.Abs(sinA);
            }
            else if (sinA == 0)
            {
                sinA = 0.7;
            }

            double sinB = Math.Sin(fish_vel.vel_scaley * 3.14 / (120 * fish_vel.pe));
            if (Math.Abs(sinB) < 0.7 && Math.Abs(sinB) > 0)
            {
                sinB = 0.7 * sinB / Math.Abs(sinB);
            }
            else if (sinB == 0)
            {
                sinB = 0.7;
            }

            // The counters wrap back to 1 after 1001 and 1501, which restarts each sine near its
            // start.
            if (fish_vel.vel_scalex > 1001)
            {
                fish_vel.vel_scalex = 1;
            }

            if (fish_vel.vel_scaley > 1501)
            {
                fish_vel.vel_scaley = 1;
            }
            double rotation_angle;
            // Facing angle in degrees from atan2(x, y). A fish heading straight up gets 0 and one
            // heading right gets 90.
            rotation_angle = Math.Atan2(fish_vel.fish_velx * sinA, fish_vel.fish_vely * sinB) * 180 / 3.14;
            
            fish.rotation = (float)rotation_angle;

            
            // The same clamped sines scale the motion, so the facing matches the direction of
            // travel.
            fish.position.y += fish_vel.fish_vely * dt * (float)(sinB);
            fish.position.x += fish_vel.fish_velx * dt * (float)(sinA);
           
            int w = 453;
            int n = 27;
            int s = 720;
            int e = 70;
            if (fish.position.x > w)
            {
                fish_vel.fish_velx *= -1;
                fish.position.x = w;
            }
            else if (fish.position.x < n)
            {
                fish_vel.fish_velx *= -1;
                fish.position.x = n;
            }

            if (fish.position.y > s)
            {
                fish_vel.fish_vely *= -1;
                fish.position.y = s;
            }
            else if (fish.position.y < e)
            {
                fish_vel.fish_vely *= -1;
                fish.position.y = e;
            }
        }


        /// <summary>
        /// Same motion as fish_swim, but with a much wider box, x -100..553 and y -100..900, so the
        /// turtle can wander off screen. wugui_caught parks it outside, for example at (200, -200).
        /// The next frame clamps y to -100 and flips the vertical speed, so the turtle swims back
        /// in.
        /// </summary>
        void wugui_swim(CCSprite fish, float dt, ref fish_vel fish_vel)
        {

            fish_vel.vel_scalex += 2;
            fish_vel.vel_scaley += 2;
            double sinA = Math.Sin(fish_vel.vel_scalex * 3.14 / (120 * fish_vel.pe));
            if (Math.Abs(sinA) < 0.7 && Math.Abs(sinA) > 0)
            {
                sinA = 0.7 * sinA / Math.Abs(sinA);
            }
            else if (sinA == 0)
            {
                sinA = 0.7;
            }

            double sinB = Math.Sin(fish_vel.vel_scaley * 3.14 / (120 * fish_vel.pe));
            if (Math.Abs(sinB) < 0.7 && Math.Abs(sinB) > 0)
            {
                sinB = 0.7 * sinB / Math.Abs(sinB);
            }
            else if (sinB == 0)
            {
                sinB = 0.7;
            }

            if (fish_vel.vel_scalex > 1001)
            {
                fish_vel.vel_scalex = 1;
            }

            if (fish_vel.vel_scaley > 1501)
            {
                fish_vel.vel_scaley = 1;
            }
            double rotation_angle;
            rotation_angle = Math.Atan2(fish_vel.fish_velx * sinA, fish_vel.fish_vely * sinB) * 180 / 3.14;
            
            fish.rotation = (float)rotation_angle;

            
            fish.position.y += fish_vel.fish_vely * dt * (float)(sinB);
            fish.position.x += fish_vel.fish_velx * dt * (float)(sinA);
           
            int w = 553;
            int n = -100;
            int s = 900;
            int e = -100;
            if (fish.position.x > w)
            {
                fish_vel.fish_velx *= -1;
                fish.position.x = w;
            }
            else if (fish.position.x < n)
            {
                fish_vel.fish_velx *= -1;
                fish.position.x = n;
            }

            if (fish.position.y > s)
            {
                fish_vel.fish_vely *= -1;
                fish.position.y = s;
            }
            else if (fish.position.y < e)
            {
                fish_vel.fish_vely *= -1;
                fish.position.y = e;
            }
        }
        
        /// <summary>
        /// Restarts the gold coin and points label at mid-screen and floats them up to the score
        /// area over 2 s.
        /// </summary>
        private void addgold()
        {
            gold.position = new CCPoint(380, 580);

            addgoldLabel.position = new CCPoint(440, 580);
            gold.visible = true;
            addgoldLabel.visible = true;
            gold.runAction(goldMove);
            addgoldLabel.runAction(labelMove);
 
        }

        /// <summary>
        /// Runs the same float as addgold, but from wherever the caller placed the coin.
        /// wugui_caught places it on the turtle.
        /// </summary>
        private void addgold2()
        {
            
            gold.visible = true;
            addgoldLabel.visible = true;
            gold.runAction(goldMove);
            addgoldLabel.runAction(labelMove);

        }
        /// <summary>
        /// Shows combo1 with its number near mid-screen and floats both up. step hides them 4 s
        /// after timer_num was last reset.
        /// </summary>
        private void addcombo1()
        {
            combo1.position = new CCPoint(220, 500);

            combonumeLabel1.position = new CCPoint(320, 500);
            combo1.visible = true;
            combonumeLabel1.visible = true;
            combo1.runAction(comboMove);
            combonumeLabel1.runAction(comboLabelMove);

        }
        /// <summary>
        /// Same as addcombo1 for streaks longer than 3, using combo2 and its own label.
        /// </summary>
        private void addcombo2()
        {
            combo2.position = new CCPoint(220, 500);

            combonumeLabel2.position = new CCPoint(320, 500);
            combo2.visible = true;
            combonumeLabel2.visible = true;
            combo2.runAction(comboMove);
            combonumeLabel2.runAction(comboLabelMove);

        }
        /// <summary>
        /// Floats a net icon and addnetLabel from mid-screen to the top left.
        /// </summary>
        private void addNet()
        {
            net_add.position = new CCPoint(30, 580);

            addnetLabel.position = new CCPoint(70, 580);
            net_add.visible = true;
            addnetLabel.visible = true;
            net_add.runAction(netMove);
            addnetLabel.runAction(netlabelMove);
        }
        /// <summary>
        /// Floats the enhanced-net badge to the top left and hides the plain net and its wear
        /// overlays, since the enhanced net replaces them on screen.
        /// </summary>
        private void addNetEn()
        {
            net_enhanced.position = new CCPoint(30, 580);

            addnetLabel.position = new CCPoint(70, 580);
            net_enhanced.visible = true;
            net.visible = false;
            net_broken1.visible = false;
            net_broken2.visible = false;
            addnetLabel.visible = true;
            net_enhanced.runAction(netEnMove);
            addnetLabel.runAction(netlabelMove);
        }
        /// <summary>
        /// Restart from the pause panel. Restores the hit flags, score and combo, hides the bad
        /// fish until the first wave, shows the others and closes the panel. It sets timer_b to 0
        /// with play suspended, so step replays the 3-2-1 countdown. Fish positions and speeds and
        /// the turtle's parked spot are kept.
        /// </summary>
        private void resetGame()
        {
            this.isBlueV[0] = true;
            this.isBlueV[1] = true;
            this.isBlueV[2] = true;

            this.isGrayV[0] = true;
            this.isGrayV[1] = true;
            this.isGrayV[2] = true;
            this.isGrayV[3] = true;
            this.isGrayV[4] = true;

            this.isBadV[0] = false;
            this.isBadV[1] = false;
            this.isBadV[2] = false;
            this.isBang = false;
            this.isBigNet = false;
            this.isBroken = false;

            this.isWuV = true;
            this.isRedV = true;



            score_int = 0;
            life_int = 1000;
            combo_num = 0;
            score_str = score_int.ToString();
            scoreLabel.setString(score_str);
            ca_count = 20;
            timer_a = 0;
            timer_b = 0;
            counter_str.setString("30");
            net_broken2.visible = false;
            net_broken1.visible = false;
            net_flip.visible = false;
            net.visible = true;
            pausemenu.runAction(menubackward);
            white.visible = true;
            pause_icon.visible = true;
            start_icon.visible = false;
            restart_icon.visible = false;
            backtomenu.visible = false;
            gameSuspended = true;
            pauseTouched = false;
            fish11.visible = false;
            fish10.visible = false;
            fish12.visible = false;
            fish1.visible = fish2.visible = fish3.visible = fish4.visible = fish5.visible = fish6.visible = fish7.visible = fish8.visible = fish9.visible = wugui.visible = true;
            counter_str.visible = false;

        }

        /// <summary>
        /// Lets this round's accelerometer handler go and replaces this scene with the results
        /// layer for the final score. Unlike pushScene, replaceScene does not keep this layer on
        /// the stack.
        /// </summary>
        private void gameOver()
        {
            accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
            accelerometer.Stop();
            CCScene pScene = CCScene.node();

            GameCrazyOver layer = new GameCrazyOver();
            layer.initWithScore(score_int);

            pScene.addChild(layer, 0);

            CCDirector.sharedDirector().replaceScene(pScene);
        }
        

        /// <summary>
        /// Jumps the net to a random point with x 1..479 and y 1..799, since Next excludes its
        /// upper bound. The next reading adds the filtered velocity and clamps, so a point like (5,
        /// 790) ends near (50, 710).
        /// </summary>
        private void replaceNet()
        {

            int random_numA = random.Next(1, 480);
            int random_numB = random.Next(1, 800);
            net.position = new CCPoint(random_numA, random_numB);
        }

        /// <summary>
        /// Only index 1, fish1, has a case. It adds 15 to the x speed and 25 to the y speed. The
        /// amounts are added to the signed speed, so a fish moving left at -200 slows to -185,
        /// while one moving right speeds up to 215.
        /// </summary>
        private void addredfishvel(int i)
        {
            float velB = 25f;
            float velA = 15f;

            switch (i)
            {
                case 1:
                    fish1_vel.fish_velx += velA;
                    fish1_vel.fish_vely += velB;
                    fish1_vel.min_velx += velA;
                    fish1_vel.min_vely += velB;
                    break;
            }
        }

        /// <summary>
        /// Maps blue tag i (1..3) to fish2..fish4 and adds 40 to the x speed and 55 to the y speed.
        /// Any other i changes nothing.
        /// </summary>
        private void addbluefishvel(int i)
        {
            float velB = 55f;
            float velA = 40f;

            switch (i)
            {
                case 1:
                    fish2_vel.fish_velx += velA;
                    fish2_vel.fish_vely += velB;
                    fish2_vel.min_velx += velA;
                    fish2_vel.min_vely += velB;
                    break;
                case 2:
                    fish3_vel.fish_velx += velA;
                    fish3_vel.fish_vely += velB;
                    fish3_vel.min_velx += velA;
                    fish3_vel.min_vely += velB;
                    break;
                case 3:
                    fish4_vel.fish_velx += velA;
                    fish4_vel.fish_vely += velB;
                    fish4_vel.min_velx += velA;
                    fish4_vel.min_vely += velB;
                    break;

            }
        }

        /// <summary>
        /// Maps gray tag i (1..5) to fish5..fish9 and adds 40 to the x speed and 55 to the y speed.
        /// Any other i changes nothing.
        /// </summary>
        private void addgrayfishvel(int i)
        {
            float velB = 55f;
            float velA = 40f;

            switch (i)
            {
                case 1:
                    fish5_vel.fish_velx += velA;
                    fish5_vel.fish_vely += velB;
                    fish5_vel.min_velx += velA;
                    fish5_vel.min_vely += velB;
                    break;
                case 2:
                    fish6_vel.fish_velx += velA;
                    fish6_vel.fish_vely += velB;
                    fish6_vel.min_velx += velA;
                    fish6_vel.min_vely += velB;
                    break;
                case 3:
                    fish7_vel.fish_velx += velA;
                    fish7_vel.fish_vely += velB;
                    fish7_vel.min_velx += velA;
                    fish7_vel.min_vely += velB;
                    break;
                case 4:
                    fish8_vel.fish_velx += velA;
                    fish8_vel.fish_vely += velB;
                    fish8_vel.min_velx += velA;
                    fish8_vel.min_vely += velB;
                    break;
                case 5:
                    fish9_vel.fish_velx += velA;
                    fish9_vel.fish_vely += velB;
                    fish9_vel.min_velx += velA;
                    fish9_vel.min_vely += velB;
                    break;
            }
        }

        /// <summary>
        /// Speeds up all three bad fish at once, by 30 in x and 35 in y, whichever fish was caught.
        /// </summary>
        private void addbadfishvel()
        {
            float velB = 35f;
            float velA = 30f;

            fish10_vel.fish_velx += velA;
            fish10_vel.fish_vely += velB;
            fish10_vel.min_velx += velA;
            fish10_vel.min_vely += velB;
            fish11_vel.fish_velx += velA;
            fish11_vel.fish_vely += velB;
            fish11_vel.min_velx += velA;
            fish11_vel.min_vely += velB;
            fish12_vel.fish_velx += velA;
            fish12_vel.fish_vely += velB;
            fish12_vel.min_velx += velA;
            fish12_vel.min_vely += velB;
        }

        /// <summary>
        /// Turtle outcome. random.Next(4, 8) returns 4 to 7. Outcomes 4 and 5 pay 2000 and 1000
        /// points plus the combo bonus, float the coin from the turtle's spot, move the net and end
        /// enhancement. Outcome 6 starts bang mode, and 7 starts the big net with enhancement. Each
        /// of these waits 0.5 s of frame time and parks the turtle off screen, from where
        /// wugui_swim brings it back.
        /// </summary>
        private void wugui_caught()
        {
            int which;
            which = random.Next(4, 8);
            int score_m = 0;
           
            
                switch (which)
                {
                    case 0:
                        score_m = 100;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(700, 1100);
                        this.addgold2();

                        this.addredfishvel(which);

                        if (timer_b > 0 )
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;

                        break;
                    case 1:
                        score_m = 100;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        
                        

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {

                            combonumeLabel2.setString(combo_num.ToString());
                            this.addcombo2();
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(500, 1100);
                        this.addgold2();

                        this.addredfishvel(which);
                        
                        if (timer_b > 65 )
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;

                        break;
                    case 2:
                        score_m = 100;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(700, 1100);
                        this.addgold2();

                        this.addredfishvel(which);

                        if (timer_b > 65)
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;

                        break;
                    case 3:
                        score_m = 500;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(-200, 800);
                        this.addgold2();

                        this.addredfishvel(which);

                        if (timer_b > 65)
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;

                        break;
                    // Example: as the third catch in a streak this scores 2000 + 50 * 2 = 2100.
                    // The turtle is parked at (200, -200).
                    case 4:
                        score_m = 2000;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(200, -200);
                        this.addgold2();

                        this.addredfishvel(which);

                        if (timer_b > 65)
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;

                        break;
                    // 1000 points plus the bonus. The turtle is parked at (700, 1100), which
                    // wugui_swim clamps to (553, 900) and flips both speeds.
                    case 5:
                        score_m = 1000;
                        combo_num += 1;
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/rgold");

                        if (combo_num > 1 && combo_num < 4)
                        {
                            score_m += (50 * (combo_num - 1));
                        }
                        else if (combo_num > 3)
                        {
                            score_m += (50 * (combo_num - 1));
                        }

                        score_int += score_m;
                        addgoldLabel.setString(score_m.ToString());
                        addnetLabel.setString("1");
                        this.addNet();
                        gold.position = wugui.position;
                        addgoldLabel.position.x = gold.position.x + 60;
                        addgoldLabel.position.y = gold.position.y;
                        wugui.position = new CCPoint(700, 1100);
                        this.addgold2();

                        this.addredfishvel(which);

                        if (timer_b > 65)
                        {
                            this.addbadfishvel();
                        }

                        this.replaceNet();


                        isNetEn = false;

                        net.visible = true;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;
                        break;
                    // Bang: the plain net and enhancement are dropped, and the bang sprite follows
                    // the net until the next scoop, which the handler treats as a bang scoop.
                    case 6:
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        wugui.position = new CCPoint(-100, -200);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/magic");
                        isNetEn = false;
                        net.visible = false;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;
                        net_flip.visible = false;

                        bang.visible = true;
                        isBang = true;
                    break;
                    // Big net: isNetEn is set so the big net can take the red fish. Both flags
                    // hold until a scoop clears them.
                    case 7:
                        wugui.position = new CCPoint(700, -200);
                        timer_num = 0f;
                        do { } while (timer_num < 0.5);
                        if (MainMenu.isMute == false)
                            sharedEngine.playEffect("sounds/magic");
                        isNetEn = true;
                        net.visible = false;
                        net_enhanced.visible = false;
                        netEn_icon.visible = false;
                        net_flip.visible = false;

                        bignet.visible = true;
                        isBigNet = true;
                        break;
                    case 8:
                        score_m = 100;
                            combo_num += 1;
                            timer_num = 0f;
                            do { } while (timer_num < 0.5);
                            if (MainMenu.isMute == false)
                                sharedEngine.playEffect("sounds/rgold");

                            if (combo_num > 1 && combo_num < 4)
                            {
                                score_m += (50 * (combo_num - 1));
                            }
                            else if (combo_num > 3)
                            {
                                score_m += (50 * (combo_num - 1));
                            }

                            score_int += score_m;
                            addgoldLabel.setString(score_m.ToString());
                            addnetLabel.setString("1");
                            this.addNet();
                            gold.position = wugui.position;
                            addgoldLabel.position.x = gold.position.x + 60;
                            addgoldLabel.position.y = gold.position.y;
                            wugui.position = new CCPoint(-200, 1100);
                            this.addgold2();

                            this.addredfishvel(which);

                            if (timer_b > 65)
                            {
                                this.addbadfishvel();
                            }

                            this.replaceNet();


                            isNetEn = false;

                            net.visible = true;
                            net_enhanced.visible = false;
                            netEn_icon.visible = false;

                            break;
                }
            
            // After a points outcome the plain net shows again. Bang and big net keep it hidden.
            if (isBang == false && isBigNet==false)
            {
                net.visible = true;
            }
        }

        /// <summary>
        /// Rating accepted. Resumes play so the next frame can end the round, stores 0 under
        /// "rateapp" so the prompt does not return in later runs, and opens the review page.
        /// </summary>
        private void okCallback(CCObject sender)
        {
            gameSuspended = false;
            white.visible = false;
            rateball.visible = false;
            ratemenu.visible = false;
            isRated = true;
            settings["rateapp"]=0;
            settings.Save();
            _reviewM.Show();
            
        }
        /// <summary>
        /// Rating declined. Resumes play and marks the prompt answered for this process only, since
        /// nothing is saved.
        /// </summary>
        private void noCallback(CCObject sender)
        {
            gameSuspended = false;
            white.visible = false;
            rateball.visible = false;
            ratemenu.visible = false;
            isRated = true;
        }
        /// <summary>
        /// Closes the tip overlay and stores 0 under "tip" so step stops reopening it. timer_a
        /// restarts so net wear counts from now.
        /// </summary>
        private void ikonwCallback(CCObject sender)
        {
            tip1.visible = false;
            tip2.visible = false;
            netm.visible = false;
            netf.visible = false;
            iknow.visible = false;
            gameSuspended = false;
            grayback.visible = false;
            settings["tip"] = 0;
            settings.Save();
            timer_a = 0;
        }


        /// <summary>
        /// Builds the round once, from the first step call: the menus and their callbacks, batch
        /// nodes, labels, every sprite, the sensor, starting speeds, the node tree with its draw
        /// order, positions and the looping animations. Popups and menus start hidden, and step
        /// reveals the countdown.
        /// </summary>
        private void loadgame()
        {

            // Each item binds its callback with this layer as the target.
            CCMenuItem ok = CCMenuItemImage.itemFromNormalImage("Images\\ok", "Images\\ok_hover", this, okCallback);
            CCMenuItem no = CCMenuItemImage.itemFromNormalImage("Images\\No", "Images\\No_hover", this, noCallback);
            CCMenuItem iknows = CCMenuItemImage.itemFromNormalImage("Images\\iknow", "Images\\iknow_hover", this, ikonwCallback);
            ratemenu = CCMenu.menuWithItems(ok,no);
            iknow = CCMenu.menuWithItems(iknows);
            ratemenu.alignItemsHorizontallyWithPadding(100);
            ratemenu.position = new CCPoint(240, 435);
            rateball=CCSprite.spriteWithFile("Images/rate_ball");
            this.rateball.position = new CCPoint(240, 610); 
           sharedEngine.preloadEffect("sounds/WaterOut");
           
            sharedEngine.preloadEffect("sounds/giggle");

            

            // Each batch node has room for 10 children. No node gets more than 5 here.
            redspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sredfish", 10);
            bluespriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sbluefish", 10);
            grayspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sgrayfish", 10);
            badspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/badfish", 10);
            tip1spriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/stips1", 10);
            tip2spriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/stips2", 10);
            scoreLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            lifeLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            addgoldLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            addnetLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            combonumeLabel1 = CCLabelBMFont.labelWithString("0","fonts/futura-48");
            combonumeLabel2 = CCLabelBMFont.labelWithString("0","fonts/futura-482");
            num_1 = CCSprite.spriteWithFile("Images/num_1");
            num_2 = CCSprite.spriteWithFile("Images/num_2");
            num_3 = CCSprite.spriteWithFile("Images/num_3");
            counter_str = CCLabelBMFont.labelWithString("30", "fonts/konqa32-hd");
            combo1 = CCSprite.spriteWithFile("Images/combo1");
            combo2 = CCSprite.spriteWithFile("Images/combo2");
            caT = CCSprite.spriteWithFile("Images/caught");
            grayback = CCSprite.spriteWithFile("Images/grayback");
            smT = CCSprite.spriteWithFile("Images/smile");
            white = CCSprite.spriteWithFile("Images/white");
            caught = CCSprite.spriteWithFile("Images/blank");
            smile = CCSprite.spriteWithFile("Images/blank");
            netm = CCSprite.spriteWithFile("Images/netmove");
            netf = CCSprite.spriteWithFile("Images/netf");
            // Each fish shows one frame of its strip until the repeating animation below takes
            // over. Sprites added to a batch node must use that node's texture.
            fish1 = CCSprite.spriteWithFile("Images/sredfish", new cocos2d.CCRect(0, 0, 108, 144));
            fish2 = CCSprite.spriteWithFile("Images/sbluefish", new cocos2d.CCRect(0, 0, 54, 72));
            fish3 = CCSprite.spriteWithFile("Images/sbluefish", new cocos2d.CCRect(0, 0, 54, 72));
            fish4 = CCSprite.spriteWithFile("Images/sbluefish", new cocos2d.CCRect(0, 0, 54, 72));
            fish5 = CCSprite.spriteWithFile("Images/sgrayfish", new cocos2d.CCRect(0, 0, 54, 72));
            fish6 = CCSprite.spriteWithFile("Images/sgrayfish", new cocos2d.CCRect(0, 0, 54, 72));
            fish7 = CCSprite.spriteWithFile("Images/sgrayfish", new cocos2d.CCRect(0, 0, 54, 72));
            fish8 = CCSprite.spriteWithFile("Images/sgrayfish", new cocos2d.CCRect(0, 0, 54, 72));
            fish9 = CCSprite.spriteWithFile("Images/sgrayfish", new cocos2d.CCRect(0, 0, 54, 72));
            fish10 = CCSprite.spriteWithFile("Images/badfish", new cocos2d.CCRect(0, 0, 96, 120));
            fish11 = CCSprite.spriteWithFile("Images/badfish", new cocos2d.CCRect(0, 0, 96, 120));
            fish12 = CCSprite.spriteWithFile("Images/badfish", new cocos2d.CCRect(0, 0, 96, 120));
            tip1 = CCSprite.spriteWithFile("Images/stips1", new cocos2d.CCRect(0, 0, 96, 120));
            tip2 = CCSprite.spriteWithFile("Images/stips2", new cocos2d.CCRect(0, 0, 96, 120));
            net = CCSprite.spriteWithFile("Images/net_normal");
            net_broken1 = CCSprite.spriteWithFile("Images/net_broken1", new cocos2d.CCRect(0, 0, 120, 107));
            net_broken2 = CCSprite.spriteWithFile("Images/net_broken2", new cocos2d.CCRect(0, 0, 120, 107));

            net_flip = CCSprite.spriteWithFile("Images/net_normal2");
            golds = CCSprite.spriteWithFile("Images/golds", new cocos2d.CCRect(0, 0, 28, 35));
            net_icon = CCSprite.spriteWithFile("Images/net_icon", new cocos2d.CCRect(0, 0, 34, 30));
            net_add = CCSprite.spriteWithFile("Images/net_icon", new cocos2d.CCRect(0, 0, 34, 30));
            net_enhanced = CCSprite.spriteWithFile("Images/net_enhanced", new cocos2d.CCRect(0, 0, 159, 130));
            blue_caught = CCSprite.spriteWithFile("Images/bluecaught");
            gray_caught = CCSprite.spriteWithFile("Images/graycaught");
            nothing_caught = CCSprite.spriteWithFile("Images/nothingcaught");
            broken = CCSprite.spriteWithFile("Images/broken");
            gold = CCSprite.spriteWithFile("Images/gold");
            pause_icon = CCSprite.spriteWithFile("Images/pause");
            pausemenu = CCSprite.spriteWithFile("Images/pausemenu");
            start_icon = CCSprite.spriteWithFile("Images/start");
            restart_icon = CCSprite.spriteWithFile("Images/restart");
            wugui = CCSprite.spriteWithFile("Images/wugui1");
            backtomenu = CCSprite.spriteWithFile("Images/backtomenu");
            netEn_icon = CCSprite.spriteWithFile("Images/net_enhanced", new cocos2d.CCRect(0, 0, 159, 130));
            bang = CCSprite.spriteWithFile("Images/bang");
            bang_hit = CCSprite.spriteWithFile("Images/bang_hit");
            bignet = CCSprite.spriteWithFile("Images/bignet");
            bignet_flip = CCSprite.spriteWithFile("Images/bignet_flip");
            loading.visible = false;

            boss = CCSprite.spriteWithFile("Images/boss");

            // Keeps the screen from locking while the player only tilts the phone, since tilting
            // is not touch input.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;


            // step reads only taps.
            TouchPanel.EnabledGestures = GestureType.Tap;
            this.timer_num = 0;
            white.visible = true;
            
            net_flip.visible = false;
            blue_caught.visible = false;
            gray_caught.visible = false;
            nothing_caught.visible = false;
            
            gold.visible = false;
            addgoldLabel.visible = false;
            net_add.visible = false;
            addnetLabel.visible = false;
            net_broken1.visible = false;
            net_broken2.visible = false;
            
            start_icon.visible = false;
            backtomenu.visible = false;
            restart_icon.visible = false;
            net_enhanced.visible = false;
            netEn_icon.visible = false;
            broken.visible = false;
            fish11.visible = false;
            fish10.visible = false;
            fish12.visible = false;
            rateball.visible = false;
            ratemenu.visible = false;
            tip1.visible = false;
            tip2.visible = false;
            netm.visible = false;
            netf.visible = false;
            iknow.visible = false;
            grayback.visible = false;
            combo1.visible = false;
            combo2.visible = false;
            combonumeLabel1.visible = false;
            combonumeLabel2.visible = false;
            bang.visible = false;
            bang_hit.visible = false;
            bignet.visible = false;
            bignet_flip.visible = false;
            
            num_1.visible = false;
            num_2.visible = false;
            num_3.visible = false;
            boss.visible = false;
            counter_str.visible = false;

            // The handler is attached before Start. Each exit path detaches it and calls Stop.
            accelerometer = new Accelerometer();
            accelerometer.CurrentValueChanged +=
                new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(accelerometer_ReadingChanged);
            accelerometer.Start();
            former_Y = accelerometer.CurrentValue.Acceleration.Y;

            // Starting speeds and phases. Each fish gets its own phase pair so the sines do not
            // line up. pe is 3 for red, 7 for blue, 9 for gray, 9 to 13 for bad fish and 12 for
            // the turtle. Larger values give slower changes of direction.
            fish1_vel.fish_velx = 200;
            fish1_vel.fish_vely = 300;
            fish1_vel.vel_scalex = 5;
            fish1_vel.vel_scaley = 11;
            fish1_vel.pe = 3;
            fish1_vel.min_velx = 160;
            fish1_vel.min_vely = 240;

            fish2_vel.fish_velx = 150;
            fish2_vel.fish_vely = 200;
            fish2_vel.vel_scalex = 101;
            fish2_vel.vel_scaley = 121;
            fish2_vel.pe = 7;
            fish2_vel.min_velx = 25;
            fish2_vel.min_vely = 30;

            fish3_vel.fish_velx = 150;
            fish3_vel.fish_vely = 200;
            fish3_vel.vel_scalex = 41;
            fish3_vel.vel_scaley = 3;
            fish3_vel.pe = 7;
            fish3_vel.min_velx = 100;
            fish3_vel.min_vely = 120;

            fish4_vel.fish_velx = 150;
            fish4_vel.fish_vely = 200;
            fish4_vel.vel_scalex = 5;
            fish4_vel.vel_scaley = 1;
            fish4_vel.pe = 7;
            fish4_vel.min_velx = 100;
            fish4_vel.min_vely = 120;

            fish5_vel.fish_velx = 120;
            fish5_vel.fish_vely = 160;
            fish5_vel.vel_scalex = 31;
            fish5_vel.vel_scaley = 3;
            fish5_vel.pe = 9;
            fish5_vel.min_velx = 80;
            fish5_vel.min_vely = 100;

            fish6_vel.fish_velx = 120;
            fish6_vel.fish_vely = 160;
            fish6_vel.vel_scalex = 53;
            fish6_vel.vel_scaley = 89;
            fish6_vel.pe = 9;
            fish6_vel.min_velx = 80;
            fish6_vel.min_vely = 100;

            fish7_vel.fish_velx = 120;
            fish7_vel.fish_vely = 160;
            fish7_vel.vel_scalex = 301;
            fish7_vel.vel_scaley = 431;
            fish7_vel.pe = 9;
            fish7_vel.min_velx = 80;
            fish7_vel.min_vely = 100;

            fish8_vel.fish_velx = 120;
            fish8_vel.fish_vely = 160;
            fish8_vel.vel_scalex = 127;
            fish8_vel.vel_scaley = 33;
            fish8_vel.pe = 9;
            fish8_vel.min_velx = 80;
            fish8_vel.min_vely = 100;

            fish9_vel.fish_velx = 120;
            fish9_vel.fish_vely = 160;
            fish9_vel.vel_scalex = 137;
            fish9_vel.vel_scaley = 3;
            fish9_vel.pe = 9;
            fish9_vel.min_velx = 80;
            fish9_vel.min_vely = 100;

            fish10_vel.fish_velx = 70;
            fish10_vel.fish_vely = 90;
            fish10_vel.vel_scalex = 201;
            fish10_vel.vel_scaley = 31;
            fish10_vel.pe = 13;
            fish10_vel.min_velx = 20;
            fish10_vel.min_vely = 40;

            fish11_vel.fish_velx = 70;
            fish11_vel.fish_vely = 90;
            fish11_vel.vel_scalex = 51;
            fish11_vel.vel_scaley = 301;
            fish11_vel.pe = 11;
            fish11_vel.min_velx = 20;
            fish11_vel.min_vely = 40;

            fish12_vel.fish_velx = 70;
            fish12_vel.fish_vely = 90;
            fish12_vel.vel_scalex = 1;
            fish12_vel.vel_scaley = 21;
            fish12_vel.pe = 9;
            fish12_vel.min_velx = 20;
            fish12_vel.min_vely = 40;

            fish13_vel.fish_velx = 160;
            fish13_vel.fish_vely = 200;
            fish13_vel.vel_scalex = 1;
            fish13_vel.vel_scaley = 221;
            fish13_vel.pe = 12;
            fish13_vel.min_velx = 20;
            fish13_vel.min_vely = 40;


            // addChild order sets draw order within a z level, with later nodes on top. The z
            // values 1 to 3 lift the countdown digits, catch images and bang above the playing
            // field.
            this.addChild(num_1, 3);
            this.addChild(num_2, 3);
            this.addChild(num_3, 3);
            this.addChild(net);
            this.addChild(net_broken1);
            this.addChild(net_broken2);
            this.addChild(netEn_icon);
            this.addChild(net_flip);
            

            this.addChild(bignet);
            this.addChild(bignet_flip);
            
            this.addChild(grayspriteManager);
            this.addChild(bluespriteManager);
            this.addChild(redspriteManager);
            this.addChild(badspriteManager);
            

            this.addChild(wugui);
            this.addChild(boss, 2);
            
            this.addChild(scoreLabel);
            this.addChild(golds);
            this.addChild(net_icon);
            this.addChild(counter_str);

            this.addChild(caught, 3);
            this.addChild(smile, 3);
            this.addChild(blue_caught, 2);
            this.addChild(gray_caught, 1);
            this.addChild(nothing_caught, 1);
            this.addChild(broken, 1);
            
            this.addChild(white);
            this.addChild(gold);
            this.addChild(addgoldLabel);
            this.addChild(combo1);
            this.addChild(combo2);
            this.addChild(combonumeLabel1);
            this.addChild(combonumeLabel2);
            this.addChild(net_add);
            this.addChild(net_enhanced);

            this.addChild(bang, 2);
            this.addChild(bang_hit, 2);

            this.addChild(addnetLabel);
            this.addChild(pausemenu);
            this.addChild(pause_icon);
            this.addChild(start_icon);
            this.addChild(restart_icon);
            this.addChild(backtomenu);

            this.addChild(rateball);
            this.addChild(ratemenu);

            this.addChild(grayback);
            this.addChild(tip1);
            this.addChild(tip2);
            this.addChild(netm);
            this.addChild(netf);
            this.addChild(iknow);


            // The tags 1..n here are the indexes that the catch loops and step pass to
            // getChildByTag.
            redspriteManager.addChild(fish1, 0, 1);

            bluespriteManager.addChild(fish2, 0, 1);
            bluespriteManager.addChild(fish3, 0, 2);
            bluespriteManager.addChild(fish4, 0, 3);

            grayspriteManager.addChild(fish5, 0, 1);
            grayspriteManager.addChild(fish6, 0, 2);
            grayspriteManager.addChild(fish7, 0, 3);
            grayspriteManager.addChild(fish8, 0, 4);
            grayspriteManager.addChild(fish9, 0, 5);

            badspriteManager.addChild(fish10, 0, 1);
            badspriteManager.addChild(fish11, 0, 2);
            badspriteManager.addChild(fish12, 0, 3);

            int random_numA = random.Next(0, 480);
            int random_numB = random.Next(0, 800);
            int fish_frame;
            fish_frame = 0;
            score_int = 0;
            life_int = 1000;
            score_str = "0";



            num_1.position = new CCPoint(240, 400);
            num_2.position = new CCPoint(240, 400);
            num_3.position = new CCPoint(240, 400);

            // Only fish1 starts at a random spot. The turtle starts parked at (700, 1100), outside
            // the screen.
            fish1.position = new CCPoint(random_numA, random_numB);
            fish2.position = new CCPoint(0, 480);
            fish3.position = new CCPoint(50, 20);
            fish4.position = new CCPoint(100, 240);
            fish5.position = new CCPoint(200, 500);
            fish6.position = new CCPoint(320, 10);
            fish7.position = new CCPoint(260, 300);
            fish8.position = new CCPoint(400, 700);
            fish9.position = new CCPoint(30, 100);
            fish10.position = new CCPoint(30, 400);
            fish11.position = new CCPoint(450, 400);
            boss.position = new CCPoint(240, 770);
            fish12.position = new CCPoint(80, 400);
            wugui.position = new CCPoint(700, 1100);
            net.position = new CCPoint(240, 400);


            scoreLabel.position = new CCPoint(430, 780);
            addgoldLabel.position = new CCPoint(440, 580);
            

            combo1.position = new CCPoint(240, 580);
            combo2.position = new CCPoint(240, 580);
            combonumeLabel1.position = new CCPoint(340, 580);
            combonumeLabel2.position = new CCPoint(340, 580);
            
            golds.position = new CCPoint(360, 780);
            gold.position = new CCPoint(380, 580);
            net_icon.position = new CCPoint(30, 780);
            netEn_icon.position = new CCPoint(30, 780);
            net_add.position = new CCPoint(30, 580);
            bang.position = new CCPoint(30, 580);
            bang_hit.position = new CCPoint(30, 580);
            net_enhanced.position = new CCPoint(30, 580);
            lifeLabel.position = new CCPoint(70, 780);
            addnetLabel.position = new CCPoint(70, 580);
            counter_str.position = new CCPoint(240, 770);

            caught.position = new CCPoint(240, 400);
            white.position = new CCPoint(240, 400);
            blue_caught.position = new CCPoint(240, 400);
            gray_caught.position = new CCPoint(240, 400);
            nothing_caught.position = new CCPoint(240, 400);
            broken.position = new CCPoint(240, 400);
            

            pausemenu.position = new CCPoint(240, -140);
            pause_icon.position = new CCPoint(80, 90);
            start_icon.position = new CCPoint(80, 90);
            restart_icon.position = new CCPoint(240, 90);
            backtomenu.position = new CCPoint(400, 90);
            smile.position = new CCPoint(240, 400);
            
            tip1.position = new CCPoint(140, 540);
            tip2.position = new CCPoint(140, 220);
            netm.position = new CCPoint(340, 540);
            netf.position = new CCPoint(340, 220);
            iknow.position = new CCPoint(380, 40);
            grayback.position = new CCPoint(230, 370);

            bignet.position = new CCPoint(230, 370);
            bignet_flip.position = new CCPoint(230, 370);
            
            grayback.scaleX = 1.6f;
            grayback.scaleY = 1.2f;
            CCSpriteFrame f1cache;
            CCSpriteFrame f2cache;
            CCSpriteFrame f3cache;
            CCSpriteFrame f4cache;
            CCSpriteFrame f5cache;
            CCSpriteFrame f6cache;
            CCSpriteFrame f7cache;
            CCSpriteFrame f8cache;
            CCSpriteFrame f9cache;
            CCSpriteFrame f10cache;

            // Ten 81 by 108 frames cut from the red texture, each starting 162 units after the
            // previous one.
            f1cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f2cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f3cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f4cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f5cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f6cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f7cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f8cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f9cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));
            fish_frame += 162;
            f10cache = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(fish_frame, 0, 81, 108));

            fish_frame = 0;
            CCSpriteFrame f1cache2;
            CCSpriteFrame f2cache2;
            CCSpriteFrame f3cache2;
            CCSpriteFrame f4cache2;
            CCSpriteFrame f5cache2;
            CCSpriteFrame f6cache2;
            CCSpriteFrame f7cache2;
            CCSpriteFrame f8cache2;
            CCSpriteFrame f9cache2;
            CCSpriteFrame f10cache2;
            // Ten 54 by 72 frames, 108 units apart. The gray strip below uses the same layout.
            f1cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f2cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f3cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f4cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f5cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f6cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f7cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f8cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f9cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f10cache2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));


            fish_frame = 0;
            CCSpriteFrame f1cache3;
            CCSpriteFrame f2cache3;
            CCSpriteFrame f3cache3;
            CCSpriteFrame f4cache3;
            CCSpriteFrame f5cache3;
            CCSpriteFrame f6cache3;
            CCSpriteFrame f7cache3;
            CCSpriteFrame f8cache3;
            CCSpriteFrame f9cache3;
            CCSpriteFrame f10cache3;
            f1cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f2cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f3cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f4cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f5cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f6cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f7cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f8cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f9cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));
            fish_frame += 108;
            f10cache3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(fish_frame, 0, 54, 72));


            fish_frame = 0;
            CCSpriteFrame f1cache4;
            CCSpriteFrame f2cache4;
            CCSpriteFrame f3cache4;
            CCSpriteFrame f4cache4;
            CCSpriteFrame f5cache4;
            CCSpriteFrame f6cache4;
            CCSpriteFrame f7cache4;
            CCSpriteFrame f8cache4;
            CCSpriteFrame f9cache4;
            CCSpriteFrame f10cache4;
            // Tip frames, 160 wide and placed side by side.
            f1cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f2cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f3cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f4cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f5cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f6cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f7cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f8cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f9cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));
            fish_frame += 160;
            f10cache4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(fish_frame, 0, 160, 249));

            fish_frame = 0;
            CCSpriteFrame f1cache5;
            CCSpriteFrame f2cache5;
            f1cache5 = CCSpriteFrame.frameWithTexture(tip2spriteManager.Texture, new CCRect(fish_frame, 0, 160, 261));
            fish_frame += 160;
            f2cache5 = CCSpriteFrame.frameWithTexture(tip2spriteManager.Texture, new CCRect(fish_frame, 0, 160, 261));
            fish_frame = 0;

            CCSpriteFrame f1cache6;
            CCSpriteFrame f2cache6;
            CCSpriteFrame f3cache6;
            f1cache6 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(fish_frame, 0, 96, 120));
            fish_frame += 96;
            f2cache6 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(fish_frame, 0, 96, 120));
            fish_frame += 96;
            f3cache6 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(fish_frame, 0, 96, 120));

            CCSprite f1;
            CCSprite f2;
            // The turtle frames come from two separate images, one frame each.
            f1 = CCSprite.spriteWithFile("images/wugui1");
            f2 = CCSprite.spriteWithFile("images/wugui2");
            CCSpriteFrame f11cache;
            CCSpriteFrame f12cache;

            f11cache = CCSpriteFrame.frameWithTexture(f1.Texture, new CCRect(0,0, 104, 140));
            f12cache = CCSpriteFrame.frameWithTexture(f2.Texture, new CCRect(0,0, 97, 132));

            CCSpriteFrame red_flash_1;
            CCSpriteFrame red_flash_2;
            // Two 350-wide halves of the caught image, alternated in the red flash.
            red_flash_1 =CCSpriteFrame.frameWithTexture(caT.Texture, new CCRect(0, 0, 350, 260));
            red_flash_2 = CCSpriteFrame.frameWithTexture(caT.Texture, new CCRect(350, 0, 350, 260));

            CCSpriteFrame smc1cache;
            CCSpriteFrame smc2cache;
            smc1cache =CCSpriteFrame.frameWithTexture(smT.Texture, new CCRect(0, 0, 350, 319));
            smc2cache = CCSpriteFrame.frameWithTexture(smT.Texture, new CCRect(350, 0, 350, 319));


            CCAnimation caTanimation = CCAnimation.animation();
            CCAnimation smilecacheanimation = CCAnimation.animation();

            CCAnimation wuguianimation = CCAnimation.animation();
            CCAnimation fishanimation = CCAnimation.animation();
            CCAnimation fishanimationchange2 = CCAnimation.animation();
            CCAnimation fishanimationchange3 = CCAnimation.animation();
            CCAnimation tip1anim = CCAnimation.animation();
            CCAnimation tip2anim = CCAnimation.animation();
            CCAnimation red_flash_ani = CCAnimation.animation();
            scoreLabel.setString("0");
            addgoldLabel.setString("0");




            caTanimation.addFrame(f1cache);
            caTanimation.addFrame(f2cache);
            caTanimation.addFrame(f3cache);
            caTanimation.addFrame(f4cache);
            caTanimation.addFrame(f5cache);
            caTanimation.addFrame(f6cache);
            caTanimation.addFrame(f7cache);
            caTanimation.addFrame(f8cache);
            caTanimation.addFrame(f9cache);
            caTanimation.addFrame(f10cache);
            caTanimation.setDelay(0.1f);

            fishanimation.addFrame(f1cache2);
            fishanimation.addFrame(f2cache2);
            fishanimation.addFrame(f3cache2);
            fishanimation.addFrame(f4cache2);
            fishanimation.addFrame(f5cache2);
            fishanimation.addFrame(f6cache2);
            fishanimation.addFrame(f7cache2);
            fishanimation.addFrame(f8cache2);
            fishanimation.addFrame(f9cache2);
            fishanimation.addFrame(f10cache2);
            fishanimation.setDelay(0.1f);

            fishanimationchange2.addFrame(f1cache3);
            fishanimationchange2.addFrame(f2cache3);
            fishanimationchange2.addFrame(f3cache3);
            fishanimationchange2.addFrame(f4cache3);
            fishanimationchange2.addFrame(f5cache3);
            fishanimationchange2.addFrame(f6cache3);
            fishanimationchange2.addFrame(f7cache3);
            fishanimationchange2.addFrame(f8cache3);
            fishanimationchange2.addFrame(f9cache3);
            fishanimationchange2.addFrame(f10cache3);
            fishanimationchange2.setDelay(0.1f);

            fishanimationchange3.addFrame(f1cache6);
            fishanimationchange3.addFrame(f1cache6);
            fishanimationchange3.addFrame(f1cache6);
            fishanimationchange3.setDelay(0.3f);

            tip1anim.addFrame(f1cache4);
            tip1anim.addFrame(f2cache4);
            tip1anim.addFrame(f3cache4);
            tip1anim.addFrame(f4cache4);
            tip1anim.addFrame(f5cache4);
            tip1anim.addFrame(f6cache4);
            tip1anim.addFrame(f7cache4);
            tip1anim.addFrame(f8cache4);
            tip1anim.addFrame(f9cache4);
            tip1anim.addFrame(f10cache4);
            tip1anim.setDelay(0.3f);

            tip2anim.addFrame(f1cache5);
            tip2anim.addFrame(f2cache5);
            tip2anim.setDelay(0.2f);

            wuguianimation.addFrame(f11cache);
            wuguianimation.addFrame(f12cache);
            wuguianimation.setDelay(0.3f);

            red_flash_ani.addFrame(red_flash_1);
            red_flash_ani.addFrame(red_flash_2);
            red_flash_ani.addFrame(red_flash_1);
            red_flash_ani.addFrame(red_flash_2);
            red_flash_ani.setDelay(0.2f);

            smilecacheanimation.addFrame(smc1cache);
            smilecacheanimation.addFrame(smc2cache);
            smilecacheanimation.addFrame(smc1cache);
            smilecacheanimation.addFrame(smc2cache);
            smilecacheanimation.addFrame(smc1cache);
            smilecacheanimation.addFrame(smc2cache);
            smilecacheanimation.addFrame(smc1cache);
            smilecacheanimation.addFrame(smc2cache);
            smilecacheanimation.addFrame(smc1cache);
            smilecacheanimation.addFrame(smc2cache);



            smilecacheanimation.setDelay(0.2f);
            CCAnimate caTanimate0;
            CCAnimate caTanimate2;
            CCAnimate caTanimate1;
            CCAnimate netchangeani;
            CCAnimate tip1ani;
            CCAnimate tupoani;
            CCAnimate wujian;

            caTanimate0 = CCAnimate.actionWithAnimation(caTanimation);
            caTanimate1 = CCAnimate.actionWithAnimation(fishanimation);
            caTanimate2 = CCAnimate.actionWithAnimation(fishanimationchange2);
            netchangeani = CCAnimate.actionWithAnimation(fishanimationchange3);
            tip1ani = CCAnimate.actionWithAnimation(tip1anim);
            tupoani = CCAnimate.actionWithAnimation(tip2anim);
            wujian = CCAnimate.actionWithAnimation(wuguianimation);

            // caught.runAction replays ca_ani on each red catch. Its 0.8 s duration covers four
            // frames at 0.2 s each.
            ca_ani = CCAnimate.actionWithAnimation(red_flash_ani);
            ca_ani.duration = 0.8f;

            sm_ani = CCAnimate.actionWithAnimation(smilecacheanimation);
            sm_ani.duration = 2.5f;

            CCRepeatForever caTrepeat;
            CCRepeatForever fishrepeat;
            CCRepeatForever fishrepeat1;
            CCRepeatForever fishrepeat2;
            CCRepeatForever tip1ani_repeat;
            CCRepeatForever tipani_repeat;
            CCRepeatForever trepeat;
            // Each sprite needs its own action instance, so the first fish of a kind gets the
            // original repeat and the others get copies.
            caTrepeat = CCRepeatForever.actionWithAction(caTanimate0);
            fishrepeat = CCRepeatForever.actionWithAction(caTanimate1);
            fishrepeat1 = CCRepeatForever.actionWithAction(caTanimate2);
            fishrepeat2 = CCRepeatForever.actionWithAction(netchangeani);
            tip1ani_repeat = CCRepeatForever.actionWithAction(tip1ani);
            tipani_repeat = CCRepeatForever.actionWithAction(tupoani);
            rca_ani = CCRepeatForever.actionWithAction(ca_ani);
            trepeat = CCRepeatForever.actionWithAction(wujian);


            rca_ani.duration = 3;

            fish1.runAction(caTrepeat);
            tip1.runAction(tip1ani_repeat);
            tip2.runAction(tipani_repeat);
            

            fish2.scale = 1.2f;
            fish3.scale = 1.2f;
            fish4.scale = 1.2f;

            gold.scale = 0.3f;

            start_icon.scale = 0.8f;
            restart_icon.scale = 0.8f;
            backtomenu.scale = 0.8f;
            pause_icon.scale = 0.6f;


            net_enhanced.scale = 0.3f;
            netEn_icon.scale = 0.99f;

            fish10.scale = 0.8f;
            fish11.scale = 0.8f;
            fish12.scale = 0.8f;
            fish2.runAction(fishrepeat);
            fish3.runAction((CCAction)fishrepeat.copy());
            fish4.runAction((CCAction)fishrepeat.copy());

            fish5.runAction(fishrepeat1);
            fish6.runAction((CCAction)fishrepeat1.copy());
            fish7.runAction((CCAction)fishrepeat1.copy());
            fish8.runAction((CCAction)fishrepeat1.copy());
            fish9.runAction((CCAction)fishrepeat1.copy());

            fish10.runAction(fishrepeat2);
            fish11.runAction((CCAction)fishrepeat2.copy());
            fish12.runAction((CCAction)fishrepeat2.copy());

            wugui.runAction(trepeat);





            // The round clock starts at zero. step zeros it again when the countdown ends.
            timer_c = 0;







        }
    }
    }
