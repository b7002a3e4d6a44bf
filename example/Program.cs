/*
 * Does the host game's part, and no more: creates the mod once with a settings folder under the
 * system temp folder, then either draws the settings page with clicks queued on the given labels
 * and writes the settings as the window closes, or opens a gravship launch with the given pawns,
 * takes off the unticked ones and starts it.
 */
using BetterGravshipBoarding;
using RimWorld;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Verse;

namespace BetterGravshipBoarding.Example
{
    public static class Program
    {
        const string Usage = "usage: settings [LABEL ...] | launch NAME[:slave,selected,required,forced,untick] ...";

        public static int Main(string[] args)
        {
            // Only two forms pass: "settings" with any number of labels, or "launch" with at least
            // one pawn argument. A bare "launch" or any other first word prints the usage and
            // returns 1.
            if (args.Length == 0 || (args[0] != "settings" && (args[0] != "launch" || args.Length == 1)))
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // The folder is the same on every run, and GetSettings loads the file when it exists,
            // so a later run starts from what an earlier run wrote.
            string folder = Path.Combine(Path.GetTempPath(), "BetterGravshipBoarding");
            Console.WriteLine("settings folder: " + folder);
            var mod = new BetterGravshipBoardingMod(new ModContentPack(folder));
            var window = new Rect(0, 0, 600, 400);

            if (args[0] == "settings")
            {
                Console.WriteLine("== " + mod.SettingsCategory() + " ==");
                foreach (string label in args.Skip(1))
                {
                    // The queue is static and a click is taken by the first control whose label
                    // matches exactly. A label that matches no control stays queued into the
                    // second draw.
                    Listing_Standard.QueueClick(label);
                }
                mod.DoSettingsWindowContents(window);
                // The second draw shows the flipped values. The clicks were used up in the first
                // draw, so "settings X X" is the case where X is clicked in both draws.
                if (args.Length > 1)
                {
                    Console.WriteLine("== after the clicks ==");
                    mod.DoSettingsWindowContents(window);
                }
                // Write creates the folder if needed and saves every field, replacing the earlier
                // file.
                BetterGravshipBoardingMod.Settings.Write();
                return 0;
            }

            var all = new List<Pawn>();
            var required = new List<Pawn>();
            var forced = new List<Pawn>();
            var unticked = new List<Pawn>();
            Pawn selected = null;
            foreach (string arg in args.Skip(1))
            {
                // "Bob:slave,untick" gives the name Bob and the tags slave and untick. "Ann" alone
                // has no tags and is a free colonist. Unknown tags and anything after a second
                // colon are ignored.
                string[] parts = arg.Split(':');
                string[] tags = parts.Length > 1 ? parts[1].Split(',') : new string[0];
                var pawn = new Pawn(parts[0], !tags.Contains("slave"));
                all.Add(pawn);
                // When several pawns are tagged selected, the last one wins.
                if (tags.Contains("selected")) selected = pawn;
                if (tags.Contains("required")) required.Add(pawn);
                if (tags.Contains("forced")) forced.Add(pawn);
                if (tags.Contains("untick")) unticked.Add(pawn);
            }

            var ritual = new Ritual { behavior = new RitualBehaviorWorker_GravshipLaunch() };
            var assignments = new RitualRoleAssignments(ritual, all, selected, required, forced);
            // The constructor calls FillPawns, so the participants already exist here, before
            // anything is drawn.
            var dialog = new Dialog_BeginGravshipLaunch(assignments);
            dialog.DoWindowContents(window);
            if (unticked.Count > 0)
            {
                Console.WriteLine("== the player unticks " + string.Join(", ", unticked) + " ==");
                // Unticking happens after the dialog opened, as a player would do it. Removing a
                // pawn that is no longer a participant does nothing.
                unticked.ForEach(assignments.RemoveParticipant);
                dialog.DoWindowContents(window);
            }
            dialog.Start();
            return 0;
        }
    }
}
