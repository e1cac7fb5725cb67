/*
 * Keeps copies of the Draugr prefab's particle systems attached to the avatar while the Mist stage
 * is reached and the player is alive. LateUpdate builds them when they are first wanted and
 * rebuilds them whenever the body shown changes. A change of body happens when DraugrForm adds or
 * removes its clone named Offliner_Draugr. When the mist is no longer wanted, everything is
 * cleared. _built, _emitter and _aura together describe the current build, and Clear resets all
 * three. Each copy is named with AuraPrefix, which DraugrForm checks so that it does not hide
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Offliner.Core;
using UnityEngine;

namespace Offliner.Effects
{
    /// <summary>
    /// The Draugr's mist aura. Each top-level particle system of the Draugr prefab is copied onto the
    /// avatar: onto the matching player bone where the prefab has one, otherwise onto the visual at the
    /// prefab's placement. Skinned-mesh emitters are pointed at the body currently shown.
    /// </summary>
    internal class MistEffect : MonoBehaviour
    {
        /// <summary>
        /// DraugrForm.IsAura matches ancestors against this prefix, so renaming it changes which
        /// renderers DraugrForm leaves visible.
        /// </summary>
        public const string AuraPrefix = "Offliner_Aura_";

        private readonly List<GameObject> _aura = new List<GameObject>();
        private OfflinerAvatar _avatar;
        private SkinnedMeshRenderer _emitter;
        /// <summary>
        /// Set at the start of Build even when Build returns early, so a failed build is not
        /// retried until the shown body changes or the mist stops being wanted.
        /// </summary>
        private bool _built;

        /// <summary>
        /// The root GameObjects of every loaded particle system that is not part of a scene, i.e. prefabs.
        /// </summary>
        public static IEnumerable<GameObject> ParticlePrefabs()
        {
            // FindObjectsOfTypeAll also returns loaded assets. A root whose scene is invalid is
            // not in any scene, and Distinct collapses roots holding several systems.
            return Resources.FindObjectsOfTypeAll<ParticleSystem>()
                .Select(ps => ps.transform.root.gameObject)
                .Where(go => !go.scene.IsValid())
                .Distinct();
        }

        private void Awake()
        {
            _avatar = GetComponent<OfflinerAvatar>();
        }

        private void LateUpdate()
        {
            bool wanted = _avatar.IsValid && _avatar.Stage.Mist && !_avatar.Player.IsDead();
            if (!wanted)
            {
                if (_built)
                {
                    Clear();
                }
                return;
            }
            // With no body, _built is left as it is and the check repeats on the next frame.
            SkinnedMeshRenderer body = ShownBody();
            if (body == null)
            {
                return;
            }
            // Comparing against _emitter catches the switch between the player's body and the
            // Draugr clone, because skinned-mesh emitters are bound to whichever body was passed
            // to Build.
            if (!_built || body != _emitter)
            {
                Clear();
                Build(body);
            }
        }

        private SkinnedMeshRenderer ShownBody()
        {
            VisEquipment equip = Priv.VisEquip(_avatar.Player);
            if (equip == null || equip.m_bodyModel == null)
            {
                return null;
            }
            // Find searches only the direct children of the body's parent, which is where
            // DraugrForm places its clone. The first skinned renderer found inside the clone
            // becomes the emitter.
            Transform draugr = equip.m_bodyModel.transform.parent != null
                ? equip.m_bodyModel.transform.parent.Find("Offliner_Draugr") : null;
            SkinnedMeshRenderer skin = draugr != null ? draugr.GetComponentInChildren<SkinnedMeshRenderer>(true) : null;
            return skin != null ? skin : equip.m_bodyModel;
        }

        private void Build(SkinnedMeshRenderer body)
        {
            _built = true;
            _emitter = body;
            GameObject prefab = DraugrAssets.Prefab;
            GameObject visual = DraugrAssets.Visual;
            VisEquipment equip = Priv.VisEquip(_avatar.Player);
            GameObject host = Priv.Visual(_avatar.Player);
            // m_bodyModel itself is not checked here because Build is only reached after ShownBody
            // returned a body, and ShownBody needs a non-null m_bodyModel to do that.
            if (prefab == null || visual == null || equip == null || equip.m_bodyModel.rootBone == null || host == null)
            {
                return;
            }

            // Emitters parented to a bone follow the matching player bone; the rest are placed on the
            // avatar's visual relative to the prefab's visual.
            Dictionary<string, Transform> playerBones = new Dictionary<string, Transform>();
            // Where names repeat, the first transform found wins, as in DraugrForm.Create.
            foreach (Transform t in equip.m_bodyModel.rootBone.GetComponentsInChildren<Transform>(true))
            {
                if (!playerBones.ContainsKey(t.name))
                {
                    playerBones[t.name] = t;
                }
            }
            HashSet<string> playerNames = new HashSet<string>(playerBones.Keys);

            List<string> summary = new List<string>();
            foreach (ParticleSystem ps in prefab.GetComponentsInChildren<ParticleSystem>(true))
            {
                Transform parent = ps.transform.parent;
                // Only top-level systems; nested ones come along with their parent's copy.
                if (parent != null && parent.GetComponentInParent<ParticleSystem>(true) != null)
                {
                    continue;
                }
                // A system at the prefab root has no parent, so it gets no bone and is placed on
                // the host.
                string bone = parent != null ? BoneMap.Resolve(ChainToRoot(parent), playerNames) : null;

                GameObject instance = VisualClone.Create(ps.gameObject, bone != null ? playerBones[bone] : host.transform);
                instance.name = AuraPrefix + ps.name;
                if (bone != null)
                {
                    // A system on a bone keeps its local offset from its prefab parent, now
                    // applied to the matched player bone.
                    instance.transform.localPosition = ps.transform.localPosition;
                    instance.transform.localRotation = ps.transform.localRotation;
                    instance.transform.localScale = ps.transform.localScale;
                }
                else
                {
                    // The world pose is re-expressed relative to the prefab's visual. For example,
                    // a system one unit above the visual's origin lands one unit above the host's
                    // origin. Scale is left as the clone was created.
                    instance.transform.localPosition = visual.transform.InverseTransformPoint(ps.transform.position);
                    instance.transform.localRotation = Quaternion.Inverse(visual.transform.rotation) * ps.transform.rotation;
                }
                // Point skinned-mesh emitters at the shown body and start every system.
                foreach (ParticleSystem copy in instance.GetComponentsInChildren<ParticleSystem>(true))
                {
                    ParticleSystem.ShapeModule shape = copy.shape;
                    // Only shapes already bound to a skinned mesh are retargeted, and other shapes
                    // are untouched.
                    if (shape.enabled && shape.skinnedMeshRenderer != null)
                    {
                        shape.skinnedMeshRenderer = body;
                    }
                    // Passing true also plays every child system.
                    copy.Play(true);
                }
                _aura.Add(instance);
                summary.Add(ps.name + " on " + (bone ?? "body"));
            }

            // Reported under the key aura, with the prefab name when no systems were copied.
            DraugrAssets.InfoOnce("aura", summary.Count == 0
                ? $"'{DraugrAssets.PrefabName}' has no particle effects; no aura."
                : $"Draugr aura: {summary.Count} effect(s): {string.Join(", ", summary)}.");
        }

        private static IEnumerable<string> ChainToRoot(Transform bone)
        {
            for (Transform t = bone; t != null; t = t.parent)
            {
                yield return t.name;
            }
        }

        private void Clear()
        {
            foreach (GameObject go in _aura)
            {
                // Copies may already be destroyed together with the bone or visual they were
                // attached to.
                if (go != null)
                {
                    Destroy(go);
                }
            }
            _aura.Clear();
            _emitter = null;
            _built = false;
        }

        private void OnDestroy()
        {
            // Removes the aura copies when the component goes away.
            Clear();
        }
    }
}
