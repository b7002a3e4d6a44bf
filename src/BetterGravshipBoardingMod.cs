/*
 * Loads saved settings into a shared static field, applies all Harmony patches in the assembly,
 * and forwards settings-page drawing to the settings object.
 */
using HarmonyLib;
using UnityEngine;
using Verse;

namespace BetterGravshipBoarding
{
    public class BetterGravshipBoardingMod : Mod
    {
        public static BetterGravshipBoardingSettings Settings;

        public BetterGravshipBoardingMod(ModContentPack content) : base(content)
        {
            // Every patch reads this field and skips its work while it is null.
            Settings = GetSettings<BetterGravshipBoardingSettings>();

            var harmony = new Harmony("ixbenor.bettergravshipboarding");
            harmony.PatchAll();
        }

        public override string SettingsCategory()
        {
            return "Better Gravship Boarding";
        }

        public override void DoSettingsWindowContents(Rect inRect)
        {
            Settings.DoWindowContents(inRect);
        }
    }
}
