// Stand-in for cocos2d-xna's CCDirector: the running scene and the stack of scenes under it, and
// the frame loop that CCApplication calls from XNA's Update: it switches to a scene asked for
// during the last frame, hands the touch screen's raw touches to the menus, then calls the
// scheduled selectors and steps the running actions of the running scene's nodes. Nothing is
// rendered: the screen is cleared while the running scene is visible, and left alone while it
// is hidden, so what other components draw (the SDK's forms) stays on it. The game changes
// scenes and nodes from its sensor thread too: all of it takes one lock.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace cocos2d
{
    public class CCDirector
    {
        internal static readonly object SyncRoot = new object();
        static readonly CCDirector s_sharedDirector = new CCDirector();

        readonly List<CCScene> m_pobScenesStack = new List<CCScene>();
        CCScene m_pRunningScene;
        CCScene m_pNextScene;
        bool m_bPaused;

        /// <summary>
        /// The phone's portrait screen, in points; y runs upwards from its bottom edge.
        /// </summary>
        internal readonly float winWidth = 480, winHeight = 800;

        public static CCDirector sharedDirector()
        {
            return s_sharedDirector;
        }

        public bool DisplayFPS { get; set; }

        public ccDeviceOrientation deviceOrientation { get; set; }

        /// <summary>
        /// XNA's Update sets the pace; this is kept only.
        /// </summary>
        public double animationInterval { get; set; }

        public CCScene runningScene
        {
            get { return m_pRunningScene; }
        }

        public void setOpenGLView()
        {
        }

        /// <summary>
        /// Starts with the scene, dropping any scenes of an earlier run.
        /// </summary>
        public void runWithScene(CCScene scene)
        {
            lock (SyncRoot)
            {
                m_pobScenesStack.Clear();
                m_pRunningScene = null;
                pushScene(scene);
                m_bPaused = false;
            }
        }

        /// <summary>
        /// Runs the scene from the next frame on, keeping the running one under it.
        /// </summary>
        public void pushScene(CCScene scene)
        {
            lock (SyncRoot)
            {
                m_pobScenesStack.Add(scene);
                m_pNextScene = scene;
            }
        }

        /// <summary>
        /// Runs the scene from the next frame on, in the running one's place.
        /// </summary>
        public void replaceScene(CCScene scene)
        {
            lock (SyncRoot)
            {
                m_pobScenesStack[m_pobScenesStack.Count - 1] = scene;
                m_pNextScene = scene;
            }
        }

        public void pause()
        {
            m_bPaused = true;
        }

        public void resume()
        {
            m_bPaused = false;
        }

        /// <summary>
        /// One frame of dt seconds.
        /// </summary>
        internal void mainLoop(float dt)
        {
            lock (SyncRoot)
            {
                if (m_pNextScene != null)
                {
                    m_pRunningScene = m_pNextScene;
                    m_pNextScene = null;
                }
                if (m_bPaused || m_pRunningScene == null)
                {
                    return;
                }
                List<CCNode> nodes = new List<CCNode>();
                m_pRunningScene.collect(nodes);
                // While the scene is hidden its menus take no touches, and the touches are left
                // to the forms shown over it.
                if (m_pRunningScene.visible)
                {
                    foreach (TouchLocation touch in TouchPanel.GetState())
                    {
                        dispatch(nodes, touch);
                    }
                }
                foreach (CCNode node in nodes)
                {
                    foreach (SEL_SCHEDULE selector in node.m_pSchedules.ToArray())
                    {
                        selector(dt);
                    }
                }
                foreach (CCNode node in nodes)
                {
                    foreach (CCAction action in node.m_pActions.ToArray())
                    {
                        action.step(dt);
                        if (action.isDone())
                        {
                            node.m_pActions.Remove(action);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands a touch to the menus, topmost first, until one takes it.
        /// </summary>
        void dispatch(List<CCNode> nodes, TouchLocation touch)
        {
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                CCMenu menu = nodes[i] as CCMenu;
                if (menu != null && menu.touch(touch, touch.Position.X, winHeight - touch.Position.Y))
                {
                    return;
                }
            }
        }

        internal void drawScene(GraphicsDevice device)
        {
            CCScene scene = m_pRunningScene;
            if (scene == null || scene.visible)
            {
                device.Clear(Color.Black);
            }
        }
    }
}
