using BepInEx.Configuration;
using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Config
    {
        // The main key went down this frame with every modifier held.
        public static bool GetKeyPressed(KeyboardShortcut shortcut)
        {
            foreach (KeyCode modifier in shortcut.Modifiers)
            {
                if (!Input.GetKey(modifier)) return false;
            }
            return Input.GetKeyDown(shortcut.MainKey);
        }
    }
}
