using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Decked.Lib.Core;
using MLEM.Extended.Font;

namespace Decked.Lib.Misc
{
    /// <summary>
    /// Random picks, enum helpers and text wrapping shared by the whole game. Every upper bound is
    /// exclusive, so a count can be passed as the bound of an index.
    /// </summary>
    public static class Utility
    {
        private static readonly Random _random = new Random();

        public static int GetRandom(int min, int max)
        {
            return _random.Next(min, max);
        }

        public static int GetRandom(int max)
        {
            return _random.Next(max);
        }

        /// <summary>
        /// A random value of the named string list of the game data.
        /// </summary>
        public static string GetRandomListEntry(string listName)
        {
            var values = Singleton<GameManager>.Get().Data.StringCollections.First(p => p.Name == listName).Values;
            return values[GetRandom(values.Length)];
        }

        /// <summary>
        /// A random entry of source that is not in exclude, or null when none is left.
        /// </summary>
        public static string GetRandomListEntry(List<string> source, List<string> exclude)
        {
            var candidates = source.Except(exclude).ToList();
            return candidates.Any() ? candidates[GetRandom(candidates.Count)] : null;
        }

        /// <summary>
        /// The Value of one entry, picked with a chance in proportion to its Weight.
        /// </summary>
        public static int GetWeightedRandom(List<Distribution> distributions)
        {
            var roll = GetRandom(distributions.Sum(p => p.Weight));
            foreach (var distribution in distributions)
            {
                roll -= distribution.Weight;
                if (roll < 0)
                {
                    return distribution.Value;
                }
            }

            return distributions.Last().Value;
        }

        /// <summary>
        /// The favoured value in weightPercent of the picks, otherwise any other value; a weight of
        /// 0 never gives the favoured value.
        /// </summary>
        public static T GetWeightedRandomEnum<T>(T favoured, int weightPercent) where T : struct, Enum
        {
            return GetRandom(100) < weightPercent ? favoured : RandomEnum(new List<T> { favoured });
        }

        public static T RandomEnum<T>() where T : struct, Enum
        {
            return RandomEnum(new List<T>());
        }

        public static T RandomEnum<T>(List<T> exclude) where T : struct, Enum
        {
            var values = GetEnumAsList<T>().Except(exclude).ToList();
            return values[GetRandom(values.Count)];
        }

        public static T GetEnum<T>(string name) where T : struct, Enum
        {
            return Enum.Parse<T>(name, true);
        }

        public static IEnumerable<T> GetEnumAsList<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Breaks the text into lines no wider than maxLineWidth; line breaks already in the text
        /// stay, so wrapped text can be wrapped again.
        /// </summary>
        public static string WrapText(string text, GenericStashFont font, float maxLineWidth)
        {
            var result = new StringBuilder();
            foreach (var line in text.Split('\n'))
            {
                var current = string.Empty;
                foreach (var word in line.Split(' '))
                {
                    var candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && font.MeasureString(candidate).X > maxLineWidth)
                    {
                        result.Append(current).Append('\n');
                        candidate = word;
                    }

                    current = candidate;
                }

                result.Append(current).Append('\n');
            }

            return result.ToString().TrimEnd('\n');
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }
}
