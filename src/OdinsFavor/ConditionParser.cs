/*
 * Turns a rule string into a tree of ICondition objects and offers helpers for describing it.
 * Parse tokenizes the text, then a recursive descent goes through ParseAny, ParseAll and
 * ParseAtom, which all advance one shared position passed by ref, and ParseAtom hands each plain
 * token to ParseSingle to build a leaf. Every mistake surfaces as a FormatException worded for the
 * person writing the rule.
 */
namespace OdinsFavor;

using System;
using System.Collections.Generic;
using System.Linq;

// A condition is written in a tiny language:
//
//   boss:bonemass   days:30   skill:woodcutting:50   item:Iron   biome:Mistlands   kills:Greyling:100   key:defeated_eikthyr
//
// combined with "and" / "or" (also "&" and "|"), grouped with ( ). "and" binds tighter than "or".
public interface ICondition
{
    bool IsMet();
    string Describe();   // what the condition is waiting for
}

internal class AllCondition : ICondition
{
    public readonly List<ICondition> Parts;

    public AllCondition(List<ICondition> parts) => Parts = parts;

    public bool IsMet() => Parts.All(p => p.IsMet());
    /// <summary>
    /// Parts that are AnyCondition get parentheses because "and" binds tighter than "or":
    /// All[Any[a, b], c] reads back as "(a or b) and c", which without them would re-read as "a or
    /// (b and c)".
    /// </summary>
    public string Describe() => string.Join(" and ", Parts.Select(p => p is AnyCondition ? $"({p.Describe()})" : p.Describe()));
}

internal class AnyCondition : ICondition
{
    public readonly List<ICondition> Parts;

    public AnyCondition(List<ICondition> parts) => Parts = parts;

    public bool IsMet() => Parts.Any(p => p.IsMet());
    public string Describe() => string.Join(" or ", Parts.Select(p => p.Describe()));
}

public static class ConditionParser
{
    public const string Help = "boss:bonemass   days:30   skill:woodcutting:50   item:Iron   biome:Mistlands   kills:Greyling:100   key:defeated_eikthyr\nCombine with 'and' / 'or' (or & and |), group with ( ).";

    // Where warnings about names that match no item or creature go.
    public static Action<string> Warn;

    public static ICondition Parse(string text)
    {
        List<string> tokens = Tokenize(text);
        // Null, blank or whitespace-only text leaves no tokens, because Tokenize treats null as
        // empty.
        if (tokens.Count == 0) throw new FormatException("The rule is empty.");

        int position = 0;
        ICondition result = ParseAny(tokens, ref position);
        // ParseAny stops at the first token it cannot continue with, such as the stray ")" in
        // "days:3 )", so anything left over is an error rather than silently ignored.
        if (position < tokens.Count) throw new FormatException($"Didn't expect \"{tokens[position]}\" there.");

        return result;
    }

    // WoodCutting -> Woodcutting, AshLands -> Ashlands; the rest get a space before each inner capital.
    internal static string Pretty(string name)
    {
        if (PrettyNames.TryGetValue(name, out string known)) return known;
        // Inserts a space before every capital after the first character: "BlackForest" becomes
        // "Black Forest", while a leading capital stays as it is.
        return new string(name.SelectMany((c, i) => i > 0 && char.IsUpper(c) ? new[] { ' ', c } : new[] { c }).ToArray());
    }

    private static readonly Dictionary<string, string> PrettyNames = new Dictionary<string, string>
    {
        { "WoodCutting", "Woodcutting" },
        { "AshLands", "Ashlands" },
    };

    // Which boss a rule is waiting on, if it is waiting on one.
    internal static Boss FirstBoss(ICondition condition)
    {
        if (condition is KeyCondition key) return key.Boss;
        // Searches depth-first, left to right, and returns the first boss found; only
        // KeyConditions carry a Boss, including key: rules whose key belongs to one.
        if (condition is AllCondition all) return all.Parts.Select(FirstBoss).FirstOrDefault(b => b != null);
        if (condition is AnyCondition any) return any.Parts.Select(FirstBoss).FirstOrDefault(b => b != null);
        return null;
    }

    // ---- Parsing ----

    private static List<string> Tokenize(string text)
    {
        List<string> tokens = new List<string>();
        string current = "";

        foreach (char c in text ?? "")
        {
            // Colons are not separators, so "skill:run:20" stays one token; each bracket or
            // operator symbol becomes a token of its own, so "a&&b" yields two "&" tokens and
            // fails later in ParseAtom.
            if (char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '&' || c == '|')
            {
                if (current.Length > 0) tokens.Add(current);
                current = "";
                if (!char.IsWhiteSpace(c)) tokens.Add(c.ToString());
            }
            else
            {
                current += c;
            }
        }
        if (current.Length > 0) tokens.Add(current);

        // Words are mapped only after splitting, so "and" and "or" in any case become operators
        // only as whole tokens, never as part of a longer token.
        return tokens.Select(t => t.Equals("and", StringComparison.OrdinalIgnoreCase) ? "&" :
                                  t.Equals("or", StringComparison.OrdinalIgnoreCase) ? "|" : t).ToList();
    }

