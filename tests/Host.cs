using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GrimmMod.Survivors.Grimm;
using RoR2;
using Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GrimmMod.Tests
{
    // Each test starts in an empty scene with Grimm spawned.
    public abstract class GrimmTest
    {
        protected readonly CharacterBody grimm = Host.Spawn();
    }

    // The plug-in loaded once, as the example host loads it, in a folder of its own for the config.
    static class Host
    {
        static Host()
        {
            string folder = Path.Combine(Path.GetTempPath(), "grimm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            World.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "GrimmMod.dll"));
            World.SignIn();
        }

        // An empty scene with Grimm spawned as the local player's body; the event log holds what the spawn did.
        public static CharacterBody Spawn()
        {
            World.Reset();
            CharacterBody body = UnityEngine.Object.Instantiate(GrimmSurvivor.instance.bodyPrefab, Vector3.zero, Quaternion.identity).GetComponent<CharacterBody>();
            body.isPlayerControlled = true;
            LocalUserManager.GetFirstLocalUser().cachedBody = body;
            World.Run(0.04f);
            return body;
        }

        public static GameObject Enemy(float x, float z)
        {
            GameObject enemy = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), new Vector3(x, 0f, z), Quaternion.identity);
            enemy.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            return enemy;
        }

        public static void Use(GenericSkill skill, float seconds)
        {
            Assert.True(skill.ExecuteIfReady());
            World.Run(seconds);
        }

        // The configured key, and the time the transformation takes.
        public static void ToggleForm()
        {
            Keys.Press(KeyCode.X);
            World.Run(1.2f);
        }

        public static List<string> Lines(string start) => Events.Lines.Where(l => l.StartsWith(start)).ToList();

        // The vectors of an event line, in order: "(x, y, z)".
        public static Vector3[] Vectors(string line) => Regex.Matches(line, @"\(([-\d.]+), ([-\d.]+), ([-\d.]+)\)")
            .Select(m => new Vector3(F(m.Groups[1].Value), F(m.Groups[2].Value), F(m.Groups[3].Value))).ToArray();

        public static float Damage(string line) => F(Regex.Match(line, @"damage ([-\d.]+)").Groups[1].Value);

        // Degrees of a direction around the up axis, from forward.
        public static float Yaw(Vector3 direction) => (float)(Math.Atan2(direction.x, direction.z) * 180.0 / Math.PI);

        static float F(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
