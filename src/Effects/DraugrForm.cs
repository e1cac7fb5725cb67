/*
 * Decides every frame whether the Draugr body should be shown: the avatar must be valid, at the
 * Draugr stage and alive. It builds the clone once when it first becomes wanted and tears it down
 * when it stops being wanted. While the clone exists, the player's renderers are hidden again on
 * every frame. Create also switches the player's animator to always animate, and Remove restores
 * that setting, re-enables the renderers this component hid and destroys the clone. _hidden,
 * _playerAnimator and _playerCulling carry this state from Create to Remove.
 */
using System.Collections.Generic;
using System.Linq;
using Offliner.Core;
using UnityEngine;

namespace Offliner.Effects
{
    /// <summary>
    /// The Draugr's body, cloned onto the avatar. Each skinned renderer of the Draugr visual is copied into
    /// a fresh GameObject beside the player's body, sharing the prefab's mesh and materials, with its bones
    /// pointed at the player's. The player's own renderers are hidden while the clone is shown.
    /// </summary>
    internal class DraugrForm : MonoBehaviour
    {
        /// <summary>
        /// Holds only the renderers this component disabled itself, so renderers that were already
        /// off stay off after Remove.
        /// </summary>
        private readonly List<Renderer> _hidden = new List<Renderer>();
        private OfflinerAvatar _avatar;
        private GameObject _skin;
        private Animator _playerAnimator;
        /// <summary>
        /// The culling mode saved by Create, written back by Remove.
        /// </summary>
        private AnimatorCullingMode _playerCulling;

        private void Awake()
        {
            _avatar = GetComponent<OfflinerAvatar>();
        }

        private void LateUpdate()
        {
            // A dead player loses the form even at the Draugr stage, and the clone is rebuilt if
            // the stage still calls for it later.
            bool draugr = _avatar.IsValid && _avatar.Stage.Draugr && !_avatar.Player.IsDead();
            if (draugr && _skin == null)
            {
                Create();
            }
            else if (!draugr && _skin != null)
            {
                Remove();
            }
            // Besides the player's own body, the equipment models get re-enabled by equipment updates.
            if (_skin != null)
            {
                HidePlayerRenderers();
            }
        }

