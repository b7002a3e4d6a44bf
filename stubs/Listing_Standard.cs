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

        /// <summary>
        /// Prints the control's line, marked when a queued click on it is taken.
        /// </summary>
        private static bool Draw(string state, string label)
        {
            bool clicked = queuedClicks.Remove(label);
            Console.WriteLine(state + label + (clicked ? "  <- click" : ""));
            return clicked;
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
            return Draw(chosen ? "(*) " : "( ) ", label);
        }

        public void CheckboxLabeled(string label, ref bool checkOn)
        {
            if (Draw(checkOn ? "[x] " : "[ ] ", label))
            {
                checkOn = !checkOn;
            }
        }

        public bool ButtonText(string label)
        {
            return Draw(">> ", label);
        }
    }
}