    /// <summary>
    /// Lowest precedence: collects "|"-separated ParseAll results, so "days:1 &amp; days:2 |
    /// days:3" becomes Any[All[day 1, day 2], day 3]; a single part is returned unwrapped.
    /// </summary>
    private static ICondition ParseAny(List<string> tokens, ref int pos)
    {
        List<ICondition> parts = new List<ICondition> { ParseAll(tokens, ref pos) };
        while (pos < tokens.Count && tokens[pos] == "|")
        {
            pos++;
            parts.Add(ParseAll(tokens, ref pos));
        }
        return parts.Count == 1 ? parts[0] : new AnyCondition(parts);
    }

    private static ICondition ParseAll(List<string> tokens, ref int pos)
    {
        List<ICondition> parts = new List<ICondition> { ParseAtom(tokens, ref pos) };
        while (pos < tokens.Count && tokens[pos] == "&")
        {
            pos++;
            parts.Add(ParseAtom(tokens, ref pos));
        }
        return parts.Count == 1 ? parts[0] : new AllCondition(parts);
    }

    private static ICondition ParseAtom(List<string> tokens, ref int pos)
    {
        if (pos >= tokens.Count) throw new FormatException("The rule ends too early. Is something missing after 'and' / 'or'?");

        string token = tokens[pos++];

        if (token == "(")
        {
            ICondition inner = ParseAny(tokens, ref pos);
            // The inner ParseAny returns at the first token it cannot use, which must be the
            // matching ")"; end of input or anything else means the bracket was left open.
            if (pos >= tokens.Count || tokens[pos] != ")") throw new FormatException("A '(' is never closed with ')'.");
            pos++;
            return inner;
        }

        if (token == ")" || token == "&" || token == "|")
            throw new FormatException($"Didn't expect \"{token}\" there.");

        return ParseSingle(token);
    }

    private static ICondition ParseSingle(string token)
    {
        string[] parts = token.Split(':');
        // Only the kind is lower-cased; the argument keeps its case, which matters for key:, where
        // the key is compared exactly, while boss aliases and enum names are matched ignoring
        // case.
        string kind = parts[0].ToLowerInvariant();

        switch (kind)
        {
            case "boss":
                Expect(parts, 2, token, "boss:bonemass");
                if (!Boss.ByAlias.TryGetValue(parts[1], out Boss boss))
                    throw new FormatException($"Unknown boss \"{parts[1]}\". Use one of: eikthyr, elder, bonemass, moder, yagluth, queen, fader.");
                return new KeyCondition(boss.Key, boss);

            case "key":
                // Any global key the world keeps.
                Expect(parts, 2, token, "key:defeated_eikthyr");
                // Attaches the boss whose key matches, so key:defeated_eikthyr describes itself as
                // "Eikthyr defeated" and is found by FirstBoss; any other key gets a null boss.
                return new KeyCondition(parts[1], Boss.ByAlias.Values.FirstOrDefault(b => b.Key == parts[1]));

            case "days":
            case "day":
                Expect(parts, 2, token, "days:30");
                return new DaysCondition(Number(parts[1], token));

            case "skill":
                Expect(parts, 3, token, "skill:woodcutting:50");
                if (!Enum.TryParse(parts[1], true, out Skills.SkillType skill) || skill == Skills.SkillType.None || skill == Skills.SkillType.All)
                    throw new FormatException($"Unknown skill \"{parts[1]}\". Examples: woodcutting, pickaxes, run, swords, cooking.");
                return new SkillCondition(skill, Number(parts[2], token));

            case "item":
                Expect(parts, 2, token, "item:Iron");
                return new ItemCondition(parts[1]);

            case "biome":
                Expect(parts, 2, token, "biome:Mistlands");
                if (!Enum.TryParse(parts[1], true, out Heightmap.Biome biome) || biome == Heightmap.Biome.None || biome == Heightmap.Biome.BiomesMax)
                    throw new FormatException($"Unknown biome \"{parts[1]}\". Use one of: Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean.");
                return new BiomeCondition(biome);

            case "kill":
            case "kills":
                Expect(parts, 3, token, "kills:Greyling:100");
                return new KillsCondition(parts[1], Number(parts[2], token));

            default:
                throw new FormatException($"Unknown rule \"{token}\". Rules look like: boss:bonemass, days:30, skill:woodcutting:50, item:Iron, biome:Mistlands, kills:Greyling:100, key:defeated_eikthyr.");
        }
    }

    private static void Expect(string[] parts, int count, string token, string example)
    {
        // Requires the exact part count and no blank part, so "days:" and "skill:run" are both
        // rejected with the example.
        if (parts.Length != count || parts.Any(string.IsNullOrWhiteSpace))
            throw new FormatException($"\"{token}\" should look like {example}.");
    }

    private static int Number(string text, string token)
    {
        // Negative values are refused, so "days:-1" throws, as does text such as "2.5".
        if (!int.TryParse(text, out int value) || value < 0)
            throw new FormatException($"\"{text}\" in \"{token}\" should be a whole number.");
        return value;
    }
}
