namespace OdinsFavor;

using System;
using System.Linq;

// Conditions that name an item or creature by its prefab. The game's internal name for it is looked up
// once it can be, and kept from then on.
internal abstract class PrefabCondition : ICondition
{
    protected readonly string Prefab;

    private string _internalName;   // kept once found
    private bool _warned;

    protected PrefabCondition(string prefab) => Prefab = prefab;

    public abstract bool IsMet();
    public abstract string Describe();

    // The game's internal name for the prefab. Null while the game isn't ready to say (asked again next time);
    // "" when nothing by that name exists, which is warned about once.
    protected abstract string Lookup();

    protected string InternalName()
    {
        // Once found, the name is never looked up again, even if the game's data changes later.
        if (_internalName != null) return _internalName;                  // found for good
        // A "$" name skips Lookup entirely, so it is never checked and never warned about.
        if (Prefab.StartsWith("$")) return _internalName = Prefab;         // already the localization key
        string name = Lookup();
        // Null is not kept, so every call asks again until the game is ready.
        if (name == null) return null;
        if (name.Length == 0)
        {
            if (!_warned) ConditionParser.Warn?.Invoke(
                $"No item or creature called \"{Prefab}\" exists. Check the spelling (use the spawn name, e.g. Greyling, Iron).");
            // "" is not kept either, so Lookup repeats on each call while the warning appears only
            // once.
            _warned = true;
            return null;
        }
        return _internalName = name;
    }
}
