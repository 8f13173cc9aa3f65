/*
 * Maps each alias a rule may use to one Boss record, built once in the static constructor;
 * ConditionParser looks bosses up here by alias and, for raw keys, by scanning the values.
 */
namespace OdinsFavor;

using System;
using System.Collections.Generic;

// Valheim's defeated bosses, as the world stores them: one global key per boss, and an alias each, because a
// person writing a rule will say "yagluth" and not "defeated_goblinking".
internal class Boss
{
    public string Key;
    public string Name;
    /// <summary>
    /// Carries a {mod} placeholder that nothing here fills in.
    /// </summary>
    public string Message;

    /// <summary>
    /// Lookup ignores case, so "Yagluth" and "YAGLUTH" find the same record; a boss appears once
    /// per alias, so Values holds repeats.
    /// </summary>
    public static readonly Dictionary<string, Boss> ByAlias = new Dictionary<string, Boss>(StringComparer.OrdinalIgnoreCase);

    static Boss()
    {
        Add(new Boss { Key = "defeated_eikthyr", Name = "Eikthyr", Message = "The thunder of Eikthyr awakens {mod}" },
            "eikthyr");
        Add(new Boss { Key = "defeated_gdking", Name = "The Elder", Message = "The roots of The Elder release {mod}" },
            "elder", "theelder", "gdking");
        Add(new Boss { Key = "defeated_bonemass", Name = "Bonemass", Message = "Bonemass's rot is cleansed. {mod} awakens" },
            "bonemass");
        Add(new Boss { Key = "defeated_dragon", Name = "Moder", Message = "Moder's frost breaks. {mod} awakens" },
            "moder", "dragon");
        Add(new Boss { Key = "defeated_goblinking", Name = "Yagluth", Message = "Yagluth's flame is quenched. {mod} awakens" },
            "yagluth", "goblinking");
        Add(new Boss { Key = "defeated_queen", Name = "The Queen", Message = "The Queen's mist lifts. {mod} awakens" },
            "queen", "thequeen", "seekerqueen");
        Add(new Boss { Key = "defeated_fader", Name = "Fader", Message = "Fader falls. {mod} awakens" },
            "fader");
    }

    /// <summary>
    /// A repeated alias overwrites the earlier entry instead of throwing, because the indexer is
    /// used rather than Dictionary.Add.
    /// </summary>
    private static void Add(Boss boss, params string[] aliases)
    {
        foreach (string alias in aliases) ByAlias[alias] = boss;
    }
}
