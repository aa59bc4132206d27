// Stand-in for MonoMod's generated hooks (On.RoR2.UI): HUD.Awake wrapped by each added hook.
using System.Collections.Generic;

namespace On.RoR2.UI
{
    public static class HUD
    {
        public delegate void orig_Awake(global::RoR2.UI.HUD self);

        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);

        static readonly List<hook_Awake> hooks = new List<hook_Awake>();

        public static event hook_Awake Awake
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        // The last hook added runs first and calls the ones before it.
        internal static void InvokeAwake(global::RoR2.UI.HUD self)
        {
            orig_Awake call = hud => { };
            foreach (hook_Awake hook in hooks)
            {
                orig_Awake inner = call;
                call = hud => hook(inner, hud);
            }
            call(self);
        }
    }
}
