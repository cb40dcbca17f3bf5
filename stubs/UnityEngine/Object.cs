// Stand-in for the Unity engine (UnityEngine): Object (fake null, Destroy, Instantiate), ScriptableObject and the serializer.
#pragma warning disable SYSLIB0050 // the serializer reads [Serializable] and [NonSerialized], as Unity does
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal int epoch = Engine.epoch;
		[NonSerialized] string objectName = "";
		internal bool alive => !destroyed && epoch == Engine.epoch;

		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object (or one from before Engine.Reset) equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || !a.alive, bn = (object)b == null || !b.alive;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => (object)o != null && o.alive;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && !alive;
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this keeps its root; Unity keeps only root objects and logs a
			// warning for a child.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) => Serializer.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serializer.Instantiate(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Instantiate(original, null, null);
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			// No Awake or OnEnable is called here; Unity's CreateInstance calls both.
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.Fill(o, 0);
			return o;
		}
	}

	// What Unity's serializer does to script objects: fills null fields at creation, copies fields on Instantiate.
	static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly object Skip = new object();

		// Fields Unity serializes: public or [SerializeField], not [NonSerialized], static, readonly or const.
		internal static FieldInfo[] Fields(Type type)
		{
			if (fields.TryGetValue(type, out var list)) return list;
			var all = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly)
						all.Add(f);
			return fields[type] = all.ToArray();
		}

		static bool IsPlainClass(Type t) => t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericType && !t.IsArray
			&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool HasDefaultConstructor(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		static object New(Type t) => HasDefaultConstructor(t) ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		// Null string, List<T>, T[] and [Serializable] class fields get fresh empty values, as Unity's serializer gives them.
		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			foreach (var f in Fields(o.GetType()))
			{
				if (f.GetValue(o) != null) continue;
				var t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsList(t)) v = Activator.CreateInstance(t);
				else if (IsPlainClass(t) && HasDefaultConstructor(t)) Fill(v = Activator.CreateInstance(t, true), depth + 1);
				if (v != null) f.SetValue(o, v);
			}
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType()))
			{
				var v = CloneValue(f.GetValue(src), map, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// Serialized values are copied deeply; references to objects of the cloned tree point at the clones.
		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 7) return Skip;
			if (v is Array a && t.GetArrayRank() == 1)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Element(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (IsList(t))
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) copy.Add(Element(e, map, depth));
				return copy;
			}
			if (IsPlainClass(t))
			{
				var copy = New(t);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return Skip;
		}

		static object Element(object e, Dictionary<Object, Object> map, int depth)
		{
			var v = CloneValue(e, map, depth + 1);
			return v == Skip ? null : v;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			// Only GameObjects and Components can be cloned here, while Unity also instantiates
			// other objects such as ScriptableObjects.
			if (srcGo == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
			root.transform.localPosition = position ?? srcGo.transform.position;
			root.transform.localRotation = rotation ?? srcGo.transform.rotation;
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) Fill(c, 0);
			Engine.AwakeTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { activeSelfField = src.activeSelfField };
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			foreach (var c in src.components)
				if (!(c is Transform) && c.alive) map[c] = go.Attach(c.GetType());
			foreach (var child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}
	}
}
