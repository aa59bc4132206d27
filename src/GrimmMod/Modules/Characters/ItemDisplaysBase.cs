using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace GrimmMod.Modules.Characters
{
    // Where items show on the model: a character lists its rules, this gives them to the model.
    public abstract class ItemDisplaysBase
    {
        public void SetItemDisplays(CharacterModel characterModel)
        {
            List<ItemDisplayRuleSet.KeyAssetRuleGroup> rules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            SetItemDisplayRules(rules);

            ItemDisplayRuleSet ruleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            ruleSet.keyAssetRuleGroups = rules.ToArray();
            characterModel.itemDisplayRuleSet = ruleSet;
        }

        protected abstract void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules);
    }
}
