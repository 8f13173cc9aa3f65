namespace OdinsFavor;

using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;

// The mod's start: each installed mod may be given one rule in this plug-in's config, and sleeps until it is met.
[BepInPlugin("odinsfavor", "Odin's Favor", "1.0.0")]
public class OdinsFavorPlugin : BaseUnityPlugin
{
    private readonly Dictionary<PluginInfo, ICondition> _sleeping = new Dictionary<PluginInfo, ICondition>();

    /// <summary>
    /// This is set in Awake so the parser's warnings go to this plug-in's log.
    /// </summary>
    private void Awake() => ConditionParser.Warn = Logger.LogWarning;

    // By Start, BepInEx has loaded every mod, so each can be given its rule.
    private void Start()
    {
        // It skips itself, so it can never put itself to sleep.
        foreach (PluginInfo mod in Chainloader.PluginInfos.Values.Where(m => m.Instance != this))
        {
            // Binding adds each mod's key to the config with an empty value, ready to be filled
            // in.
            string text = Config.Bind("Rules", mod.Metadata.GUID, "", ConditionParser.Help).Value;
            if (string.IsNullOrWhiteSpace(text)) continue;   // no rule: never put to sleep

            ICondition rule;
            try
            {
                rule = ConditionParser.Parse(text);
            }
            catch (FormatException e)
            {
                Logger.LogError($"The rule for {mod.Metadata.Name} can't be used: {e.Message}");
                continue;
            }

            // The mod is disabled only after its rule parses, so a bad rule leaves the mod awake.
            mod.Instance.enabled = false;
            _sleeping[mod] = rule;
            Logger.LogInfo($"{mod.Metadata.Name} sleeps until {rule.Describe()}");
        }
    }

    private void Update()
    {
        // ToList copies the sleepers whose rules are met first, because the loop removes them from
        // the dictionary.
        foreach (KeyValuePair<PluginInfo, ICondition> sleeper in _sleeping.Where(s => s.Value.IsMet()).ToList())
        {
            string name = sleeper.Key.Metadata.Name;
            sleeper.Key.Instance.enabled = true;
            _sleeping.Remove(sleeper.Key);

            // The first boss's message has {mod} replaced by the mod's name. Without a boss it is
            // "Sleeper awakens".
            string text = ConditionParser.FirstBoss(sleeper.Value)?.Message.Replace("{mod}", name) ?? $"{name} awakens";
            MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, text);
            Logger.LogInfo(text);
        }
    }
}
