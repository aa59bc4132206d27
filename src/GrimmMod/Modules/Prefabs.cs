/*
 * Builds and edits body prefabs. CreateBodyPrefab clones the stock Commando body and writes a
 * BodyInfo onto it. SetupCharacterModel then replaces the clone's model with the mod's own, links
 * the listed renderers and adds one hurtbox. It reads the ModelLocator, CharacterBody and
 * HealthComponent of that clone, so CreateBodyPrefab comes first. The other helpers add hitbox
 * groups and entity state machines.
 */
using System;
using System.Collections.Generic;
using EntityStates;
using GrimmMod.Modules.Characters;
using R2API;
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Prefabs
    {
        // A copy of the game's stock survivor body that carries the character's values.
        public static GameObject CreateBodyPrefab(BodyInfo bodyInfo)
        {
            GameObject bodyPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").InstantiateClone(bodyInfo.bodyName);

            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body._defaultCrosshairPrefab = bodyInfo.crosshair;
            body.preferredPodPrefab = bodyInfo.podPrefab;
            body.baseMaxHealth = bodyInfo.maxHealth;
            body.baseRegen = bodyInfo.healthRegen;
            body.baseArmor = bodyInfo.armor;
            body.baseDamage = bodyInfo.damage;
            body.baseMoveSpeed = bodyInfo.moveSpeed;
            body.baseJumpCount = bodyInfo.jumpCount;
            // The stock aim origin transform is kept and only moved.
            body.aimOriginTransform.localPosition = bodyInfo.aimOriginPosition;

            CameraTargetParams cameraTargetParams = bodyPrefab.GetComponent<CameraTargetParams>();
            cameraTargetParams.cameraPivotTransform.localPosition = bodyInfo.cameraPivotPosition;
            // A new camera params object is assigned rather than editing the existing one, so the
            // stock body's params object is left unchanged.
            cameraTargetParams.cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            cameraTargetParams.cameraParams.pivotVerticalOffset = bodyInfo.cameraParamsVerticalOffset;
            cameraTargetParams.cameraParams.idealLocalCameraPos = new Vector3(0f, 0f, bodyInfo.cameraParamsDepth);
            return bodyPrefab;
        }

        // Swaps the stock model for a copy of modelPrefab, drawn by its named children and hit through its MainHurtbox.
        public static GameObject SetupCharacterModel(GameObject bodyPrefab, GameObject modelPrefab, CustomRendererInfo[] rendererInfos)
        {
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            // The old model's parent is kept as the mount point before the old model is destroyed
            // at once.
            Transform modelBase = modelLocator.modelTransform.parent;
            UnityEngine.Object.DestroyImmediate(modelLocator.modelTransform.gameObject);

            // The false argument clones the model without network registration, unlike the body.
            GameObject model = modelPrefab.InstantiateClone(modelPrefab.name, false);
            // Passing false keeps the model's local position and rotation relative to the model
            // base.
            model.transform.SetParent(modelBase, false);
            modelLocator.modelTransform = model.transform;
            // The model prefab needs a ChildLocator, because both the renderers and the hurtbox
            // are found through it.
            ChildLocator childLocator = model.GetComponent<ChildLocator>();

            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();
            List<CharacterModel.RendererInfo> infos = new List<CharacterModel.RendererInfo>();
            foreach (CustomRendererInfo info in rendererInfos)
            {
                Transform child = childLocator.FindChild(info.childName);
                Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                // A child that is missing or has no Renderer is skipped, so baseRendererInfos can
                // hold fewer entries than rendererInfos.
                if (!renderer) continue;
                // With no material given, the renderer keeps its own materials, but its default
                // material is recorded as null.
                if (info.material) renderer.sharedMaterials = new Material[] { info.material };
                infos.Add(new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = info.material });
            }
            characterModel.baseRendererInfos = infos.ToArray();

            // The model must have a child named MainHurtbox, or this line throws.
            HurtBox hurtBox = childLocator.FindChild("MainHurtbox").gameObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = bodyPrefab.GetComponent<HealthComponent>();
            hurtBox.isBullseye = true;
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            hurtBoxGroup.hurtBoxes = new HurtBox[] { hurtBox };
            hurtBoxGroup.mainHurtBox = hurtBox;
            // The hurtbox and its group point at each other. The group holds just this one
            // hurtbox, which is also the main one.
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            return model;
        }

        public static void SetupHitBoxGroup(GameObject model, string groupName, Transform[] transforms)
        {
            List<HitBox> hitBoxes = new List<HitBox>();
            foreach (Transform t in transforms)
            {
                // Each transform becomes a HitBox in the group, in the order given.
                hitBoxes.Add(t.gameObject.AddComponent<HitBox>());
            }

            HitBoxGroup group = model.AddComponent<HitBoxGroup>();
            // The group is looked up by this name.
            group.groupName = groupName;
            group.hitBoxes = hitBoxes.ToArray();
        }

        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                // DestroyImmediate makes the removal take effect on the prefab right away, before
                // new machines are added.
                UnityEngine.Object.DestroyImmediate(machine);
            }
        }

        public static EntityStateMachine AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainState, Type initialState)
        {
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            // The machine starts in the initial state and goes back to the main state when a state
            // calls SetNextStateToMain.
            machine.mainStateType = new SerializableEntityStateType(mainState);
            machine.initialStateType = new SerializableEntityStateType(initialState);
            return machine;
        }

        /// <summary>
        /// A machine that starts and rests in Idle.
        /// </summary>
        public static EntityStateMachine AddEntityStateMachine(GameObject bodyPrefab, string machineName) =>
            AddMainEntityStateMachine(bodyPrefab, machineName, typeof(Idle), typeof(Idle));
    }
}
