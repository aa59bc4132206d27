// Stand-in for the game's play (RoR2, EntityStates): state machines, skills, attacks, projectiles, effects, sounds, searches, the HUD and AI drivers.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Skills;
using Stubs;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; }
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;
        public float fixedAge;
        public float age;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected RoR2.CharacterBody characterBody => outer.GetComponent<RoR2.CharacterBody>();
        protected RoR2.CharacterMotor characterMotor => outer.GetComponent<RoR2.CharacterMotor>();
        protected RoR2.CharacterDirection characterDirection => outer.GetComponent<RoR2.CharacterDirection>();
        protected RoR2.InputBankTest inputBank => outer.GetComponent<RoR2.InputBankTest>();
        protected RoR2.ModelLocator modelLocator => outer.GetComponent<RoR2.ModelLocator>();
        /// <summary>
        /// Always true in this stub, unlike the game, where it is true only on the copy that has
        /// network authority, so every state here runs its authority-only branches.
        /// </summary>
        protected bool isAuthority => true;

        public virtual void OnEnter() { }

        public virtual void OnExit() { }

        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        public virtual void Update() => age += Time.deltaTime;

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public virtual void OnSerialize(NetworkWriter writer) { }

        public virtual void OnDeserialize(NetworkReader reader) { }

        /// <summary>
        /// This stub only writes the layer and state name to the event log, while the game plays
        /// that state on the model's Animator.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName) => Events.Log("animation " + layerName + ": " + animationStateName);

        /// <summary>
        /// The playback-rate parameter and duration are ignored, so this logs the same line as the
        /// two-argument form. The game sets that parameter so the clip lasts the given duration.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) => PlayAnimation(layerName, animationStateName);

        /// <summary>
        /// The crossfade time is dropped and the change is logged as an instant play; the game
        /// blends into the new state over that time.
        /// </summary>
        protected void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) => PlayAnimation(layerName, animationStateName);

        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) => PlayAnimation(layerName, animationStateName);

        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

        protected Transform FindModelChild(string childName)
        {
            Transform model = GetModelTransform();
            RoR2.ChildLocator childLocator = model ? model.GetComponent<RoR2.ChildLocator>() : null;
            return childLocator ? childLocator.FindChild(childName) : null;
        }

        protected RoR2.HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponents<RoR2.HitBoxGroup>().FirstOrDefault(g => g.groupName == groupName) : null;
        }

        protected RoR2.TeamIndex GetTeam() => characterBody.teamComponent.teamIndex;
    }

    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f;
        protected float damageStat;
        protected float moveSpeedStat;
        protected float critStat;

        public override void OnEnter()
        {
            if (!characterBody) return;
            attackSpeedStat = characterBody.attackSpeed;
            damageStat = characterBody.damage;
            moveSpeedStat = characterBody.moveSpeed;
            critStat = characterBody.crit;
        }

        protected Ray GetAimRay() => new Ray(inputBank.aimOrigin, inputBank.aimDirection);

        /// <summary>
        /// Does nothing in this stub. In the game it keeps the character turned toward the aim
        /// direction for the given time.
        /// </summary>
        protected void StartAimMode(float duration) { }

        protected bool RollCrit() => RoR2.Util.CheckRoll(critStat, characterBody.master);

        /// <summary>
        /// Does nothing here. In the game it kicks the camera by a random amount within these
        /// ranges.
        /// </summary>
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
    }

    public class BaseSkillState : BaseState
    {
    }

    public class Idle : EntityState
    {
    }

    // Walks the body along the input's move vector.
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!characterMotor || !inputBank) return;
            Vector3 move = inputBank.moveVector * characterBody.moveSpeed;
            characterMotor.velocity = new Vector3(move.x, characterMotor.velocity.y, move.z);
            characterDirection.moveVector = inputBank.moveVector;
        }
    }

    public class SpawnTeleporterState : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            outer.SetNextStateToMain();
        }
    }
}

namespace RoR2
{
    using EntityStates;

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        EntityState nextState;

        public EntityState state { get; private set; }

        static EntityState Create(SerializableEntityStateType type) => (EntityState)Activator.CreateInstance(type.stateType);

