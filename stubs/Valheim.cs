// A plain stand-in for Valheim, not the game: the world's state that Odin's Favor reads, held in memory, with a few
// small members through which the example and the tests change it. Only what they and the mod call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Game
{
    public static Game instance;

    private readonly PlayerProfile _profile = new PlayerProfile();

    public PlayerProfile GetPlayerProfile() => _profile;

    // Stands in for entering a new world: each manager the mod asks for, empty, and a local player.
    public static void Load()
    {
        instance = new Game();
        ZoneSystem.instance = new ZoneSystem();
        EnvMan.instance = new EnvMan();
        ObjectDB.instance = new ObjectDB();
        ZNetScene.instance = new ZNetScene();
        MessageHud.instance = new MessageHud();
        Player.m_localPlayer = new Player();
    }
}

public class PlayerProfile
{
    public PlayerStats m_playerStats = new PlayerStats();
}

public class PlayerStats
{
    public Dictionary<string, float> m_enemyStats = new Dictionary<string, float>();   // kills by internal name
}

public class ZoneSystem
{
    public static ZoneSystem instance;

    private readonly HashSet<string> _globalKeys = new HashSet<string>();

    public bool GetGlobalKey(string name) => _globalKeys.Contains(name);
    public void SetGlobalKey(string name) => _globalKeys.Add(name);
}

public class EnvMan
{
    public static EnvMan instance;

    private int _day;

    public int GetDay() => _day;
    public void SetDay(int day) => _day = day;
}

public class Player
{
    public static Player m_localPlayer;

    private readonly Skills _skills = new Skills();
    private readonly HashSet<string> m_knownMaterial = new HashSet<string>();
    private readonly HashSet<string> m_knownBiome = new HashSet<string>();

    public Skills GetSkills() => _skills;
    public bool IsKnownMaterial(string name) => m_knownMaterial.Contains(name);
    public void AddKnownMaterial(string name) => m_knownMaterial.Add(name);
    public void AddKnownBiome(Heightmap.Biome biome) => m_knownBiome.Add("$biome_" + biome.ToString().ToLower());
}

public class Skills
{
    public enum SkillType
    {
        None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, ElementalMagic, BloodMagic, Unarmed,
        Pickaxes, WoodCutting, Crossbows, Jump, Sneak, Run, Swim, Fishing, Cooking, Farming, Crafting, Ride, All
    }

    private readonly Dictionary<SkillType, float> _levels = new Dictionary<SkillType, float>();

    public float GetSkillLevel(SkillType skill) => _levels.TryGetValue(skill, out float level) ? level : 0;
    public void SetSkillLevel(SkillType skill, float level) => _levels[skill] = level;
}

public class Heightmap
{
    public enum Biome { None, Meadows, Swamp, Mountain, BlackForest, Plains, AshLands, DeepNorth, Ocean, Mistlands, BiomesMax }
}

public class ObjectDB
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(i => i.name == name);
}

public class ZNetScene
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name) => m_prefabs.FirstOrDefault(p => p.name == name);
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
        }
    }
}

public class Character : MonoBehaviour
{
    public string m_name;
}

/// <summary>
/// This prints to the console, unlike the game, which shows the text on screen.
/// </summary>
public class MessageHud
{
    public static MessageHud instance;

    /// <summary>
    /// Only Center exists here, whereas the game also has TopLeft.
    /// </summary>
    public enum MessageType { Center }

    public void ShowMessage(MessageType type, string text) => System.Console.WriteLine($"[{type}] {text}");
}
