// Stand-in for the Unity engine's Transform (outside code, not the real engine): a 2D hierarchy with position,
// z rotation and scale, as the game uses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        private float WorldAngle
        {
            get { return localEulerAngles.z + (_parent != null ? _parent.WorldAngle : 0); }
        }

        public Vector3 lossyScale
        {
            get
            {
                var p = _parent != null ? _parent.lossyScale : Vector3.one;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get { return _parent != null ? _parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
        }

        public Vector3 right
        {
            get
            {
                float a = WorldAngle * Mathf.Deg2Rad;
                return new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0);
            }
            set
            {
                float parentAngle = _parent != null ? _parent.WorldAngle : 0;
                // Only the z angle is set here, taken from the x and y of the value, and the
                // value's z is ignored. Unity's setter turns the whole rotation to face the
                // vector.
                localEulerAngles.z = Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg - parentAngle;
            }
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale, as in Unity.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                var worldPosition = position;
                var worldAngle = WorldAngle;
                var worldScale = lossyScale;
                SetParentLocal(value);
                var ps = value != null ? value.lossyScale : Vector3.one;
                localScale = new Vector3(worldScale.x / ps.x, worldScale.y / ps.y, worldScale.z / ps.z);
                localEulerAngles.z = worldAngle - (value != null ? value.WorldAngle : 0);
                position = worldPosition;
            }
        }

        internal void SetParentLocal(Transform value)
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = value;
            if (value != null) value._children.Add(this);
        }

        public Transform GetChild(int index) { return _children[index]; }

        public Vector3 TransformPoint(Vector3 p)
        {
            // Only the z rotation enters the point here, while Unity's TransformPoint applies the
            // full rotation.
            float a = localEulerAngles.z * Mathf.Deg2Rad;
            float x = p.x * localScale.x, y = p.y * localScale.y;
            var local = new Vector3(x * Mathf.Cos(a) - y * Mathf.Sin(a), x * Mathf.Sin(a) + y * Mathf.Cos(a), p.z * localScale.z) + localPosition;
            return _parent != null ? _parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = (_parent != null ? _parent.InverseTransformPoint(p) : p) - localPosition;
            float a = -localEulerAngles.z * Mathf.Deg2Rad;
            return new Vector3((v.x * Mathf.Cos(a) - v.y * Mathf.Sin(a)) / localScale.x,
                (v.x * Mathf.Sin(a) + v.y * Mathf.Cos(a)) / localScale.y, v.z / localScale.z);
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToList().GetEnumerator();
        }
    }
}