        void Start()
        {
            if (state == null) SetState(Create(initialStateType));
        }

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        void Update() => state?.Update();

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            newState.OnEnter();
        }

        public void SetNextState(EntityState newNextState) => nextState = newNextState;

        public void SetNextStateToMain() => SetNextState(Create(mainStateType));

        public bool CanInterruptState(InterruptPriority interruptPriority)
        {
            EntityState current = nextState ?? state;
            return current == null || current.GetMinimumInterruptPriority() <= interruptPriority;
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority)) return false;
            SetNextState(newNextState);
            return true;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
    }

    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;
    }

    // Holds its family's first skill unless overridden; spends and recharges stocks.
    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Loadout, Upgrade, Replacement, Contextual, Network }

        public SkillFamily _skillFamily;
        List<(object source, SkillDef skillDef, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
        SkillDef assigned;
        internal object skillInstanceData;

        public int stock;
        public float rechargeStopwatch;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef baseSkill => _skillFamily.variants[0].skillDef;
        public SkillDef skillDef => overrides.Count > 0 ? overrides.OrderBy(o => o.priority).Last().skillDef : baseSkill;
        public int maxStock => skillDef.baseMaxStock;
        public float cooldownRemaining => stock < maxStock ? skillDef.baseRechargeInterval - rechargeStopwatch : 0f;

        void Awake() => Assign();

        void Assign()
        {
            if (assigned == skillDef) return;
            assigned = skillDef;
            skillInstanceData = null;
            rechargeStopwatch = 0f;
            stock = assigned.fullRestockOnAssign ? maxStock : Math.Min(stock, maxStock);
        }

        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            overrides.Add((source, skillDef, priority));
            Assign();
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            overrides.Remove((source, skillDef, priority));
            Assign();
        }

        public bool ExecuteIfReady()
        {
            SkillDef def = skillDef;
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName);
            if (stock < def.requiredStock || !machine || !machine.CanInterruptState(def.interruptPriority)) return false;
            machine.SetInterruptState(def.InstantiateNextState(this), def.interruptPriority);
            stock -= def.stockToConsume;
            return true;
        }

        void FixedUpdate()
        {
            SkillDef def = skillDef;
            if (stock >= maxStock || def.baseRechargeInterval <= 0f) return;
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < def.baseRechargeInterval) return;
            rechargeStopwatch -= def.baseRechargeInterval;
            stock = Math.Min(maxStock, stock + def.rechargeStock);
        }
    }

    [Flags]
    public enum DamageType { Generic = 0, IgniteOnHit = 128 }

    public struct DamageTypeCombo
    {
        public DamageType damageType;

        public static implicit operator DamageTypeCombo(DamageType damageType) => new DamageTypeCombo { damageType = damageType };

        public override string ToString() => damageType.ToString();
    }

    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel;
        public float procCoefficient;
        public bool crit;
        public AttackerFiltering attackerFiltering;

        /// <summary>
        /// Only logs in this stub. The game's Fire finds the bodies in the radius, deals damage by
        /// the falloff model and returns the hits, none of which happens here.
        /// </summary>
        public void Fire() => Events.Log("blast at " + position + " radius " + radius + " damage " + baseDamage);
    }

    public class OverlapAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float damage;
        public float procCoefficient;
        public GameObject hitEffectPrefab;
        public float pushAwayForce;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public DamageTypeCombo damageType;

        /// <summary>
        /// Logs and always returns false, so callers never see a hit. The game returns true when
        /// the hitboxes struck something.
        /// </summary>
        public bool Fire()
        {
            Events.Log("overlap attack through " + (hitBoxGroup ? hitBoxGroup.groupName : "no hitbox") + " damage " + damage + " " + damageType);
            return false;
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }

    public static class EffectManager
    {
        /// <summary>
        /// No effect object is created and transmit is ignored; the event log line is the only
        /// trace left.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) =>
            Events.Log("effect " + effectPrefab.name + " at " + effectData.origin + " scale " + effectData.scale);

        /// <summary>
        /// Rotation and transmit are ignored here too, and only the name and position are logged.
        /// </summary>
        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            Events.Log("effect " + effectPrefab.name + " at " + position);
    }

    public static class TeleportHelper
    {
        /// <summary>
        /// forceOutOfVehicle is ignored here. The position and velocity are set directly on the
        /// body's transform and motor and then logged.
        /// </summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle)
        {
            body.transform.position = targetFootPosition;
            body.characterMotor.velocity = Vector3.zero;
            Events.Log("teleport " + body.name + " to " + targetFootPosition);
        }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);

        /// <summary>
        /// attackSpeedStat is ignored in this stub, so the sound is posted exactly as by PlaySound.
        /// The game passes the stat on so the sound can follow attack speed.
        /// </summary>
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => AkSoundEngine.PostEvent(soundString, gameObject);

        /// <summary>
        /// The master is ignored, so luck never changes a roll here, whereas the game rolls again
        /// by the master's luck. For example, a 25 percent chance passes when Roll gives 0.24 and
        /// fails at 0.25.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master) => Stubs.Random.Roll() * 100f < percentChance;

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) =>
            forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
    }

    public struct LayerIndex
    {
        public int intVal;
        public int mask => 1 << intVal;

        public static LayerIndex world => new LayerIndex { intVal = World.FloorLayer };
        public static LayerIndex fakeActor => new LayerIndex { intVal = 22 };

        public static class CommonMasks
        {
            public static int bullet => world.mask;
        }
    }

    // Filters the scene's hurtboxes by team, distance and angle, and sorts them.
    public class BullseyeSearch
    {
        public enum SortMode { None, Distance, Angle }

        public TeamMask teamMaskFilter;
        public bool filterByLoS;
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public SortMode sortMode;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>
        /// filterByLoS is never read, so targets behind walls still pass. The game drops them when
        /// the flag is set.
        /// </summary>
        public void RefreshCandidates()
        {
            candidates = Scene.Components<HurtBox>()
                .Where(h => h.isBullseye && h.healthComponent && teamMaskFilter.HasTeam(h.healthComponent.GetComponent<TeamComponent>().teamIndex))
                .Where(h => Vector3.Distance(h.transform.position, searchOrigin) <= maxDistanceFilter)
                .Where(h => Vector3.Angle(searchDirection, h.transform.position - searchOrigin) <= maxAngleFilter)
                .OrderBy(h => sortMode == SortMode.Angle ? Vector3.Angle(searchDirection, h.transform.position - searchOrigin)
                    : sortMode == SortMode.Distance ? Vector3.Distance(h.transform.position, searchOrigin) : 0f)
                .ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);

        public IEnumerable<HurtBox> GetResults() => candidates;
    }
}

