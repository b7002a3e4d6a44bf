/*
 * After any declared constructor of the gravship launch dialog runs, turns its animal and mech
 * boarding flags off when the matching settings are enabled, so those groups start out staying
 * behind.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using System.Reflection;
using Verse;

namespace BetterGravshipBoarding
{
    // 先修正构造函数里初始化的“动物/机械族”默认值
    [HarmonyPatch]
    public static class Patch_Dialog_BeginGravshipLaunch_Constructor
    {
        static IEnumerable<MethodBase> TargetMethods()
        {
            return AccessTools.GetDeclaredConstructors(typeof(Dialog_BeginGravshipLaunch));
        }

        static void Postfix(Dialog_BeginGravshipLaunch __instance)
        {
            var settings = BetterGravshipBoardingMod.Settings;
            if (settings == null) return;

            if (settings.animalsDefaultOff)
            {
                // The private field is found by name; if the lookup fails, the null-conditional
                // call skips the write rather than throwing.
                AccessTools.Field(typeof(Dialog_BeginGravshipLaunch), "boardColonyAnimals")
                    ?.SetValue(__instance, false);
            }

            if (settings.mechanitorMechsDefaultOff)
            {
                AccessTools.Field(typeof(Dialog_BeginGravshipLaunch), "boardColonyMechs")
                    ?.SetValue(__instance, false);
            }
        }
    }
}
