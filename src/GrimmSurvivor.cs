/*
 * Builds the Grimm survivor for the shared survivor base: asset names, body stats and camera
 * placement, the renderer-to-material table, and the setup that runs when the character is built.
 * InitializeCharacter sets the order: unlockables first, then the base setup, then the Grimm
 * registries, then state machines, skills, skins, the AI master and a last pass over the prefabs.
 * The steps after the base call read bodyPrefab, prefabCharacterModel and displayPrefab, so they
 * rely on the base setup having filled them. Skill states elsewhere depend on names fixed here,
 * such as the Weapon and Body machines and the dash hitbox group.
 */
using System.Collections.Generic;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;
using RoR2;
using RoR2.Skills;
using GrimmMod;
using GrimmMod.Modules;
using GrimmMod.Modules.Characters;
using GrimmMod.Survivors.Grimm.SkillStates;
using EntityStates;
using System;
using GrimmMod.Survivors.Grimm.Components;

namespace GrimmMod.Survivors.Grimm
{
    public class GrimmSurvivor : SurvivorBase<GrimmSurvivor>
    {
        /// <summary>
        /// Prepended to every token key built in this class; for example, the primary's name token
        /// becomes ZALRIVO_GRIMM_PRIMARY_FIREBALL_NAME.
        /// </summary>
        public const string GRIMM_PREFIX = "ZALRIVO_GRIMM_";

        /// <summary>
        /// CreateHitboxes registers the group under this string and NightmareDash looks it up by
        /// the same string, so the two must stay equal.
        /// </summary>
        public const string HitboxDash = "DashGroup";

        public override string assetBundleName => "grimmbundle";
        public override string bodyName => "GrimmBody";
        public override string masterName => "GrimmMonsterMaster";
        public override string modelPrefabName => "mdlGrimm";
        public override string displayPrefabName => "GrimmDisplay";

        public override string survivorTokenPrefix => GRIMM_PREFIX;

        /// <summary>
        /// A new BodyInfo is built, and the portrait loaded, on every read. Aim and camera heights
        /// follow the model scale: at ModelScale 1 the aim origin sits at y 1.6, the pivot at 0.8,
        /// the vertical offset at 1.6 and the depth at -12. At 0.5 these become 0.34, -0.06, 0.8
        /// and -9, so the depth shrinks at half the rate of the scale.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = GRIMM_PREFIX + "NAME",
            subtitleNameToken = GRIMM_PREFIX + "SUBTITLE",

            characterPortrait = assetBundle.LoadAsset<Texture>("texGrimmIcon"),
            bodyColor = new UnityEngine.Color(0.85f, 0.15f, 0.2f),
            sortPosition = 102f,

            crosshair = Asset.LoadCrosshair("Standard"),
            podPrefab = RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),

            maxHealth = 120f,
            healthRegen = 1.5f,
            armor = 10f,

            damage = 12f,

            moveSpeed = 7.5f,

            jumpCount = 2,

