/*
 * Adds a survivor entry to the character build. After the base body and model exist, it loads the
 * display prefab from the bundle. It then fills a SurvivorDef with the body, the display, the
 * colour, the sort position, the unlockable and tokens built from survivorTokenPrefix. Last, it
 * registers both the body and the survivor.
 */
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules.Characters
{
    // A playable character: the body, its display and its survivor entry.
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>
    {
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();
            displayPrefab = assetBundle.LoadAsset<GameObject>(displayPrefabName);

            BodyInfo info = bodyInfo;
            SurvivorDef survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            // The survivor's cachedName is the body name, which is what a lookup such as
            // "GrimmBody" matches.
            survivor.cachedName = bodyName;
            survivor.bodyPrefab = bodyPrefab;
            survivor.displayPrefab = displayPrefab;
            survivor.primaryColor = info.bodyColor;
            // A prefix of "GRIMM_" gives "GRIMM_NAME", "GRIMM_DESCRIPTION", "GRIMM_OUTRO_FLAVOR"
            // and "GRIMM_OUTRO_FAILURE".
            survivor.displayNameToken = survivorTokenPrefix + "NAME";
            survivor.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivor.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivor.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
            survivor.desiredSortPosition = info.sortPosition;
            survivor.unlockableDef = characterUnlockableDef;

            // Registration comes last, once every field of the body and survivor has been set.
            Content.AddCharacterBodyPrefab(bodyPrefab);
            Content.AddSurvivorDef(survivor);
        }
    }
}
