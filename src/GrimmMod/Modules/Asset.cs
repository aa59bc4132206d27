/*
 * Loads assets. Bundles are read by file name from an AssetBundles folder next to the plug-in DLL,
 * which needs GrimmPlugin.instance set. Crosshairs are stock prefabs named with "Crosshair"
 * appended, so "Standard" loads Prefabs/Crosshair/StandardCrosshair.
 */
using System.IO;
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Asset
    {
        // A bundle from AssetBundles/ beside the plug-in.
        public static AssetBundle LoadAssetBundle(string bundleName) =>
            AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(GrimmPlugin.instance.Info.Location), "AssetBundles", bundleName));

        public static GameObject LoadCrosshair(string crosshairName) =>
            LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
    }
}
