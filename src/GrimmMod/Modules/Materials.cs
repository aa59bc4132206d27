using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Materials
    {
        public static Material LoadMaterial(AssetBundle assetBundle, string materialName) => assetBundle.LoadAsset<Material>(materialName);

        // Without culling both sides of a face are drawn.
        public static void SetCull(Material material, bool cull)
        {
            if (material) material.SetFloat("_Cull", cull ? 2f : 0f);
        }
    }
}
