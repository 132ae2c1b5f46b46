/*
 * Clones prefabs under a parent while keeping their local transform, and adds small vector
 * conversions. The generic overload and the array overload both end in the single-prefab clone.
 */
using UnityEngine;

namespace Evterel.Math
{
    public static class PrefabHelper
    {
        public static T InstantiateAndReset<T>(GameObject prefab, Transform parent) where T : Component
        {
            // The result is null when the clone has no component of type T.
            return InstantiateAndReset(prefab, parent).GetComponent<T>();
        }

        /// <summary>
        /// The clone keeps the prefab's local position, rotation and scale under the new parent.
        /// </summary>
        public static GameObject InstantiateAndReset(GameObject prefab, Transform parent)
        {
            var go = Object.Instantiate(prefab);
            // Setting parent keeps the world transform, which is why the prefab's local values are
            // copied back in the next lines.
            go.transform.parent = parent;
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localEulerAngles = prefab.transform.localEulerAngles;
            go.transform.localScale = prefab.transform.localScale;
            return go;
        }

        /// <summary>
        /// 随机选一个
        /// </summary>
        public static GameObject InstantiateAndReset(GameObject[] prefabs, Transform parent)
        {
            // The int form of Random.Range excludes its maximum, so each index from 0 to Length -
            // 1 can be picked.
            return InstantiateAndReset(prefabs[Random.Range(0, prefabs.Length)], parent);
        }

        public static Vector3 AddV3Z(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, v.z + z);
        }

        public static Vector2 ToVector2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        /// <summary>
        /// z is taken as given, with no default.
        /// </summary>
        public static Vector3 ToVector3(this Vector2 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
