// Stand-in for the game's bodies and content (RoR2): bodies with buffs and stats, health, motors, models, definitions and catalogs.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using Stubs;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex { None = -1 }

    public enum TeamIndex { None = -1, Neutral, Player, Monster }

    public struct TeamMask
    {
        int mask;

        public static TeamMask GetEnemyTeams(TeamIndex team) => new TeamMask { mask = ~(1 << (int)team) };

        public bool HasTeam(TeamIndex team) => team != TeamIndex.None && (mask & (1 << (int)team)) != 0;
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken;
        public string subtitleNameToken;
        public Texture portraitIcon;
        public Color bodyColor = Color.white;
        public GameObject _defaultCrosshairPrefab;
        public GameObject preferredPodPrefab;
        public float baseMaxHealth = 100f;
        public float baseRegen = 1f;
        public float baseArmor;
        public float baseDamage = 12f;
        public float baseMoveSpeed = 7f;
        public float baseAttackSpeed = 1f;
        public float baseCrit = 1f;
        public int baseJumpCount = 1;
        public Transform aimOriginTransform;
        public BodyIndex bodyIndex = BodyIndex.None;
        public bool isPlayerControlled;
        public CharacterMaster master;
        List<BuffDef> buffs = new List<BuffDef>();

        public float maxHealth { get; private set; }
        public float damage { get; private set; }
        public float armor { get; private set; }
        public float moveSpeed { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }

        /// <summary>
        /// Always true here; in the game it depends on which peer has authority over the body.
        /// </summary>
        public bool hasEffectiveAuthority => true;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public Vector3 footPosition => transform.position;
        /// <summary>
        /// One unit above the root here; the game takes this position from the body's core
        /// transform.
        /// </summary>
        public Vector3 corePosition => transform.position + Vector3.up;

        void Awake()
        {
            RecalculateStats();
            if (healthComponent) healthComponent.health = maxHealth;
        }

        public bool HasBuff(BuffDef buffDef) => buffs.Contains(buffDef);

        public void AddBuff(BuffDef buffDef)
        {
            buffs.Add(buffDef);
            Events.Log("buff " + buffDef.name + " added to " + name);
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (!buffs.Remove(buffDef)) return;
            Events.Log("buff " + buffDef.name + " removed from " + name);
            RecalculateStats();
        }

        public void RecalculateStats()
        {
            RecalculateStatsAPI.StatHookEventArgs args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.Raise(this, args);
            // Stats here come only from the base fields, the hook's damage, armor and speed adds,
            // and ArmorBoost; the game also adds level growth and items.
            maxHealth = baseMaxHealth;
            damage = baseDamage * (1f + args.damageMultAdd);
            armor = baseArmor + args.armorAdd + (HasBuff(RoR2Content.Buffs.ArmorBoost) ? 100f : 0f);
            moveSpeed = baseMoveSpeed * (1f + args.moveSpeedMultAdd);
            attackSpeed = baseAttackSpeed;
            crit = baseCrit;
        }
    }

    public class DamageInfo
    {
        public float damage;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public CharacterBody body => GetComponent<CharacterBody>();
        public bool alive => health > 0f;
        /// <summary>
        /// Health alone here; in the game, combined health also counts shield and barrier, and full
        /// combined health counts max shield.
        /// </summary>
        public float combinedHealth => health;
        public float fullCombinedHealth => body.maxHealth;

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (body.HasBuff(RoR2Content.Buffs.HiddenInvincibility)) return;
            // Damage is taken in full here; in the game, armor reduces incoming damage first.
            health = Mathf.Max(0f, health - damageInfo.damage);
            Events.Log("damage " + damageInfo.damage + " to " + name);
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.Player;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;

        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOriginTransform.position;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward = Vector3.forward;
        public Vector3 moveVector;
    }

    // Moves its body by its velocity, never below the floor, grounded on it.
    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public bool isGrounded { get; private set; } = true;

        public KinematicCharacterController.KinematicCharacterMotor Motor => GetComponent<KinematicCharacterController.KinematicCharacterMotor>();

        internal void Unground() => isGrounded = false;

        void FixedUpdate()
        {
            // Gravity here is a fixed 20 units per second squared, and the floor is the plane y =
            // 0 rather than the kinematic motor's collisions; at 50 steps per second, each
            // airborne step lowers velocity.y by 0.4.
            if (!isGrounded) velocity.y -= 20f * Time.fixedDeltaTime;
            Vector3 position = transform.position + velocity * Time.fixedDeltaTime;
            isGrounded = position.y <= 0f;
            if (isGrounded)
            {
                position.y = 0f;
                velocity.y = Mathf.Max(velocity.y, 0f);
            }
            transform.position = position;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];

        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public int invisibilityCount;
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public bool isBullseye;
        public HurtBoxGroup hurtBoxGroup;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
    }

    public class HitBox : MonoBehaviour
    {
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }

    public class CharacterCameraParams : ScriptableObject
    {
        public float pivotVerticalOffset;
        public Vector3 idealLocalCameraPos;
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public Transform cameraPivotTransform;
        public CharacterCameraParams cameraParams;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup
        {
        }

        public KeyAssetRuleGroup[] keyAssetRuleGroups;
    }

    public class SkinDef : ScriptableObject
    {
        public string nameToken;
        public Sprite icon;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObject rootObject;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public Color primaryColor;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
    }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
    }

    public class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef HiddenInvincibility = new BuffDef { name = "HiddenInvincibility" };
            public static readonly BuffDef ArmorBoost = new BuffDef { name = "ArmorBoost" };
        }

        public static class GameEndings
        {
            public static readonly GameEndingDef MainEnding = new GameEndingDef { name = "MainEnding", isWin = true };
            public static readonly GameEndingDef ObliterationEnding = new GameEndingDef { name = "ObliterationEnding" };
            public static readonly GameEndingDef StandardLoss = new GameEndingDef { name = "StandardLoss" };
        }
    }

    public enum DifficultyIndex { Easy, Normal, Hard }

    public class DifficultyDef
    {
        public readonly float scalingValue;

        internal DifficultyDef(float scalingValue)
        {
            this.scalingValue = scalingValue;
        }
    }

    public static class DifficultyCatalog
    {
        public static DifficultyDef GetDifficultyDef(DifficultyIndex difficultyIndex) => new DifficultyDef((int)difficultyIndex + 1);
    }

    public class RunReport
    {
        public GameEndingDef gameEnding;
    }

    public class Run
    {
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        public DifficultyIndex selectedDifficulty;

        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            Events.Log("run over: " + gameEndingDef.name + " on " + selectedDifficulty);
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef });
        }
    }

    public static class BodyCatalog
    {
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Registry.bodies.FindIndex(b => b.name == bodyName);
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => StockAssets.Load(path) as T;
    }

    public static class Language
    {
        // The token's text in the language, else in English, else the token itself.
        public static string GetString(string token, string language) =>
            LanguageAPI.Lookup(token, language) ?? LanguageAPI.Lookup(token, "en") ?? token;
    }

    public class LocalUser
    {
        CharacterBody body;
        internal readonly List<Achievements.BaseAchievement> achievements = new List<Achievements.BaseAchievement>();

        public Rewired.Player inputPlayer;
        public bool isUIFocused;
        internal event Action onBodyChanged;

        public CharacterBody cachedBody
        {
            get => body;
            set
            {
                body = value;
                onBodyChanged?.Invoke();
            }
        }
    }

    public static class LocalUserManager
    {
        internal static LocalUser first;

        public static LocalUser GetFirstLocalUser() => first;
    }

    public static class PauseManager
    {
        /// <summary>
        /// Always false here, so the game is never paused; the game reports its real pause state.
        /// </summary>
        public static bool isPaused => false;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;

        /// <summary>
        /// Only the identifier and the reward identifier are kept here; the prerequisite, lunar
        /// coin reward and server tracker type are dropped, though the game's attribute stores
        /// them.
        /// </summary>
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
        }
    }
}

