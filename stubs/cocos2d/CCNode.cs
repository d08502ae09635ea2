// Stand-in for cocos2d-xna's node tree: CCNode, CCLayer and CCScene. Nodes hold their position,
// visibility, scale, rotation, tag and z order, their children, the selectors scheduled on them
// and the actions running on them; the director runs both once a frame for the running scene.
// Tree changes take the director's lock, as the game's sensor thread makes them too.
using System.Collections.Generic;

namespace cocos2d
{
    public class CCNode : CCObject
    {
        internal readonly List<CCNode> m_pChildren = new List<CCNode>();
        internal readonly List<SEL_SCHEDULE> m_pSchedules = new List<SEL_SCHEDULE>();
        internal readonly List<CCAction> m_pActions = new List<CCAction>();
        internal CCNode m_pParent;
        internal int m_nZOrder;
        internal int m_nTag = -1;

        public CCNode()
        {
            position = new CCPoint(0, 0);
            visible = true;
            scale = 1;
        }

        /// <summary>
        /// The node's centre in its parent's space, y upwards.
        /// </summary>
        public CCPoint position { get; set; }

        public bool visible { get; set; }

        /// <summary>
        /// Degrees, clockwise.
        /// </summary>
        public float rotation { get; set; }

        public float scaleX { get; set; }

        public float scaleY { get; set; }

        public float scale
        {
            get { return scaleX; }
            set { scaleX = value; scaleY = value; }
        }

        public void setPosition(CCPoint point)
        {
            position = point;
        }

        public CCPoint getPosition()
        {
            return position;
        }

        public void setVisible(bool visible)
        {
            this.visible = visible;
        }

        public void addChild(CCNode child)
        {
            addChild(child, child.m_nZOrder, child.m_nTag);
        }

        public void addChild(CCNode child, int zOrder)
        {
            addChild(child, zOrder, child.m_nTag);
        }

        /// <summary>
        /// Children are kept in drawing order: by z, then in the order they were added.
        /// </summary>
        public virtual void addChild(CCNode child, int zOrder, int tag)
        {
            lock (CCDirector.SyncRoot)
            {
                child.m_nZOrder = zOrder;
                child.m_nTag = tag;
                child.m_pParent = this;
                int index = m_pChildren.Count;
                while (index > 0 && m_pChildren[index - 1].m_nZOrder > zOrder)
                {
                    index--;
                }
                m_pChildren.Insert(index, child);
            }
        }

        public CCNode getChildByTag(int tag)
        {
            lock (CCDirector.SyncRoot)
            {
                return m_pChildren.Find(child => child.m_nTag == tag);
            }
        }

        /// <summary>
        /// Runs a copy of the action, so one action serves as a template for any number of nodes
        /// and runs.
        /// </summary>
        public CCAction runAction(CCAction action)
        {
            CCAction running = action.copy();
            lock (CCDirector.SyncRoot)
            {
                running.startWithTarget(this);
                m_pActions.Add(running);
            }
            return action;
        }

        public void schedule(SEL_SCHEDULE selector)
        {
            lock (CCDirector.SyncRoot)
            {
                m_pSchedules.Add(selector);
            }
        }

        /// <summary>
        /// Whether this node and every node above it are visible.
        /// </summary>
        internal bool isShown()
        {
            for (CCNode node = this; node != null; node = node.m_pParent)
            {
                if (!node.visible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The node's centre on the screen: the positions of it and its parents added up.
        /// </summary>
        internal CCPoint worldPosition()
        {
            CCPoint world = new CCPoint(0, 0);
            for (CCNode node = this; node != null; node = node.m_pParent)
            {
                world.x += node.position.x;
                world.y += node.position.y;
            }
            return world;
        }

        /// <summary>
        /// This node and all below it, parents before children, in drawing order.
        /// </summary>
        internal void collect(List<CCNode> nodes)
        {
            nodes.Add(this);
            foreach (CCNode child in m_pChildren)
            {
                child.collect(nodes);
            }
        }
    }

    public class CCLayer : CCNode
    {
        public virtual bool init()
        {
            return true;
        }
    }

    public class CCScene : CCNode
    {
        public static CCScene node()
        {
            return new CCScene();
        }
    }
}
