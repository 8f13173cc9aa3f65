namespace OdinsFavor;

using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

// ---- The conditions themselves. Each knows when it's met and how to say what it's waiting for. ----

// Nothing to keep track of: the world either has the key or it doesn't.
internal class KeyCondition : ICondition
{
    public readonly string Key;
    public readonly Boss Boss;   // null unless this key is a boss's

    public KeyCondition(string key, Boss boss)
    {
        Key = key;
        Boss = boss;
    }

    /// <summary>
    /// Not met while ZoneSystem doesn't exist yet.
    /// </summary>
    public bool IsMet() => ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(Key);
    public string Describe() => Boss == null ? $"world key {Key}" : $"{Boss.Name} defeated";
}

internal class DaysCondition : ICondition
{
    private readonly int _days;

    public DaysCondition(int days) => _days = days;

    /// <summary>
    /// With days:0 this is met as soon as EnvMan exists.
    /// </summary>
    public bool IsMet() => EnvMan.instance != null && EnvMan.instance.GetDay() >= _days;
    public string Describe() => $"day {_days}";
}

internal class SkillCondition : ICondition
{
    private readonly Skills.SkillType _skill;
    private readonly float _level;

    /// <summary>
    /// Parsed as a whole number but kept as a float to compare against the game's float skill
    /// level.
    /// </summary>
    public SkillCondition(Skills.SkillType skill, float level)
    {
        _skill = skill;
        _level = level;
    }

    public bool IsMet()
    {
        Player player = Player.m_localPlayer;
        return player != null && player.GetSkills().GetSkillLevel(_skill) >= _level;
    }

    public string Describe() => $"{ConditionParser.Pretty(_skill.ToString())} level {_level}";
}

internal class BiomeCondition : ICondition
{
    // private in Player, so it's reached through Harmony.
    private static readonly AccessTools.FieldRef<Player, HashSet<string>> KnownBiomes =
        AccessTools.FieldRefAccess<Player, HashSet<string>>("m_knownBiome");

    private readonly Heightmap.Biome _biome;
    private readonly string _key;   // "$biome_" plus the biome's name in lower case

    public BiomeCondition(Heightmap.Biome biome)
    {
        _biome = biome;
        // For example, Mistlands gives "$biome_mistlands" and BlackForest gives
        // "$biome_blackforest".
        _key = "$biome_" + biome.ToString().ToLower();
    }

    public bool IsMet()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return false;

        // An entry may carry something in front of the key, so it's matched from the end as well.
        return KnownBiomes(player).Any(b => b == _key || b.EndsWith(" " + _key));
    }

    public string Describe() => $"discovered {ConditionParser.Pretty(_biome.ToString())}";
}
