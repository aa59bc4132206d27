/*
 * Creates a new SkinDef instance for a skin, using the one skin name as both its object name and
 * its name token.
 */
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Skins
    {
        public static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root)
        {
            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skinName;
            skinDef.nameToken = skinName;
            skinDef.icon = skinIcon;
            skinDef.rendererInfos = rendererInfos;
            skinDef.rootObject = root;
            return skinDef;
        }
    }
}
