using Offliner.Core;
using UnityEngine;

namespace Offliner
{
    // The Offliner's level is read from the player's ZDO rather than the skill,
    // so other clients can see it too.
    [DefaultExecutionOrder(-10)]
    internal class OfflinerAvatar : MonoBehaviour
    {
        public Player Player { get; private set; }
        public ZNetView NView { get; private set; }

        public float Level { get; private set; }
        public Stage Stage { get; private set; }

        public bool IsValid => NView != null && NView.IsValid();

        private void Awake()
        {
            Player = GetComponent<Player>();
            NView = GetComponent<ZNetView>();
        }

        private void LateUpdate()
        {
            if (!IsValid)
            {
                // Reset so an invalid view never keeps the last stage.
                Level = 0f;
                Stage = default;
                return;
            }

            // Only the local player's avatar computes its level from the skill. Remote avatars use
            // what their owner wrote.
            if (Player == Player.m_localPlayer)
            {
                LevelSync.Write(NView, OffliningSkill.EffectiveLevel(Player));
            }

            // Read back even for the local player, so every client goes through the same ZDO
            // value.
            Level = LevelSync.Read(NView);
            Stage = Progression.For(Level);
        }
    }
}
