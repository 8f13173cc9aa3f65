// Plays the host's part, and no more: a stand-in world, BepInEx loading Odin's Favor and two pretend mods, then one
// frame for each line read from standard input, after the line has changed the world.
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;
using OdinsFavor;
using UnityEngine;

// Every manager and the local player start out empty here. This must come before the prefabs below
// are added, because ObjectDB.instance and ZNetScene.instance are null until it runs.
Game.Load();
foreach (string item in new[] { "Wood", "Iron", "Silver" })
    ObjectDB.instance.m_items.Add(Prefab<ItemDrop>(item, i => i.m_itemData.m_shared.m_name = "$item_" + item.ToLower()));
foreach (string creature in new[] { "Greyling", "Troll" })
    ZNetScene.instance.m_prefabs.Add(Prefab<Character>(creature, c => c.m_name = "$enemy_" + creature.ToLower()));

GameObject host = new GameObject("BepInEx_Manager");
// Odin's Favor is added first, so its Awake hooks ConditionParser.Warn before anything else. All
// three plug-ins are registered by GUID before Start, because its Start walks
// Chainloader.PluginInfos to give each of the other mods its rule.
foreach (BaseUnityPlugin plugin in new BaseUnityPlugin[] { host.AddComponent<OdinsFavorPlugin>(), host.AddComponent<BetterSmelter>(), host.AddComponent<Lanterns>() })
    Chainloader.PluginInfos[plugin.Info.Metadata.GUID] = plugin.Info;
// Components are called in the order they were added, so Odin's Favor's Start runs first and
// disables every mod that has a usable rule.
host.SendMessage("Start");

string line;
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries turns a blank line into zero words. words[0] then throws, and the catch
    // below prints the usage text.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words[0])
        {
            case "key": ZoneSystem.instance.SetGlobalKey(words[1]); break;
            case "day": EnvMan.instance.SetDay(int.Parse(words[1])); break;
            // The skill name is matched ignoring case, so "woodcutting" parses as WoodCutting.
            case "skill": Player.m_localPlayer.GetSkills().SetSkillLevel(Enum.Parse<Skills.SkillType>(words[1], true), float.Parse(words[2])); break;
            case "item":
                // An unknown prefab name makes GetItemPrefab return null. The call then throws,
                // and the catch prints the usage text.
                ObjectDB.instance.GetItemPrefab(words[1]).TryGetComponent(out ItemDrop item);
                Player.m_localPlayer.AddKnownMaterial(item.m_itemData.m_shared.m_name);
                break;
            case "biome": Player.m_localPlayer.AddKnownBiome(Enum.Parse<Heightmap.Biome>(words[1], true)); break;
            case "kill":
                ZNetScene.instance.GetPrefab(words[1]).TryGetComponent(out Character creature);
                Dictionary<string, float> kills = Game.instance.GetPlayerProfile().m_playerStats.m_enemyStats;
                // Kills add up. For example, "kill Troll 3" given twice leaves "$enemy_troll" at
                // 6, since GetValueOrDefault starts from 0.
                kills[creature.m_name] = kills.GetValueOrDefault(creature.m_name) + int.Parse(words[2]);
                break;
            default: throw new FormatException();
        }
    }
    catch (Exception)
    {
        Console.WriteLine("Lines: key <global key>, day <n>, skill <skill> <level>, item <prefab>, biome <biome>, kill <prefab> <n>");
        // A line that fails runs no frame, so the world stays as it was and no rule is checked.
        continue;
    }
    // SendMessage takes its list of enabled components before calling any of them. A mod that
    // Odin's Favor wakes during this frame therefore gets its first Update on the next line.
    host.SendMessage("Update");
}

// AddComponent runs the component's Awake before set fills in its fields.
static GameObject Prefab<T>(string name, Action<T> set) where T : MonoBehaviour, new()
{
    GameObject prefab = new GameObject(name);
    set(prefab.AddComponent<T>());
    return prefab;
}

[BepInPlugin("pretend.bettersmelter", "Better Smelter", "1.0.0")]
class BetterSmelter : BaseUnityPlugin { }

[BepInPlugin("pretend.lanterns", "Lanterns", "1.0.0")]
class Lanterns : BaseUnityPlugin { }
