/*
 * Stand-in for the host game: a settings page that draws by printing one text line a control,
 * with its state. A control is clicked when the host has queued a click on its label; the click is
 * used up once reported, and a clicked checkbox flips its value.
 */
using System;
using System.Collections.Generic;

namespace Verse
{
    public class Listing_Standard
    {
        private static readonly List<string> queuedClicks = new List<string>();

        public static void QueueClick(string label)
        {
            queuedClicks.Add(label);
        }

        private static bool TakeClick(string label)
        {
            return queuedClicks.Remove(label);
        }

        public void Begin(UnityEngine.Rect rect)
        {
        }

        public void End()
        {
        }

        public void Label(string label)
        {
            Console.WriteLine(label);
        }

        public void Gap()
        {
            Console.WriteLine();
        }

        public void GapLine()
        {
            Console.WriteLine("----------------");
        }

        public bool RadioButton(string label, bool chosen)
        {
            Console.WriteLine((chosen ? "(*) " : "( ) ") + label);
            return TakeClick(label);
        }

        public void CheckboxLabeled(string label, ref bool checkOn)
        {
            Console.WriteLine((checkOn ? "[x] " : "[ ] ") + label);
            if (TakeClick(label))
            {
                checkOn = !checkOn;
            }
        }

        public bool ButtonText(string label)
        {
            Console.WriteLine("<" + label + ">");
            return TakeClick(label);
        }
    }
}
