/*
 * Base for one character type T with a single shared instance. Initialize records that instance
 * and loads the asset bundle, then builds the body. Building the body means a body prefab filled
 * from BodyInfo, the bundle's model swapped in with its renderers, and item display rules set on
 * the model's CharacterModel. Subclasses supply the names, values and storage. The state machine,
 * skill, skin and master steps are only declared here and are not called by this class.
 */
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules.Characters
{
    // A character built from the game's stock body: its values, its model from the bundle and its item displays.
    public abstract class CharacterBase<T> where T : CharacterBase<T>
    {
        public static T instance;

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }
        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public virtual void Initialize()
        {
            instance = (T)this;
            // The bundle must be loaded before InitializeCharacter, which loads the model prefab
            // from it.
            assetBundle = Asset.LoadAssetBundle(assetBundleName);
            InitializeCharacter();
        }

        public virtual void InitializeCharacter()
        {
            bodyPrefab = Prefabs.CreateBodyPrefab(bodyInfo);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            // The model has to be in place before item displays, which attach to its
            // CharacterModel.
            characterModelObject = Prefabs.SetupCharacterModel(bodyPrefab, assetBundle.LoadAsset<GameObject>(modelPrefabName), customRendererInfos);
            prefabCharacterModel = characterModelObject.GetComponent<CharacterModel>();
            itemDisplays.SetItemDisplays(prefabCharacterModel);
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
