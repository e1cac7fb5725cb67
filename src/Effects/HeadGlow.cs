using UnityEngine;

namespace Offliner.Effects
{
    /// <summary>
    /// A point light at the player's head bone for glowing eyes, shown before the full Draugr form.
    /// Rebuilt whenever <see cref="Version"/> changes.
    /// </summary>
    internal class HeadGlow : MonoBehaviour
    {
        /// <summary>Bumped when the head bone may have been recreated; the glow rebuilds on the next frame.</summary>
        public static int Version;

        /// <summary>
        /// These are static and shared by every avatar. Build reads them, so a change reaches only
        /// glows built afterwards, such as after a Version bump.
        /// </summary>
        public static Color Color = new Color(0.45f, 1f, 0.35f);
        public static float Range = 0.6f;
        public static float Intensity = 3.0f;
        public static float UpOffset = 0.1f;

        private OfflinerAvatar _avatar;
        private GameObject _glow;
        private int _builtVersion;

        private void Awake()
        {
            _avatar = GetComponent<OfflinerAvatar>();
        }

        private void LateUpdate()
        {
            // At level 100 the Draugr form takes over, and the glow is removed.
            bool wanted = _avatar.IsValid && _avatar.Stage.Eyes && !_avatar.Stage.Draugr;
            // A Version change destroys the glow and rebuilds it in the same frame.
            if (_glow != null && (!wanted || _builtVersion != Version))
            {
                Destroy(_glow);
                _glow = null;
            }
            if (wanted && _glow == null)
            {
                // If Build returns null, _glow stays null and this is retried every frame.
                _glow = Build();
                _builtVersion = Version;
            }
        }

        private GameObject Build()
        {
            Transform head = Priv.Head(_avatar.Player);
            if (head == null)
            {
                DraugrAssets.WarnOnce("glow", "Player head bone not found; head glow disabled.");
                return null;
            }
            GameObject go = new GameObject("Offliner_HeadGlow");
            // Parented first so the glow follows the head. The world offset is set once, after
            // which it turns with the bone.
            go.transform.SetParent(head, false);
            // Raised along the player's up axis from the head bone's origin.
            go.transform.position = head.position + _avatar.Player.transform.up * UpOffset;
            Light light = go.AddComponent<Light>();
            light.type = LightType.Point;
            light.color = Color;
            light.range = Range;
            light.intensity = Intensity;
            // Always lit per pixel, never reduced to vertex lighting.
            light.renderMode = LightRenderMode.ForcePixel;
            return go;
        }

        private void OnDestroy()
        {
            if (_glow != null)
            {
                Destroy(_glow);
            }
        }
    }
}
