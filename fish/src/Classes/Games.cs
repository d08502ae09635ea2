/*
 * Runs one round of a tilt-steered fishing game. init only resets flags and schedules step, and
 * the first step calls loadgame to build the sprites, fish motion settings and accelerometer.
 * After that, step advances the timers, shows the tips and rating overlays, starts bad-fish waves,
 * handles taps and moves fish each frame, while accelerometer_ReadingChanged steers the net and
 * resolves casts, catches, lives and combos. Both share the layer's fields: gameSuspended freezes
 * fish and drops readings, and cast holds spin on timer_num, which only step advances. gameOver,
 * the pause menu and the back key end the round by leaving the scene.
 */
using fish.Classes;
using System;
using System.Windows;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using cocos2d;
using CocosDenshion;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;

namespace fish.Classes
{
    /// <summary>
    /// Derives from Main. init calls Main's init first and gives up if it fails, and node() then
    /// returns null instead of a layer.
    /// </summary>
    class Games : Main
    {
        /// <summary>
        /// Must match the number of sprites tagged in bluespriteManager and the length of isBlueV.
        /// </summary>
        int bluefish_num = 3;
        /// <summary>
        /// Must match the number of sprites tagged in grayspriteManager and the length of isGrayV.
        /// </summary>
        int grayfish_num = 5;
        /// <summary>
        /// One shared sound engine. Each effect call in this class checks MainMenu.isMute at the
        /// moment of the call, so a mute change takes effect on the next effect.
        /// </summary>
        SimpleAudioEngine sharedEngine = SimpleAudioEngine.sharedEngine();
        /// <summary>
        /// Store review task. Only okCallback opens it, after the player accepts the rating prompt.
        /// </summary>
        MarketplaceReviewTask _reviewM = new MarketplaceReviewTask();
        /// <summary>
        /// These move actions are single shared instances, reused every time a pop-up runs.
        /// </summary>
        CCMoveTo comboMove = CCMoveTo.actionWithDuration(1, new CCPoint(220, 830));
        /// <summary>
        /// The combo sprite and its number rise from y 580 to 830 in 1 s. The gold and net pop-ups
        /// below take 2 s, so a combo pop-up reaches the top bar first.
        /// </summary>
        CCMoveTo comboLabelMove = CCMoveTo.actionWithDuration(1, new CCPoint(320, 830));
        CCMoveTo goldMove = CCMoveTo.actionWithDuration(2, new CCPoint(380, 830));
        CCMoveTo labelMove = CCMoveTo.actionWithDuration(2, new CCPoint(440, 830));
        CCMoveTo netMove = CCMoveTo.actionWithDuration(2, new CCPoint(30, 830));
        /// <summary>
        /// The enhanced-net pop-up ends at y 780, one row below the 830 where the plain net pop-up
        /// ends.
        /// </summary>
        CCMoveTo netEnMove = CCMoveTo.actionWithDuration(2, new CCPoint(30, 780));
        CCMoveTo netlabelMove = CCMoveTo.actionWithDuration(2, new CCPoint(70, 830));
        CCMoveTo menuforward = CCMoveTo.actionWithDuration(0.5f, new CCPoint(240, 40));
        CCMoveTo menubackward = CCMoveTo.actionWithDuration(0.5f, new CCPoint(240, -140));
        /// <summary>
        /// Persistent application settings. step reads the "tip" and "rateapp" keys on every frame,
        /// and ikonwCallback and okCallback write them back as 0 and save.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Cast cooldown in readings. Starting at 10 stops a flick during the first readings from
        /// casting.
        /// </summary>
        int ca_count = 10;
        /// <summary>
        /// True while the turtle can still be caught. Only the bang clears it. A net catch calls
        /// wugui_caught instead, which moves the turtle off screen but leaves it catchable. init
        /// and resetGame set it back.
        /// </summary>
        bool isWuV = true;
        /// <summary>
        /// True while the red fish is in play. Only the bang clears it, because a net catch with
        /// the enhanced net leaves the fish in place and only speeds it up.
        /// </summary>
        bool isRedV = true;
        /// <summary>
        /// One flag per fish, index = tag - 1. false means the fish was caught and is skipped by
        /// the hit tests.
        /// </summary>
        bool[] isBlueV = new bool[3];
        /// <summary>
        /// Five gray-fish flags, indexed like isBlueV so that tag m uses index m - 1. init and
        /// resetGame set all of them back to true.
        /// </summary>
        bool[] isGrayV = new bool[5];
        /// <summary>
        /// Bad-fish flags. They start false, and only step's timed waves set them true. Only a true
        /// flag lets a bad fish break the net or be taken by the bang.
        /// </summary>
        bool[] isBadV = new bool[3];
        /// <summary>
        /// One batch node per kind of fish. The hit tests and the late thinning find a fish by its
        /// tag inside its batch node, so each fish must stay a child of its own batch node with its
        /// tag.
        /// </summary>
        CCSpriteBatchNode redspriteManager;
        CCSpriteBatchNode bluespriteManager;
        CCSpriteBatchNode grayspriteManager;
        CCSpriteBatchNode badspriteManager;
        CCSpriteBatchNode tip1spriteManager;
        CCSpriteBatchNode tip2spriteManager;
        /// <summary>
        /// ca_ani plays the caught frames on a red catch, and sm_ani plays the smile frames on some
        /// empty casts. Each is a single instance that is run again every time.
        /// </summary>
        CCAnimate ca_ani;
        CCRepeatForever rca_ani;
        CCAnimate sm_ani;
        /// <summary>
        /// scoreLabel and lifeLabel show score_str and life_str in the top bar. The other labels
        /// ride up with the gold, net and combo pop-ups and are set just before each pop-up runs.
        /// </summary>
        CCLabelBMFont scoreLabel, lifeLabel,addgoldLabel,addnetLabel, combonumeLabel1, combonumeLabel2;
        CCSprite caT, smT;
        /// <summary>
        /// All built in loadgame. white is the backdrop shown behind the catch, break, empty, pause
        /// and rating overlays.
        /// </summary>
        CCSprite white, caught, smile, fish1, fish2, fish3, fish4, fish5, fish6, fish7, fish8, fish9, fish10, fish11, fish12, net, net_broken1, net_broken2, net_flip, golds, net_icon, net_add, net_enhanced, boss, blue_caught, gray_caught, nothing_caught, broken, gold, pause_icon, pausemenu, start_icon, restart_icon, backtomenu, netEn_icon, rateball, loading;
        CCMenu ratemenu;
        /// <summary>
        /// Tips overlay parts. step shows them while the "tip" setting is 1, and ikonwCallback
        /// hides them.
        /// </summary>
        CCSprite tip1, tip2, netm, netf;
        CCMenu iknow;
        CCSprite grayback, combo1, combo2;
        /// <summary>
        /// wugui is the turtle. bang and bang_hit are the bang mode's aiming and impact images, and
        /// both follow the net on every reading.
        /// </summary>
        CCSprite wugui, bang, bang_hit;
        /// <summary>
        /// bignet shows while the big net is armed, and bignet_flip shows during its throw.
        /// </summary>
        CCSprite bignet, bignet_flip;
        /// <summary>
        /// fish13_vel drives the turtle rather than a fish sprite.
        /// </summary>
        public fish_vel fish1_vel = new fish_vel();
        public fish_vel fish2_vel = new fish_vel();
        public fish_vel fish3_vel = new fish_vel();
        public fish_vel fish4_vel = new fish_vel();
        public fish_vel fish5_vel = new fish_vel();
        public fish_vel fish9_vel = new fish_vel();
        public fish_vel fish6_vel = new fish_vel();
        public fish_vel fish7_vel = new fish_vel();
        public fish_vel fish8_vel = new fish_vel();
        public fish_vel fish10_vel = new fish_vel();
        public fish_vel fish11_vel = new fish_vel();
        public fish_vel fish12_vel = new fish_vel();
        public fish_vel fish13_vel = new fish_vel();
        /// <summary>
        /// Z value from the previous reading, compared with the current one by the flick test.
        /// </summary>
        float former_Y;
        /// <summary>
        /// Filtered tilt velocity, in points per reading. Each reading keeps 10% of the previous
        /// value.
        /// </summary>
        float net_velx, net_vely;
        /// <summary>
        /// life_int starts at 5. Before display it is clamped at 0, and a game-over check ends the
        /// round whenever it finds the value below 1.
        /// </summary>
        int score_int, life_int;
        /// <summary>
        /// One generator serves the red fish's start spot, replaceNet, the giggle roll and
        /// wugui_caught's outcome.
        /// </summary>
        Random random = new Random();
        string score_str, life_str;
        /// <summary>
        /// Motion state for one fish. fish_swim and wugui_swim take it by ref, so the advanced
        /// phases and any speed flipped by a bounce are written back to the field rather than lost
        /// on a copy.
        /// </summary>
        public struct fish_vel
        {
            public float fish_velx;
            public float fish_vely;
            /// <summary>
            /// Sine phase counters. Each frame adds 2, and they wrap back to 1 after passing 1001
            /// for x or 1501 for y.
            /// </summary>
            public int vel_scalex;
            public int vel_scaley;
            /// <summary>
            /// Period factor. The phase is divided by 120 * pe before the sine, so a larger pe
            /// gives a slower wobble.
            /// </summary>
            public int pe;
            /// <summary>
            /// Raised together with the base speed each time an add...fishvel method changes this
            /// fish.
            /// </summary>
            public float min_velx;
            public float min_vely;
        }
        /// <summary>
        /// Set by pause, the tips and rating overlays, and every cast or break. It is cleared by
        /// the resume tap, the overlay callbacks, resetGame and the end of each processed reading.
        /// While it is set, step moves no fish and incoming readings are dropped.
        /// </summary>
        public bool gameSuspended;
        /// <summary>
        /// Static, so it survives scene changes for the life of the process.
        /// </summary>
        public static bool isRated = false;
        public bool isaddGold = false;
        /// <summary>
        /// True while the pause menu is open. It stops timer_a from advancing and switches step's
        /// tap handling to the pause-menu icons.
        /// </summary>
        public bool pauseTouched = false;
        /// <summary>
        /// Enhanced net. It does not wear out, and it lets a cast take the red fish. A blue catch
        /// or turtle outcome 7 sets it. A red or gray catch, an empty cast, a bad-fish break or
        /// turtle outcomes 4 and 5 spend it.
        /// </summary>
        public bool isNetEn = false;
        /// <summary>
        /// Set by turtle outcome 6. The next flick goes through the bang branch, which clears it
        /// again.
        /// </summary>
        bool isBang = false;
        /// <summary>
        /// Set by turtle outcome 7. A red, gray or blue big-net catch clears it, and so does an
        /// empty big-net cast.
        /// </summary>
        bool isBigNet = false;
        /// <summary>
        /// Set when the red fish breaks the net partway through a cast, so the gray and blue tests
        /// after it count as misses. Every cast clears it at its end.
        /// </summary>
        bool isBroken = false;
        /// <summary>
        /// Set after step has run loadgame, so loadgame runs on the first tick only.
        /// </summary>
        public bool isLoaded = false;