        private void Create()
        {
            GameObject prefab = DraugrAssets.Visual;
            VisEquipment equip = Priv.VisEquip(_avatar.Player);
            // When anything is missing, _skin stays null, so LateUpdate attempts Create again on
            // the next frame.
            if (prefab == null || equip == null || equip.m_bodyModel == null || equip.m_bodyModel.rootBone == null)
            {
                return;
            }
            SkinnedMeshRenderer playerBody = equip.m_bodyModel;
            Transform playerRoot = playerBody.rootBone;

            // Every transform in the player's hierarchy, by name.
            Dictionary<string, Transform> playerBones = new Dictionary<string, Transform>();
            foreach (Transform t in playerRoot.GetComponentsInChildren<Transform>(true))
            {
                // Where names repeat, the first transform found in the walk wins and later
                // duplicates are ignored.
                if (!playerBones.ContainsKey(t.name))
                {
                    playerBones[t.name] = t;
                }
            }
            // BoneMap.Resolve receives this name set, and any name it returns is looked up in
            // playerBones.
            HashSet<string> playerNames = new HashSet<string>(playerBones.Keys);

            _skin = new GameObject("Offliner_Draugr");
            // The layer is copied from the player's body; each holder below takes the same layer.
            _skin.layer = playerBody.gameObject.layer;
            // Anchor the clone at the body's own placement.
            _skin.transform.SetParent(playerBody.transform.parent, false);
            _skin.transform.localPosition = playerBody.transform.localPosition;
            _skin.transform.localRotation = playerBody.transform.localRotation;
            _skin.transform.localScale = playerBody.transform.localScale;

            int unmatched = 0;
            foreach (SkinnedMeshRenderer prefabRenderer in prefab.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                GameObject holder = new GameObject(prefabRenderer.name) { layer = _skin.layer };
                holder.transform.SetParent(_skin.transform, false);
                SkinnedMeshRenderer clone = holder.AddComponent<SkinnedMeshRenderer>();
                clone.sharedMesh = prefabRenderer.sharedMesh;
                clone.sharedMaterials = prefabRenderer.sharedMaterials;
                clone.rootBone = playerRoot;
                // The bones are the player's rather than the prefab's, so bounds are recomputed
                // every frame instead of relying on stored ones.
                clone.updateWhenOffscreen = true;
                Transform[] bones = new Transform[prefabRenderer.bones.Length];
                for (int i = 0; i < bones.Length; i++)
                {
                    // ChainToRoot yields this bone's name followed by each ancestor's name, so
                    // Resolve sees the whole path up to the prefab root.
                    string target = BoneMap.Resolve(ChainToRoot(prefabRenderer.bones[i]), playerNames);
                    if (target == null)
                    {
                        unmatched++;
                    }
                    // A bone with no player match follows the hips rather than floating at world zero.
                    bones[i] = target != null ? playerBones[target] : playerRoot;
                }
                clone.bones = bones;
            }
            if (unmatched > 0)
            {
                // The count covers every renderer of this build only.
                DraugrAssets.WarnOnce("bones", $"{unmatched} draugr bone(s) had no player match; they follow the hips.");
            }

            // The clone borrows the player's animation: culling is forced off so the animator keeps posing
            // while the body's own renderers are hidden.
            _playerAnimator = Priv.CharAnimator(_avatar.Player);
            if (_playerAnimator != null)
            {
                _playerCulling = _playerAnimator.cullingMode;
                // Restored in Remove from the value saved just above.
                _playerAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
        }

        /// <summary>
        /// Walks up from t. Any ancestor whose name starts with MistEffect.AuraPrefix marks one of
        /// MistEffect's aura copies, and HidePlayerRenderers leaves those visible.
        /// </summary>
        private static bool IsAura(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.name.StartsWith(MistEffect.AuraPrefix))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lazily yields names from the given bone upward to the root.
        /// </summary>
        private static IEnumerable<string> ChainToRoot(Transform bone)
        {
            for (Transform t = bone; t != null; t = t.parent)
            {
                yield return t.name;
            }
        }

        private void Remove()
        {
            // Null entries are renderers destroyed while they were hidden.
            foreach (Renderer r in _hidden)
            {
                if (r != null)
                {
                    r.enabled = true;
                }
            }
            _hidden.Clear();
            if (_playerAnimator != null)
            {
                _playerAnimator.cullingMode = _playerCulling;
            }
            _playerAnimator = null;
            // Unity destroys the object at the end of the frame, so _skin is cleared explicitly
            // and LateUpdate sees the form as gone immediately.
            Destroy(_skin);
            _skin = null;
        }

        private void HidePlayerRenderers()
        {
            GameObject visual = Priv.Visual(_avatar.Player);
            if (visual == null)
            {
                return;
            }
            // Leave any held or sheathed item model alone.
            VisEquipment equip = Priv.VisEquip(_avatar.Player);
            // The array is empty when there is no VisEquipment, and null item slots are dropped,
            // so the Any check below never touches a null.
            GameObject[] items = equip == null
                ? new GameObject[0]
                : new GameObject[]
                {
                    Priv.RightItemInstance(equip), Priv.LeftItemInstance(equip),
                    Priv.RightBackItemInstance(equip), Priv.LeftBackItemInstance(equip),
                }.Where(go => go != null).ToArray();
            Renderer[] renderers = visual.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                // Renderers that are already disabled are skipped, so each pass adds only the ones
                // just turned off. The clone's own renderers, aura copies and renderers under item
                // models are never hidden.
                if (r.enabled && !r.transform.IsChildOf(_skin.transform) && !IsAura(r.transform)
                    && !items.Any(item => r.transform.IsChildOf(item.transform)))
                {
                    r.enabled = false;
                    _hidden.Add(r);
                }
            }
        }

        private void OnDestroy()
        {
            // Also removes the clone when the component itself is destroyed.
            if (_skin != null)
            {
                Destroy(_skin);
            }
        }
    }
}
