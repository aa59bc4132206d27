using GrimmMod.Modules;
using GrimmMod.Survivors.Grimm.SkillStates;

namespace GrimmMod.Survivors.Grimm
{
    public static class GrimmStates
    {
        // Entity states are what every skill in the game runs: a skill definition points at a state type, and the
        // game builds one instance of it per activation. Every state class this body uses has to be registered here.
        public static void Init()
        {
            Content.AddEntityState(typeof(TransformState));
            Content.AddEntityState(typeof(FireballThrow));
            Content.AddEntityState(typeof(Firebats));
            Content.AddEntityState(typeof(GrimmTeleport));
            Content.AddEntityState(typeof(FirePillars));
            Content.AddEntityState(typeof(NightmareBolt));
            Content.AddEntityState(typeof(Balloon));
            Content.AddEntityState(typeof(NightmareDash));
            Content.AddEntityState(typeof(GroundSpikes));
        }
    }
}
