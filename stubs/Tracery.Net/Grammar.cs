// Stand-in for Tracery.Net: written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Tracery.Net;

/// <summary>
/// A Tracery grammar: a JSON object mapping each symbol to its rules (an array of strings, or one
/// string). Flatten expands every #symbol# in a rule with a randomly picked rule of that symbol,
/// recursively; #symbol.capitalize# upper-cases the first letter of the expansion.
/// </summary>
public class Grammar
{
    private const int MaxDepth = 50;
    private static readonly Regex Symbol = new(@"#([^#.]+)((?:\.\w+)*)#");
    private readonly Dictionary<string, string[]> _rules = new();

    public Grammar(string source)
    {
        using JsonDocument document = JsonDocument.Parse(source);
        foreach (JsonProperty symbol in document.RootElement.EnumerateObject())
        {
            _rules[symbol.Name] = symbol.Value.ValueKind == JsonValueKind.Array
                ? symbol.Value.EnumerateArray().Select(rule => rule.GetString()).ToArray()
                : new[] { symbol.Value.GetString() };
        }
    }

    /// <summary>
    /// Expands the rule. A symbol that is a key of details becomes its value; a symbol the grammar
    /// lacks expands to nothing.
    /// </summary>
    public string Flatten(string rule, Dictionary<string, string> details) => Expand(rule, details, 0);

    private string Expand(string text, Dictionary<string, string> details, int depth)
    {
        return Symbol.Replace(text, match =>
        {
            string name = match.Groups[1].Value;
            string expansion;
            if (details != null && details.TryGetValue(name, out string value))
            {
                expansion = value;
            }
            else if (_rules.TryGetValue(name, out string[] rules) && rules.Length > 0 && depth < MaxDepth)
            {
                expansion = Expand(rules[Random.Shared.Next(rules.Length)], details, depth + 1);
            }
            else
            {
                expansion = string.Empty;
            }

            bool capitalize = match.Groups[2].Value.Split('.').Contains("capitalize");
            return capitalize && expansion.Length > 0 ? char.ToUpperInvariant(expansion[0]) + expansion[1..] : expansion;
        });
    }
}
