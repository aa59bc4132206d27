/*
 * Starts the mod. It stores the instance first, because loading the asset bundle reads
 * GrimmPlugin.instance.Info.Location. It then hands over the logger and binds the config before
 * the survivor is built.
 */
using BepInEx;
using GrimmMod.Survivors.Grimm;

namespace GrimmMod
{
    // The plug-in the loader starts: binds the config, then builds Grimm.
    [BepInPlugin(GUID, NAME, VERSION)]
    public class GrimmPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.Zalrivo.Grimm";
        public const string NAME = "Grimm";
        public const string VERSION = "1.0.0";

        public static GrimmPlugin instance;

        void Awake()
        {
            instance = this;
            Log.Init(Logger);
            GrimmConfig.Init(Config);
            new GrimmSurvivor().Initialize();
        }
    }
}