namespace RoR2.Achievements
{
    // Installed for the local user; the body requirement follows the user's body.
    public abstract class BaseAchievement
    {
        internal LocalUser localUser;
        internal RegisterAchievementAttribute registration;
        BodyIndex requiredBodyIndex = BodyIndex.None;
        bool meetsBodyRequirement;

        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;

        public virtual void OnInstall()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            localUser.onBodyChanged += CheckBody;
            CheckBody();
        }

        public virtual void OnUninstall()
        {
            localUser.onBodyChanged -= CheckBody;
            if (meetsBodyRequirement)
            {
                meetsBodyRequirement = false;
                OnBodyRequirementBroken();
            }
        }

        public virtual void OnBodyRequirementMet() { }

        public virtual void OnBodyRequirementBroken() { }

        void CheckBody()
        {
            CharacterBody body = localUser.cachedBody;
            bool meets = requiredBodyIndex != BodyIndex.None && body && body.bodyIndex == requiredBodyIndex;
            if (meets == meetsBodyRequirement) return;
            meetsBodyRequirement = meets;
            if (meets) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        public void Grant()
        {
            // Granting here only looks up the reward and logs it; the game also records the
            // achievement and unlocks the reward in the user's profile.
            UnlockableDef reward = Registry.unlockables.FirstOrDefault(u => u.cachedName == registration.unlockableRewardIdentifier);
            Events.Log("achievement " + registration.identifier + " granted, unlockable " + (reward ? reward.cachedName : "none"));
        }
    }
}
