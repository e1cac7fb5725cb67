using UnityEngine;

namespace Offliner
{
    internal static class VisualClone
    {
        // Instantiated while parented to an inactive holder: Unity Awakes an instance only while
        // it is active in the hierarchy, so the clone's behaviours are stripped before any of them runs.
        public static GameObject Create(GameObject source, Transform parent)
        {
            var holder = new GameObject("Offliner_CloneHolder");
            holder.SetActive(false);

            var clone = Object.Instantiate(source, holder.transform, false);
            // Repeated because destroying a component fails while another that requires it still
            // exists. Later passes remove what was left over.
            for (int i = 0; i < 3; i++)
            {
                foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Object.DestroyImmediate(behaviour);
                }

                foreach (var collider in clone.GetComponentsInChildren<Collider>(true))
                {
                    Object.DestroyImmediate(collider);
                }

                foreach (var body in clone.GetComponentsInChildren<Rigidbody>(true))
                {
                    Object.DestroyImmediate(body);
                }
            }

            // Moved out of the holder only after stripping, so nothing can Awake once it becomes
            // active.
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localRotation = Quaternion.identity;

            // The holder is empty by now, so its deferred destroy cannot take the clone with it.
            Object.Destroy(holder);
            clone.SetActive(true);
            return clone;
        }
    }
}
