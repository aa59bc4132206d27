// Controls that only the stand-ins have: stepping the world, pressing keys, the event log, the registries, signing in, loading plug-ins and the placeholder stock assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.Achievements;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Stubs
{
    // What only the game would show, one line an event.
    public static class Events
    {
        static readonly List<string> lines = new List<string>();

        public static IReadOnlyList<string> Lines => lines;

        public static void Log(string line) => lines.Add(line);

        public static void Clear() => lines.Clear();
    }

    public static class World
    {
        public const int FloorLayer = 11;
        static readonly List<GameObject> persistent = new List<GameObject>();

        // One fixed step: Start for the new, then FixedUpdate and Update for all; a pressed key is down for this step only.
        public static void Step()
        {
            Time.time += Time.fixedDeltaTime;
            Behaviour[] behaviours = Scene.Behaviours().ToArray();
            foreach (Behaviour b in behaviours)
            {
                if (b && !b.started)
                {
                    b.started = true;
                    Scene.Send(b, "Start");
                }
            }
            foreach (Behaviour b in behaviours) if (b) Scene.Send(b, "FixedUpdate");
            foreach (Behaviour b in behaviours) if (b) Scene.Send(b, "Update");
            ReleaseKeys();
        }

        static void ReleaseKeys()
        {
            Input.down = KeyCode.None;
            Input.held.Clear();
            Gamepad.pressed = null;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Step();
        }

        // Empties the scene (but for the loaded plug-ins), the event log and the input, and reseeds the rolls.
        public static void Reset()
        {
            foreach (GameObject root in Scene.roots.ToArray()) if (!persistent.Contains(root)) Scene.Destroy(root);
            ReleaseKeys();
            if (LocalUserManager.first != null) LocalUserManager.first.cachedBody = null;
            Random.Seed(1);
            Events.Clear();
        }

        // Loads an assembly as the mod loader does: each plug-in class is added to the manager object and wakes.
        public static BaseUnityPlugin[] LoadPlugins(string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            GameObject manager = new GameObject("BepInEx_Manager");
            persistent.Add(manager);
            // Plug-ins are added in the order the assembly lists their types, and dependency
            // attributes are not read. BepInEx instead orders plug-ins by their declared
            // dependencies and skips any whose dependencies are missing.
            return assembly.GetTypes()
                .Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BepInPlugin>() != null)
                .Select(t => (BaseUnityPlugin)manager.AddComponent(t))
                .ToArray();
        }

        // The local user, with a keyboard and one pad, and the achievements of every loaded assembly installed.
        public static LocalUser SignIn()
        {
            LocalUser user = new LocalUser { inputPlayer = new Rewired.Player() };
            LocalUserManager.first?.achievements.ForEach(a => a.OnUninstall());
            LocalUserManager.first = user;
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types))
            {
                RegisterAchievementAttribute registration = type.GetCustomAttribute<RegisterAchievementAttribute>();
                if (registration == null || type.IsAbstract || !typeof(BaseAchievement).IsAssignableFrom(type)) continue;
                BaseAchievement achievement = (BaseAchievement)Activator.CreateInstance(type);
                achievement.localUser = user;
                achievement.registration = registration;
                user.achievements.Add(achievement);
                achievement.OnInstall();
            }
            return user;
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    public static class Keys
    {
        // The key goes down for the next step with its modifiers held.
        public static void Press(KeyCode key, params KeyCode[] modifiers)
        {
            Input.down = key;
            Input.held.Clear();
            Input.held.UnionWith(modifiers.Append(key));
            Rewired.Player.ControllerHelper controllers = LocalUserManager.first.inputPlayer.controllers;
            controllers.lastActive = controllers.keyboard;
        }

        // "up", "down", "left" or "right" on the pad's D-pad, for the next step.
        public static void PressDPad(string button)
        {
            Gamepad.pressed = button;
            Rewired.Player.ControllerHelper controllers = LocalUserManager.first.inputPlayer.controllers;
            controllers.lastActive = controllers.Joysticks[0];
        }
    }

    internal class Gamepad : Rewired.IGamepadTemplate, Rewired.IControllerTemplateDPad
    {
        internal static string pressed;

        class Button : Rewired.IControllerTemplateButton
        {
            internal string button;
            public bool justPressed => pressed == button;
        }

        public Rewired.IControllerTemplateDPad dPad => this;
        public Rewired.IControllerTemplateButton up { get; } = new Button { button = "up" };
        public Rewired.IControllerTemplateButton down { get; } = new Button { button = "down" };
        public Rewired.IControllerTemplateButton left { get; } = new Button { button = "left" };
        public Rewired.IControllerTemplateButton right { get; } = new Button { button = "right" };
    }

    // Every random roll comes from here, so runs repeat.
    public static class Random
    {
        static System.Random source = new System.Random(1);

        public static void Seed(int seed) => source = new System.Random(seed);

        public static float Roll() => (float)source.NextDouble();
    }

    // What the mod registered, as the game's catalogs see it.
    public static class Registry
    {
        public static readonly List<GameObject> bodies = new List<GameObject>();
        public static readonly List<GameObject> masters = new List<GameObject>();
        public static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static readonly List<GameObject> projectiles = new List<GameObject>();
        public static readonly List<GameObject> effects = new List<GameObject>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();
        public static readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public static readonly List<Type> entityStates = new List<Type>();
    }

    // Placeholder stock assets by key, made once each; an unknown key gives null.
    public static class StockAssets
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Func<GameObject>> makers = new Dictionary<string, Func<GameObject>>
        {
            ["RoR2/Base/Imp/ImpactImpSwipe.prefab"] = () => Visual("ImpactImpSwipe", new Color(0.6f, 0.1f, 0.9f), false),
            ["RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab"] = () => Visual("OmniExplosionVFXLemurianBruiserFireballImpact", new Color(1f, 0.5f, 0.1f), false),
            ["RoR2/Base/IgniteOnKill/IgniteExplosionVFX.prefab"] = () => Visual("IgniteExplosionVFX", new Color(1f, 0.4f, 0f), false),
            ["RoR2/Base/Huntress/HuntressBlinkEffect.prefab"] = () => Visual("HuntressBlinkEffect", new Color(0.3f, 0.8f, 1f), false),
            ["RoR2/Base/Grandparent/IgniteDirectionalExplosionVFX.prefab"] = () => Visual("IgniteDirectionalExplosionVFX", new Color(1f, 0.3f, 0f), false),
            ["RoR2/Base/BeetleGuard/BeetleGuardGroundSlam.prefab"] = () => Visual("BeetleGuardGroundSlam", new Color(0.6f, 0.5f, 0.3f), false),
            ["RoR2/Base/Common/GenericDelayBlast.prefab"] = () => Visual("GenericDelayBlast", new Color(1f, 1f, 1f), false),
            ["RoR2/Base/LemurianBruiser/MegaFireballGhost.prefab"] = () => Visual("MegaFireballGhost", new Color(1f, 0.45f, 0f), true),
            ["RoR2/Base/Lemurian/FireballGhost.prefab"] = () => Visual("FireballGhost", new Color(1f, 0.6f, 0.1f), true),
            ["RoR2/Base/Lemurian/Fireball.prefab"] = Fireball,
            ["RoR2/Base/Commando/FMJRamping.prefab"] = () =>
            {
                GameObject p = Projectile("FMJRamping", Visual("FMJRampingGhost", new Color(1f, 0.9f, 0.5f), true), 120f, 1.5f);
                p.AddComponent<ProjectileOverlapAttack>().impactEffect = Visual("FMJImpact", new Color(1f, 0.9f, 0.5f), false);
                p.AddComponent<ProjectileSingleTargetImpact>();
                return p;
            },
            ["RoR2/Base/Mage/MageFireboltBasic.prefab"] = () =>
            {
                GameObject p = Projectile("MageFireboltBasic", Visual("MageFireboltGhost", new Color(1f, 0.5f, 0.1f), true), 80f, 4f);
                p.AddComponent<ProjectileSingleTargetImpact>().impactEffect = Visual("MageFireboltImpact", new Color(1f, 0.5f, 0.1f), false);
                return p;
            },
            ["RoR2/Base/Brother/BrotherFirePillar.prefab"] = () =>
            {
                GameObject p = Projectile("BrotherFirePillar", Visual("BrotherFirePillarGhost", new Color(1f, 0.3f, 0.1f), true), 0f, 10f);
                p.AddComponent<DestroyOnTimer>().duration = 10f;
                GameObject zone = Prefab("DotZone", p.transform);
                zone.AddComponent<ProjectileDotZone>();
                zone.AddComponent<ProjectileImpactExplosion>().lifetime = 8f;
                return p;
            },
            ["RoR2/Base/BeetleGuard/Sunder.prefab"] = () =>
            {
                GameObject p = Projectile("Sunder", Visual("SunderGhost", new Color(0.7f, 0.6f, 0.4f), true), 60f, 2f);
                p.AddComponent<ProjectileOverlapAttack>().impactEffect = Visual("SunderImpact", new Color(0.7f, 0.6f, 0.4f), false);
                return p;
            },
            ["Prefabs/NetworkedObjects/SurvivorPod"] = () => Prefab("SurvivorPod", null),
            ["Prefabs/Crosshair/StandardCrosshair"] = () => Prefab("StandardCrosshair", null),
            ["Prefabs/CharacterBodies/CommandoBody"] = Body,
            ["Prefabs/CharacterMasters/CommandoMonsterMaster"] = () =>
            {
                GameObject master = Prefab("CommandoMonsterMaster", null);
                master.AddComponent<CharacterMaster>();
                master.AddComponent<AISkillDriver>().customName = "ShootAtEnemy";
                master.AddComponent<AISkillDriver>().customName = "ChaseEnemy";
                return master;
            },
            ["Prefabs/HUDSimple"] = Hud,
        };

        public static UnityEngine.Object Load(string key)
        {
            if (key == null) return null;
            if (!loaded.TryGetValue(key, out GameObject asset) && makers.TryGetValue(key, out Func<GameObject> make)) loaded[key] = asset = make();
            return asset;
        }

        static GameObject Prefab(string name, Transform parent)
        {
            GameObject gameObject = new GameObject(name, true, false);
            if (parent) gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        static Texture2D Texture(string name, Color color)
        {
            Texture2D texture = new Texture2D(2, 1, TextureFormat.ARGB32, false) { name = name };
            texture.SetPixels(new[] { color, new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, 0.5f) });
            return texture;
        }

        // An effect or ghost: a coloured material, particles, a light and, for a ghost, a textured trail.
        static GameObject Visual(string name, Color color, bool ghost)
        {
            GameObject visual = Prefab(name, null);
            Material material = new Material("mat" + name);
            material.SetColor("_TintColor", color);
            if (ghost) material.SetTexture("_RemapTex", Texture("texRamp" + name, color));
            visual.AddComponent<Renderer>().sharedMaterials = new[] { material };
            ParticleSystem particles = visual.AddComponent<ParticleSystem>();
            particles.startColor = new ParticleSystem.MinMaxGradient(color);
            Gradient gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(color, 0f), new GradientColorKey(Color.white, 1f) }, new GradientAlphaKey[0]);
            particles.colorOverLifetimeEnabled = true;
            particles.colorOverLifetimeColor = new ParticleSystem.MinMaxGradient(gradient);
            visual.AddComponent<Light>().color = color;
            if (ghost) visual.AddComponent<TrailRenderer>().colorGradient = gradient;
            return visual;
        }

        static GameObject Projectile(string name, GameObject ghost, float speed, float lifetime)
        {
            GameObject projectile = Prefab(name, null);
            projectile.AddComponent<ProjectileController>().ghostPrefab = ghost;
            ProjectileSimple simple = projectile.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = speed;
            simple.lifetime = lifetime;
            projectile.AddComponent<ProjectileDamage>();
            return projectile;
        }

        // The Lemurian fireball: its ghost behind an address, one impact effect in both of its slots.
        static GameObject Fireball()
        {
            GameObject fireball = Projectile("Fireball", null, 60f, 5f);
            fireball.GetComponent<ProjectileController>().ghostPrefabAddress = new AssetReferenceT<GameObject>("RoR2/Base/Lemurian/FireballGhost.prefab");
            ProjectileImpactExplosion impact = fireball.AddComponent<ProjectileImpactExplosion>();
            impact.impactEffect = impact.explosionEffect = Visual("FireballImpact", new Color(1f, 0.6f, 0.1f), false);
            return fireball;
        }

        // The stock survivor body: stats, motor, input, model with a hurtbox, and Body and Weapon state machines.
        static GameObject Body()
        {
            GameObject body = Prefab("CommandoBody", null);
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            body.AddComponent<HealthComponent>();
            body.AddComponent<TeamComponent>();
            body.AddComponent<InputBankTest>();
            body.AddComponent<CharacterMotor>();
            body.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
            body.AddComponent<CharacterDirection>();
            body.AddComponent<SkillLocator>();
            characterBody.aimOriginTransform = Prefab("AimOrigin", body.transform).transform;
            characterBody.aimOriginTransform.localPosition = new Vector3(0f, 1.5f, 0f);
            body.AddComponent<CameraTargetParams>().cameraPivotTransform = Prefab("CameraPivot", body.transform).transform;

            GameObject model = Prefab("mdlCommando", Prefab("ModelBase", body.transform).transform);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            model.AddComponent<CharacterModel>().body = characterBody;
            HurtBox hurtBox = Prefab("MainHurtbox", model.transform).AddComponent<HurtBox>();
            hurtBox.transform.localPosition = Vector3.up;
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            hurtBox.isBullseye = true;
            model.AddComponent<ChildLocator>().transformPairs = new[] { new ChildLocator.NameTransformPair { name = "MainHurtbox", transform = hurtBox.transform } };

            foreach (string machineName in new[] { "Body", "Weapon" })
            {
                EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.initialStateType = machine.mainStateType = new EntityStates.SerializableEntityStateType(machineName == "Body" ? typeof(EntityStates.GenericCharacterMain) : typeof(EntityStates.Idle));
            }
            return body;
        }

        // The HUD: four skill icons in a row, each with its icon, texts, panels, tooltip and bind display.
        static GameObject Hud()
        {
            GameObject hud = new GameObject("HUDSimple", true, true);
            GameObject row = new GameObject("SkillIconContainer", true, true);
            row.transform.SetParent(hud.transform, false);
            List<SkillIcon> icons = new List<SkillIcon>();
            for (int i = 0; i < 4; i++)
            {
                GameObject root = new GameObject("Skill" + (i + 1) + "Root", true, true);
                root.transform.SetParent(row.transform, false);
                ((RectTransform)root.transform).anchoredPosition = new Vector2(80f * i, 0f);
                root.AddComponent<Animator>();
                SkillIcon icon = root.AddComponent<SkillIcon>();
                icon.iconImage = Part(root, "IconImage").AddComponent<Image>();
                icon.cooldownText = Part(root, "CooldownText").AddComponent<TextMeshProUGUI>();
                icon.stockText = Part(root, "StockText").AddComponent<TextMeshProUGUI>();
                icon.isReadyPanelObject = Part(root, "IsReadyPanel");
                icon.flashPanelObject = Part(root, "FlashPanel");
                icon.cooldownRemapPanel = Part(root, "CooldownRemapPanel").AddComponent<RawImage>();
                icon.tooltipProvider = root.AddComponent<TooltipProvider>();
                GameObject bind = Part(root, "SkillKeyText");
                bind.AddComponent<TextMeshProUGUI>().text = "M" + (i + 1);
                bind.AddComponent<InputBindingDisplayController>();
                icons.Add(icon);
            }
            hud.AddComponent<HUD>().skillIcons = icons.ToArray();
            return hud;
        }

        static GameObject Part(GameObject parent, string name)
        {
            GameObject part = new GameObject(name, true, true);
            part.transform.SetParent(parent.transform, false);
            return part;
        }

        // A placeholder bundle is a text list: "texture NAME", "material NAME", or "prefab NAME CHILD..." where a child ending in * is a mesh
        // and one written NAME@X,Y,Z sits at that local position.
        internal static AssetBundle ReadBundle(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#")) continue;
                List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
                switch (words[0])
                {
                    case "texture":
                        assets.Add(Texture(words[1], Color.white));
                        assets.Add(new Sprite { name = words[1] });
                        break;
                    case "material":
                        Material material = new Material(words[1]);
                        material.SetColor("_Color", Color.white);
                        material.SetFloat("_Cull", 2f);
                        assets.Add(material);
                        break;
                    case "prefab":
                        GameObject prefab = Prefab(words[1], null);
                        List<ChildLocator.NameTransformPair> pairs = new List<ChildLocator.NameTransformPair>();
                        foreach (string word in words.Skip(2))
                        {
                            string[] placed = word.TrimEnd('*').Split('@');
                            GameObject child = Prefab(placed[0], prefab.transform);
                            if (placed.Length > 1)
                            {
                                float[] at = placed[1].Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                                child.transform.localPosition = new Vector3(at[0], at[1], at[2]);
                            }
                            if (word.EndsWith("*")) child.AddComponent<Renderer>();
                            pairs.Add(new ChildLocator.NameTransformPair { name = child.name, transform = child.transform });
                        }
                        prefab.AddComponent<ChildLocator>().transformPairs = pairs.ToArray();
                        assets.Add(prefab);
                        break;
                }
                bundle.assets[words[1]] = assets;
            }
            return bundle;
        }
    }
}
