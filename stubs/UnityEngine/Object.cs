// Stand-in for Unity's engine (UnityEngine.Object, Instantiate, attributes), written from the callers in src/, not from Unity's source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }

		/// <summary>
		/// Marks the root of the hierarchy to be kept; Unity acts only on root GameObjects or
		/// components on them and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, position, rotation, parent); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		// Instantiate: clone the hierarchy, copy serialized fields with references remapped, then wake the clone.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component oc ? oc.gameObject : null);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			Transform t = root.transform;
			if (parent != null) t.Attach(parent);
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (parent == null) { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, from.GetType(), map);
			root.Refresh();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.activeSelfValue = src.activeSelf || src.prefabAsset;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, map).transform.Attach(t);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Serialized fields: public or [SerializeField], not static/readonly/[NonSerialized]; for the stand-ins'
		// own components also the backing fields of auto-properties (their inspector values).
		static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					bool stub = t.Assembly == typeof(Object).Assembly && f.Name.EndsWith("k__BackingField");
					if (f.IsPublic || stub || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				object v = f.GetValue(from);
				if (Copy(f.FieldType, v, map, depth, out object nv)) f.SetValue(to, nv);
			}
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Returns false when Unity would not serialize the value (the clone keeps its own initial value).
		static bool Copy(Type ft, object v, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (typeof(UnityEventBase).IsAssignableFrom(ft))
			{
				Type et = v != null ? v.GetType() : ft;
				result = et.IsAbstract || et.IsGenericTypeDefinition ? null : Activator.CreateInstance(et, true);
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(ft)) return false;
			// A null field is copied as null here; Unity stores no null for arrays, lists or
			// [Serializable] class fields, so its clone gets an empty array or list or a new
			// instance.
			if (v == null) return true;
			if (v is Object o) { result = map.TryGetValue(o, out object m) ? m : o; return true; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal) return true;
			if (depth > 7) return false;
			if (vt.IsArray)
			{
				var src = (Array)v;
				Type et = vt.GetElementType();
				Array arr = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) if (Copy(et, src.GetValue(i), map, depth + 1, out object e)) arr.SetValue(e, i);
				result = arr;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v) list.Add(Copy(et, item, map, depth + 1, out object e) ? e : null);
				result = list;
				return true;
			}
			if (IsSerializableClass(vt) && !typeof(Delegate).IsAssignableFrom(vt))
			{
				object copy = vt.IsValueType ? v : (vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt));
				CopyFields(v, copy, vt, map, depth + 1);
				result = copy;
				return true;
			}
			return vt.IsValueType;
		}
	}
}
