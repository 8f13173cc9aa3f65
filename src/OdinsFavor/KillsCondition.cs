using UnityEngine;

namespace OdinsFavor
{
    // The number of times something has been killed, as a player-stat (the game writes all of them into the
    // profile).
    internal class KillsCondition : PrefabCondition
    {
        private readonly int _count;

        public KillsCondition(string prefab, int count) : base(prefab) => _count = count;

        protected override string Lookup()
        {
            // Null means the scene isn't there yet. An empty string means there is no such
            // creature prefab.
            if (ZNetScene.instance == null) return null;
            GameObject prefab = ZNetScene.instance.GetPrefab(Prefab);
            return prefab != null && prefab.TryGetComponent(out Character creature) ? creature.m_name : "";
        }

        public override bool IsMet()
        {
            PlayerProfile profile = Game.instance?.GetPlayerProfile();
            string name = InternalName();
            // Kills are keyed by the creature's m_name, such as "$enemy_greyling", not by the
            // prefab name. A count of 100 is met at 100 but not at 99.
            return profile != null && name != null &&
                   profile.m_playerStats.m_enemyStats.TryGetValue(name, out float killed) &&
                   killed >= _count;
        }

        public override string Describe() => $"{_count} {Prefab} kills";
    }

}
