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
            if (_elapsed < 60f) return;
            _elapsed -= 60f;

            player.GetSkills().RaiseSkill(OffliningSkill.Type, 1f);
        }
    }
}
