// Stand-in for the Unity engine: position, rotation and scale of a GameObject, with its parent and children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		/// <summary>Setting it keeps the place in the world, as SetParent does.</summary>
		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException here, while Unity
		/// throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return _children[index];
		}

		/// <summary>Moves this transform under parent (null: to the top), keeping its place in the world.</summary>
		public void SetParent(Transform parent)
		{
			if (parent == _parent) return;
			for (Transform p = parent; p != null; p = p._parent)
			{
				if (p == this)
				{
					Debug.LogError("SetParent: a transform cannot become a child of itself or of its children.");
					return;
				}
			}

			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = LossyScale();

			AttachTo(parent);

			_localPosition = parent != null ? parent.InverseTransformPoint(worldPosition) : worldPosition;
			_localRotation = parent != null ? Quaternion.Inverse(parent.rotation) * worldRotation : worldRotation;
			Vector3 parentScale = parent != null ? parent.LossyScale() : Vector3.one;
			_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));

			EngineLoop.RefreshTree(_gameObject);
		}

		/// <summary>Links this transform under parent and takes on the parent's scene; no messages.</summary>
		internal void AttachTo(Transform parent)
		{
			if (_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if (parent != null)
			{
				parent._children.Add(this);
				foreach (Transform t in SelfAndDescendants())
				{
					t._gameObject._scene = parent._gameObject._scene;
				}
			}
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform child in _children.ToArray())
			{
				foreach (Transform t in child.SelfAndDescendants())
				{
					yield return t;
				}
			}
		}

		/// <summary>The child at a path of names ("a/b/c"), inactive ones included.</summary>
		public Transform Find(string name)
		{
			// A null name gives null here, while Unity throws ArgumentNullException.
			if (name == null) return null;
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition; }
			set { _localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return _parent != null ? _parent.rotation * _localRotation : _localRotation; }
			set { _localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		private Vector3 LossyScale()
		{
			return _parent != null ? Vector3.Scale(_parent.LossyScale(), _localScale) : _localScale;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent != null ? _parent.localToWorldMatrix * local : local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return _parent != null ? _parent.TransformPoint(inParent) : inParent;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 inParent = _parent != null ? _parent.InverseTransformPoint(position) : position;
			Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
			return new Vector3(Divide(v.x, _localScale.x), Divide(v.y, _localScale.y), Divide(v.z, _localScale.z));
		}

		/// <summary>Turns by Euler angles (degrees) about the transform's own axes.</summary>
		public void Rotate(Vector3 eulers)
		{
			_localRotation = _localRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		/// <summary>Turns by angle degrees about an axis of the transform's own.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			_localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public IEnumerator GetEnumerator()
		{
			// Walks a snapshot of the children, so removing or adding children during a foreach
			// does not change what is visited; Unity's enumerator reads the live children by
			// index, so it can skip or add items.
			return _children.ToArray().GetEnumerator();
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
