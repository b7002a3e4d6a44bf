/*
 * Stand-in for the host game: a ritual with its behavior worker, the role assignments that hold
 * who takes part, and the dialog that begins a gravship launch. The dialog draws itself by
 * printing its boarding flags and the participants. The methods that the mod patches are kept
 * from inlining, so that the patches take effect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Verse;

namespace RimWorld
{
    public class RitualBehaviorWorker
    {
    }

    public class RitualBehaviorWorker_GravshipLaunch : RitualBehaviorWorker
    {
    }

    public class Ritual
    {
        public RitualBehaviorWorker behavior;
    }

    public class RitualRoleAssignments
    {
        private readonly Ritual ritual;
        private List<Pawn> allPawns;
        private Pawn selectedPawn;
        private readonly List<Pawn> requiredPawns;
        private readonly List<Pawn> forcedPawns;
        private readonly List<Pawn> participants = new List<Pawn>();

        public RitualRoleAssignments(Ritual ritual, List<Pawn> allPawns, Pawn selectedPawn,
            List<Pawn> requiredPawns, List<Pawn> forcedPawns)
        {
            this.ritual = ritual;
            this.allPawns = allPawns;
            this.selectedPawn = selectedPawn;
            this.requiredPawns = requiredPawns;
            this.forcedPawns = forcedPawns;
        }

        public Ritual Ritual => ritual;

        public List<Pawn> Participants => participants;

        public bool Required(Pawn pawn)
        {
            return requiredPawns.Contains(pawn);
        }

        public bool Forced(Pawn pawn)
        {
            return forcedPawns.Contains(pawn);
        }

        public void RemoveParticipant(Pawn pawn)
        {
            participants.Remove(pawn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillPawns()
        {
            participants.Clear();
            participants.AddRange(allPawns);
        }
    }

    public class Dialog_BeginRitual
    {
        protected RitualRoleAssignments assignments;
    }

    public class Dialog_BeginGravshipLaunch : Dialog_BeginRitual
    {
        private bool boardColonyAnimals;
        private bool boardColonyMechs;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dialog_BeginGravshipLaunch(RitualRoleAssignments assignments)
        {
            this.assignments = assignments;
            boardColonyAnimals = true;
            boardColonyMechs = true;
            assignments.FillPawns();
        }

        public void DoWindowContents(UnityEngine.Rect inRect)
        {
            Console.WriteLine("[" + (boardColonyAnimals ? "x" : " ") + "] colony animals board");
            Console.WriteLine("[" + (boardColonyMechs ? "x" : " ") + "] colony mechs board");
            Console.WriteLine("participants: " + string.Join(", ", assignments.Participants));
        }

        /// <summary>
        /// The launch itself: the stand-in only reports who boards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            Console.WriteLine("launched with: " + string.Join(", ", assignments.Participants));
        }
    }
}
