/*
 * Checks `BaseTimedSkillState` timing on Grimm's Weapon state machine: the example state's length
 * shrinks with attack speed, and the cast hooks fire only inside the configured window. `Recorded`
 * logs each hook together with its `fixedAge`, and `Run` steps the world until the state ends and
 * returns the elapsed time.
 */
using System.Collections.Generic;
using EntityStates;
using GrimmMod.Modules.BaseStates;
using RoR2;
using Stubs;
using UnityEngine;
using Xunit;

namespace GrimmMod.Tests
{
    public class TimedSkillStateTests : GrimmTest
    {
        class Recorded : BaseTimedSkillState
        {
            /// <summary>
            /// The list is static, so every instance writes to the same record; the test clears it
            /// before running.
            /// </summary>
            public static readonly List<(string, float)> calls = new List<(string, float)>();

            public override float TimedBaseDuration => 1f;
            public override float TimedBaseCastStartPercentTime => 0.2f;
            public override float TimedBaseCastEndPercentTime => 0.6f;

            protected override void OnCastEnter() => calls.Add(("enter", fixedAge));
            protected override void OnCastFixedUpdate() => calls.Add(("update", fixedAge));
            protected override void OnCastExit() => calls.Add(("exit", fixedAge));
        }

        float Run(EntityState state)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(grimm.gameObject, "Weapon");
            machine.SetNextState(state);
            float start = Time.time;
            // The do-while steps at least once, so the new state is entered before the loop checks
            // whether it is still running.
            do World.Step(); while (machine.state is BaseTimedSkillState);
            return Time.time - start;
        }

        [Fact]
        public void ExampleStateLastsItsDurationOverAttackSpeed()
        {
            grimm.baseAttackSpeed = 2f;
            grimm.RecalculateStats();
            // With attack speed 2, the measured run must fall between 0.75 and 0.8 s, which leaves
            // room for step granularity.
            Assert.InRange(Run(new ExampleTimedSkillState()), 0.75f, 0.8f);
        }

        [Fact]
        public void CastHooksRunBetweenTheStartAndEndFractions()
        {
            Recorded.calls.Clear();
            Run(new Recorded());

            // With a 1 s duration and fractions of 0.2 and 0.6, enter must come at an age of about
            // 0.2 and exit at about 0.6. The 0.02 margin allows the hook to land one step late.
            Assert.Equal("enter", Recorded.calls[0].Item1);
            Assert.InRange(Recorded.calls[0].Item2, 0.2f, 0.22f);
            Assert.Equal("exit", Recorded.calls[^1].Item1);
            Assert.InRange(Recorded.calls[^1].Item2, 0.6f, 0.62f);
            // Every entry besides the first and last is an update, so no hook fires outside the
            // enter–exit span.
            Assert.Equal(Recorded.calls.Count - 2, Recorded.calls.FindAll(c => c.Item1 == "update").Count);
        }
    }
}
