/*
 * Runs Odin's Favor as BepInEx would. A config file gives one mod a rule that parses and another a
 * rule that doesn't, then the plug-ins are added, Start is sent once, and frames follow as the
 * world changes. Console output is captured, so the test can check both the logged error and the
 * centred message shown on waking.
 */
namespace OdinsFavor.Tests;

using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

[BepInPlugin("pretend.sleeper", "Sleeper", "1.0.0")]
public class Sleeper : BaseUnityPlugin { }

[BepInPlugin("pretend.broken", "Broken", "1.0.0")]
public class Broken : BaseUnityPlugin { }

[Collection("World")]
public class PluginTests
{
    [Fact]
    public void ModSleepsUntilItsRuleIsMetAndABrokenRuleLeavesItsModAwake()
    {
        Game.Load();
        Directory.CreateDirectory("BepInEx/config");
        // The file must exist before AddComponent, because the plug-in's constructor reads it when
        // its ConfigFile is created.
        File.WriteAllText("BepInEx/config/odinsfavor.cfg", "[Rules]\npretend.sleeper = boss:bonemass and days:10\npretend.broken = boss:odin\n");
        StringWriter console = new StringWriter();
        Console.SetOut(console);

        // As BepInEx's chainloader loads mods, then the engine's Start and frames.
        GameObject host = new GameObject("BepInEx_Manager");
        // PluginInfos is static, so earlier registrations are cleared here. Otherwise they would
        // get rules too.
        Chainloader.PluginInfos.Clear();
        foreach (BaseUnityPlugin plugin in new BaseUnityPlugin[] { host.AddComponent<OdinsFavorPlugin>(), host.AddComponent<Sleeper>(), host.AddComponent<Broken>() })
            Chainloader.PluginInfos[plugin.Info.Metadata.GUID] = plugin.Info;
        host.SendMessage("Start");

        BaseUnityPlugin sleeper = Chainloader.PluginInfos["pretend.sleeper"].Instance;
        Assert.False(sleeper.enabled);
        Assert.True(Chainloader.PluginInfos["pretend.broken"].Instance.enabled);
        Assert.Contains("Broken can't be used: Unknown boss \"odin\"", console.ToString());

        ZoneSystem.instance.SetGlobalKey("defeated_bonemass");
        host.SendMessage("Update");
        // Bonemass is defeated, but the day is still 0, below 10.
        Assert.False(sleeper.enabled);

        EnvMan.instance.SetDay(10);
        host.SendMessage("Update");
        Assert.True(sleeper.enabled);
        // The text comes from the boss part of the rule, with "{mod}" replaced by the mod's name.
        Assert.Contains("[Center] Bonemass's rot is cleansed. Sleeper awakens", console.ToString());
    }
}
