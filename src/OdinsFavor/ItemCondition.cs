/*
 * Checks whether the local player has discovered an item named by its prefab.
 */
using UnityEngine;

namespace OdinsFavor
{
    // Met once the player has discovered the item (Player.IsKnownMaterial), not merely while holding it.
    internal class ItemCondition : PrefabCondition
    {
        public ItemCondition(string prefab) : base(prefab) { }

        protected override string Lookup()
        {
            if (ObjectDB.instance == null || ObjectDB.instance.m_items.Count == 0) return null;
            GameObject prefab = ObjectDB.instance.GetItemPrefab(Prefab);
            // Returns null while ObjectDB is missing or not yet filled so the lookup is retried,
            // and "" when no prefab or no ItemDrop matches, which triggers the one-time warning.
            return prefab != null && prefab.TryGetComponent(out ItemDrop item) ? item.m_itemData.m_shared.m_name : "";
        }

        public override bool IsMet()
        {
            Player player = Player.m_localPlayer;
            string name = InternalName();
            return player != null && name != null && player.IsKnownMaterial(name);
        }

        public override string Describe() => $"found {Prefab}";
    }

}