        /// <summary>
        /// Created and started in loadgame. gameOver and both menu exits unsubscribe the handler
        /// and stop the sensor before leaving.
        /// </summary>
        public Microsoft.Devices.Sensors.Accelerometer accelerometer;
        /// <summary>
        /// Counts consecutive readings that pass the flick test. Any reading that fails resets it
        /// to 0.
        /// </summary>
        int holding;
        /// <summary>
        /// Runs once per accelerometer reading and drives both steering and casting. A cast is a
        /// flick: the Z reading must drop by more than 0.08 from the previous reading on more than
        /// two readings in a row, and only while the ca_count cooldown is 0. Each reading runs
        /// exactly one cast mode: bang, big net or the plain net. Every cast sets gameSuspended
        /// first, so step stops moving fish and later readings skip this body until the cast is
        /// over.
        /// </summary>
        void accelerometer_ReadingChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {

            // Readings that arrive while paused, on the tips or rating overlays, or during a cast
            // are dropped entirely, steering included.
            if (!gameSuspended)
            {
                // The bang is tested first. If the turtle has armed both the bang and the big net,
                // the bang is thrown on the next flick and the big net waits for a later one.
                if (isBang)
                {
                    if (!gameSuspended)
                    {
                        // former_Y holds the previous reading's Z value, stored at the end of this
                        // method. Example: Z going 0.30, 0.20, 0.10, 0.00 gives three drops of 0.1
                        // in a row, so holding reaches 3 and the cast fires on the last reading.
                        if ((former_Y - e.SensorReading.Acceleration.Z > (float)0.08) && ca_count == 0)
                        {
                            holding++;

                        }
                        else
                        {
                            // A reading that fails the drop test, or arrives during the cooldown,
                            // restarts the count, so the qualifying readings must be consecutive.
                            holding = 0;
                        }
                        // holding > 2 needs three qualifying readings in a row, so a single jolt
                        // does not cast.
                        if (holding > 2 && ca_count == 0)
                        {
                            gameSuspended = true;
                            // Taps are switched off for the whole cast, so the pause icon cannot
                            // be hit during the holds below. The end of this method turns taps
                            // back on.
                            TouchPanel.EnabledGestures = GestureType.None;
                            // The bang takes no life. These lines only redraw the lives label with
                            // a clamped value before the hit tests.
                            if (life_int < 0)
                            {
                                life_int = 0;
                            }
                            life_str = life_int.ToString();
                            lifeLabel.setString(life_str);
                            // The aiming image, the tears and the enhanced-net images are hidden,
                            // and the impact frame is shown for the hold below.
                            bang.visible = false;
                            net_broken1.visible = false;
                            net_broken2.visible = false;
                            netEn_icon.visible = false;
                            net_enhanced.visible = false;
                            bang_hit.visible = true;
                            if (!MainMenu.isMute)
                            { sharedEngine.playEffect("sounds/hit"); }
                            int missCount;
                            // 13 is one per target tested below: turtle 1, red 1, blue 3, gray 5
                            // and bad 3. Each target that is missed or already gone subtracts one,
                            // so 0 means the bang hit nothing. Adding a fish means changing this
                            // starting value.
                            missCount = 13;
                            // Bang hit box: x from net.x - 40 up to net.x, and y within 40 either
                            // way. All bounds are exclusive.
                            if (net.position.x > wugui.position.x && net.position.x - 40 < wugui.position.x && net.position.y + 40 > wugui.position.y && net.position.y - 40 < wugui.position.y)
                            {
                                // An already-taken turtle inside the box still counts as a miss.
                                if (isWuV)
                                {
                                    if (!MainMenu.isMute)
                                    { sharedEngine.playEffect("sounds/bdead"); }
                                    // Unlike a net catch, the bang removes the turtle until
                                    // resetGame, and wugui_caught is not called, so no reward
                                    // follows.
                                    wugui.visible = false;
                                    isWuV = false;
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else
                            {
                                missCount--;
                            }
                            // The bang removes the red fish, the blue and gray fish and the turtle
                            // without awarding points. Only bad fish score in this branch.
                            for (int m = 1; m < 2; m++)
                            {
                                // The red batch node holds only tag 1, so this loop body runs
                                // once.
                                CCSprite fish_f = (CCSprite)redspriteManager.getChildByTag(m);
                                if (net.position.x > fish_f.position.x && net.position.x - 40 < fish_f.position.x && net.position.y + 40 > fish_f.position.y && net.position.y - 40 < fish_f.position.y)
                                {
                                    if (isRedV)
                                    {
                                        if (!MainMenu.isMute)
                                        { sharedEngine.playEffect("sounds/rdead"); }

                                        // The red fish stays hidden and out of every hit test
                                        // until resetGame or a new round.
                                        redspriteManager.getChildByTag(m).visible = false;
                                        isRedV = false;
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }

                            }
                            // isBroken is only set inside the net branches and is cleared at their
                            // end, so here every blue fish is tested.
                            for (int m = 1; m < bluefish_num + 1; m++)
                            {
                                if (!isBroken)
                                {
                                    CCSprite fish_f = (CCSprite)bluespriteManager.getChildByTag(m);
                                    // bang.position is copied from net.position on every reading,
                                    // so the net and bang coordinates mixed in this test are the
                                    // same point.
                                    if (net.position.x > fish_f.position.x && bang.position.x - 40 < fish_f.position.x && bang.position.y + 40 > fish_f.position.y && bang.position.y - 40 < fish_f.position.y)
                                    {
                                        if (isBlueV[m - 1])
                                        {
                                            if (!MainMenu.isMute)
                                            { sharedEngine.playEffect("sounds/bdead"); }
                                            bluespriteManager.getChildByTag(m).visible = false;
                                            isBlueV[m - 1] = false;
                                        }
                                        else
                                        {
                                            missCount--;
                                        }
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                { missCount--; }


                            }
                            // Gray fish use the same bang box and the same hide-and-flag handling
                            // as the blue fish above.
                            for (int m = 1; m < grayfish_num + 1; m++)
                            {
                                if (!isBroken)
                                {
                                    CCSprite fish_f = (CCSprite)grayspriteManager.getChildByTag(m);
                                    if (net.position.x > fish_f.position.x && bang.position.x - 40 < fish_f.position.x && bang.position.y + 40 > fish_f.position.y && bang.position.y - 40 < fish_f.position.y)
                                    {
                                        if (isGrayV[m - 1])
                                        {
                                            if (!MainMenu.isMute)
                                            { sharedEngine.playEffect("sounds/gdead"); }
                                            grayspriteManager.getChildByTag(m).visible = false;
                                            isGrayV[m - 1] = false;
                                        }
                                        else
                                        {
                                            missCount--;
                                        }
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                { missCount--; }


                            }
                            // Tags 1 to 3 are fish10 to fish12, with flags isBadV[0] to isBadV[2].
                            for (int m = 1; m < 4; m++)
                            {
                                CCSprite fish_b = (CCSprite)badspriteManager.getChildByTag(m);
                                // Each bad fish taken by the bang scores 1000 plus the combo
                                // bonus. Example: the fourth catch in a streak gives 1000 + 50 * 3
                                // = 1150 and uses the second combo label.
                                if (net.position.x > fish_b.position.x && bang.position.x - 40 < fish_b.position.x && bang.position.y + 40 > fish_b.position.y && bang.position.y - 40 < fish_b.position.y)
                                {
                                    // A bad fish inside the box but not active, either before a
                                    // wave or after being taken, counts as a miss.
                                    if (isBadV[m - 1])
                                    {
                                        badspriteManager.getChildByTag(m).visible = false;
                                        isBadV[m - 1] = false;
                                        int bonus;
                                        bonus = 1000;
                                        // combo_num is raised before the bonus is worked out, so
                                        // the first catch of a streak has combo_num 1 and gets
                                        // neither a bonus nor a combo pop-up.
                                        combo_num++;
                                        if (!MainMenu.isMute)
                                        { sharedEngine.playEffect("sounds/ydead"); }

                                        // The combo bonus is 50 points for each catch after the
                                        // first in the streak. A streak of 2 or 3 uses the first
                                        // combo label, and 4 or more uses the second. combo_num
                                        // goes back to 0 on an empty cast, a broken net or a
                                        // restart.
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            // Example: combo_num 2 adds 50 points, and combo_num 3
                                            // adds 100.
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        // The score is added now, but the label is only redrawn
                                        // after the hold further down.
                                        score_int = score_int + bonus;
                                        // The pop-up shows this catch's points with the bonus
                                        // included. addgold then restarts its rise from (380,
                                        // 580).
                                        addgoldLabel.setString(bonus.ToString());
                                        addgold();
                                        // addredfishvel only has a case for index 1, so only
                                        // taking bad fish 1 speeds up the red fish here.
                                        addredfishvel(m);
                                        // After 65 s of play, each scoring catch also speeds up
                                        // all three bad fish.
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            // When no target was hit, the combo ends.
                            if (missCount == 0)
                            {
                                timer_num = 0;
                                combo_num = 0;
                            }
                            // The bang cast takes no life, so this ends the game only if lives
                            // were already used up.
                            if (life_int < 1)
                            {
                                life_int = 0;
                                gameOver();
                                // Returning skips the end-of-method lines, so gameSuspended and
                                // the tap lock stay set. gameOver has already detached this
                                // handler and replaced the scene.
                                return;
                            }

                            // Holds this handler for 0.8 s of game time while bang_hit shows. The
                            // wait ends only because step keeps adding dt to timer_num. step also
                            // wraps timer_num to 0 once it passes 30, so every wait on it must
                            // stay below 30 s.
                            timer_num = 0;
                            while (timer_num < 0.8) ;
                            // The score and lives labels are redrawn only after the hold, so they
                            // change once the impact frame has been shown.
                            score_str = score_int.ToString();
                            scoreLabel.setString(score_str);
                            if (life_int < 0)
                            {
                                life_int = 0;
                            }
                            life_str = life_int.ToString();
                            lifeLabel.setString(life_str);
                            // After any cast, the next 20 readings cannot start another one.
                            // ca_count counts down once per reading at the end of this method.
                            ca_count = 20;
                            // A fresh net: wear starts again from 0, and bad fish cannot break it
                            // during its first second.
                            timer_a = 0;
                            net_broken2.visible = false;
                            net_broken1.visible = false;
                            net_flip.visible = false;
                            bang.visible = false;
                            bang_hit.visible = false;
                            // The bang lasts for one cast. Later flicks use the plain net or the
                            // big net again.
                            isBang = false;
                            // The plain net comes back at the same spot, and the tilt update at
                            // the end of this method still runs on this reading.
                            net.visible = true;
                            // The flick count starts over, so once the cooldown ends the next cast
                            // needs three new qualifying readings.
                            holding = 0;
                            isBroken = false;
                        }
                    }
                }
                else if (isBigNet)
                {
                    // Same three-reading flick test and cooldown as the bang branch.
                    if ((former_Y - e.SensorReading.Acceleration.Z > (float)0.08) && ca_count == 0)
                    {
                        holding++;

                    }
                    else
                    {
                        holding = 0;
                    }
                    if (holding > 2 && ca_count == 0)
                    {
                        // Unlike the plain net, the big net does not take a life when thrown.
                        gameSuspended = true;
                        TouchPanel.EnabledGestures = GestureType.None;
                        // Only a clamp and a redraw here, because the big net takes no life when
                        // thrown.
                        if (life_int < 0)
                        {
                            life_int = 0;
                        }
                        life_str = life_int.ToString();
                        lifeLabel.setString(life_str);
                        // net_flip is moved onto the net but stays hidden for this cast.
                        // bignet_flip shows the throw instead.
                        net_flip.setPosition(net.getPosition());
                        net.setVisible(false);
                        net_broken1.visible = false;
                        net_broken2.visible = false;
                        netEn_icon.visible = false;
                        net_enhanced.visible = false;
                        net_flip.visible = false;
                        bignet.visible = false;
                        bignet_flip.visible = true;
                        if (!MainMenu.isMute)
                        { sharedEngine.playEffect("sounds/WaterOut"); }
                        int missCount;
                        // 10 is one per target tested below: red 1, gray 5, blue 3 and turtle 1.
                        // Each miss subtracts one, so 0 means the cast caught nothing.
                        missCount = 10;
                        // Set by any fish catch. After the cast, it sends the net to a random spot
                        // through replaceNet.
                        bool moveNetAfter = false;
                        for (int m = 1; m < 2; m++)
                        {
                            CCSprite fish_f = (CCSprite)redspriteManager.getChildByTag(m);
                            // Big-net hit box: x from net.x - 100 to net.x + 50, and y within 100
                            // either way. All bounds are exclusive.
                            if (net.position.x + 50 > fish_f.position.x && net.position.x - 100 < fish_f.position.x && net.position.y + 100 > fish_f.position.y && net.position.y - 100 < fish_f.position.y)
                            {
                                if (isRedV)
                                {
                                    // The red fish can only be taken with the enhanced net. That
                                    // gives 1000 points plus the combo bonus and two lives.
                                    // Without the enhanced net, the net breaks instead and the
                                    // rest of this cast catches no blue or gray fish.
                                    if (isNetEn)
                                    {
                                        // Example: the third catch in a streak gives 1000 + 100 =
                                        // 1100 points.
                                        int bonus = 1000;
                                        // Two lives, against one for a gray or blue catch.
                                        life_int = life_int + 2;
                                        white.visible = true;
                                        caught.runAction(ca_ani);
                                        combo_num++;
                                        if (!MainMenu.isMute)
                                        { sharedEngine.playEffect("sounds/nani"); }

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + bonus;
                                        addgoldLabel.setString(bonus.ToString());
                                        // The net pop-up shows the lives gained: 2 for the red
                                        // fish, and 1 for gray or blue.
                                        addnetLabel.setString("2");
                                        addNet();
                                        addgold();
                                        // m is 1 here, so the red fish speeds up by 15 on x and 25
                                        // on y after each catch and gets harder to hit next time.
                                        addredfishvel(m);
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        // Holds for 2.8 s so the 2.5 s caught animation can finish
                                        // before play resumes.
                                        timer_num = 0;
                                        while (timer_num < 2.8f) ;
                                        // The net is only moved after the hold, so every later
                                        // test in this cast still uses the spot where the cast
                                        // landed.
                                        moveNetAfter = true;
                                        white.visible = false;
                                        // The red catch spends both the enhanced net and the big
                                        // net, so the next cast uses the plain net.
                                        isNetEn = false;
                                        isBigNet = false;
                                        net_enhanced.visible = false;
                                        netEn_icon.visible = false;

                                    }
                                    else
                                    {
                                        // Breaking path: the broken overlay shows for 8 s and the
                                        // combo ends. isBroken makes the gray and blue loops below
                                        // count every fish as a miss, but the turtle is still
                                        // tested. isBroken is cleared again at the end of the
                                        // cast.
                                        if (life_int < 1)
                                        {
                                            // This path takes no life, so the game ends here only
                                            // if lives were already at 0.
                                            life_int = 0;
                                            gameOver();
                                            return;
                                        }
                                        white.visible = true;
                                        broken.visible = true;
                                        timer_num = 0;
                                        // Any break ends the streak, so the next catch starts
                                        // again with no combo bonus.
                                        combo_num = 0;
                                        while (timer_num < 8) ;
                                        white.visible = false;
                                        broken.visible = false;
                                        if (life_int < 0)
                                        {
                                            life_int = 0;
                                        }
                                        life_str = life_int.ToString();
                                        lifeLabel.setString(life_str);
                                        // After the break the net starts fresh, so wear starts
                                        // again from 0.
                                        timer_a = 0;
                                        net_broken2.visible = false;
                                        net_broken1.visible = false;
                                        isBroken = true;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else
                            {
                                missCount--;
                            }

                        }
                        // Each catch in one cast runs its own 8 s hold. Example: a cast that takes
                        // one gray and one blue fish freezes play for 16 s.
                        for (int m = 1; m < grayfish_num + 1; m++)
                        {
                            if (!isBroken)
                            {
                                CCSprite fish_f = (CCSprite)grayspriteManager.getChildByTag(m);
                                if (net.position.x + 50 > fish_f.position.x && net.position.x - 100 < fish_f.position.x && net.position.y + 100 > fish_f.position.y && net.position.y - 100 < fish_f.position.y)
                                {
                                    if (isGrayV[m - 1])
                                    {
                                        // Gray fish give 100 points plus the combo bonus and one
                                        // life. Example: the second catch in a streak gives 100 +
                                        // 50 = 150.
                                        int gms = 100;
                                        // Each gray catch gives back one life.
                                        life_int++;
                                        combo_num++;
                                        white.visible = true;
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            gms = gms + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            gms = gms + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + gms;
                                        addgoldLabel.setString(gms.ToString());
                                        addgold();
                                        // Gray tag m matches case m of addgrayfishvel, so the
                                        // caught fish speeds up by 40 on x and 55 on y.
                                        addgrayfishvel(m);
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        addnetLabel.setString("1");
                                        // The gray overlay shows at z 1, over white, for the whole
                                        // 8 s hold.
                                        gray_caught.visible = true;
                                        timer_num = 0;
                                        while (timer_num < 8) ;
                                        moveNetAfter = true;
                                        // One gray catch ends the big net, but the rest of this
                                        // cast is still tested with the big box, because these
                                        // loops do not read isBigNet.
                                        isBigNet = false;
                                        // A gray catch also spends an enhanced net, and the plain
                                        // net is shown again.
                                        if (isNetEn)
                                        {
                                            isNetEn = false;
                                            net_enhanced.visible = false;
                                            net.visible = true;
                                            netEn_icon.visible = false;
                                        }
                                        white.visible = false;
                                        gray_caught.visible = false;
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else
                            {
                                missCount--;
                            }

                        }
                        // Blue tests run after gray, so a blue catch in the same cast gives back
                        // the enhanced net that a gray catch has just spent.
                        for (int m = 1; m < bluefish_num + 1; m++)
                        {
                            if (!isBroken)
                            {
                                CCSprite fish_f = (CCSprite)bluespriteManager.getChildByTag(m);
                                if (net.position.x + 50 > fish_f.position.x && net.position.x - 100 < fish_f.position.x && net.position.y + 100 > fish_f.position.y && net.position.y - 100 < fish_f.position.y)
                                {
                                    if (isBlueV[m - 1])
                                    {
                                        // Blue fish give 300 points plus the combo bonus and one
                                        // life, and they upgrade the net to enhanced. Example: the
                                        // third catch in a streak gives 300 + 100 = 400.
                                        int blms = 300;
                                        combo_num++;
                                        life_int++;
                                        white.visible = true;
                                        blue_caught.visible = true;
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            blms = blms + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            blms = blms + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + blms;
                                        addgoldLabel.setString(blms.ToString());
                                        addnetLabel.setString("1");
                                        addgold();
                                        // Blue tag m matches case m of addbluefishvel, so fish2 to
                                        // fish4 each speed up by 40 on x and 55 on y.
                                        addbluefishvel(m);
                                        // addNetEn hides the plain net. isNetEn then stops the net
                                        // from wearing out and lets the next cast take the red
                                        // fish.
                                        addNetEn();
                                        isNetEn = true;
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        timer_num = 0;
                                        while (timer_num < 8) ;
                                        moveNetAfter = true;
                                        isBigNet = false;
                                        // The small enhanced icon follows the net from the next
                                        // reading on, because the handler copies net.position to
                                        // it.
                                        netEn_icon.visible = true;
                                        white.visible = false;
                                        blue_caught.visible = false;
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else { missCount--; }

                        }
                        // Big-net turtle box: x from net.x - 100 to net.x + 50, and y within 100.
                        if (net.position.x + 50 > wugui.position.x && net.position.x - 100 < wugui.position.x && net.position.y + 100 > wugui.position.y && net.position.y - 100 < wugui.position.y)
                        {
                            if (isWuV)
                            {
                                // A turtle in the box counts as a catch because missCount is not
                                // lowered. Its reward, which may arm the bang or another big net,
                                // comes from wugui_caught.
                                wugui_caught();
                            }
                            else
                            {
                                missCount--;
                            }
                        }
                        else
                        {
                            missCount--;
                        }
                        // Nothing caught: the empty overlay shows for 8 s and the combo ends. An
                        // enhanced net is used up even when the cast misses.
                        if (missCount == 0)
                        {
                            // The empty overlay and white backdrop stay up through the 8 s hold
                            // below.
                            white.visible = true;
                            nothing_caught.visible = true;
                            timer_num = 0;
                            combo_num = 0;
                            while (timer_num < 8) ;
                            nothing_caught.visible = false;
                            isBigNet = false;
                            if (isNetEn)
                            {
                                isNetEn = false;
                                net_enhanced.visible = false;
                                net.visible = true;
                                netEn_icon.visible = false;

                            }
                            // Next(1, 4) returns 1, 2 or 3, so the giggle plays on about one empty
                            // cast in three and adds a 2.5 s hold.
                            int smileRoll = random.Next(1, 4);
                            if (smileRoll == 3)
                            {
                                smile.runAction(sm_ani);
                                if (!MainMenu.isMute)
                                { sharedEngine.playEffect("sounds/giggle"); }
                                timer_num = 0;
                                while (timer_num < 2.5f) ;
                            }
                            white.visible = false;
                        }
                        // Possible only if lives were already at 0, since the big net takes none.
                        if (life_int < 1)
                        {
                            life_int = 0;
                            gameOver();
                            return;
                        }
                        score_str = score_int.ToString();
                        scoreLabel.setString(score_str);
                        if (life_int < 0)
                        {
                            life_int = 0;
                        }
                        life_str = life_int.ToString();
                        lifeLabel.setString(life_str);
                        // Starts the 20-reading cooldown, whatever the big net caught.
                        ca_count = 20;
                        timer_a = 0;
                        net_broken2.visible = false;
                        net_broken1.visible = false;
                        bignet_flip.visible = false;
                        // The net only moves to a random spot after a fish catch, not after a
                        // break or an empty cast.
                        if (moveNetAfter)
                        { replaceNet(); }
                        // If a catch left an enhanced net, or the turtle armed the bang or another
                        // big net, the plain net stays hidden.
                        if (!isNetEn && !isBigNet && !isBang)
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
                    }
                }
                else if (!gameSuspended)
                {
                    // Bad fish only threaten after 30 s of play, and only more than 1 s after the
                    // net was last reset, which gives a short grace period after every cast or
                    // break.
                    if (timer_b > 30 && timer_a > 1 && !gameSuspended)
                    {

                        for (int m = 1; m < 4; m++)
                        {

                            // Collision box: both axes within 60 of a point 20 left of the net
                            // centre, counting only active bad fish. The first hit breaks the net
                            // and ends the loop.
                            if (System.Math.Abs(net.position.x - 20 - badspriteManager.getChildByTag(m).position.x) < 60 && System.Math.Abs(net.position.y - badspriteManager.getChildByTag(m).position.y) < 60 && isBadV[m - 1])
                            {
                                // A bad-fish hit is handled like a worn-out net: suspend, lock
                                // taps, take a life, then hold for 8 s on the broken overlay.
                                gameSuspended = true;
                                TouchPanel.EnabledGestures = GestureType.None;
                                // A bad fish costs one life, and the game ends at zero.
                                life_int--;
                                if (life_int < 1)
                                {
                                    life_int = 0;
                                    gameOver();
                                    return;
                                }
                                // With lives left, the broken overlay and white backdrop stay up
                                // for the whole hold.
                                white.visible = true;
                                broken.visible = true;
                                timer_num = 0;
                                combo_num = 0;
                                while (timer_num < 8) ;
                                white.visible = false;
                                broken.visible = false;
                                if (life_int < 0)
                                {
                                    life_int = 0;
                                }
                                life_str = life_int.ToString();
                                lifeLabel.setString(life_str);
                                timer_a = 0;
                                net_broken2.visible = false;
                                net_broken1.visible = false;
                                // A bad fish also destroys an enhanced net, and the plain net is
                                // shown again.
                                if (isNetEn)
                                {
                                    isNetEn = false;
                                    net_enhanced.visible = false;
                                    net.visible = true;
                                    netEn_icon.visible = false;
                                }
                                // The 20-reading cooldown also stops the flick test further down
                                // from casting on this same reading.
                                ca_count = 20;
                                // The new net appears at a random spot. A net that wears out, by
                                // contrast, stays where it was.
                                replaceNet();
                                break;
                            }
                        }
                    }
                    // An enhanced net never wears out. A plain net shows its first tear after 3 s
                    // and its second after 7 s, then breaks after 8 s and costs one life. timer_a
                    // restarts at every cast and break.
                    if (!gameSuspended && !isNetEn)
                    {
                        if (timer_a > 3)
                        {
                            net_broken1.visible = true;
                        }
                        if (timer_a > 7)
                        {
                            net_broken2.visible = true;
                        }
                        // Example: with no cast for 8.02 s, both tears are already showing, so the
                        // net breaks on this reading and costs one life.
                        if (timer_a > 8)
                        {
                            gameSuspended = true;
                            TouchPanel.EnabledGestures = GestureType.None;
                            life_int--;
                            if (life_int < 1)
                            {
                                life_int = 0;
                                gameOver();
                                return;
                            }
                            white.visible = true;
                            broken.visible = true;
                            timer_num = 0;
                            combo_num = 0;
                            while (timer_num < 8) ;
                            white.visible = false;
                            broken.visible = false;
                            if (life_int < 0)
                            {
                                life_int = 0;
                            }
                            life_str = life_int.ToString();
                            lifeLabel.setString(life_str);
                            timer_a = 0;
                            net_broken2.visible = false;
                            net_broken1.visible = false;
                            // The cooldown set here also stops the flick test below from casting
                            // on the reading that broke the net.
                            ca_count = 20;

                        }
                    }

                    // Same flick test as the other modes. This is the plain-net cast.
                    if ((former_Y - e.SensorReading.Acceleration.Z > (float)0.08) && ca_count == 0)
                    {
                        holding++;

                    }
                    else
                    {
                        holding = 0;
                    }
                    if (holding > 2 && ca_count == 0)
                    {
                        gameSuspended = true;
                        TouchPanel.EnabledGestures = GestureType.None;
                        // Every plain cast costs one life up front. Gray and blue catches give one
                        // back, and a red catch with the enhanced net gives two.
                        life_int--;
                        // The game-over check waits until after the hit tests, so a cast thrown on
                        // the last life can win it back. Example: 1 life drops to 0, and a gray
                        // catch brings it back to 1.
                        if (life_int < 0)
                        {
                            life_int = 0;
                        }
                        life_str = life_int.ToString();
                        lifeLabel.setString(life_str);
                        // Unlike the big net, the plain throw shows net_flip at the net's spot
                        // until the end of the cast.
                        net_flip.setPosition(net.getPosition());
                        net.setVisible(false);
                        net_broken1.visible = false;
                        net_broken2.visible = false;
                        netEn_icon.visible = false;
                        net_enhanced.visible = false;
                        net_flip.visible = true;
                        if (!MainMenu.isMute)
                        { sharedEngine.playEffect("sounds/WaterOut"); }
                        int missCount;
                        // 10 targets again: red 1, gray 5, blue 3 and turtle 1.
                        missCount = 10;
                        bool moveNetAfter = false;
                        for (int m = 1; m < 2; m++)
                        {
                            // The single red fish again, tested with the plain net's smallest box.
                            CCSprite fish_f = (CCSprite)redspriteManager.getChildByTag(m);
                            // Plain-net red box: x from net.x - 30 to net.x + 20, and y within 30.
                            // All bounds are exclusive.
                            if (net.position.x + 20 > fish_f.position.x && net.position.x - 30 < fish_f.position.x && net.position.y + 30 > fish_f.position.y && net.position.y - 30 < fish_f.position.y)
                            {
                                if (isRedV)
                                {
                                    if (isNetEn)
                                    {
                                        int bonus = 1000;
                                        life_int = life_int + 2;
                                        white.visible = true;
                                        // The one shared ca_ani instance runs on the caught sprite
                                        // for 2.5 s. The 2.8 s hold below covers it.
                                        caught.runAction(ca_ani);
                                        combo_num++;
                                        if (!MainMenu.isMute)
                                        { sharedEngine.playEffect("sounds/nani"); }

                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            bonus = bonus + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + bonus;
                                        addgoldLabel.setString(bonus.ToString());
                                        addnetLabel.setString("2");
                                        addNet();
                                        addgold();
                                        addredfishvel(m);
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        timer_num = 0;
                                        while (timer_num < 2.8f) ;
                                        moveNetAfter = true;
                                        white.visible = false;
                                        // Spending the enhanced net here lets the plain net show
                                        // again at the end of the cast.
                                        isNetEn = false;
                                        net_enhanced.visible = false;
                                        netEn_icon.visible = false;

                                    }
                                    else
                                    {
                                        // Red fish without the enhanced net: the net breaks, on
                                        // top of the life this cast already took.
                                        if (life_int < 1)
                                        {
                                            // Reached when this cast's own life cost took the last
                                            // life. The red fish then ends the game before any of
                                            // the other tests run.
                                            life_int = 0;
                                            gameOver();
                                            return;
                                        }
                                        white.visible = true;
                                        broken.visible = true;
                                        timer_num = 0;
                                        combo_num = 0;
                                        while (timer_num < 8) ;
                                        white.visible = false;
                                        broken.visible = false;
                                        if (life_int < 0)
                                        {
                                            life_int = 0;
                                        }
                                        life_str = life_int.ToString();
                                        lifeLabel.setString(life_str);
                                        timer_a = 0;
                                        net_broken2.visible = false;
                                        net_broken1.visible = false;
                                        isBroken = true;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else
                            {
                                missCount--;
                            }

                        }
                        // Plain-net gray and blue catches work like the big-net ones, with the
                        // same points, lives, speed-ups and 8 s holds, only with smaller boxes.
                        for (int m = 1; m < grayfish_num + 1; m++)
                        {
                            if (!isBroken)
                            {
                                CCSprite fish_f = (CCSprite)grayspriteManager.getChildByTag(m);
                                // Plain-net gray box: x from net.x - 40 to net.x + 20, and y
                                // within 40. The blue box below is the same.
                                if (net.position.x + 20 > fish_f.position.x && net.position.x - 40 < fish_f.position.x && net.position.y + 40 > fish_f.position.y && net.position.y - 40 < fish_f.position.y)
                                {
                                    if (isGrayV[m - 1])
                                    {
                                        int gms = 100;
                                        life_int++;
                                        combo_num++;
                                        white.visible = true;
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            gms = gms + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            gms = gms + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + gms;
                                        addgoldLabel.setString(gms.ToString());
                                        addgold();
                                        addgrayfishvel(m);
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        addnetLabel.setString("1");
                                        // The gray overlay is shown for the whole hold, as in the
                                        // big-net branch.
                                        gray_caught.visible = true;
                                        timer_num = 0;
                                        while (timer_num < 8) ;
                                        moveNetAfter = true;
                                        if (isNetEn)
                                        {
                                            isNetEn = false;
                                            net_enhanced.visible = false;
                                            net.visible = true;
                                            netEn_icon.visible = false;
                                        }
                                        white.visible = false;
                                        gray_caught.visible = false;
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else
                            {
                                missCount--;
                            }

                        }
                        for (int m = 1; m < bluefish_num + 1; m++)
                        {
                            if (!isBroken)
                            {
                                CCSprite fish_f = (CCSprite)bluespriteManager.getChildByTag(m);
                                if (net.position.x + 20 > fish_f.position.x && net.position.x - 40 < fish_f.position.x && net.position.y + 40 > fish_f.position.y && net.position.y - 40 < fish_f.position.y)
                                {
                                    if (isBlueV[m - 1])
                                    {
                                        int blms = 300;
                                        combo_num++;
                                        life_int++;
                                        white.visible = true;
                                        blue_caught.visible = true;
                                        if (combo_num > 1 && combo_num < 4)
                                        {
                                            combonumeLabel1.setString(combo_num.ToString());
                                            addcombo1();
                                            blms = blms + 50 * (combo_num - 1);
                                        }
                                        else if (combo_num > 3)
                                        {
                                            combonumeLabel2.setString(combo_num.ToString());
                                            addcombo2();
                                            blms = blms + 50 * (combo_num - 1);
                                        }
                                        score_int = score_int + blms;
                                        addgoldLabel.setString(blms.ToString());
                                        addnetLabel.setString("1");
                                        addgold();
                                        addbluefishvel(m);
                                        addNetEn();
                                        isNetEn = true;
                                        if (timer_b > 65)
                                        { addbadfishvel(); }
                                        timer_num = 0;
                                        while (timer_num < 8) ;
                                        moveNetAfter = true;
                                        netEn_icon.visible = true;
                                        white.visible = false;
                                        blue_caught.visible = false;
                                    }
                                    else
                                    {
                                        missCount--;
                                    }
                                }
                                else
                                {
                                    missCount--;
                                }
                            }
                            else { missCount--; }

                        }
                        // Plain-net turtle box: x from net.x - 60 to net.x + 40, and y within 60.
                        if (net.position.x + 40 > wugui.position.x && net.position.x - 60 < wugui.position.x && net.position.y + 60 > wugui.position.y && net.position.y - 60 < wugui.position.y)
                        {
                            if (isWuV)
                            {
                                // Same turtle handling as the big net, but with the plain-net box.
                                wugui_caught();
                            }
                            else
                            {
                                missCount--;
                            }
                        }
                        else
                        {
                            missCount--;
                        }
                        // Same empty-cast handling as the big net: 8 s overlay, combo reset,
                        // enhanced net used up, and a one-in-three giggle.
                        if (missCount == 0)
                        {
                            white.visible = true;
                            nothing_caught.visible = true;
                            timer_num = 0;
                            combo_num = 0;
                            while (timer_num < 8) ;
                            nothing_caught.visible = false;
                            // An empty plain cast also spends an enhanced net.
                            if (isNetEn)
                            {
                                isNetEn = false;
                                net_enhanced.visible = false;
                                net.visible = true;
                                netEn_icon.visible = false;

                            }
                            int smileRoll = random.Next(1, 4);
                            if (smileRoll == 3)
                            {
                                // Only one empty cast in three reaches this, and it adds a 2.5 s
                                // hold after the 8 s one.
                                smile.runAction(sm_ani);
                                if (!MainMenu.isMute)
                                { sharedEngine.playEffect("sounds/giggle"); }
                                timer_num = 0;
                                while (timer_num < 2.5f) ;
                            }
                            white.visible = false;
                        }
                        // Example: with 1 life, an empty cast drops it to 0, shows the empty
                        // overlay and maybe the giggle, and then ends the game here.
                        if (life_int < 1)
                        {
                            life_int = 0;
                            gameOver();
                            return;
                        }
                        score_str = score_int.ToString();
                        scoreLabel.setString(score_str);
                        if (life_int < 0)
                        {
                            life_int = 0;
                        }
                        life_str = life_int.ToString();
                        lifeLabel.setString(life_str);
                        // Starts the 20-reading cooldown and restarts net wear, whatever the cast
                        // caught.
                        ca_count = 20;
                        timer_a = 0;
                        net_broken2.visible = false;
                        net_broken1.visible = false;
                        net_flip.visible = false;
                        // Same rule as the big net: only a fish catch moves the net to a random
                        // spot.
                        if (moveNetAfter)
                        { replaceNet(); }
                        // An enhanced net from a blue catch, or a bang armed by the turtle, keeps
                        // the plain net hidden.
                        if (!isNetEn && !isBang)
                        {
                            net.visible = true;
                        }
                        else
                        {

                            net.visible = false;
                        }
                        holding = 0;
                        isBroken = false;
                    }
                }
                // Low-pass filter on the tilt. It keeps 10% of the previous velocity and takes 90%
                // of the new reading, scaled by 50. Example: from rest, X = 0.2 gives 0.9 * 0.2 *
                // 50 = 9 points this reading, and holding the same tilt gives 0.9 + 9 = 9.9 on the
                // next.
                float filterFactor = 0.1f;

                net_velx = net_velx * filterFactor + e.SensorReading.Acceleration.X * (1.0f - filterFactor) * 50;
                net_vely = net_vely * filterFactor + e.SensorReading.Acceleration.Y * (1.0f - filterFactor) * 50;

                // The filtered velocity is added once per reading, so steering speed follows the
                // sensor's reading rate and not the frame rate.
                net.position.x += net_velx;
                net.position.y += net_vely;


                // Keeps the net within x 50..430 and y 40..710, whatever the tilt or replaceNet
                // did.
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

                // The overlays follow the net on every reading. The bang hit tests read
                // bang.position, so this copy must stay.
                net_broken1.position = net.position;
                net_broken2.position = net.position;
                netEn_icon.position = net.position;
                bang.position = net.position;
                bang_hit.position = bang.position;
                // The big-net images also follow the net, so an armed big net sits where the next
                // throw will land.
                bignet.position = net.position;
                bignet_flip.position = bignet.position;
                // Saved for the flick test on the next reading.
                former_Y = e.SensorReading.Acceleration.Z;
                // The casting reading itself takes 20 down to 19, so 19 more readings pass before
                // ca_count is 0. Only a reading that starts at 0 can count toward a flick.
                ca_count--;
                if (ca_count < 0)
                { ca_count = 0; }
                // Only reached when this reading started unsuspended, so this releases the
                // suspension and the touch lock taken by any cast above.
                TouchPanel.EnabledGestures = GestureType.Tap;
                // Cleared last, after the tilt update, so a suspension set by a cast or break
                // lasts through its holds and ends with this reading.
                gameSuspended = false;
            }
        }


        /// <summary>
        /// Factory for scene code. It builds the layer and returns null if init fails.
        /// </summary>
        public static new CCLayer node()
        {
            Games pLayer = new Games();
            // init here is this class's override, which runs Main's init first.
            if (pLayer.init())
            {
                return pLayer;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Only resets state and schedules step. Sprites, sounds and the accelerometer are made by
        /// loadgame on the first tick, while the loading sprite is on screen.
        /// </summary>
        public override bool init()
        {

            if (!base.init())
            {
                return false;
            }
            holding = 0;
            // Until loadgame runs on the first tick and hides it, the loading sprite is this
            // layer's only visible content.
            loading = CCSprite.spriteWithFile("Images/loading");
            // Scales the loading image by 120/140 and 100/120, about 0.86 and 0.83.
            loading.scaleX =(float)120 / (float)140;
            loading.scaleY = (float)100/(float)120;
                loading.position = new CCPoint(240,400);
            this.addChild(loading);
            // Blue and gray fish start catchable. These values match the ones resetGame restores.
            isBlueV[0] = true;
            isBlueV[1] = true;
            isBlueV[2] = true;
            isGrayV[0] = true;
            isGrayV[1] = true;
            isGrayV[2] = true;
            isGrayV[3] = true;
            isGrayV[4] = true;
            // Bad fish start out inactive. step activates them once 30 s of play have passed.
            isBadV[0] = false;
            isBadV[1] = false;
            isBadV[2] = false;
            // All special nets start off, so the first casts use the plain net.
            isBang = false;
            isBigNet = false;
            isBroken = false;
            isWuV = true;
            isRedV = true;
            // false makes the first step call loadgame.
            isLoaded = false;
            timer_a = 0;
            timer_b = 0;
            combo_num = 0;
            gameSuspended = false;
            // step becomes the per-frame callback, and each call gets the frame time in seconds as
            // dt.
            this.schedule(step);
            return true;
        }
        /// <summary>
        /// timer_num is the wait clock used by the holds in the accelerometer handler. timer_a is
        /// the time since the net was last reset, and timer_b is the total play time since start or
        /// restart. step advances all three.
        /// </summary>
        volatile float timer_num;
        float timer_a;
        float timer_b;
        /// <summary>
        /// Catches in the current streak. It feeds the 50-per-catch combo bonus, and an empty cast,
        /// any break, init and resetGame clear it.
        /// </summary>
        int combo_num;
        /// <summary>
        /// Builds every sprite, label, menu, animation and the accelerometer. Runs once, from the
        /// first step.
        /// </summary>
        private void loadgame()
        {
            // The rating prompt offers ok and no. It is built here, but stays hidden until step
            // shows it.
            CCMenuItem sound_musicItem = CCMenuItemImage.itemFromNormalImage("Images\\ok", "Images\\ok_hover", this, okCallback);
            CCMenuItem noItem = CCMenuItemImage.itemFromNormalImage("Images\\No", "Images\\No_hover", this, noCallback);
            CCMenuItem iknowItem = CCMenuItemImage.itemFromNormalImage("Images\\iknow", "Images\\iknow_hover", this, ikonwCallback);
            ratemenu = CCMenu.menuWithItems(sound_musicItem, noItem);
            iknow = CCMenu.menuWithItems(iknowItem);
            ratemenu.alignItemsHorizontallyWithPadding(100);
            ratemenu.position = new CCPoint(240, 435);
            rateball = CCSprite.spriteWithFile("Images/rate_ball");
            rateball.position = new CCPoint(240, 610);
            // Preloads the throw and giggle effects used by the casts.
            sharedEngine.preloadEffect("sounds/WaterOut");
            sharedEngine.preloadEffect("sounds/giggle");
            // Each batch node is built from the same image as its fish sprites, with room for 10
            // children.
            redspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sredfish", 10);
            bluespriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sbluefish", 10);
            grayspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sgrayfish", 10);
            badspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/badfish", 10);
            tip1spriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/stips1", 10);
            tip2spriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/stips2", 10);
            // All labels use bitmap fonts. The two combo labels use separate fonts.
            scoreLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            lifeLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            addgoldLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            addnetLabel = CCLabelBMFont.labelWithString("0", "fonts/bitmapFont");
            combonumeLabel1 = CCLabelBMFont.labelWithString("0", "fonts/futura-48");
            combonumeLabel2 = CCLabelBMFont.labelWithString("0", "fonts/futura-482");
            combo1 = CCSprite.spriteWithFile("Images/combo1");
            combo2 = CCSprite.spriteWithFile("Images/combo2");
            caT = CCSprite.spriteWithFile("Images/caught");
            grayback = CCSprite.spriteWithFile("Images/grayback");
            smT = CCSprite.spriteWithFile("Images/smile");
            white = CCSprite.spriteWithFile("Images/white");
            // caught and smile start as blank sprites. ca_ani and sm_ani put their frames in place
            // when they are run.
            caught = CCSprite.spriteWithFile("Images/blank");
            smile = CCSprite.spriteWithFile("Images/blank");
            netm = CCSprite.spriteWithFile("Images/netmove");
            netf = CCSprite.spriteWithFile("Images/netf");
            // The rect only sets each fish's first frame. Its running animation then replaces it.
            fish1 = CCSprite.spriteWithFile("Images/sredfish", new CCRect(0, 0, 108, 144));
            fish2 = CCSprite.spriteWithFile("Images/sbluefish", new CCRect(0, 0, 54, 72));
            fish3 = CCSprite.spriteWithFile("Images/sbluefish", new CCRect(0, 0, 54, 72));
            fish4 = CCSprite.spriteWithFile("Images/sbluefish", new CCRect(0, 0, 54, 72));
            fish5 = CCSprite.spriteWithFile("Images/sgrayfish", new CCRect(0, 0, 54, 72));
            fish6 = CCSprite.spriteWithFile("Images/sgrayfish", new CCRect(0, 0, 54, 72));
            fish7 = CCSprite.spriteWithFile("Images/sgrayfish", new CCRect(0, 0, 54, 72));
            fish8 = CCSprite.spriteWithFile("Images/sgrayfish", new CCRect(0, 0, 54, 72));
            fish9 = CCSprite.spriteWithFile("Images/sgrayfish", new CCRect(0, 0, 54, 72));
            fish10 = CCSprite.spriteWithFile("Images/badfish", new CCRect(0, 0, 96, 120));
            fish11 = CCSprite.spriteWithFile("Images/badfish", new CCRect(0, 0, 96, 120));
            fish12 = CCSprite.spriteWithFile("Images/badfish", new CCRect(0, 0, 96, 120));
            tip1 = CCSprite.spriteWithFile("Images/stips1", new CCRect(0, 0, 96, 120));
            tip2 = CCSprite.spriteWithFile("Images/stips2", new CCRect(0, 0, 96, 120));
            // The plain net. Every overlay image that follows the net is moved onto net.position
            // on each reading.
            net = CCSprite.spriteWithFile("Images/net_normal");
            net_broken1 = CCSprite.spriteWithFile("Images/net_broken1", new CCRect(0, 0, 120, 107));
            net_broken2 = CCSprite.spriteWithFile("Images/net_broken2", new CCRect(0, 0, 120, 107));
            net_flip = CCSprite.spriteWithFile("Images/net_normal2");
            golds = CCSprite.spriteWithFile("Images/golds", new CCRect(0, 0, 28, 35));
            net_icon = CCSprite.spriteWithFile("Images/net_icon", new CCRect(0, 0, 34, 30));
            net_add = CCSprite.spriteWithFile("Images/net_icon", new CCRect(0, 0, 34, 30));
            net_enhanced = CCSprite.spriteWithFile("Images/net_enhanced", new CCRect(0, 0, 159, 130));
            boss = CCSprite.spriteWithFile("Images/boss");
            blue_caught = CCSprite.spriteWithFile("Images/bluecaught");
            gray_caught = CCSprite.spriteWithFile("Images/graycaught");
            nothing_caught = CCSprite.spriteWithFile("Images/nothingcaught");
            broken = CCSprite.spriteWithFile("Images/broken");
            gold = CCSprite.spriteWithFile("Images/gold");
            pause_icon = CCSprite.spriteWithFile("Images/pause");
            pausemenu = CCSprite.spriteWithFile("Images/pausemenu");
            start_icon = CCSprite.spriteWithFile("Images/start");
            restart_icon = CCSprite.spriteWithFile("Images/restart");
            // The turtle starts on its first frame image. Its animation then alternates two
            // frames.
            wugui = CCSprite.spriteWithFile("Images/wugui1");
            backtomenu = CCSprite.spriteWithFile("Images/backtomenu");
            // Same image as net_enhanced, but scaled 0.99 and kept on the net. net_enhanced is the
            // small pop-up, scaled 0.3.
            netEn_icon = CCSprite.spriteWithFile("Images/net_enhanced", new CCRect(0, 0, 159, 130));
            bang = CCSprite.spriteWithFile("Images/bang");
            bang_hit = CCSprite.spriteWithFile("Images/bang_hit");
            bignet = CCSprite.spriteWithFile("Images/bignet");
            bignet_flip = CCSprite.spriteWithFile("Images/bignet_flip");
            loading.visible = false;
            // Play is by tilting, so idle detection is turned off to keep the screen from locking
            // during a round.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            // Only taps are enabled. step reads them each frame for the pause controls.
            TouchPanel.EnabledGestures = GestureType.Tap;
            timer_num = 0;
            // Every overlay, pop-up and the bad fish start hidden.
            white.visible = false;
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
            // Bad fish stay hidden until step's first wave at 30 s.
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
            // Steering and casting only start once this sensor is running. Each reading calls
            // accelerometer_ReadingChanged.
            accelerometer = new Microsoft.Devices.Sensors.Accelerometer();
            // The handler is attached before Start, so readings reach it from the first one on.
            accelerometer.CurrentValueChanged += new EventHandler<Microsoft.Devices.Sensors.SensorReadingEventArgs<Microsoft.Devices.Sensors.AccelerometerReading>>(accelerometer_ReadingChanged);
            accelerometer.Start();
            former_Y = accelerometer.CurrentValue.Acceleration.Y;
            // Starting motion for each fish. fish_velx and fish_vely are base speeds in points per
            // second, vel_scalex and vel_scaley are the starting sine phases, and pe sets the sine
            // period. Different phases keep fish of the same kind from moving in step.
            fish1_vel.fish_velx = 200;
            fish1_vel.fish_vely = 300;
            fish1_vel.vel_scalex = 5;
            fish1_vel.vel_scaley = 11;
            fish1_vel.pe = 3;
            fish1_vel.min_velx = 160;
            fish1_vel.min_vely = 240;
            // Blue fish share base speeds of 150/200 and a period factor of 7, each starting at
            // its own phase.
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
            // Gray fish share base speeds of 120/160 and a period factor of 9.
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
            // Bad fish start slowest, at 70/90. Each addbadfishvel call adds 30/35 to all three.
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
            // fish13_vel drives the turtle through wugui_swim and gets no speed-ups.
            fish13_vel.fish_velx = 160;
            fish13_vel.fish_vely = 200;
            fish13_vel.vel_scalex = 1;
            fish13_vel.vel_scaley = 221;
            fish13_vel.pe = 12;
            fish13_vel.min_velx = 20;
            fish13_vel.min_vely = 40;
            // Children added without a z value share z 0 and are drawn in the order they were
            // added, so later ones appear on top.
            this.addChild(net);
            this.addChild(net_broken1);
            this.addChild(net_broken2);
            this.addChild(netEn_icon);
            this.addChild(net_flip);
            this.addChild(bignet);
            this.addChild(bignet_flip);
            // The fish batch nodes are added after the net images, so the fish are drawn over the
            // net.
            this.addChild(grayspriteManager);
            this.addChild(bluespriteManager);
            this.addChild(redspriteManager);
            this.addChild(badspriteManager);
            this.addChild(wugui);
            this.addChild(scoreLabel);
            this.addChild(golds);
            this.addChild(net_icon);
            this.addChild(boss);
            this.addChild(lifeLabel);
            // The caught and smile animations sit at z 3, above the catch overlays at 1 and 2 and
            // the white backdrop at 0.
            this.addChild(caught, 3);
            this.addChild(smile, 3);
            this.addChild(blue_caught, 2);
            this.addChild(gray_caught, 1);
            this.addChild(nothing_caught, 1);
            this.addChild(broken, 1);
            // white is added at z 0 after the fish, so it draws over them, but below the catch
            // overlays at z 1 to 3.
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
            // The pause menu and its icons are added after white, so they stay on top of it while
            // paused.
            this.addChild(pausemenu);
            this.addChild(pause_icon);
            this.addChild(start_icon);
            this.addChild(restart_icon);
            this.addChild(backtomenu);
            // The rating and tips parts come last, so their overlays draw over the whole play
            // field.
            this.addChild(rateball);
            this.addChild(ratemenu);
            this.addChild(grayback);
            this.addChild(tip1);
            this.addChild(tip2);
            this.addChild(netm);
            this.addChild(netf);
            this.addChild(iknow);
            // Tags start at 1 and must match the hit loops, which read getChildByTag(m) and the
            // flag at index m - 1.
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
            // Next's upper bound is exclusive, so the red fish starts at x 0..479 and y 0..799.
            // fish_swim clamps it into range on the first moving frame.
            int pos_x = random.Next(0, 480);
            int pos_y = random.Next(0, 800);
            int pos_tag = 0;
            score_int = 0;
            // A round starts with 5 lives and no score. resetGame restores the same values.
            life_int = 5;
            score_str = "0";
            fish1.position = new CCPoint(pos_x, pos_y);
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
            fish12.position = new CCPoint(80, 400);
            // The turtle starts off screen. wugui_swim lets it roam outside the screen, so it
            // appears only from time to time.
            wugui.position = new CCPoint(700, 1100);
            // The net starts at the centre of the screen.
            net.position = new CCPoint(240, 400);
            scoreLabel.position = new CCPoint(430, 780);
            addgoldLabel.position = new CCPoint(440, 580);
            combo1.position = new CCPoint(240, 580);
            combo2.position = new CCPoint(240, 580);
            combonumeLabel1.position = new CCPoint(340, 580);
            combonumeLabel2.position = new CCPoint(340, 580);
            // Top bar: the golds icon and score on the right, the net icon and lives on the left,
            // and the boss image in the middle.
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
            boss.position = new CCPoint(240, 770);
            // The caught, break, empty and smile overlays are centred on the screen.
            caught.position = new CCPoint(240, 400);
            white.position = new CCPoint(240, 400);
            blue_caught.position = new CCPoint(240, 400);
            gray_caught.position = new CCPoint(240, 400);
            nothing_caught.position = new CCPoint(240, 400);
            broken.position = new CCPoint(240, 400);

            // The pause menu waits below the screen at y -140. menuforward slides it up to y 40,
            // and menubackward slides it back down.
            pausemenu.position = new CCPoint(240, -140);
            pause_icon.position = new CCPoint(80, 100);
            start_icon.position = new CCPoint(80, 100);
            restart_icon.position = new CCPoint(240, 100);
            backtomenu.position = new CCPoint(400, 100);
            smile.position = new CCPoint(240, 400);
            tip1.position = new CCPoint(140, 540);
            tip2.position = new CCPoint(140, 220);
            netm.position = new CCPoint(340, 540);
            netf.position = new CCPoint(340, 220);
            // The iknow button sits at the bottom right while the tips overlay is up.
            iknow.position = new CCPoint(380, 90);
            grayback.position = new CCPoint(230, 370);
            bignet.position = new CCPoint(230, 370);
            bignet_flip.position = new CCPoint(230, 370);
            grayback.scaleX = 1.6f;
            grayback.scaleY = 1.2f;
            // Red frames are 81 x 108 but start 162 apart. Blue and gray frames are 54 x 72 and
            // start 108 apart.
            CCSpriteFrame frame1 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame2 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame3 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame4 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame5 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame6 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame7 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame8 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame9 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            pos_tag = pos_tag + 162;
            CCSpriteFrame frame10 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(pos_tag, 0, 81, 108));
            // pos_tag goes back to 0 before each new strip.
            pos_tag = 0;
            CCSpriteFrame framew1 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew2 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew3 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew4 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew5 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew6 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew7 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew8 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew9 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framew10 = CCSpriteFrame.frameWithTexture(bluespriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = 0;
            CCSpriteFrame framej1 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej2 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej3 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej4 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej5 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej6 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej7 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej8 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej9 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = pos_tag + 108;
            CCSpriteFrame framej10 = CCSpriteFrame.frameWithTexture(grayspriteManager.Texture, new CCRect(pos_tag, 0, 54, 72));
            pos_tag = 0;
            // Tips strips: the first holds ten 160-wide frames and the second holds two that are
            // 261 high.
            CCSpriteFrame frame_tip1 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip2 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip3 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip4 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip5 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip6 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip7 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip8 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip9 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip10 = CCSpriteFrame.frameWithTexture(tip1spriteManager.Texture, new CCRect(pos_tag, 0, 160, 249));
            pos_tag = 0;
            CCSpriteFrame frame_tip21 = CCSpriteFrame.frameWithTexture(tip2spriteManager.Texture, new CCRect(pos_tag, 0, 160, 261));
            pos_tag = pos_tag + 160;
            CCSpriteFrame frame_tip22 = CCSpriteFrame.frameWithTexture(tip2spriteManager.Texture, new CCRect(pos_tag, 0, 160, 261));
            pos_tag = 0;
            // Bad-fish frames are 96 x 120 and lie side by side in their strip.
            CCSpriteFrame frame_b1 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(pos_tag, 0, 96, 120));
            pos_tag = pos_tag + 96;
            CCSpriteFrame frame_b2 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(pos_tag, 0, 96, 120));
            pos_tag = pos_tag + 96;
            CCSpriteFrame frame_b3 = CCSpriteFrame.frameWithTexture(badspriteManager.Texture, new CCRect(pos_tag, 0, 96, 120));
            // The turtle's two frames come from separate images, so a sprite is made for each one
            // only to get its texture.
            CCSprite wugui1 = CCSprite.spriteWithFile("images/wugui1");
            CCSprite wugui2 = CCSprite.spriteWithFile("images/wugui2");
            CCSpriteFrame frame_wg1 = CCSpriteFrame.frameWithTexture(wugui1.Texture, new CCRect(0, 0, 104, 140));
            CCSpriteFrame frame_wg2 = CCSpriteFrame.frameWithTexture(wugui2.Texture, new CCRect(0, 0, 97, 132));
            // The caught and smile frames are the left and right 350-wide halves of their images.
            CCSpriteFrame ca1 = CCSpriteFrame.frameWithTexture(caT.Texture, new CCRect(0, 0, 350, 260));
            CCSpriteFrame ca2 = CCSpriteFrame.frameWithTexture(caT.Texture, new CCRect(350, 0, 350, 260));
            CCSpriteFrame sm1 = CCSpriteFrame.frameWithTexture(smT.Texture, new CCRect(0, 0, 350, 319));
            CCSpriteFrame sm2 = CCSpriteFrame.frameWithTexture(smT.Texture, new CCRect(350, 0, 350, 319));
            CCAnimation redfish = CCAnimation.animation();
            CCAnimation bluefish = CCAnimation.animation();
            CCAnimation grayfish = CCAnimation.animation();
            CCAnimation badfish = CCAnimation.animation();
            CCAnimation cat = CCAnimation.animation();
            CCAnimation smt = CCAnimation.animation();
            CCAnimation tips1 = CCAnimation.animation();
            CCAnimation tips2 = CCAnimation.animation();
            CCAnimation faces = CCAnimation.animation();
            // The labels start at score 0 and 5 lives, matching score_int and life_int above.
            scoreLabel.setString("0");
            lifeLabel.setString("5");
            addgoldLabel.setString("0");
            redfish.addFrame(frame1);
            redfish.addFrame(frame2);
            redfish.addFrame(frame3);
            redfish.addFrame(frame4);
            redfish.addFrame(frame5);
            redfish.addFrame(frame6);
            redfish.addFrame(frame7);
            redfish.addFrame(frame8);
            redfish.addFrame(frame9);
            redfish.addFrame(frame10);
            // Example: 10 frames at 0.1 s make a 1 s swim cycle, which repeats forever below.
            redfish.setDelay(0.1f);
            bluefish.addFrame(framew1);
            bluefish.addFrame(framew2);
            bluefish.addFrame(framew3);
            bluefish.addFrame(framew4);
            bluefish.addFrame(framew5);
            bluefish.addFrame(framew6);
            bluefish.addFrame(framew7);
            bluefish.addFrame(framew8);
            bluefish.addFrame(framew9);
            bluefish.addFrame(framew10);
            bluefish.setDelay(0.1f);
            grayfish.addFrame(framej1);
            grayfish.addFrame(framej2);
            grayfish.addFrame(framej3);
            grayfish.addFrame(framej4);
            grayfish.addFrame(framej5);
            grayfish.addFrame(framej6);
            grayfish.addFrame(framej7);
            grayfish.addFrame(framej8);
            grayfish.addFrame(framej9);
            grayfish.addFrame(framej10);
            grayfish.setDelay(0.1f);
            badfish.addFrame(frame_b1);
            badfish.addFrame(frame_b1);
            badfish.addFrame(frame_b1);
            // Bad fish use a slower frame delay of 0.3 s.
            badfish.setDelay(0.3f);
            cat.addFrame(ca1);
            cat.addFrame(ca2);
            cat.addFrame(ca1);
            cat.addFrame(ca2);
            cat.addFrame(ca1);
            cat.addFrame(ca2);
            cat.addFrame(ca1);
            cat.addFrame(ca2);
            cat.addFrame(ca1);
            cat.addFrame(ca2);
            // 10 frames at 0.2 s make 2 s. ca_ani.duration below stretches that to 2.5 s.
            cat.setDelay(0.2f);
            smt.addFrame(sm1);
            smt.addFrame(sm2);
            smt.addFrame(sm1);
            smt.addFrame(sm2);
            smt.addFrame(sm1);
            smt.addFrame(sm2);
            smt.addFrame(sm1);
            smt.addFrame(sm2);
            smt.addFrame(sm1);
            smt.addFrame(sm2);
            smt.setDelay(0.2f);
            tips1.addFrame(frame_tip1);
            tips1.addFrame(frame_tip2);
            tips1.addFrame(frame_tip3);
            tips1.addFrame(frame_tip4);
            tips1.addFrame(frame_tip5);
            tips1.addFrame(frame_tip6);
            tips1.addFrame(frame_tip7);
            tips1.addFrame(frame_tip8);
            tips1.addFrame(frame_tip9);
            tips1.addFrame(frame_tip10);
            // Ten tip frames at 0.3 s give a 3 s loop.
            tips1.setDelay(0.3f);
            tips2.addFrame(frame_tip21);
            tips2.addFrame(frame_tip22);
            tips2.setDelay(0.2f);
            faces.addFrame(frame_wg1);
            faces.addFrame(frame_wg2);
            faces.setDelay(0.3f);
            CCAnimate animate1 = CCAnimate.actionWithAnimation(redfish);
            CCAnimate animate2 = CCAnimate.actionWithAnimation(bluefish);
            CCAnimate animate3 = CCAnimate.actionWithAnimation(grayfish);
            CCAnimate animate4 = CCAnimate.actionWithAnimation(badfish);
            CCAnimate animate5 = CCAnimate.actionWithAnimation(tips1);
            CCAnimate animate6 = CCAnimate.actionWithAnimation(tips2);
            CCAnimate animate7 = CCAnimate.actionWithAnimation(faces);
            ca_ani = CCAnimate.actionWithAnimation(cat);
            // Both animations are stretched to 2.5 s. The holds after runAction in the
            // accelerometer handler, 2.8 s and 2.5 s, are sized to match.
            ca_ani.duration = 2.5f;
            sm_ani = CCAnimate.actionWithAnimation(smt);
            sm_ani.duration = 2.5f;

            // CCRepeatForever keeps the swim and tips animations looping for the whole round.
            CCRepeatForever fish1_ani = CCRepeatForever.actionWithAction(animate1);
            CCRepeatForever fish2_ani = CCRepeatForever.actionWithAction(animate2);
            CCRepeatForever fish3_ani = CCRepeatForever.actionWithAction(animate3);
            CCRepeatForever fish4_ani = CCRepeatForever.actionWithAction(animate4);
            CCRepeatForever tip1_ani = CCRepeatForever.actionWithAction(animate5);
            CCRepeatForever tip2_ani = CCRepeatForever.actionWithAction(animate6);
            rca_ani = CCRepeatForever.actionWithAction(ca_ani);
            CCRepeatForever wugui_ani = CCRepeatForever.actionWithAction(animate7);
            rca_ani.duration = 3;
            fish1.runAction(fish1_ani);
            tip1.runAction(tip1_ani);
            tip2.runAction(tip2_ani);

            // Blue fish are drawn 20% larger and bad fish 20% smaller. The hit boxes use positions
            // only, so scale does not change them.
            fish2.scale = 1.2f;
            fish3.scale = 1.2f;
            fish4.scale = 1.2f;
            gold.scale = 0.3f;
            start_icon.scale = 0.8f;
            restart_icon.scale = 0.8f;
            backtomenu.scale = 0.8f;
            pause_icon.scale = (float)0.6;
            net_enhanced.scale = (float)0.3;
            netEn_icon.scale = (float)0.99;
            fish10.scale = 0.8f;
            fish11.scale = 0.8f;
            fish12.scale = 0.8f;
            fish2.runAction(fish2_ani);
            // Each sprite needs its own action instance, so the repeating animation is copied for
            // the second and later fish.
            fish3.runAction(fish2_ani.copy());
            fish4.runAction(fish2_ani.copy());
            fish5.runAction(fish3_ani);
            fish6.runAction(fish3_ani.copy());
            fish7.runAction(fish3_ani.copy());
            fish8.runAction(fish3_ani.copy());
            fish9.runAction(fish3_ani.copy());
            fish10.runAction(fish4_ani);
            fish11.runAction(fish4_ani.copy());
            fish12.runAction(fish4_ani.copy());
            // The turtle switches between its two frames every 0.3 s.
            wugui.runAction(wugui_ani);

            gameSuspended = false;
        }
        /// <summary>
        /// Per-frame tick. It handles the back key, first-tick loading, the timers, the tips and
        /// rating overlays, the bad-fish waves, late thinning of the shoal, taps, and fish movement
        /// while play is not suspended.
        /// </summary>
        void step(float dt)
        {
            // The first back press pauses and opens the pause menu. A back press while already
            // suspended, for any reason, pushes the main menu scene.
            if (MainMenu.isback)
            {
                if (!gameSuspended)
                {
                    gameSuspended = true;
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
                    // The handler is detached before leaving, so no more readings reach this layer
                    // once the menu scene is pushed.
                    accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
                    accelerometer.Stop();
                    CCScene pScene = CCScene.node();
                    pScene.addChild(MainMenu.node());
                    // pushScene keeps this scene beneath the menu on the director's stack.
                    CCDirector.sharedDirector().pushScene(pScene);

                }
            }
            // loadgame creates every sprite that the rest of step uses, so it must run before the
            // code below.
            if(!isLoaded){
                loadgame();
                isLoaded=true;
                loading.visible = false;
                gameSuspended = false;
            }
            // timer_num advances even while play is suspended or paused, and that is what lets the
            // holds in the accelerometer handler end.
            timer_num = timer_num + dt;
            // The net's age stands still while the round is paused.
            if (!pauseTouched)
                timer_a = timer_a + dt;
            // timer_b keeps counting during pause and the overlays, so the wave and thinning
            // windows follow all time spent in the scene.
            timer_b = timer_b + dt;
            object status;
            int to = 0;
            // Each setting must be a boxed int, and a stored value of any other type makes the
            // cast throw. A missing key counts as 0.
            if (settings.TryGetValue("tip", out status))
            {
                to = (int)status;
            }
            // While "tip" is 1, the tips overlay is shown and play is held on every tick. timer_a
            // stays pinned at 0 so the net cannot wear out behind the overlay. ikonwCallback
            // writes 0 to end this.
            if (to == 1)
            {
                gameSuspended = true;
                grayback.visible = true;
                tip1.visible = true;
                tip2.visible = true;
                netm.visible = true;
                netf.visible = true;
                iknow.visible = true;
                timer_a = 0;
            }
            object statusA;
            int toA = 0;
            if (settings.TryGetValue("rateapp", out statusA))
            {
                toA = (int)statusA;
            }
            // The rating prompt needs "rateapp" set to 1, a score above 2000, and isRated false.
            // isRated is static, so either answer hides the prompt for the rest of the process.
            // Only the ok answer writes 0 to settings.
            if (toA == 1 && !isRated && score_int > 2000)
            {
                // While the prompt shows, play is held on every tick. okCallback or noCallback
                // sets isRated, which stops this.
                gameSuspended = true;
                white.visible = true;
                rateball.visible = true;
                ratemenu.visible = true;
            }
            // Bad-fish waves activate whenever step runs with timer_b between 30 and 35 s or
            // between 140 and 142 s. The flags are set again on every tick, so a bad fish caught
            // inside a window comes straight back.
            if (timer_b > 30 && timer_b < 35)
            {
                // Example: at timer_b 32 s all three bad fish are visible and active, so a bad
                // fish the bang takes at 33 s is active again on the next tick.
                fish10.visible = true;
                fish11.visible = true;
                fish12.visible = true;
                isBadV[0] = true;
                isBadV[1] = true;
                isBadV[2] = true;
            }
            // The second wave also brings back any bad fish taken since the first one.
            if (timer_b > 140 && timer_b < 142)
            {
                fish10.visible = true;
                fish11.visible = true;
                fish12.visible = true;
                isBadV[0] = true;
                isBadV[1] = true;
                isBadV[2] = true;
            }

            // Between 200 and 321 s of play the shoal thins out. For gray fish the first hidden
            // tag is 6 - floor((t - 200) / 60), so tag 5 hides from 260 s and tags 4 and 5 from
            // 320 s. For blue fish it is 4 - floor((t - 200) / 120), so tag 3 hides from 320 s.
            // Only visibility changes here.
            if (timer_b < 321 && timer_b > 200)
            {
                // Example: at t = 270 s, (270 - 200) / 60 = 1.17 truncates to 1, so z starts at 5
                // and only gray tag 5 is hidden.
                for (int z = 6 - (int)((timer_b - 200) / 60); z < 6; z++)
                {

                    grayspriteManager.getChildByTag(z).visible = false;
                }
                // At t = 270 s, 70 / 120 truncates to 0, so z starts at 4 and no blue fish is
                // hidden yet.
                for (int z = 4 - (int)((timer_b - 200) / 120); z < 4; z++)
                {
                    bluespriteManager.getChildByTag(z).visible = false;
                }
            }
            // Keeps timer_num below 30 s. The holds in the accelerometer handler depend on this
            // bound.
            if (timer_num > 30)
            {
                timer_num = 0;

            }
            // Every pending gesture is read each frame, and only taps are acted on.
            while (TouchPanel.IsGestureAvailable)
            {


                GestureSample gesture = TouchPanel.ReadGesture();

                switch (gesture.GestureType)
                {
                    case GestureType.Tap:
                        if (pauseTouched)
                        {
                            // Touch Y runs down from the top, while sprite Y runs up from the
                            // bottom of the 800-high screen, hence 800 - Y. A tap counts when it
                            // is within 75 points of an icon on both axes. While paused,
                            // start_icon sits where pause_icon is, so this same test resumes play.
                            if (System.Math.Abs(gesture.Position.X - pause_icon.position.x) < 75 && System.Math.Abs(800 - gesture.Position.Y - pause_icon.position.y) < 75)
                            {
                                // Resume: the menu slides back down, and both the suspension and
                                // the paused state clear.
                                white.visible = false;
                                pausemenu.runAction(menubackward);
                                pause_icon.visible = true;
                                start_icon.visible = false;
                                restart_icon.visible = false;
                                backtomenu.visible = false;
                                gameSuspended = false;
                                pauseTouched = false;
                            }
                            else if (System.Math.Abs(gesture.Position.X - restart_icon.position.x) < 75 && System.Math.Abs(800 - gesture.Position.Y - restart_icon.position.y) < 75)
                            {
                                // Restart keeps this layer and its accelerometer, and resetGame
                                // resets the round in place.
                                resetGame();
                            }
                            else if (System.Math.Abs(gesture.Position.X - backtomenu.position.x) < 75 && System.Math.Abs(800 - gesture.Position.Y - backtomenu.position.y) < 75)
                            {
                                accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
                                accelerometer.Stop();
                                CCScene pScene = CCScene.node();
                                pScene.addChild(MainMenu.node());
                                CCDirector.sharedDirector().pushScene(pScene);
                            }
                        }
                        else
                        {
                            // While not paused, only the pause icon reacts to a tap, and it opens
                            // the same pause menu as the back key.
                            if (System.Math.Abs(gesture.Position.X - pause_icon.position.x) < 75 && System.Math.Abs(800 - gesture.Position.Y - pause_icon.position.y) < 75)
                            {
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
                        break;

                }
            }
            // Fish only move while play is not suspended, so every overlay and every cast hold
            // freezes them in place.
            if (!gameSuspended)
            {
                net.rotation = 0;
                // Each fish owns its own fish_vel field, passed by ref so its phase and bounced
                // speeds carry over between frames.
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
        /// Moves one fish by one frame and bounces it off the play area. The phase counters advance
        /// by 2 per frame, not per second, so the wobble rate follows the frame rate. dx and dy are
        /// sines of the phases, pushed out to a size of at least 0.7 with their sign kept. A fish
        /// therefore never drops below 70% of its base speed on either axis, and a sine of exactly
        /// 0 becomes +0.7.
        /// </summary>
        void fish_swim(CCSprite fish, float dt, ref fish_vel fish_vel)
        {
            fish_vel.vel_scalex = fish_vel.vel_scalex + 2;
            fish_vel.vel_scaley = fish_vel.vel_scaley + 2;

            // Example: pe = 9 gives a divisor of 1080, so a phase of 540 gives about sin(1.57),
            // which is 1.
            double dx = System.Math.Sin(((double)fish_vel.vel_scalex) * 3.14 / (120 * fish_vel.pe));
            // Example: dx = 0.3 becomes 0.7, and dx = -0.5 becomes -0.7. Values whose size is 0.7
            // or more pass through unchanged.
            if (System.Math.Abs(dx) < 0.7 && System.Math.Abs(dx) > 0)
                dx = 0.7 * dx / System.Math.Abs(dx);
            else if (dx == 0)
                dx = 0.7;
            // dy gets the same floor of 0.7 in size.
            double dy = System.Math.Sin(((double)fish_vel.vel_scaley) * 3.14 / (120 * fish_vel.pe));
            if (System.Math.Abs(dy) < 0.7 && System.Math.Abs(dy) > 0)
                dy = 0.7 * dy / System.Math.Abs(dy);
            else if (dy == 0)
                dy = 0.7;
            // Example: a phase that starts at 1 reaches 1003 after 501 frames and wraps back to 1.
            if (fish_vel.vel_scalex > 1001)
            {
                fish_vel.vel_scalex = 1;
            }
            if (fish_vel.vel_scaley > 1501)
            {
                fish_vel.vel_scaley = 1;
            }
            // Turns the sprite to face its direction of travel: atan2 of x over y, converted to
            // degrees clockwise from straight up.
            double dr = System.Math.Atan2((double)fish_vel.fish_velx * dx, (double)fish_vel.fish_vely * dy) * 180.0 / 3.14;
            fish.rotation = (float)dr;
            // Example: fish1 at 200 points per second, with dt 1/30 and dx 0.7, moves about 4.7
            // points in x.
            fish.position.y += fish_vel.fish_vely * dt * (float)dy;
            fish.position.x += fish_vel.fish_velx * dt * (float)dx;

            // Fish stay within x 27..453 and y 70..720. Reaching an edge clamps the position and
            // reverses that axis's base speed.
            int width_right = 480 - 27;
            int width_left = 27;
            int height_up = 800 - 80;
            int height_down = 70;
            // Example: x = 460 clamps to 453, and fish_velx 150 becomes -150.
            if (fish.position.x > width_right)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = width_right;
            }
            else if (fish.position.x < width_left)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = width_left;
            }
            if (fish.position.y > height_up)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = height_up;
            }
            else if (fish.position.y < height_down)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = height_down;
            }



        }
        /// <summary>
        /// Same motion as fish_swim, but with bounds that reach far outside the 480 x 800 screen.
        /// </summary>
        void wugui_swim(CCSprite fish, float dt, ref fish_vel fish_vel)
        {
            // Phase, sine floor and rotation work exactly as in fish_swim.
            fish_vel.vel_scalex = fish_vel.vel_scalex + 2;
            fish_vel.vel_scaley = fish_vel.vel_scaley + 2;
            double dx = System.Math.Sin(((double)fish_vel.vel_scalex) * 3.14 / (120 * fish_vel.pe));
            if (System.Math.Abs(dx) < 0.7 && System.Math.Abs(dx) > 0)
                dx = 0.7 * dx / System.Math.Abs(dx);
            else if (dx == 0)
                dx = 0.7;
            double dy = System.Math.Sin(((double)fish_vel.vel_scaley) * 3.14 / (120 * fish_vel.pe));
            if (System.Math.Abs(dy) < 0.7 && System.Math.Abs(dy) > 0)
                dy = 0.7 * dy / System.Math.Abs(dy);
            else if (dy == 0)
                dy = 0.7;
            if (fish_vel.vel_scalex > 1001)
            {
                fish_vel.vel_scalex = 1;
            }
            if (fish_vel.vel_scaley > 1501)
            {
                fish_vel.vel_scaley = 1;
            }
            double dr = System.Math.Atan2((double)fish_vel.fish_velx * dx, (double)fish_vel.fish_vely * dy) * 180.0 / 3.14;
            fish.rotation = (float)dr;
            fish.position.y += fish_vel.fish_vely * dt * (float)dy;
            fish.position.x += fish_vel.fish_velx * dt * (float)dx;

            // Turtle bounds: x -400..873 and y -200..1000.
            int width_right = 480 + 393;
            int width_left = -400;
            int height_up = 1000;
            int height_down = -200;
            // Example: a turtle sent to (700, 1100) by wugui_caught is clamped to y 1000 on the
            // next moving frame, and its y speed flips.
            if (fish.position.x > width_right)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = width_right;
            }
            else if (fish.position.x < width_left)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = width_left;
            }
            if (fish.position.y > height_up)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = height_up;
            }
            else if (fish.position.y < height_down)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = height_down;
            }



        }
        /// <summary>
        /// Restarts the score pop-up at (380, 580) and slides it to the top bar. The move actions
        /// are shared fields, so every pop-up must reset its start position before running them
        /// again.
        /// </summary>
        private void addgold()
        {
            gold.position = new CCPoint(380, 580);
            addgoldLabel.position = new CCPoint(440, 580);
            gold.visible = true;
            addgoldLabel.visible = true;
            // Both pop-ups take 2 s to rise to the score at the top.
            gold.runAction(goldMove);
            addgoldLabel.runAction(labelMove);
        }
        /// <summary>
        /// Same as addgold, but it keeps the current position. wugui_caught places the pop-up on
        /// the turtle before calling it.
        /// </summary>
        private void addgold2()
        {
            // Unlike addgold, nothing is repositioned here, so the caller must place gold and
            // addgoldLabel first.
            gold.visible = true;
            addgoldLabel.visible = true;
            gold.runAction(goldMove);
            addgoldLabel.runAction(labelMove);
        }
        /// <summary>
        /// The combo pop-ups reuse the shared comboMove actions, so the start position is reset
        /// each time.
        /// </summary>
        private void addcombo1()
        {
            combo1.position = new CCPoint(220, 580);
            combonumeLabel1.position = new CCPoint(320, 580);
            combo1.visible = true;
            combonumeLabel1.visible = true;
            combo1.runAction(comboMove);
            combonumeLabel1.runAction(comboLabelMove);
        }
        /// <summary>
        /// Same as addcombo1, but with the second sprite and label, which are used for streaks of 4
        /// or more.
        /// </summary>
        private void addcombo2()
        {
            combo2.position = new CCPoint(220, 580);
            combonumeLabel2.position = new CCPoint(320, 580);
            combo2.visible = true;
            combonumeLabel2.visible = true;
            combo2.runAction(comboMove);
            combonumeLabel2.runAction(comboLabelMove);
        }
        /// <summary>
        /// Extra-net pop-up: it starts at y 580 and rises to the top bar. The caller sets
        /// addnetLabel's text first.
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
        /// Shows the enhanced-net pop-up and hides the plain net and its tears. The caller sets
        /// isNetEn.
        /// </summary>
        private void addNetEn()
        {
            net_enhanced.position = new CCPoint(30, 580);
            addnetLabel.position = new CCPoint(70, 580);
            // The enhanced pop-up and the lives label start together and rise to the left-hand
            // icons.
            net_enhanced.visible = true;
            net.visible = false;
            net_broken1.visible = false;
            net_broken2.visible = false;
            addnetLabel.visible = true;
            net_enhanced.runAction(netEnMove);
            addnetLabel.runAction(netlabelMove);
        }
        /// <summary>
        /// Restores the starting state of a round: all fish flags, score 0, 5 lives, the timers and
        /// the pause menu. Bad fish go back to hidden until the 30 s wave, and ca_count is set so
        /// the first 20 readings cannot cast.
        /// </summary>
        private void resetGame()
        {
            isBlueV[0] = true;
            isBlueV[1] = true;
            isBlueV[2] = true;
            isGrayV[0] = true;
            isGrayV[1] = true;
            isGrayV[2] = true;
            isGrayV[3] = true;
            isGrayV[4] = true;
            isBadV[0] = false;
            isBadV[1] = false;
            isBadV[2] = false;
            isBang = false;
            isBigNet = false;
            isBroken = false;
            isWuV = true;
            isRedV = true;
            // Score and lives go back to 0 and 5, and the labels are redrawn at once.
            score_int = 0;
            life_int = 5;
            combo_num = 0;
            score_str = score_int.ToString();
            scoreLabel.setString(score_str);
            life_str = life_int.ToString();
            lifeLabel.setString(life_str);
            ca_count = 20;
            timer_a = 0;
            timer_b = 0;
            net_broken2.visible = false;
            net_broken1.visible = false;
            net_flip.visible = false;
            net.visible = true;
            // Slides the pause menu away, since a restart is chosen from it.
            pausemenu.runAction(menubackward);
            white.visible = false;
            pause_icon.visible = true;
            start_icon.visible = false;
            restart_icon.visible = false;
            backtomenu.visible = false;
            gameSuspended = false;
            pauseTouched = false;
            fish11.visible = false;
            fish10.visible = false;
            fish12.visible = false;
            // Every fish, including any hidden by catches or by the late thinning, is shown again.
            // Positions and speeds are kept as they are.
            fish1.visible = fish2.visible = fish3.visible = fish4.visible = fish5.visible = fish6.visible = fish7.visible = fish8.visible = fish9.visible = wugui.visible = true;
        }
        /// <summary>
        /// Lets this round's accelerometer handler go, passes the final score to GameOver and
        /// replaces this scene.
        /// </summary>
        private void gameOver()
        {
            accelerometer.CurrentValueChanged -= accelerometer_ReadingChanged;
            accelerometer.Stop();
            GameOver pScene = new GameOver();
            pScene.initWithScore(score_int);
            CCScene scene = CCScene.node();
            scene.addChild(pScene, 0);
            // replaceScene, unlike the pushScene used by the menu exits, does not keep this scene
            // on the director's stack.
            CCDirector.sharedDirector().replaceScene(scene);
        }
        /// <summary>
        /// Picks a random spot anywhere on the screen. The next accelerometer reading clamps it
        /// into the net's range.
        /// </summary>
        private void replaceNet()
        {

            // Example: Next(1, 480) may give 479, which the next reading clamps to 430.
            int net_x = random.Next(1, 480);
            int net_y = random.Next(1, 800);
            net.position = new CCPoint(net_x, net_y);
        }
        /// <summary>
        /// Each red catch raises the red fish's base speed by 15 on x and 25 on y. Example: 200/300
        /// becomes 215/325.
        /// </summary>
        private void addredfishvel(int i)
        {
            float so_fast = 15;
            float so_high = 25;
            switch (i)
            {
                // Index 0 changes nothing.
                case 0:

                    break;
                case 1:
                    // Adding to a speed that a bounce made negative lowers its size instead.
                    // Example: -200 becomes -185.
                    fish1_vel.fish_velx = fish1_vel.fish_velx + so_fast;
                    fish1_vel.fish_vely = fish1_vel.fish_vely + so_high;
                    fish1_vel.min_velx = fish1_vel.min_velx + so_fast;
                    fish1_vel.min_vely = fish1_vel.min_vely + so_high;
                    break;
            }
        }
        /// <summary>
        /// Blue catches add 40 on x and 55 on y. Indices 1..3 map to fish2..fish4.
        /// </summary>
        private void addbluefishvel(int i)
        {
            // Example: fish2 at 150/200 becomes 190/255 after one catch.
            float so_fast = 40;
            float so_high = 55;
            switch (i)
            {
                case 0:

                    break;
                case 1:
                    fish2_vel.fish_velx = fish2_vel.fish_velx + so_fast;
                    fish2_vel.fish_vely = fish2_vel.fish_vely + so_high;
                    fish2_vel.min_velx = fish2_vel.min_velx + so_fast;
                    fish2_vel.min_vely = fish2_vel.min_vely + so_high;
                    break;
                case 2:
                    fish3_vel.fish_velx = fish3_vel.fish_velx + so_fast;
                    fish3_vel.fish_vely = fish3_vel.fish_vely + so_high;
                    fish3_vel.min_velx = fish3_vel.min_velx + so_fast;
                    fish3_vel.min_vely = fish3_vel.min_vely + so_high;
                    break;
                case 3:
                    fish4_vel.fish_velx = fish4_vel.fish_velx + so_fast;
                    fish4_vel.fish_vely = fish4_vel.fish_vely + so_high;
                    fish4_vel.min_velx = fish4_vel.min_velx + so_fast;
                    fish4_vel.min_vely = fish4_vel.min_vely + so_high;
                    break;
            }
        }
        /// <summary>
        /// Indices 1..5 map to the gray fish fish5..fish9.
        /// </summary>
        private void addgrayfishvel(int i)
        {
            // Gray fish get the same 40/55 step as blue. Example: fish5 at 120/160 becomes
            // 160/215.
            float so_fast = 40;
            float so_high = 55;
            switch (i)
            {
                case 0:

                    break;
                case 1:
                    fish5_vel.fish_velx = fish5_vel.fish_velx + so_fast;
                    fish5_vel.fish_vely = fish5_vel.fish_vely + so_high;
                    fish5_vel.min_velx = fish5_vel.min_velx + so_fast;
                    fish5_vel.min_vely = fish5_vel.min_vely + so_high;
                    break;
                case 2:
                    fish6_vel.fish_velx = fish6_vel.fish_velx + so_fast;
                    fish6_vel.fish_vely = fish6_vel.fish_vely + so_high;
                    fish6_vel.min_velx = fish6_vel.min_velx + so_fast;
                    fish6_vel.min_vely = fish6_vel.min_vely + so_high;
                    break;
                case 3:
                    fish7_vel.fish_velx = fish7_vel.fish_velx + so_fast;
                    fish7_vel.fish_vely = fish7_vel.fish_vely + so_high;
                    fish7_vel.min_velx = fish7_vel.min_velx + so_fast;
                    fish7_vel.min_vely = fish7_vel.min_vely + so_high;
                    break;
                case 4:
                    fish8_vel.fish_velx = fish8_vel.fish_velx + so_fast;
                    fish8_vel.fish_vely = fish8_vel.fish_vely + so_high;
                    fish8_vel.min_velx = fish8_vel.min_velx + so_fast;
                    fish8_vel.min_vely = fish8_vel.min_vely + so_high;
                    break;
                case 5:
                    fish9_vel.fish_velx = fish9_vel.fish_velx + so_fast;
                    fish9_vel.fish_vely = fish9_vel.fish_vely + so_high;
                    fish9_vel.min_velx = fish9_vel.min_velx + so_fast;
                    fish9_vel.min_vely = fish9_vel.min_vely + so_high;
                    break;
            }
        }
        /// <summary>
        /// All three bad fish speed up together by 30 on x and 35 on y.
        /// </summary>
        private void addbadfishvel()
        {
            float so_fast = 30;
            float so_high = 35;

            // Example: fish10 at 70/90 becomes 100/125, and an x speed of -70 after a bounce
            // becomes -40.
            fish10_vel.fish_velx = fish10_vel.fish_velx + so_fast;
            fish10_vel.fish_vely = fish10_vel.fish_vely + so_high;
            fish10_vel.min_velx = fish10_vel.min_velx + so_fast;
            fish10_vel.min_vely = fish10_vel.min_vely + so_high;
            fish11_vel.fish_velx = fish11_vel.fish_velx + so_fast;
            fish11_vel.fish_vely = fish11_vel.fish_vely + so_high;
            fish11_vel.min_velx = fish11_vel.min_velx + so_fast;
            fish11_vel.min_vely = fish11_vel.min_vely + so_high;
            fish12_vel.fish_velx = fish12_vel.fish_velx + so_fast;
            fish12_vel.fish_vely = fish12_vel.fish_vely + so_high;
            fish12_vel.min_velx = fish12_vel.min_velx + so_fast;
            fish12_vel.min_vely = fish12_vel.min_vely + so_high;

        }
        /// <summary>
        /// Turtle reward. Next(4, 8) returns 4 to 7. Outcome 4 gives 2000 points and 5 gives 1000
        /// points, each with the combo bonus, an extra-net pop-up and a fresh plain net. Outcome 6
        /// turns the next cast into the bang, and outcome 7 gives the big net. Every outcome adds a
        /// life and moves the turtle off screen.
        /// </summary>
        private void wugui_caught()
        {
            int g = random.Next(4, 8);
            int gms = 0;
            switch (g)
            {
                case 0:
                    gms = 100;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(700, 1100);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 35)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                case 1:
                    gms = 100;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(500, 1100);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                case 2:
                    gms = 100;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(700, 1100);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                case 3:
                    gms = 500;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(-200, 800);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                case 4:
                    // Example: the second catch in a streak gives 2000 + 50 = 2050.
                    gms = 2000;
                    // Every turtle outcome adds a life before its 0.5 s hold.
                    life_int++;
                    combo_num++;
                    // Holds this handler for 0.5 s of game time before the reward shows.
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    // The score pop-up starts where the turtle was, with its label 60 points to
                    // the right, and then the turtle is sent off screen.
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    // Each outcome sends the turtle to its own spot off screen, and wugui_swim
                    // brings it back from there.
                    wugui.position = new CCPoint(200, -200);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    // The reward comes with a fresh plain net at a random spot, replacing any
                    // enhanced net.
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                case 5:
                    // Example: as the first catch in a streak, this gives 1000 points with no
                    // bonus.
                    gms = 1000;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(700, 1100);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
                // The bang hides the net, and isBang sends the next flick through the bang branch
                // of the accelerometer handler.
                case 6:

                    timer_num = 0;
                    life_int++;
                    while (timer_num < 0.5f) ;
                    // The bang outcome gives no points and leaves combo_num as it is.
                    wugui.position = new CCPoint(-100, -200);
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/magic"); }
                    isNetEn = false;
                    // The bang image takes the net's place, and the net stays hidden until the
                    // bang has been thrown.
                    net.visible = false;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    net_flip.visible = false;
                    bang.visible = true;
                    isBang = true;
                    break;
                // isNetEn is set along with the big net, so that cast can take the red fish.
                case 7:
                    // The big-net outcome also gives no points, leaves combo_num as it is and does
                    // not move the net.
                    wugui.position = new CCPoint(700, -200);
                    timer_num = 0;
                    life_int++;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/magic"); }
                    isNetEn = true;
                    net.visible = false;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    net_flip.visible = false;
                    bignet.visible = true;
                    isBigNet = true;
                    break;
                case 8:
                    gms = 100;
                    life_int++;
                    combo_num++;
                    timer_num = 0;
                    while (timer_num < 0.5f) ;
                    if (!MainMenu.isMute)
                    { sharedEngine.playEffect("sounds/rgold"); }
                    if (combo_num > 1 && combo_num < 4)
                    {
                        combonumeLabel1.setString(combo_num.ToString());
                        addcombo1();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    else if (combo_num > 3)
                    {
                        combonumeLabel2.setString(combo_num.ToString());
                        addcombo2();
                        gms = gms + 50 * (combo_num - 1);
                    }
                    score_int = score_int + gms;
                    addgoldLabel.setString(gms.ToString());
                    addnetLabel.setString("1");
                    addNet();
                    gold.position = wugui.position;
                    addgoldLabel.position.x = gold.position.x + 60;
                    addgoldLabel.position.y = gold.position.y;
                    wugui.position = new CCPoint(-200, 1100);
                    addgold2();
                    addredfishvel(g);
                    if (timer_b > 65)
                    { addbadfishvel(); }
                    replaceNet();
                    isNetEn = false;
                    net.visible = true;
                    net_enhanced.visible = false;
                    netEn_icon.visible = false;
                    break;
            }
            // Outside the two special modes, the plain net is shown again.
            if (!isBang && !isBigNet)
            {
                net.visible = true;
            }
        }

        /// <summary>
        /// Clears the prompt, writes rateapp = 0 so it is not offered again on this device, saves,
        /// and opens the store review page.
        /// </summary>
        private void okCallback(CCObject sender)
        {
            gameSuspended = false;
            white.visible = false;
            rateball.visible = false;
            ratemenu.visible = false;
            isRated = true;
            // Stored as a boxed int, which the (int) cast in step needs.
            settings["rateapp"] = (int)0;
            settings.Save();
            // Opens the store review page once the prompt has been cleared.
            _reviewM.Show();
        }
        /// <summary>
        /// Hides the prompt for this process only. Nothing is written, so it can appear again after
        /// the app restarts.
        /// </summary>
        private void noCallback(CCObject sender)
        {
            gameSuspended = false;
            white.visible = false;
            rateball.visible = false;
            ratemenu.visible = false;
            // isRated blocks the prompt in step even though "rateapp" is still 1.
            isRated = true;
        }
        /// <summary>
        /// Writes tip = 0 so the tips overlay stops reappearing, then restarts net wear so play
        /// begins with a fresh net.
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
            // A boxed int again, so step's cast reads it as 0 and stops showing the tips.
            settings["tip"] = (int)0;
            settings.Save();
            // Resetting the net's age here also means the 1 s bad-fish grace period starts again.
            timer_a = 0;
        }
    }
}
