// Stand-in for cocos2d-xna's actions: CCAction, CCActionInterval, CCMoveTo, CCAnimate and
// CCRepeatForever. An action the game makes is a template: runAction runs a copy of it, so the
// same action may run on several nodes, or again on one, each with its own time. The director
// steps running actions once a frame by the frame's time.
using System;

namespace cocos2d
{
    public abstract class CCAction : CCObject
    {
        protected CCNode m_pTarget;

        /// <summary>
        /// A copy that has not started.
        /// </summary>
        public virtual CCAction copy()
        {
            CCAction action = (CCAction)MemberwiseClone();
            action.m_pTarget = null;
            return action;
        }

        internal virtual void startWithTarget(CCNode target)
        {
            m_pTarget = target;
        }

        /// <summary>
        /// Advances the action by dt seconds.
        /// </summary>
        internal abstract void step(float dt);

        internal abstract bool isDone();
    }

    public abstract class CCActionInterval : CCAction
    {
        internal float m_elapsed;

        /// <summary>
        /// Seconds the action takes.
        /// </summary>
        public float duration { get; set; }

        internal override void startWithTarget(CCNode target)
        {
            base.startWithTarget(target);
            m_elapsed = 0;
            update(0);
        }

        internal override void step(float dt)
        {
            m_elapsed += dt;
            update(duration > 0 ? Math.Min(1, m_elapsed / duration) : 1);
        }

        internal override bool isDone()
        {
            return m_elapsed >= duration;
        }

        /// <summary>
        /// Shows the action at t, from 0 (start) to 1 (end).
        /// </summary>
        protected abstract void update(float t);
    }

    public class CCMoveTo : CCActionInterval
    {
        CCPoint m_endPosition;
        float m_startX, m_startY;

        public static CCMoveTo actionWithDuration(float duration, CCPoint position)
        {
            CCMoveTo move = new CCMoveTo();
            move.duration = duration;
            move.m_endPosition = position;
            return move;
        }

        internal override void startWithTarget(CCNode target)
        {
            m_startX = target.position.x;
            m_startY = target.position.y;
            base.startWithTarget(target);
        }

        /// <summary>
        /// Gives the node a new point each step: nodes may share their point with others.
        /// </summary>
        protected override void update(float t)
        {
            m_pTarget.position = new CCPoint(m_startX + (m_endPosition.x - m_startX) * t, m_startY + (m_endPosition.y - m_startY) * t);
        }
    }

    /// <summary>
    /// Takes as long as the animation's frames; nothing is drawn, so the sprite keeps its frame.
    /// </summary>
    public class CCAnimate : CCActionInterval
    {
        public static CCAnimate actionWithAnimation(CCAnimation animation)
        {
            CCAnimate animate = new CCAnimate();
            animate.duration = animation.m_pFrames.Count * animation.m_fDelay;
            return animate;
        }

        protected override void update(float t)
        {
        }
    }

    public class CCRepeatForever : CCActionInterval
    {
        CCActionInterval m_pInner;

        public static CCRepeatForever actionWithAction(CCActionInterval action)
        {
            CCRepeatForever repeat = new CCRepeatForever();
            repeat.m_pInner = action;
            return repeat;
        }

        public override CCAction copy()
        {
            CCRepeatForever repeat = (CCRepeatForever)base.copy();
            repeat.m_pInner = (CCActionInterval)m_pInner.copy();
            return repeat;
        }

        internal override void startWithTarget(CCNode target)
        {
            m_pTarget = target;
            m_pInner.startWithTarget(target);
        }

        /// <summary>
        /// Starts the inner action again each time it ends, carrying the time left over.
        /// </summary>
        internal override void step(float dt)
        {
            m_pInner.step(dt);
            if (m_pInner.isDone())
            {
                float over = m_pInner.m_elapsed - m_pInner.duration;
                m_pInner.startWithTarget(m_pTarget);
                if (m_pInner.duration > 0)
                {
                    m_pInner.step(over % m_pInner.duration);
                }
            }
        }

        internal override bool isDone()
        {
            return false;
        }

        protected override void update(float t)
        {
        }
    }
}
