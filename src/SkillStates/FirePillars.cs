/*
 * Casts pillar projectiles under up to pillarCount enemies near the aim. On entering, the
 * authority picks ground points once; FixedUpdate then fires one pillar per point on a schedule
 * that begins after the antic and is spaced by pillarInterval, all divided by attack speed. Copies
 * without authority have no points and only play the burst sounds.
 */
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    public class FirePillars : BaseSkillState
    {
        const float anticDuration = 0.45f;

        float duration;
        List<Vector3> targets;
        int fired;

        public override void OnEnter()
        {
            base.OnEnter();

            // At attack speed 2 the cast lasts 0.625 s.
            this.duration = 1.25f / this.attackSpeedStat;
            this.StartAimMode(this.duration + 0.5f);

            this.PlayAnimation("Gesture, Override", "PillarCast", "Cast.playbackRate", this.duration);

            GrimmSounds.Play(GrimmSounds.VoiceCast, this.gameObject);
            GrimmSounds.Play(GrimmSounds.PillarAntic, this.gameObject);

            if (this.isAuthority)
            {
                this.targets = this.PickTargets();
            }
        }

        List<Vector3> PickTargets()
        {
            Ray aimRay = this.GetAimRay();

            // Enemies within pillarSearchRange and 40 degrees of the aim, sorted by angle, with no
            // line of sight needed.
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(this.GetTeam()),
                filterByLoS = false,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = GrimmStaticValues.pillarSearchRange,
                maxAngleFilter = 40f
            };
            search.RefreshCandidates();
            // Removes the caster from the results.
            search.FilterOutGameObject(this.gameObject);

            // Keeps live targets, takes a body's foot position when there is one, and keeps the
            // first pillarCount, those nearest the aim direction.
            List<Vector3> points = search.GetResults().Where(h => h && h.healthComponent && h.healthComponent.alive).Select(h => h.healthComponent.body ? h.healthComponent.body.footPosition : h.transform.position).Take(GrimmStaticValues.pillarCount).ToList();

            if (points.Count == 0)
            {
                // Fall out the aim ray when nothing's around.
                Vector3 spot = aimRay.origin + (aimRay.direction * 20f);
                // Without ground along the aim the point stays 20 units out along the ray.
                if (Physics.Raycast(aimRay, out RaycastHit ground, GrimmStaticValues.pillarSearchRange, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    spot = ground.point;
                }
                points.Add(spot);
            }

            // Each point is dropped from 2 units above onto ground up to 30 units below; a point
            // with no ground under it keeps its height.
            for (int i = 0; i < points.Count; i++)
            {
                if (Physics.Raycast(points[i] + (Vector3.up * 2f), Vector3.down, out RaycastHit hit, 30f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    points[i] = hit.point;
                }
            }

            return points;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Pillar k fires at (anticDuration + k × pillarInterval) / attackSpeed; with an
            // interval of 0.1 at attack speed 1 the third pillar fires at 0.65 s.
            float start = anticDuration / this.attackSpeedStat;
            // Copies without targets count pillarCount shots so their sounds still play.
            int count = this.targets != null ? this.targets.Count : GrimmStaticValues.pillarCount;
            // A loop, so a step that passes several fire times fires each of them.
            while (this.fired < count && this.fixedAge >= start + (this.fired * GrimmStaticValues.pillarInterval / this.attackSpeedStat))
            {
                this.Fire(this.fired++);
            }

            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        void Fire(int index)
        {
            GrimmSounds.Play(GrimmSounds.FlameBurst, this.gameObject);

            // Only the authority spawns projectiles, and only for indices it has a point for.
            if (!this.isAuthority || this.targets == null || index >= this.targets.Count || !GrimmAssets.pillarProjectile)
            {
                return;
            }

            // No force; damage is pillarDamageCoefficient times the damage stat.
            ProjectileManager.instance.FireProjectile(GrimmAssets.pillarProjectile, this.targets[index], Quaternion.identity, this.gameObject, GrimmStaticValues.pillarDamageCoefficient * this.damageStat, 0f, this.RollCrit());
        }

        /// <summary>
        /// Only PrioritySkill or higher cuts the cast short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
