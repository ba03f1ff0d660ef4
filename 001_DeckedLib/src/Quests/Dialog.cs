/*
 * Holds a named dialog entry as raw text and, on every property read, derives a personality enum
 * from the name and builds a fresh Tracery grammar from the text; nothing is cached.
 */
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using System;
using Tracery.Net;

namespace Decked.Lib.Quests
{
    public class Dialog
    {
        public string Data { get; set; }
        public string Name { get; set; }

        public Personalities Personality
        {
            get
            {
                return GetPersonality(Name);
            }
        }

        public Grammar Grammar
        {
            get
            {
                return GetDialog(Data);
            }
        }

        private Personalities GetPersonality(string name)
        {
            return Utility.GetEnum<Personalities>(name);
        }

        private Grammar GetDialog(string data)
        {
            // Null or empty data throws ArgumentNullException here, so reading Grammar on an entry
            // without data fails instead of producing an empty grammar.
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("personality and data are missing for this grammar: " + data);
            }

            return new Grammar(data);
        }
    }
}
