/*
 * Raises Offlining once per TickSeconds of solo play; leaving solo or losing the player resets the
 * timer and discards partial minutes.
 */
using Offliner.Core;
using UnityEngine;

namespace Offliner
{
    internal class SoloXpTicker : MonoBehaviour
    {
        private float _elapsed;

        private void Update()
        {
            var player = Player.m_localPlayer;
            if (player == null || !SoloCheck.IsAloneOnServer())
            {
                _elapsed = 0f;
                return;
            }

            _elapsed += Time.deltaTime;
            if (_elapsed < XpTuning.TickSeconds) return;
            // Subtracting keeps the overshoot: 60.3 s elapsed leaves 0.3 s toward the next tick.
            _elapsed -= XpTuning.TickSeconds;

            player.GetSkills().RaiseSkill(OffliningSkill.Type, 1f);
        }
    }
}
