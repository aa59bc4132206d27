/*
 * Template delayed skill state: sets a 1.5-second duration with the cast starting at 0.2 of it and
 * has an empty cast-enter hook. The cast end point keeps the base class value because it is not
 * overridden.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Modules.BaseStates
{
	public class ExampleDelayedSkillState : BaseTimedSkillState
	{
		public override float TimedBaseDuration => 1.5f; // how long must the state last under all circumstances?
		public override float TimedBaseCastStartPercentTime => 0.2f; // at what point must the state timer pass to play the cast animation and sound?

		protected override void OnCastEnter()
		{
		}
	}
}
