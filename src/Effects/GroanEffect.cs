using System;
using Offliner.Core;
using UnityEngine;

namespace Offliner.Effects
{
    /// <summary>
    /// The Draugr's idle groan, played on everyone's machine by RPC from the avatar's owner. The interval
    /// is picked by the Core from a random number in [0, 1), rolled again when the timer reaches zero.
    /// </summary>
    internal class GroanEffect : MonoBehaviour
    {
        public const string RpcName = "Offliner_Groan";

        private OfflinerAvatar _avatar;
        private GroanRate _rate;
        private float _timer;

        private void Awake()
        {
            _avatar = GetComponent<OfflinerAvatar>();
            ZNetView view = GetComponent<ZNetView>();
            if (view != null)
            {
                // Registered on every client, because each one must answer the broadcast.
                view.Register(RpcName, new Action<long>(RPC_Groan));
            }
        }

        private void Update()
        {
            // Only the owner times and sends groans; everyone, owner included, plays them through
            // RPC_Groan.
            if (!_avatar.IsValid || !_avatar.NView.IsOwner())
            {
                return;
            }
            GroanRate rate = _avatar.Stage.Groans;
            // _rate starts at None, so the first frame at level 30 or above rolls a fresh delay.
            // Any change of rate restarts the timer instead of carrying the old one over.
            if (rate != _rate)
            {
                _rate = rate;
                _timer = Progression.NextGroanDelaySeconds(rate, UnityEngine.Random.value);
            }
            if (rate == GroanRate.None)
            {
                return;
            }
            _timer -= Time.deltaTime;
            if (_timer > 0f)
            {
                return;
            }
            // Rerolled, not added to the overshoot, so one long frame still sends only one groan.
            _timer = Progression.NextGroanDelaySeconds(rate, UnityEngine.Random.value);
            _avatar.NView.InvokeRPC(ZNetView.Everybody, RpcName);
        }

        private void RPC_Groan(long sender)
        {
            EffectList groan = DraugrAssets.IdleSound;
            if (groan == null)
            {
                return;
            }
            groan.Create(transform.position, transform.rotation, transform, 1f, -1, default);
        }
    }
}
