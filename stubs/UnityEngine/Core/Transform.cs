// Stand-in for UnityEngine.Transform (Unity engine): local position/rotation/scale and the place in the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField]
        private Vector3 localPositionValue = Vector3.zero;

        [SerializeField]
        private Quaternion localRotationValue = Quaternion.identity;

        [SerializeField]
        private Vector3 localScaleValue = Vector3.one;

        internal Transform parentValue;

        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting it keeps the world position, like SetParent(value).
        /// </summary>
        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves this object under parent (null: a root), last among its children. With
        /// worldPositionStays the world position, rotation and scale are kept, else the local ones.
        /// Active children of an inactive parent get OnDisable, and the other way round.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentValue))
            {
                return;
            }
            for (Transform t = parent; (object)t != null; t = t.parentValue)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            bool wasKept = root.gameObject.keptOnLoad;
            if ((object)parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = parent;
            if ((object)parent != null)
            {
                parent.children.Add(this);
                gameObject.keptOnLoad = false;
            }
            else
            {
                gameObject.keptOnLoad = wasKept;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = (object)parent == null ? worldScale : Vector3.Divide(worldScale, parent.lossyScale);
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                Lifecycle.ActiveChanged(gameObject, nowActive);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// An index outside 0..childCount-1 throws the List's ArgumentOutOfRangeException here,
        /// where Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentValue != null)
                {
                    t = t.parentValue;
                }
                return t;
            }
        }

        /// <summary>
        /// On a root object this does nothing in this stub, unlike Unity, which moves the object to
        /// the end of the scene's list of root objects.
        /// </summary>
        public void SetAsLastSibling()
        {
            if ((object)parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Add(this);
            }
        }

        /// <summary>
        /// On a root object this does nothing in this stub, unlike Unity, which moves the object to
        /// the front of the scene's root objects.
        /// </summary>
        public void SetAsFirstSibling()
        {
            if ((object)parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Insert(0, this);
            }
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        /// <summary>
        /// World position: the parent's position plus the local position scaled and rotated by
        /// the parent.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if ((object)parentValue == null)
                {
                    return localPositionValue;
                }
                return parentValue.position + Quaternion.Rotate(parentValue.rotation, Vector3.Scale(parentValue.lossyScale, localPositionValue));
            }
            set
            {
                if ((object)parentValue == null)
                {
                    localPositionValue = value;
                    return;
                }
                Vector3 offset = Quaternion.Rotate(Quaternion.Inverse(parentValue.rotation), value - parentValue.position);
                localPositionValue = Vector3.Divide(offset, parentValue.lossyScale);
            }
        }

        public Quaternion rotation
        {
            get
            {
                if ((object)parentValue == null)
                {
                    return localRotationValue;
                }
                return Quaternion.Multiply(parentValue.rotation, localRotationValue);
            }
            set
            {
                if ((object)parentValue == null)
                {
                    localRotationValue = value;
                    return;
                }
                localRotationValue = Quaternion.Multiply(Quaternion.Inverse(parentValue.rotation), value);
            }
        }

        /// <summary>
        /// Internal in this stub, unlike Unity, where lossyScale is a public read-only property.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                if ((object)parentValue == null)
                {
                    return localScaleValue;
                }
                return Vector3.Scale(parentValue.lossyScale, localScaleValue);
            }
        }
    }
}
