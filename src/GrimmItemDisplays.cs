/*
 * Grimm's subclass of ItemDisplaysBase; its SetItemDisplayRules override receives the rule-group
 * list and leaves it unchanged.
 */
using UnityEngine;
using RoR2;
using System.Collections.Generic;
using GrimmMod.Modules.Characters;

namespace GrimmMod.Survivors.Grimm
{
    public class GrimmItemDisplays : ItemDisplaysBase
    {
        protected override void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules)
        {

        }
    }
}