namespace RoR2.Skills
{
    using EntityStates;

    public class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool fullRestockOnAssign = true;
        public bool mustKeyPress;
        public bool isCombatSkill = true;
        public bool cancelSprintingOnActivation = true;
        public bool canceledFromSprinting;

        public virtual EntityState InstantiateNextState(GenericSkill skillSlot) => (EntityState)Activator.CreateInstance(activationState.stateType);
    }

    // Hands each new state the next step of the combo.
    public class SteppedSkillDef : SkillDef
    {
        public interface IStepSetter
        {
            void SetStep(int i);
        }

        class InstanceData
        {
            public int step;
        }

        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;

        public override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = base.InstantiateNextState(skillSlot);
            InstanceData data = skillSlot.skillInstanceData as InstanceData ?? new InstanceData();
            skillSlot.skillInstanceData = data;
            (state as IStepSetter)?.SetStep(data.step);
            data.step = (data.step + 1) % stepCount;
            return state;
        }
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants;
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public AssetReferenceT<GameObject> ghostPrefabAddress;
        public GameObject owner;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
        public bool updateAfterFiring;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageTypeCombo damageType;
    }

    public class ProjectileTargetComponent : MonoBehaviour
    {
    }

    public class ProjectileDirectionalTargetFinder : MonoBehaviour
    {
        public float lookCone;
        public float lookRange;
        public float targetSearchInterval;
        public bool onlySearchIfNoTarget;
        public bool allowTargetLoss;
        public bool testLoS;
        public bool ignoreAir;
        public float flierAltitudeTolerance;
    }

    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        public float rotationSpeed;
        public bool yAxisOnly;
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float lifetime;
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public GameObject impactEffect;
        public GameObject explosionEffect;
        public float lifetime;
    }

    public class ProjectileSingleTargetImpact : MonoBehaviour
    {
        public GameObject impactEffect;
    }

    public class ProjectileOverlapAttack : MonoBehaviour
    {
        public GameObject impactEffect;
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
        public DamageTypeCombo? damageTypeOverride;
    }

    // Places projectiles in the scene; they do not fly.
    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit) =>
            FireProjectile(new FireProjectileInfo { projectilePrefab = prefab, position = position, rotation = rotation, owner = owner, damage = damage, force = force, crit = crit });

        public void FireProjectile(FireProjectileInfo info)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            projectile.GetComponent<ProjectileController>().owner = info.owner;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            damage.damage = info.damage;
            damage.force = info.force;
            damage.crit = info.crit;
            if (info.damageTypeOverride.HasValue) damage.damageType = info.damageTypeOverride.Value;
            Events.Log("projectile " + info.projectilePrefab.name + " at " + info.position + " toward " + info.rotation * Vector3.forward + " damage " + info.damage + " " + damage.damageType);
        }
    }
}

namespace RoR2.UI
{
    using UnityEngine.UI;

    public class HUD : MonoBehaviour
    {
        public SkillIcon[] skillIcons;
        public GameObject targetBodyObject;

        void Awake() => On.RoR2.UI.HUD.InvokeAwake(this);
    }

    public class SkillIcon : MonoBehaviour
    {
        public Image iconImage;
        public TMPro.TextMeshProUGUI cooldownText;
        public TMPro.TextMeshProUGUI stockText;
        public GameObject isReadyPanelObject;
        public GameObject flashPanelObject;
        public RawImage cooldownRemapPanel;
        public TooltipProvider tooltipProvider;
    }

    public class TooltipProvider : MonoBehaviour
    {
        public string titleToken;
        public string bodyToken;
    }

    public class InputBindingDisplayController : MonoBehaviour
    {
    }
}

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy }
        public enum AimType { AtCurrentEnemy }
        public enum MovementType { ChaseMoveTarget, StrafeMovetarget }

        public string customName;
        public SkillSlot skillSlot;
        public bool requireSkillReady;
        public float maxDistance = float.PositiveInfinity;
        public TargetType moveTargetType;
        public AimType aimType;
        public MovementType movementType;
    }
}
