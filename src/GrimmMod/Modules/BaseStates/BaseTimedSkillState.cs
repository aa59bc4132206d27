/*
 * Base for timed skills. OnEnter scales the duration by attack speed and turns the cast fractions
 * into times. Each fixed update then calls OnCastEnter once when the start time is reached, and
 * OnCastFixedUpdate on every tick from then until the end. It calls OnCastExit once at the end
 * time. Finally it returns the machine to its main state once the full duration passes, on the
 * authority only.
 */
using EntityStates;

namespace GrimmMod.Modules.BaseStates
{
    // A skill that lasts TimedBaseDuration over attack speed and casts between two fractions of it.
    public abstract class BaseTimedSkillState : BaseSkillState
    {
        public abstract float TimedBaseDuration { get; }
        public virtual float TimedBaseCastStartPercentTime => 0f;
        public virtual float TimedBaseCastEndPercentTime => 1f;

        protected float duration;
        protected float castStartTime;
        protected float castEndTime;
        protected bool hasFired;
        protected bool hasExited;

        public override void OnEnter()
        {
            base.OnEnter();
            // A base duration of 1 s at attack speed 2 gives 0.5 s. A start fraction of 0.25 then
            // casts at 0.125 s.
            duration = TimedBaseDuration / attackSpeedStat;
            castStartTime = TimedBaseCastStartPercentTime * duration;
            castEndTime = TimedBaseCastEndPercentTime * duration;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!hasFired && fixedAge >= castStartTime)
            {
                hasFired = true;
                OnCastEnter();
            }

            if (hasFired && !hasExited)
            {
                // This runs on the tick the cast starts as well, and also on the tick it ends,
                // before OnCastExit.
                OnCastFixedUpdate();
            }

            // With the default end fraction of 1, the exit fires on the same tick the state asks
            // for main. It fires first, so OnCastExit is not skipped.
            if (hasFired && !hasExited && fixedAge >= castEndTime)
            {
                hasExited = true;
                OnCastExit();
            }

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        protected virtual void OnCastEnter() { }

        protected virtual void OnCastFixedUpdate() { }

        protected virtual void OnCastExit() { }
    }
}
