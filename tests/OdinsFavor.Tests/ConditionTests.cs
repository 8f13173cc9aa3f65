namespace OdinsFavor.Tests;

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stand-in's world is static, so the tests that use it share one collection and never run at once.
[Collection("World")]
public class ConditionTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with empty managers and a
    /// new local player.
    /// </summary>
    public ConditionTests() => Game.Load();

    internal static GameObject Prefab<T>(string name, Action<T> set) where T : MonoBehaviour, new()
    {
        GameObject prefab = new GameObject(name);
        set(prefab.AddComponent<T>());
        return prefab;
    }

    [Fact]
    public void BossAndDaysCombineWithAndOrAndParentheses()
    {
        ICondition rule = ConditionParser.Parse("boss:bonemass and (days:30 or skill:woodcutting:50)");
        Assert.Equal("Bonemass defeated and (day 30 or Woodcutting level 50)", rule.Describe());
        Assert.False(rule.IsMet());

        ZoneSystem.instance.SetGlobalKey("defeated_bonemass");
        // The boss half is now met, but the day is still 0 and Woodcutting is still 0, so the
        // bracketed "or" fails.
        Assert.False(rule.IsMet());
        EnvMan.instance.SetDay(30);
        // Day 30 alone satisfies the bracketed group; Woodcutting is never set.
        Assert.True(rule.IsMet());

        // "and" binds tighter: this is days:30 or (Moder and Yagluth), met by the day alone.
        Assert.True(ConditionParser.Parse("days:30 | boss:moder & boss:yagluth").IsMet());
    }

    [Fact]
    public void SkillIsMetOnceTheLevelIsReached()
    {
        ICondition rule = ConditionParser.Parse("skill:Pickaxes:20");
        // The level is inclusive: 19 is below the 20 in the rule, and 20 meets it.
        Player.m_localPlayer.GetSkills().SetSkillLevel(Skills.SkillType.Pickaxes, 19);
        Assert.False(rule.IsMet());
        Player.m_localPlayer.GetSkills().SetSkillLevel(Skills.SkillType.Pickaxes, 20);
        Assert.True(rule.IsMet());
    }

    [Fact]
    public void ItemIsMetOnceDiscoveredNotWhileObjectDBIsEmpty()
    {
        ICondition rule = ConditionParser.Parse("item:Iron");
        Player.m_localPlayer.AddKnownMaterial("$item_iron");
        // The material is known, but no "Iron" prefab exists yet. The rule can't map "Iron" to
        // "$item_iron", so it fails.
        Assert.False(rule.IsMet());   // the game hasn't loaded its items yet

        ObjectDB.instance.m_items.Add(Prefab<ItemDrop>("Iron", i => i.m_itemData.m_shared.m_name = "$item_iron"));
        // The prefab is added after Parse and the rule is then met, so the name lookup happens at
        // check time, not at parse time.
        Assert.True(rule.IsMet());
        // The rule reads Player.m_localPlayer on every check. Swapping in a new player is enough
        // to make it unmet again.
        Player.m_localPlayer = new Player();   // one who hasn't discovered it
        Assert.False(rule.IsMet());
    }

    [Fact]
    public void BiomeIsMetOnceDiscovered()
    {
        ICondition rule = ConditionParser.Parse("biome:blackforest");
        Player.m_localPlayer.AddKnownBiome(Heightmap.Biome.Mistlands);
        Assert.False(rule.IsMet());
        Player.m_localPlayer.AddKnownBiome(Heightmap.Biome.BlackForest);
        Assert.True(rule.IsMet());
    }

    [Fact]
    public void KillsAreMetOnceTheCountIsReached()
    {
        ICondition rule = ConditionParser.Parse("kills:Greyling:100");
        ZNetScene.instance.m_prefabs.Add(Prefab<Character>("Greyling", c => c.m_name = "$enemy_greyling"));
        Dictionary<string, float> kills = Game.instance.GetPlayerProfile().m_playerStats.m_enemyStats;
        // Kills are keyed by the character's "$enemy_greyling" name, not by the prefab name
        // "Greyling" used in the rule. 99 is one short of 100.
        kills["$enemy_greyling"] = 99;
        Assert.False(rule.IsMet());
        kills["$enemy_greyling"] = 100;
        Assert.True(rule.IsMet());
    }

    [Fact]
    public void UnknownNameIsWarnedAboutOnceAndNeverMet()
    {
        List<string> warnings = new List<string>();
        ConditionParser.Warn = warnings.Add;
        ObjectDB.instance.m_items.Add(Prefab<ItemDrop>("Iron", i => i.m_itemData.m_shared.m_name = "$item_iron"));

        ICondition rule = ConditionParser.Parse("item:Irn");
        Assert.False(rule.IsMet());
        Assert.False(rule.IsMet());
        // The rule is checked twice but warns only once, and the warning quotes the misspelled
        // name.
        Assert.Contains("\"Irn\"", Assert.Single(warnings));
    }

    [Theory]
    [InlineData(" ", "The rule is empty.")]
    [InlineData("boss:odin", "Unknown boss \"odin\"")]
    [InlineData("skill:dancing:5", "Unknown skill \"dancing\"")]
    [InlineData("biome:moon", "Unknown biome \"moon\"")]
    [InlineData("weather:rain", "Unknown rule \"weather:rain\"")]
    [InlineData("days:soon", "\"soon\" in \"days:soon\" should be a whole number.")]
    [InlineData("(days:1 or days:2", "A '(' is never closed with ')'.")]
    [InlineData("days:1 and", "The rule ends too early.")]
    [InlineData("days:1)", "Didn't expect \")\" there.")]
    public void BadRulesSayWhatIsWrong(string text, string message)
    {
        // StartsWith lets a message carry more after the part being tested.
        Assert.StartsWith(message, Assert.Throws<FormatException>(() => ConditionParser.Parse(text)).Message);
    }
}