            aimOriginPosition = new Vector3(0f, -0.92f + 2.52f * GrimmConfig.ModelScale, 0f),
            cameraPivotPosition = new Vector3(0f, -0.92f + 1.72f * GrimmConfig.ModelScale, 0f),
            cameraParamsVerticalOffset = 1.6f * GrimmConfig.ModelScale,
            cameraParamsDepth = -12f * (0.5f + 0.5f * GrimmConfig.ModelScale)
        };

        /// <summary>
        /// Maps child names on the model to materials, and the materials are reloaded on every
        /// read. Both the Troupe and Nightmare sets are listed, the two sets share their mask, eyes
        /// and glow materials, and legs and arms share matGrimmBlack.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            RendererInfo("TroupeCloakRed", "matGrimmTroupeCloakRed"),
            RendererInfo("TroupeCloakDark", "matGrimmTroupeCloakDark"),
            RendererInfo("TroupeVest", "matGrimmTroupeVest"),
            RendererInfo("TroupeHead", "matGrimmTroupeHead"),
            RendererInfo("TroupeMask", "matGrimmMask"),
            RendererInfo("TroupeEyes", "matGrimmEyes"),
            RendererInfo("TroupeGlow", "matGrimmGlow"),
            RendererInfo("NightmareCloakRed", "matGrimmNightmareCloakRed"),
            RendererInfo("NightmareCloakDark", "matGrimmNightmareCloakDark"),
            RendererInfo("NightmareVest", "matGrimmNightmareVest"),
            RendererInfo("NightmareHead", "matGrimmNightmareHead"),
            RendererInfo("NightmareMask", "matGrimmMask"),
            RendererInfo("NightmareEyes", "matGrimmEyes"),
            RendererInfo("NightmareGlow", "matGrimmGlow"),
            RendererInfo("GrimmLegs", "matGrimmBlack"),
            RendererInfo("GrimmArmL", "matGrimmBlack"),
            RendererInfo("GrimmArmR", "matGrimmBlack")
        };

        /// <summary>
        /// Loads from this survivor's asset bundle, so assetBundle must be set before
        /// customRendererInfos is read.
        /// </summary>
        private CustomRendererInfo RendererInfo(string child, string material) =>
            new CustomRendererInfo { childName = child, material = Materials.LoadMaterial(assetBundle, material) };

        public override UnlockableDef characterUnlockableDef => GrimmUnlockables.characterUnlockableDef;

        public override ItemDisplaysBase itemDisplays => new GrimmItemDisplays();

        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }

        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeCharacter()
        {
            GrimmUnlockables.Init();

            base.InitializeCharacter();

            GrimmStates.Init();
            GrimmTokens.Init();
            GrimmSounds.Init();
            GrimmAssets.Init(assetBundle);
            GrimmBuffs.Init(assetBundle);
            GrimmFormHud.Init(assetBundle);

            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            // Runs last because it scales the model before adding the hitboxes as its children.
            AdditionalBodySetup();
        }

        private void AdditionalBodySetup()
        {
            foreach (CharacterModel.RendererInfo r in prefabCharacterModel.baseRendererInfos)
            {
                // Only renderers whose object name contains Cloak are touched, and the first check
                // skips entries that have no renderer.
                if (r.renderer && r.renderer.name.Contains("Cloak")) Materials.SetCull(r.defaultMaterial, false);
            }

            // This is the same ModelScale that places the camera in bodyInfo, so the view and the
            // model stay in step.
            prefabCharacterModel.transform.localScale = Vector3.one * GrimmConfig.ModelScale;
            if (displayPrefab)
            {
                displayPrefab.transform.localScale = Vector3.one * GrimmConfig.ModelScale;
            }

            bodyPrefab.AddComponent<GrimmForm>();
            bodyPrefab.AddComponent<GrimmVoice>();
            if (displayPrefab)
            {
                displayPrefab.AddComponent<GrimmDisplayVoice>();
                // The true argument includes inactive children. Every child whose name starts with
                // Nightmare is switched off, so the display model shows only the Troupe pieces.
                foreach (Transform t in displayPrefab.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name.StartsWith("Nightmare")) t.gameObject.SetActive(false);
                }
            }

            // Must follow the scaling above, because the boxes are children of the model. At
            // ModelScale 0.5 the 3 x 2.6 x 3.2 dash box covers 1.5 x 1.3 x 1.6 in the world, and
            // its centre moves in by half as well.
            CreateHitboxes();
        }

        private void CreateHitboxes()
        {
            AddHitboxGroup(prefabCharacterModel.gameObject, HitboxDash, new Vector3(0f, 1.1f, 0.4f), new Vector3(3f, 2.6f, 3.2f));
        }

        /// <summary>
        /// Creates one box named after the group, for example DashGroupBox, parented without
        /// keeping its world position, so center and size are read in the model's local space. The
        /// box's localScale serves as its size and its rotation follows the model.
        /// </summary>
        private static void AddHitboxGroup(GameObject model, string groupName, Vector3 center, Vector3 size)
        {
            Transform t = new GameObject(groupName + "Box").transform;
            t.SetParent(model.transform, false);
            t.localPosition = center;
            t.localRotation = Quaternion.identity;
            t.localScale = size;
            Prefabs.SetupHitBoxGroup(model, groupName, new Transform[] { t });
        }

    /// <summary>
    /// Drops the prefab's existing machines, then adds Body as the main machine with
    /// GenericCharacterMain and SpawnTeleporterState, plus Weapon and Weapon2. Skill defs pick
    /// their machine by these names: a skill on Body replaces the movement state while it runs, and
    /// Weapon skills run beside it.
    /// </summary>
    public override void InitializeEntityStateMachines()
    {
        Prefabs.ClearEntityStateMachines(bodyPrefab);

        Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(EntityStates.GenericCharacterMain), typeof(EntityStates.SpawnTeleporterState));
        Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
        Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
    }

    #region Skills
    /// <summary>
    /// Clears the existing slots, then fills the passive and one family per slot with a single
    /// skill each. The four Nightmare defs are built with the same helpers but are stored in
    /// GrimmForm's static fields instead of being added to a family.
    /// </summary>
    public override void InitializeSkills()
    {
        Skills.ClearGenericSkills(bodyPrefab);

        bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
        {
            enabled = true,
            skillNameToken = GRIMM_PREFIX + "PASSIVE_NAME",
            skillDescriptionToken = GRIMM_PREFIX + "PASSIVE_DESCRIPTION",
            icon = assetBundle.LoadAsset<Sprite>("texNightmareIcon")
        };

        Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);
        Skills.AddPrimarySkills(bodyPrefab, new SkillDef[] {
            Primary("GrimmFireball", "PRIMARY_FIREBALL", "texFireballIcon", typeof(FireballThrow))
        });

        Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);
        Skills.AddSecondarySkills(bodyPrefab, new SkillDef[] {
            Skill("GrimmFirebats", "SECONDARY_FIREBATS", "texFirebatIcon", typeof(Firebats), "Weapon", GrimmStaticValues.firebatCooldown, InterruptPriority.Skill, 1)
        });

        Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);
        // Teleport passes combat false, so it is neither a combat skill nor cancels sprinting, and
        // its stock count comes from teleportStocks.
        Skills.AddUtilitySkills(bodyPrefab, new SkillDef[] {
            Skill("GrimmTeleport", "UTILITY_TELEPORT", "texTeleportIcon", typeof(GrimmTeleport), "Body", GrimmStaticValues.teleportCooldown, InterruptPriority.PrioritySkill, GrimmStaticValues.teleportStocks, false)
        });

        Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);
        Skills.AddSpecialSkills(bodyPrefab, new SkillDef[] {
            Skill("GrimmFirePillars", "SPECIAL_PILLARS", "texPillarIcon", typeof(FirePillars), "Weapon", GrimmStaticValues.pillarCooldown, InterruptPriority.PrioritySkill, 1)
        });

        GrimmForm.nightmarePrimary = Primary("GrimmNightmareBolt", "NIGHTMARE_PRIMARY", "texNightmareBoltIcon", typeof(NightmareBolt));
        GrimmForm.nightmareSecondary = Skill("GrimmBalloon", "NIGHTMARE_SECONDARY", "texBalloonIcon", typeof(Balloon), "Body", GrimmStaticValues.balloonCooldown, InterruptPriority.PrioritySkill, 1);
        GrimmForm.nightmareUtility = Skill("GrimmNightmareDash", "NIGHTMARE_UTILITY", "texNightmareDashIcon", typeof(NightmareDash), "Body", GrimmStaticValues.dashCooldown, InterruptPriority.PrioritySkill, GrimmStaticValues.dashStocks);
        GrimmForm.nightmareSpecial = Skill("GrimmGroundSpikes", "NIGHTMARE_SPECIAL", "texSpikeIcon", typeof(GroundSpikes), "Body", GrimmStaticValues.spikeCooldown, InterruptPriority.PrioritySkill, 1);
    }

    /// <summary>
    /// Primaries are stepped defs with two steps, so successive uses hand BaseThrow step 0 and then
    /// step 1, which alternates the hand and the animation. The one-second grace is how long the
    /// combo position is kept between uses.
    /// </summary>
    private SteppedSkillDef Primary(string name, string tokenKey, string icon, Type state)
    {
        SteppedSkillDef def = Skills.CreateSkillDef<SteppedSkillDef>(new SkillDefInfo(
            name,
            GRIMM_PREFIX + tokenKey + "_NAME",
            GRIMM_PREFIX + tokenKey + "_DESCRIPTION",
            assetBundle.LoadAsset<Sprite>(icon),
            new SerializableEntityStateType(state),
            "Weapon",
            true
        ));
        def.stepCount = 2;
        def.stepGraceDuration = 1f;
        return def;
    }

    /// <summary>
    /// Shared builder for every non-primary skill. One stock recharges at a time and each use needs
    /// and spends one, so with stocks of 2 two uses can be banked. Stock refills when the skill is
    /// assigned, each use needs a fresh key press, and combat sets both the combat flag and sprint
    /// cancelling.
    /// </summary>
    private SkillDef Skill(string name, string tokenKey, string icon, Type state, string machine, float cooldown,
        InterruptPriority priority = InterruptPriority.Skill, int stocks = 1, bool combat = true)
    {
        return Skills.CreateSkillDef(new SkillDefInfo
        {
            skillName = name,
            skillNameToken = GRIMM_PREFIX + tokenKey + "_NAME",
            skillDescriptionToken = GRIMM_PREFIX + tokenKey + "_DESCRIPTION",
            skillIcon = assetBundle.LoadAsset<Sprite>(icon),
            activationState = new SerializableEntityStateType(state),
            activationStateMachineName = machine,
            interruptPriority = priority,
            baseRechargeInterval = cooldown,
            baseMaxStock = stocks,
            rechargeStock = 1,
            requiredStock = 1,
            stockToConsume = 1,
            fullRestockOnAssign = true,
            mustKeyPress = true,
            isCombatSkill = combat,
            cancelSprintingOnActivation = combat
        });
    }
    #endregion

        /// <summary>
        /// Registers a single default skin, built from the model's base renderer infos with the
        /// character icon.
        /// </summary>
        public override void InitializeSkins()
        {
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();
            CharacterModel.RendererInfo[] rendererInfos = prefabCharacterModel.baseRendererInfos;
            List<SkinDef> skins = new List<SkinDef>();

            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN",
                assetBundle.LoadAsset<Sprite>("texGrimmIcon"),
                rendererInfos,
                prefabCharacterModel.gameObject);

            skins.Add(defaultSkin);

            skinController.skins = skins.ToArray();
        }

        public override void InitializeCharacterMaster()
        {
            // The AI master is set up from the body prefab under masterName.
            GrimmAI.Init(bodyPrefab, masterName);
        }
    }
}
