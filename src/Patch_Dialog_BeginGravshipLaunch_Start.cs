/*
 * Just before the gravship launch dialog starts, collects the unique load IDs of all free
 * colonists among its ritual participants and saves them at once, replacing the previous
 * remembered list.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using Verse;

namespace BetterGravshipBoarding
{
    [HarmonyPatch(typeof(Dialog_BeginGravshipLaunch), "Start")]
    public static class Patch_Dialog_BeginGravshipLaunch_Start
    {
        static void Prefix(Dialog_BeginGravshipLaunch __instance)
        {
            BetterGravshipBoardingSettings settings = BetterGravshipBoardingMod.Settings;
            if (settings == null) return;

            // The field is declared on the base Dialog_BeginRitual type; if it or its value is
            // missing, the stored list is left as it was.
            var assignmentsField = AccessTools.Field(typeof(Dialog_BeginRitual), "assignments");
            if (assignmentsField == null) return;

            RitualRoleAssignments assignments = assignmentsField.GetValue(__instance) as RitualRoleAssignments;
            if (assignments == null) return;

            List<string> remembered = new List<string>();
            foreach (Pawn pawn in assignments.Participants)
            {
                if (pawn != null && pawn.IsFreeColonist)
                {
                    remembered.Add(pawn.GetUniqueLoadID());
                }
            }

            settings.rememberedColonistIds = remembered;
            settings.Write();
        }
    }
}
