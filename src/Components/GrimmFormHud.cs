/*
 * Adds a transform icon to every HUD, copied from the Special skill icon and kept above it,
 * showing the target's form, bind and transform cooldown. Init loads the two sprites and hooks
 * HUD.Awake so each HUD gets this component with its HUD set. Update looks for a GrimmForm on the
 * HUD's target body, builds the icon the first time it is needed, and each frame sets its sprite,
 * bind label, dimming, countdown and ready panel from that component. Build strips the copy of the
 * parts that would drive it as a skill icon.
 */
using RoR2;
using RoR2.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GrimmMod.Survivors.Grimm.Components
{
    public class GrimmFormHud : MonoBehaviour
    {
        /// <summary>
        /// Set by Init; both stay null until it runs.
        /// </summary>
        static Sprite troupeSprite;
        static Sprite nightmareSprite;

        // The transform icon's place over the Special row.
        const float AboveSpecial = 1.45f;

        HUD hud;
        GameObject icon;
        Image image;
        TextMeshProUGUI keyText;
        TextMeshProUGUI cooldownText;
        GameObject readyPanel;

        public static void Init(AssetBundle assetBundle)
        {
            troupeSprite = assetBundle.LoadAsset<Sprite>("texGrimmIcon");
            nightmareSprite = assetBundle.LoadAsset<Sprite>("texNightmareIcon");

            // The hook runs the HUD's own Awake first and then attaches this component, so each
            // HUD created after Init carries one.
            On.RoR2.UI.HUD.Awake += (orig, self) =>
            {
                orig(self);
                self.gameObject.AddComponent<GrimmFormHud>().hud = self;
            };
        }

        void Update()
        {
            // Without a GrimmForm target the icon is hidden, not destroyed, so it comes back when
            // the target changes back to a body that has one.
            GrimmForm grimmForm = this.hud && this.hud.targetBodyObject ? this.hud.targetBodyObject.GetComponent<GrimmForm>() : null;
            if (!grimmForm)
            {
                if (this.icon)
                {
                    this.icon.SetActive(false);
                }
                return;
            }

            // Build fails while the skill icons are not set up yet, and Update tries again next
            // frame.
            if (!this.icon && !this.Build())
            {
                return;
            }

            this.icon.SetActive(true);
            // The sprite shows the other form, the one the next transform leads to.
            this.image.sprite = grimmForm.IsNightmare ? troupeSprite : nightmareSprite;

            if (this.keyText)
            {
                this.keyText.text = KeyLabel();
            }

            // Dimmed until the cooldown runs out; the ready panel lights up
            // over the icon once it has.
            float remaining = grimmForm.TransformCooldownRemaining;
            bool ready = remaining <= 0f;
            // Grey at 0.45 while the cooldown runs.
            this.image.color = ready ? Color.white : new Color(0.45f, 0.45f, 0.45f, 1f);
            if (this.cooldownText)
            {
                this.cooldownText.gameObject.SetActive(!ready);
                if (!ready)
                {
                    // Rounds up, so 2.3 s left reads 3 and the last partial second reads 1.
                    this.cooldownText.text = Mathf.CeilToInt(remaining).ToString();
                }
            }
            if (this.readyPanel)
            {
                this.readyPanel.SetActive(ready);
            }
        }

        // Copies the Special row's icon and sets it just above it.
        bool Build()
        {
            if (this.hud.skillIcons == null || this.hud.skillIcons.Length == 0)
            {
                return false;
            }

            // The last entry of skillIcons is taken as the Special row.
            SkillIcon special = this.hud.skillIcons[this.hud.skillIcons.Length - 1];
            if (!special)
            {
                return false;
            }

            // Same parent as the Special icon, so the copy sits in the same panel.
            this.icon = UnityEngine.Object.Instantiate(special.gameObject, special.transform.parent);
            this.icon.name = "GrimmTransformIcon";
            // Placed right after Special among its siblings.
            this.icon.transform.SetSiblingIndex(special.transform.GetSiblingIndex() + 1);

            // Its button meaning comes off it: cooldowns come from the component, and
            // the animator, the bind text and the stock readout would fight it.
            SkillIcon skillIcon = this.icon.GetComponent<SkillIcon>();
            // These references are taken before the SkillIcon is destroyed; the objects they point
            // to stay on the copy.
            this.image = skillIcon.iconImage;
            this.cooldownText = skillIcon.cooldownText;
            this.readyPanel = skillIcon.isReadyPanelObject;

            if (skillIcon.stockText)
            {
                skillIcon.stockText.gameObject.SetActive(false);
            }
            if (skillIcon.cooldownRemapPanel)
            {
                skillIcon.cooldownRemapPanel.gameObject.SetActive(false);
            }
            if (skillIcon.flashPanelObject)
            {
                skillIcon.flashPanelObject.SetActive(false);
            }
            if (skillIcon.tooltipProvider)
            {
                skillIcon.tooltipProvider.titleToken = GrimmSurvivor.GRIMM_PREFIX + "PASSIVE_NAME";
                skillIcon.tooltipProvider.bodyToken = GrimmSurvivor.GRIMM_PREFIX + "PASSIVE_DESCRIPTION";
            }
            // DestroyImmediate rather than Destroy, which waits until the end of the frame, so the
            // copied SkillIcon gets no further update on the copy.
            UnityEngine.Object.DestroyImmediate(skillIcon);

            Animator animator = this.icon.GetComponent<Animator>();
            if (animator)
            {
                UnityEngine.Object.DestroyImmediate(animator);
            }

            foreach (InputBindingDisplayController input in this.icon.GetComponentsInChildren<InputBindingDisplayController>(true))
            {
                // Prefers a text on the binding object itself, else its first child text; with
                // several binding displays the last one found keeps the label.
                this.keyText = input.GetComponent<TextMeshProUGUI>() ?? input.GetComponentInChildren<TextMeshProUGUI>(true);
                UnityEngine.Object.DestroyImmediate(input);
            }

            // Above whatever the Special row's spacing is (its layout pushes it).
            if (this.hud.skillIcons.Length > 1)
            {
                // Spacing can only be measured with two or more icons; with one the copy keeps
                // Special's position.
                RectTransform lower = (RectTransform)this.hud.skillIcons[this.hud.skillIcons.Length - 2].transform;
                RectTransform higher = (RectTransform)special.transform;
                // The gap is the distance between the last two icons; with Special at (0, 100) and
                // the row below at (0, 0) it is 100, and the icon lands at (0, 245).
                float gap = (higher.anchoredPosition - lower.anchoredPosition).magnitude;
                ((RectTransform)this.icon.transform).anchoredPosition = higher.anchoredPosition + new Vector2(0f, gap * AboveSpecial);
            }

            // Logs how the icon was set up, including whether its parent has a layout group that
            // may move it.
            Log.Info($"transform icon: parent {special.transform.parent.name} layout {(bool)special.transform.parent.GetComponent<LayoutGroup>()} " +
                $"key label {(bool)this.keyText} cooldown {(bool)this.cooldownText} pos {((RectTransform)this.icon.transform).anchoredPosition}");
            return true;
        }

        // The bind shows by its own button's name: on the pad the bind is a
        // controller button and the key meaning says nothing about it.
        static string KeyLabel()
        {
            // Any missing link in this chain gives null, which falls through to the keyboard
            // label.
            Controller active = LocalUserManager.GetFirstLocalUser()?.inputPlayer?.controllers?.GetLastActiveController();
            if (active != null && active.type == ControllerType.Joystick)
            {
                // None falls through to the key label even on a pad.
                switch (GrimmConfig.transformButton.Value)
                {
                    case GamepadTransformButton.DPadUp:
                        return "D-UP";

                    case GamepadTransformButton.DPadDown:
                        return "D-DN";

                    case GamepadTransformButton.DPadLeft:
                        return "D-LT";

                    case GamepadTransformButton.DPadRight:
                        return "D-RT";
                }
            }

            // Names the key bind by its main key.
            return GrimmConfig.transformKey.Value.MainKey.ToString();
        }
    }
}
