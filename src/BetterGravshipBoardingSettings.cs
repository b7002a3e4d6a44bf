/*
 * Holds the boarding options and the remembered crew list, saves and loads them through RimWorld's
 * Scribe system, and draws the settings page. The patches read these fields when a gravship launch
 * fills its participants, and the launch patch replaces the remembered list each time a launch
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace BetterGravshipBoarding
{
    public enum ColonistBoardingDefaultMode
    {
        Vanilla,     // 原版默认
        AllBoard,    // 默认全部殖民者登船
        NoneBoard,   // 默认全部殖民者不登船
        RememberLast // 记住上一次选择
    }

    public class BetterGravshipBoardingSettings : ModSettings
    {
        /// <summary>
        /// NoneBoard is also the Scribe fallback in ExposeData, so a fresh install and a save
        /// without this key get the same mode.
        /// </summary>
        public ColonistBoardingDefaultMode colonistMode = ColonistBoardingDefaultMode.NoneBoard;
        public bool animalsDefaultOff = true;
        public bool mechanitorMechsDefaultOff = true;

        /// <summary>
        /// Unique load IDs of the free colonists who took part in the last launch; an empty list
        /// makes remember-last mode change nothing.
        /// </summary>
        public List<string> rememberedColonistIds = new List<string>();

        public override void ExposeData()
        {
            Scribe_Values.Look(ref colonistMode, "colonistMode", ColonistBoardingDefaultMode.NoneBoard);
            Scribe_Values.Look(ref animalsDefaultOff, "animalsDefaultOff", true);
            Scribe_Values.Look(ref mechanitorMechsDefaultOff, "mechanitorMechsDefaultOff", true);

            Scribe_Collections.Look(ref rememberedColonistIds, "rememberedColonistIds", LookMode.Value);
            // A null list is replaced so callers such as the clear button can use Count and Clear
            // directly.
            if (rememberedColonistIds == null)
            {
                rememberedColonistIds = new List<string>();
            }

            base.ExposeData();
        }

        public void DoWindowContents(Rect inRect)
        {
            var listing = new Listing_Standard();
            listing.Begin(inRect);

            listing.Label("殖民者默认登船策略：");
            // Each button shows as chosen only when it matches colonistMode, and a click
            // overwrites the mode, so the last click wins.
            if (listing.RadioButton("原版默认", colonistMode == ColonistBoardingDefaultMode.Vanilla))
            {
                colonistMode = ColonistBoardingDefaultMode.Vanilla;
            }
            if (listing.RadioButton("默认全部殖民者登船", colonistMode == ColonistBoardingDefaultMode.AllBoard))
            {
                colonistMode = ColonistBoardingDefaultMode.AllBoard;
            }
            if (listing.RadioButton("默认全部殖民者不登船", colonistMode == ColonistBoardingDefaultMode.NoneBoard))
            {
                colonistMode = ColonistBoardingDefaultMode.NoneBoard;
            }
            if (listing.RadioButton("记住上一次登船选择", colonistMode == ColonistBoardingDefaultMode.RememberLast))
            {
                colonistMode = ColonistBoardingDefaultMode.RememberLast;
            }

            listing.GapLine();

            listing.CheckboxLabeled("动物默认不上船", ref animalsDefaultOff);
            listing.CheckboxLabeled("机械师控制的机械族默认不上船", ref mechanitorMechsDefaultOff);

            listing.GapLine();

            int rememberedCount = rememberedColonistIds == null ? 0 : rememberedColonistIds.Count;
            listing.Label("当前记住的殖民者数量：" + rememberedCount);

            if (listing.ButtonText("清除记住的殖民者名单"))
            {
                rememberedColonistIds.Clear();
                // Writing at once keeps the cleared list without waiting for the settings window
                // to close.
                Write();
            }

            listing.Gap();

            listing.Label("说明：船长选择规则不修改，仍然使用原版逻辑。");

            listing.End();
        }
    }
}
