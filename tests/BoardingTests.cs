/*
 * One test a job of the mod, through its own classes as the host game joins them: the mod is made
 * once for the whole run with a temporary settings folder, so Harmony patches once, and the tests
 * drive the stand-in's settings page, launch dialog and role assignments. They share the static
 * Settings, so none runs in parallel.
 */
using BetterGravshipBoarding;
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterGravshipBoarding.Tests
{
    public class BoardingTests
    {
        /// <summary>
        /// A fresh GUID gives every run its own folder, so runs never read each other's files.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "BetterGravshipBoardingTests-" + Guid.NewGuid().ToString("N"));
        static readonly BetterGravshipBoardingMod HostMod;
        static readonly string LoadedAtStart;

        static BoardingTests()
        {
            Directory.CreateDirectory(Folder);
            // The file is written before the mod is made, so the mod loads it at creation. It has
            // no mechanitorMechsDefaultOff key, and the test below expects that key to load as
            // True.
            File.WriteAllText(Path.Combine(Folder, "BetterGravshipBoardingSettings.xml"),
                "<SettingsBlock><colonistMode>AllBoard</colonistMode><animalsDefaultOff>False</animalsDefaultOff>" +
                "<rememberedColonistIds><li>Pawn_Ann</li></rememberedColonistIds></SettingsBlock>");
            HostMod = new BetterGravshipBoardingMod(new ModContentPack(Folder));
            // This is captured here because every later test overwrites the shared Settings.
            LoadedAtStart = Describe(BetterGravshipBoardingMod.Settings);
        }

        static string Describe(BetterGravshipBoardingSettings settings)
        {
            // The result looks like "AllBoard False True [Pawn_Ann]": the mode, then the animals
            // flag, the mechs flag and the remembered ids.
            return settings.colonistMode + " " + settings.animalsDefaultOff + " " + settings.mechanitorMechsDefaultOff +
                   " [" + string.Join(",", settings.rememberedColonistIds) + "]";
        }

        static BetterGravshipBoardingSettings LoadFrom(string folder)
        {
            // A separate Mod reads the file from disk and not the shared in-memory Settings, so it
            // shows what was actually saved.
            return new Mod(new ModContentPack(folder)).GetSettings<BetterGravshipBoardingSettings>();
        }

        static BetterGravshipBoardingSettings Use(ColonistBoardingDefaultMode mode, params string[] remembered)
        {
            // Every field is reset, because the tests share Settings and may run in any order.
            BetterGravshipBoardingSettings settings = BetterGravshipBoardingMod.Settings;
            settings.colonistMode = mode;
            settings.animalsDefaultOff = true;
            settings.mechanitorMechsDefaultOff = true;
            settings.rememberedColonistIds = remembered.ToList();
            return settings;
        }

        // Ann and Eve are plain free colonists, Bob is selected, Cat required, Dan forced, Sla a slave.
        static RitualRoleAssignments Crew(RitualBehaviorWorker behavior, out List<Pawn> allPawns)
        {
            // By index the pawns are 0 Ann, 1 Bob, 2 Cat, 3 Dan, 4 Eve and 5 Sla.
            allPawns = new[] { "Ann", "Bob", "Cat", "Dan", "Eve" }.Select(name => new Pawn(name, true)).ToList();
            allPawns.Add(new Pawn("Sla", false));
            return new RitualRoleAssignments(new Ritual { behavior = behavior }, allPawns, allPawns[1],
                new List<Pawn> { allPawns[2] }, new List<Pawn> { allPawns[3] });
        }

        static string OpenLaunch(out RitualRoleAssignments assignments, out Dialog_BeginGravshipLaunch dialog)
        {
            assignments = Crew(new RitualBehaviorWorker_GravshipLaunch(), out _);
            // Constructing the dialog runs FillPawns, so the joined names show the participants as
            // the launch opens.
            dialog = new Dialog_BeginGravshipLaunch(assignments);
            return string.Join(",", assignments.Participants);
        }

        static bool Flag(Dialog_BeginGravshipLaunch dialog, string name)
        {
            // The flags are private, so they are read through reflection.
            return (bool)AccessTools.Field(typeof(Dialog_BeginGravshipLaunch), name).GetValue(dialog);
        }

        [Fact]
        public void StartLoadsTheSavedSettings()
        {
            Assert.Equal("AllBoard False True [Pawn_Ann]", LoadedAtStart);
        }

        [Fact]
        public void SettingsPageSetsTheModeFlipsBoxesAndClearsTheList()
        {
            BetterGravshipBoardingSettings settings = Use(ColonistBoardingDefaultMode.NoneBoard, "Pawn_Ann");
            Assert.Equal("Better Gravship Boarding", HostMod.SettingsCategory());

            // The clicks change the mode from NoneBoard to RememberLast, turn the mechs box from
            // True to False and clear the list. The animals flag stays True.
            Listing_Standard.QueueClick("记住上一次登船选择");
            Listing_Standard.QueueClick("机械师控制的机械族默认不上船");
            Listing_Standard.QueueClick("清除记住的殖民者名单");
            HostMod.DoSettingsWindowContents(new Rect(0, 0, 600, 400));

            Assert.Equal("RememberLast True False []", Describe(settings));
            // No Write is called in this test, yet the file matches, so drawing the page must have
            // saved it.
            Assert.Equal("RememberLast True False []", Describe(LoadFrom(Folder)));
        }

        [Fact]
        public void SettingsSaveAndLoadBackWithDefaultsForMissingKeys()
        {
            // Animals is set to False so that a False value is checked through a full save and
            // load.
            Use(ColonistBoardingDefaultMode.Vanilla, "Pawn_Ann", "Pawn_Bob").animalsDefaultOff = false;
            BetterGravshipBoardingMod.Settings.Write();
            Assert.Equal("Vanilla False True [Pawn_Ann,Pawn_Bob]", Describe(LoadFrom(Folder)));

            string empty = Path.Combine(Folder, "empty");
            Directory.CreateDirectory(empty);
            File.WriteAllText(Path.Combine(empty, "BetterGravshipBoardingSettings.xml"), "<SettingsBlock />");
            // An empty block loads the defaults. The expected [] means a missing list must come
            // back empty, not null.
            Assert.Equal("NoneBoard True True []", Describe(LoadFrom(empty)));
        }

        [Fact]
        public void OpeningALaunchLeavesAnimalsAndMechsBehindAsSet()
        {
            Use(ColonistBoardingDefaultMode.Vanilla);
            OpenLaunch(out _, out Dialog_BeginGravshipLaunch dialog);
            // The stub's constructor sets both flags to true, so false here shows the settings
            // taking effect at open.
            Assert.False(Flag(dialog, "boardColonyAnimals"));
            Assert.False(Flag(dialog, "boardColonyMechs"));

            Use(ColonistBoardingDefaultMode.Vanilla).animalsDefaultOff = false;
            OpenLaunch(out _, out dialog);
            Assert.True(Flag(dialog, "boardColonyAnimals"));
            Assert.False(Flag(dialog, "boardColonyMechs"));
        }

        [Fact]
        public void StartingALaunchRemembersItsFreeColonists()
        {
            Use(ColonistBoardingDefaultMode.Vanilla, "Pawn_Old");
            OpenLaunch(out RitualRoleAssignments assignments, out Dialog_BeginGravshipLaunch dialog);
            // Participants[4] is Eve. In Vanilla the participants stay in allPawns order.
            assignments.RemoveParticipant(assignments.Participants[4]);

            dialog.Start();

            string expected = "[Pawn_Ann,Pawn_Bob,Pawn_Cat,Pawn_Dan]";
            // Eve was taken off, Sla is not a free colonist, and Pawn_Old is replaced rather than
            // kept.
            Assert.EndsWith(expected, Describe(BetterGravshipBoardingMod.Settings));
            Assert.EndsWith(expected, Describe(LoadFrom(Folder)));
        }

        [Fact]
        public void NoneBoardTakesOffEveryFreeColonistNotRequiredOrForced()
        {
            Use(ColonistBoardingDefaultMode.NoneBoard);
            // Ann, Bob and Eve are taken off, Bob even though he is selected. Cat is required, Dan
            // is forced and Sla is a slave, so they stay.
            Assert.Equal("Cat,Dan,Sla", OpenLaunch(out _, out _));
        }

        [Fact]
        public void RememberLastKeepsTheRememberedAndPutsAllPawnsBack()
        {
            Use(ColonistBoardingDefaultMode.RememberLast, "Pawn_Ann");
            RitualRoleAssignments assignments = Crew(new RitualBehaviorWorker_GravshipLaunch(), out List<Pawn> allPawns);

            new Dialog_BeginGravshipLaunch(assignments);

            // Only Eve leaves. Bob stays as well, though only Ann is remembered.
            Assert.Equal("Ann,Bob,Cat,Dan,Sla", string.Join(",", assignments.Participants));
            // Assert.Same checks that the very list passed in is back in the field, not just a
            // list with equal contents.
            Assert.Same(allPawns, AccessTools.Field(typeof(RitualRoleAssignments), "allPawns").GetValue(assignments));
        }

        [Theory]
        [InlineData(ColonistBoardingDefaultMode.RememberLast)]
        [InlineData(ColonistBoardingDefaultMode.Vanilla)]
        [InlineData(ColonistBoardingDefaultMode.AllBoard)]
        public void EveryPawnStaysWithNoRememberedListOrInVanillaAndAllBoard(ColonistBoardingDefaultMode mode)
        {
            Use(mode);
            // For RememberLast this holds because the remembered list is empty.
            Assert.Equal("Ann,Bob,Cat,Dan,Eve,Sla", OpenLaunch(out _, out _));
        }

        [Fact]
        public void ARitualThatIsNotAGravshipLaunchIsLeftAlone()
        {
            Use(ColonistBoardingDefaultMode.NoneBoard);
            // Under NoneBoard a launch would drop Ann, Bob and Eve, but a plain
            // RitualBehaviorWorker keeps all six.
            RitualRoleAssignments assignments = Crew(new RitualBehaviorWorker(), out _);

            assignments.FillPawns();

            Assert.Equal("Ann,Bob,Cat,Dan,Eve,Sla", string.Join(",", assignments.Participants));
        }
    }
}
