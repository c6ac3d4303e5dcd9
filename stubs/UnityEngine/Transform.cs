// Stand-in for Unity's engine (Transform: hierarchy and world/local space), written from the callers in src/, not from Unity's source.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; }
		Quaternion _localRotation = Quaternion.identity;
		// An all-zero rotation assigned to a transform stands for no rotation, as in the engine.
		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value.x == 0 && value.y == 0 && value.z == 0 && value.w == 0 ? Quaternion.identity : value; }
		}
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }

		public Transform parent { get { return _parent; } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			for (Transform t = parent; t != null; t = t._parent) if (t == this) { Debug.LogError("SetParent: cycle"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			Attach(parent);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				localScale = _parent == null ? scale : Vector3.Divide(scale, _parent.lossyScale);
			}
			if (wasActive != gameObject.activeInHierarchy) gameObject.Refresh();
		}

		// Re-parents without keeping world values or sending messages.
		internal void Attach(Transform parent)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if (parent != null) parent.children.Add(this);
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 p = _parent == null ? world : _parent.InverseTransformPoint(world);
			return Vector3.Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		// "a/b": child a, then its child b (inactive ones included).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void SetAsFirstSibling()
		{
			// A root transform keeps its place in this stub, while Unity moves it first among the
			// scene's root objects.
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(0, this);
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	/// <summary>
	/// RectTransform here is a separate component and not a Transform, unlike Unity, where it
	/// derives from Transform and takes the Transform's place on UI objects.
	/// </summary>
	public sealed class RectTransform : Component
	{
		public Vector2 sizeDelta { get; set; }
	}
}
