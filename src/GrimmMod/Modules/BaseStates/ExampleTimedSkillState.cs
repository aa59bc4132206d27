/*
 * Template timed skill state that sets a 1.5-second duration and cast marks at 0.2 and 0.9 of it
 * (0.3 s and 1.35 s in), and leaves the enter, update and exit cast hooks empty for a real skill
 * to fill.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace GrimmMod.Modules.BaseStates
{
	public class ExampleTimedSkillState : BaseTimedSkillState
	{
		public override float TimedBaseDuration => 1.5f; // how long must the state last under all circumstances?
		public override float TimedBaseCastStartPercentTime => 0.2f; // at what point must the state timer pass to play the cast animation and sound?
		public override float TimedBaseCastEndPercentTime => 0.9f; // at what point before state end must the state timer pass to exit the cast animation?

		protected override void OnCastEnter()
		{
		}

		protected override void OnCastFixedUpdate()
		{
		}

		protected override void OnCastExit()
		{
		}
	}
}
