/*
 * Sets which free colonists start out boarding when a gravship launch fills its ritual
 * participants. In remember-last mode with a non-empty list, the prefix swaps the allPawns list
 * for a filtered copy during FillPawns and hands the original to the postfix through Harmony's
 * __state. The postfix restores that list. For gravship launches, none-board mode then removes
 * every free colonist that is not required or forced, and remember-last mode removes every free
 * colonist that is not selected, required, forced or remembered. Vanilla and all-board modes keep
 * the filled result.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using System.Reflection;
using Verse;

namespace BetterGravshipBoarding
{
    [HarmonyPatch(typeof(RitualRoleAssignments), "FillPawns")]
    public static class Patch_RitualRoleAssignments_FillPawns
    {
        // 通过反射访问的原版字段
        // Both fields are looked up once when the class loads; a null AllPawnsField disables both
        // the filtering and the restore.
        static readonly FieldInfo AllPawnsField = AccessTools.Field(typeof(RitualRoleAssignments), "allPawns");
        static readonly FieldInfo SelectedPawnField = AccessTools.Field(typeof(RitualRoleAssignments), "selectedPawn");

        // 在 FillPawns 之前：
        // - 如果是“记住上一次”模式，临时过滤掉未被记住的殖民者，让原版流程不为他们创建登船 gizmo
        static void Prefix(RitualRoleAssignments __instance, ref List<Pawn> __state)
        {
            // On every early return __state stays null, which tells the postfix there is nothing
            // to restore.
            var settings = BetterGravshipBoardingMod.Settings;
            if (settings == null) return;
            if (!IsGravshipLaunch(__instance)) return;

            if (settings.colonistMode != ColonistBoardingDefaultMode.RememberLast) return;
            // With no remembered IDs, as before the first launch or after clearing, nothing is
            // filtered and the postfix also removes nobody, so the vanilla fill stands.
            if (settings.rememberedColonistIds == null || settings.rememberedColonistIds.Count == 0) return;
            if (AllPawnsField == null) return;

            List<Pawn> originalPawns = AllPawnsField.GetValue(__instance) as List<Pawn>;
            if (originalPawns == null) return;

            Pawn selectedPawn = GetSelectedPawn(__instance);

            HashSet<string> remembered = new HashSet<string>(settings.rememberedColonistIds);

            List<Pawn> filteredPawns = new List<Pawn>();
            foreach (Pawn pawn in originalPawns)
            {
                if (ShouldKeepPawnForRememberLast(__instance, pawn, selectedPawn, remembered))
                {
                    filteredPawns.Add(pawn);
                }
            }

            // 记住原始 allPawns 供后处理恢复
            __state = originalPawns;
            // The filtered copy is in place only while FillPawns runs; the original list object
            // goes back in the postfix.
            AllPawnsField.SetValue(__instance, filteredPawns);
        }

        // 在 FillPawns 之后：
        // 1. 先恢复上一步临时替换掉的 allPawns
        // 2. 如果是“全部能上船”，直接不再移除任何人
        // 3. 如果是“全部不能上船”，就一次性移除所有能上船的殖民者
        // 4. 如果是“记住上一次登船选择”，保留记住的殖民者，移除其他非必需殖民者
        static void Postfix(RitualRoleAssignments __instance, List<Pawn> __state)
        {
            // The restore comes before any setting or ritual check so allPawns is put back
            // whenever the prefix replaced it.
            if (__state != null && AllPawnsField != null)
            {
                AllPawnsField.SetValue(__instance, __state);
            }

            BetterGravshipBoardingSettings settings = BetterGravshipBoardingMod.Settings;
            if (settings == null) return;
            if (!IsGravshipLaunch(__instance)) return;

            if (settings.colonistMode == ColonistBoardingDefaultMode.Vanilla)
            {
                // 原版默认：保持原版行为，不动
                return;
            }

            if (settings.colonistMode == ColonistBoardingDefaultMode.AllBoard)
            {
                // 直接全部能上船：不移除任何人
                return;
            }

            if (settings.colonistMode == ColonistBoardingDefaultMode.NoneBoard)
            {
                // 直接全部不能上船：一次性移除所有能上船的殖民者
                RemoveAllFreeColonists(__instance);
            }
            else if (settings.colonistMode == ColonistBoardingDefaultMode.RememberLast)
            {
                ApplyRememberedColonists(__instance, settings);
            }
        }

        /// <summary>
        /// A launch is recognised by its ritual behavior worker type, so other rituals using the
        /// same assignments class are left alone.
        /// </summary>
        static bool IsGravshipLaunch(RitualRoleAssignments assignments)
        {
            return assignments != null &&
                   assignments.Ritual != null &&
                   assignments.Ritual.behavior is RitualBehaviorWorker_GravshipLaunch;
        }

        static Pawn GetSelectedPawn(RitualRoleAssignments assignments)
        {
            if (SelectedPawnField == null || assignments == null) return null;
            return SelectedPawnField.GetValue(assignments) as Pawn;
        }

        static bool ShouldKeepPawnForRememberLast(RitualRoleAssignments assignments, Pawn pawn, Pawn selectedPawn,
            HashSet<string> rememberedIds)
        {
            // Null entries are dropped from the filtered copy.
            if (pawn == null) return false;

            // 奴隶等非自由殖民者保持原有逻辑，由原版控制
            if (!pawn.IsFreeColonist) return true;

            if (selectedPawn != null && pawn == selectedPawn)
            {
                return true;
            }

            if (assignments.Required(pawn) || assignments.Forced(pawn))
            {
                return true;
            }

            // Example: remembered {A}, free colonists A and B, neither selected, required nor
            // forced: A is kept and B is filtered out.
            return rememberedIds.Contains(pawn.GetUniqueLoadID());
        }

        /// <summary>
        /// Unlike the remember-last path, the selected pawn gets no exemption here; only required
        /// or forced free colonists remain.
        /// </summary>
        static void RemoveAllFreeColonists(RitualRoleAssignments assignments)
        {
            List<Pawn> toRemove = new List<Pawn>();

            foreach (Pawn pawn in assignments.Participants)
            {
                if (pawn == null) continue;

                if (pawn.IsFreeColonist)
                {
                    if (assignments.Required(pawn) || assignments.Forced(pawn))
                    {
                        continue;
                    }

                    toRemove.Add(pawn);
                }
            }

            // Removal happens after the loop so Participants is not modified while it is being
            // enumerated.
            foreach (Pawn pawn in toRemove)
            {
                assignments.RemoveParticipant(pawn);
            }
        }

        static void ApplyRememberedColonists(RitualRoleAssignments assignments, BetterGravshipBoardingSettings settings)
        {
            if (settings.rememberedColonistIds == null || settings.rememberedColonistIds.Count == 0)
            {
                return;
            }

            // Applies the prefix's keep rules again, this time to the filled participants.
            Pawn selectedPawn = GetSelectedPawn(assignments);
            HashSet<string> remembered = new HashSet<string>(settings.rememberedColonistIds);
            List<Pawn> toRemove = new List<Pawn>();

            foreach (Pawn pawn in assignments.Participants)
            {
                if (pawn == null || !pawn.IsFreeColonist) continue;

                // 不能强制移除船长等已被选定的角色，以及 Forced/Required 的
                if (selectedPawn != null && pawn == selectedPawn)
                {
                    continue;
                }

                if (assignments.Required(pawn) || assignments.Forced(pawn))
                {
                    continue;
                }

                if (!remembered.Contains(pawn.GetUniqueLoadID()))
                {
                    toRemove.Add(pawn);
                }
            }

            foreach (Pawn pawn in toRemove)
            {
                assignments.RemoveParticipant(pawn);
            }
        }
    }
}
