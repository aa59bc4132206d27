// The example host: loads the plug-in as the mod loader does, shows character select, spawns Grimm with the HUD and plays the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrimmMod;
using GrimmMod.Survivors.Grimm;
using GrimmMod.Survivors.Grimm.Components;
using RoR2;
using RoR2.CharacterAI;
using RoR2.UI;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// The four skills and transform, listed twice, so each skill is pressed once before and once
    /// after the second transform.
    /// </summary>
    static readonly string[] EveryskillOfBothForms = { "primary", "secondary", "utility", "special", "transform", "primary", "secondary", "utility", "special", "transform" };

    static CharacterBody grimm;
    static HUD hud;
    /// <summary>
    /// The index of the next line in Events.Lines to print. PrintEvents advances it, so each event
    /// line appears once.
    /// </summary>
    static int printed;

    static void Main(string[] args)
    {
        // The config line and everything after it read GrimmPlugin.instance, which only Awake
        // sets.
        World.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "GrimmMod.dll"));
        Console.WriteLine("config: " + GrimmPlugin.instance.Config.ConfigFilePath);
        PrintRegistry();

        // First throws if no survivor has cachedName "GrimmBody".
        SurvivorDef survivor = Registry.survivors.First(s => s.cachedName == "GrimmBody");
        CharacterBody prefabBody = survivor.bodyPrefab.GetComponent<CharacterBody>();
        foreach (string language in new[] { "en", "pt-BR" })
        {
            Console.WriteLine($"[{language}] {Language.GetString(prefabBody.baseNameToken, language)}, {Language.GetString(prefabBody.subtitleNameToken, language)}");
            Console.WriteLine(Language.GetString(survivor.descriptionToken, language));
        }

        World.SignIn();
        // The display prefab is created and destroyed at once, as character select would, and the
        // events it raises are printed.
        GameObject display = UnityEngine.Object.Instantiate(survivor.displayPrefab);
        UnityEngine.Object.Destroy(display);
        PrintEvents();

        grimm = UnityEngine.Object.Instantiate(survivor.bodyPrefab, Vector3.zero, Quaternion.identity).GetComponent<CharacterBody>();
        grimm.isPlayerControlled = true;
        // The body is made the first local user's body before the HUD is pointed at it.
        LocalUserManager.GetFirstLocalUser().cachedBody = grimm;
        hud = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/HUDSimple")).GetComponent<HUD>();
        hud.targetBodyObject = grimm.gameObject;
        // Settling first lets any entry states finish before the first state line is printed.
        Settle();
        PrintEvents();
        PrintState();

        // Command-line arguments replace the default list. Play shares this queue, so a command
        // can dequeue its own arguments.
        Queue<string> commands = new Queue<string>(args.Length > 0 ? args : EveryskillOfBothForms);
        while (commands.Count > 0)
        {
            string command = commands.Dequeue();
            Console.WriteLine("> " + command);
            // An unknown command prints the usage and ends the whole run.
            if (!Play(command, commands))
            {
                Console.WriteLine("unknown command " + command + "; commands: primary secondary utility special transform pad, wait S, aim X Y Z, move X Z, enemy X Z, hurt N, win|obliterate|lose easy|normal|monsoon");
                return;
            }
            PrintEvents();
            PrintState();
        }
    }

    /// <summary>
    /// Dequeues one token and parses it with the invariant culture, so "1.5" reads the same in
    /// every locale. It throws on an empty queue or text that is not a number.
    /// </summary>
    static float Number(Queue<string> commands) => float.Parse(commands.Dequeue(), CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns false only for an unrecognised command. Every known command returns true.
    /// </summary>
    static bool Play(string command, Queue<string> commands)
    {
        SkillLocator skills = grimm.skillLocator;
        switch (command)
        {
            case "primary": return Press(skills.primary);
            case "secondary": return Press(skills.secondary);
            case "utility": return Press(skills.utility);
            case "special": return Press(skills.special);
            case "transform":
                // Simulates the configured shortcut: its main key together with its modifiers.
                Keys.Press(GrimmConfig.transformKey.Value.MainKey, GrimmConfig.transformKey.Value.Modifiers.ToArray());
                Settle();
                return true;
            case "pad":
                // The button's enum name with "DPad" removed and lowercased, so DPadUp becomes
                // "up".
                Keys.PressDPad(GrimmConfig.transformButton.Value.ToString().Replace("DPad", "").ToLowerInvariant());
                Settle();
                return true;
            case "wait":
                World.Run(Number(commands));
                return true;
            case "aim":
                // The arguments are read left to right as X, Y and Z. The aim is the unit
                // direction from the aim origin to that point.
                Vector3 target = new Vector3(Number(commands), Number(commands), Number(commands));
                grimm.inputBank.aimDirection = (target - grimm.inputBank.aimOrigin).normalized;
                return true;
            case "move":
                // Sets movement on the ground plane as X and Z. It stays in effect for later steps
                // until changed.
                grimm.inputBank.moveVector = new Vector3(Number(commands), 0f, Number(commands));
                return true;
            case "enemy":
                GameObject enemy = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"),
                    new Vector3(Number(commands), 0f, Number(commands)), Quaternion.identity);
                // The spawned Commando body is put on the monster team so that it counts as an
                // enemy.
                enemy.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
                Console.WriteLine("monster at " + enemy.transform.position);
                return true;
            case "hurt":
                grimm.healthComponent.TakeDamage(new DamageInfo { damage = Number(commands) });
                // A single step lets the damage show up in the state line printed next.
                World.Step();
                return true;
            case "win": return EndRun(RoR2Content.GameEndings.MainEnding, commands);
            case "obliterate": return EndRun(RoR2Content.GameEndings.ObliterationEnding, commands);
            case "lose": return EndRun(RoR2Content.GameEndings.StandardLoss, commands);
        }
        return false;
    }

    static bool Press(GenericSkill skill)
    {
        // ExecuteIfReady decides between "used" and "not ready". The state then settles before
        // anything is printed.
        Console.WriteLine(skill.skillDef.skillName + (skill.ExecuteIfReady() ? " used" : " not ready"));
        Settle();
        return true;
    }

    static bool EndRun(GameEndingDef ending, Queue<string> commands)
    {
        string difficulty = commands.Dequeue();
        // Anything other than "easy" or "normal", including "monsoon", selects Hard.
        DifficultyIndex index = difficulty == "easy" ? DifficultyIndex.Easy : difficulty == "normal" ? DifficultyIndex.Normal : DifficultyIndex.Hard;
        new Run { selectedDifficulty = index }.BeginGameOver(ending);
        return true;
    }

    // Steps until every state machine is back in its main state (at most ten seconds).
    static void Settle()
    {
        // Two steps come first, so a state started by the command is entered before the check
        // runs.
        World.Step();
        World.Step();
        // The loop also stops if Grimm has been destroyed, since a destroyed object tests false.
        for (int i = 0; i < 500 && grimm && grimm.GetComponents<EntityStateMachine>().Any(m => m.state.GetType() != m.mainStateType.stateType); i++)
        {
            World.Step();
        }
    }

    static void PrintEvents()
    {
        // Prints only the lines added since the last call.
        for (; printed < Events.Lines.Count; printed++) Console.WriteLine("  " + Events.Lines[printed]);
    }

    static void PrintRegistry()
    {
        Console.WriteLine("bodies: " + string.Join(", ", Registry.bodies.Select(b => b.name)));
        Console.WriteLine("survivors: " + string.Join(", ", Registry.survivors.Select(s => s.cachedName)));
        foreach (GameObject master in Registry.masters)
        {
            // Prints each master with the body it drives and each of its skill drivers: name, slot
            // and maximum distance.
            Console.WriteLine("master " + master.name + " drives " + master.GetComponent<CharacterMaster>().bodyPrefab.name + ": " +
                string.Join(", ", master.GetComponents<AISkillDriver>().Select(d => $"{d.customName} ({d.skillSlot}, up to {d.maxDistance} m)")));
        }
        Console.WriteLine("skills: " + string.Join(", ", Registry.skillDefs.Select(s => s.skillName)));
        Console.WriteLine("entity states: " + string.Join(", ", Registry.entityStates.Select(t => t.Name)));
        Console.WriteLine("projectiles: " + string.Join(", ", Registry.projectiles.Select(p => p.name)));
        Console.WriteLine("effects: " + string.Join(", ", Registry.effects.Select(e => e.name)));
        Console.WriteLine("buffs: " + string.Join(", ", Registry.buffDefs.Select(b => b.name)));
        Console.WriteLine("unlockables: " + string.Join(", ", Registry.unlockables.Select(u => u.cachedName)));
    }

    static void PrintState()
    {
        SkillLocator skills = grimm.skillLocator;
        // Each slot shows its skill name and current stock, for example "Fireball x1".
        string slots = string.Join(" | ", new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(s => s.skillDef.skillName + " x" + s.stock));
        Console.WriteLine($"Grimm at {grimm.transform.position} health {grimm.healthComponent.health}/{grimm.maxHealth} " +
            $"form {(grimm.GetComponent<GrimmForm>().IsNightmare ? "Nightmare King" : "Troupe Master")} | {slots}");

        // The search includes inactive children. A HUD without the icon skips the HUD line.
        Transform icon = hud.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "GrimmTransformIcon");
        if (!icon) return;
        TextMeshProUGUI[] texts = icon.GetComponentsInChildren<TextMeshProUGUI>(true);
        TextMeshProUGUI countdown = texts.First(t => t.name == "CooldownText");
        Console.WriteLine($"HUD transform icon: {icon.GetComponentInChildren<Image>(true).sprite.name} [{texts.First(t => t.name == "SkillKeyText").text}]" +
            (countdown.gameObject.activeSelf ? " cooling down " + countdown.text : " ready"));
    }
}
