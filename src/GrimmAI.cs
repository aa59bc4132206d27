/*
 * Builds the AI master for Grimm's body. It clones the stock Commando monster master, points it at
 * the given body and removes every stock skill driver. It then adds five drivers in a fixed order:
 * pillars, vanish, firebats, fireball, and a chase that needs no skill. Finally it registers the
 * master. Each skill driver's reach comes from a skill range value or from how far that skill's
 * projectile flies.
 */
using GrimmMod.Modules;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    // The monster master that drives Grimm's body: a driver a skill, in the skills' own reach, then a chase.
    public static class GrimmAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster").InstantiateClone(masterName, true);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;

            // DestroyImmediate removes the stock drivers at once, so they are already gone when
            // the new drivers are added and later listed with GetComponents.
            foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>())
            {
                Object.DestroyImmediate(driver);
            }

            // Drivers are added in order of priority, most specific first. The chase at the end is
            // the fallback.
            AddDriver(master, "Pillars", SkillSlot.Special, GrimmStaticValues.pillarSearchRange, AISkillDriver.MovementType.StrafeMovetarget);
            AddDriver(master, "Vanish", SkillSlot.Utility, GrimmStaticValues.teleportRange, AISkillDriver.MovementType.ChaseMoveTarget);
            AddDriver(master, "Firebats", SkillSlot.Secondary, Reach(GrimmAssets.firebatProjectile), AISkillDriver.MovementType.StrafeMovetarget);
            AddDriver(master, "Fireball", SkillSlot.Primary, Reach(GrimmAssets.fireballProjectile), AISkillDriver.MovementType.StrafeMovetarget);
            // With no skill slot and an infinite range, this driver matches an enemy at any
            // distance.
            AddDriver(master, "Chase", SkillSlot.None, float.PositiveInfinity, AISkillDriver.MovementType.ChaseMoveTarget);

            Content.AddMasterPrefab(master);
        }

        // How far a projectile flies before it runs out.
        static float Reach(GameObject projectile)
        {
            // Returns speed times lifetime, so 50 m/s for 2 s gives 100 m. A missing projectile,
            // or one without ProjectileSimple, gives 0, which means a driver that never matches on
            // distance.
            RoR2.Projectile.ProjectileSimple simple = projectile ? projectile.GetComponent<RoR2.Projectile.ProjectileSimple>() : null;
            return simple ? simple.desiredForwardSpeed * simple.lifetime : 0f;
        }

        static void AddDriver(GameObject master, string name, SkillSlot slot, float maxDistance, AISkillDriver.MovementType movement)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = name;
            driver.skillSlot = slot;
            // Skill drivers only fire when the skill is ready. The chase has no skill to wait for.
            driver.requireSkillReady = slot != SkillSlot.None;
            driver.maxDistance = maxDistance;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            driver.aimType = AISkillDriver.AimType.AtCurrentEnemy;
            driver.movementType = movement;
        }
    }
}
