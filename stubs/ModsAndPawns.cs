/*
 * Stand-in for the host game: the mod base class, its content pack, settings that save to and load
 * from one XML file in the pack's settings folder through Scribe, and the pawn. Only what the mod
 * and the host's part call is here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Verse
{
    public class ModContentPack
    {
        public readonly string SettingsFolder;

        public ModContentPack(string settingsFolder)
        {
            SettingsFolder = settingsFolder;
        }
    }

    public class Mod
    {
        private readonly ModContentPack content;
        private ModSettings settings;

        public Mod(ModContentPack content)
        {
            this.content = content;
        }

        /// <summary>
        /// The mod's one settings object, loaded from its file in the settings folder on first use
        /// when the file exists.
        /// </summary>
        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (settings == null)
            {
                settings = new T { filePath = Path.Combine(content.SettingsFolder, typeof(T).Name + ".xml") };
                if (File.Exists(settings.filePath))
                {
                    Scribe.loading = XElement.Load(settings.filePath);
                    try
                    {
                        settings.ExposeData();
                    }
                    finally
                    {
                        Scribe.loading = null;
                    }
                }
            }
            return (T)settings;
        }

        public virtual string SettingsCategory()
        {
            return "";
        }

        public virtual void DoSettingsWindowContents(UnityEngine.Rect inRect)
        {
        }
    }

    public abstract class ModSettings
    {
        internal string filePath;

        public virtual void ExposeData()
        {
        }

        public void Write()
        {
            Scribe.saving = new XElement("SettingsBlock");
            try
            {
                ExposeData();
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                Scribe.saving.Save(filePath);
            }
            finally
            {
                Scribe.saving = null;
            }
        }
    }

    /// <summary>
    /// The element that Look calls write into while saving, or read from while loading; both are
    /// null outside a save or a load, and then Look does nothing.
    /// </summary>
    internal static class Scribe
    {
        internal static XElement saving;
        internal static XElement loading;

        internal static string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static T Parse<T>(string text)
        {
            return typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), text)
                : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public enum LookMode
    {
        Value
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (Scribe.saving != null)
            {
                Scribe.saving.Add(new XElement(label, Scribe.Format(value)));
            }
            else if (Scribe.loading != null)
            {
                XElement element = Scribe.loading.Element(label);
                value = element == null ? defaultValue : Scribe.Parse<T>(element.Value);
            }
        }
    }

    public static class Scribe_Collections
    {
        /// <summary>
        /// Saves a list as one element with an li item per value; a list missing from the file
        /// loads as null.
        /// </summary>
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode)
        {
            if (Scribe.saving != null && list != null)
            {
                Scribe.saving.Add(new XElement(label, list.Select(item => new XElement("li", Scribe.Format(item)))));
            }
            else if (Scribe.loading != null)
            {
                XElement element = Scribe.loading.Element(label);
                list = element?.Elements("li").Select(item => Scribe.Parse<T>(item.Value)).ToList();
            }
        }
    }

    public class Pawn
    {
        private readonly string name;

        public Pawn(string name, bool isFreeColonist)
        {
            this.name = name;
            IsFreeColonist = isFreeColonist;
        }

        public bool IsFreeColonist { get; }

        public string GetUniqueLoadID()
        {
            return "Pawn_" + name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
