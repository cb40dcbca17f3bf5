// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true, keep, inScene;
		[NonSerialized] readonly Transform t;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			t = new RectTransform { go = this };
			components.Add(t);
			Engine.Register(this);
		}

		public Transform transform => t;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy
		{
			get
			{
				for (var x = t; x != null; x = x.parentT) if (!x.go.activeSelfField) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was && !value) Engine.StopInactiveCoroutines();
			if (value) Engine.AwakeTree(this);
		}

		// Creates and attaches a component without Awake or serializer fill (Instantiate and prefab loading do those).
		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour mb) Engine.behaviours.Add(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return t;
			var c = Attach(type);
			Serializer.Fill(c, 0);
			if (c is MonoBehaviour mb) Engine.AwakeOne(mb);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && c.alive) return c;
			return null;
		}

		// The object itself is always searched, its children only when active (depth first).
		public T GetComponentInChildren<T>() => (T)(object)InChildren(this, typeof(T));
		static Component InChildren(GameObject go, Type type)
		{
			var c = go.GetComponent(type);
			if (c != null) return c;
			foreach (var child in go.t.children)
				if (child.go.activeSelfField && (c = InChildren(child.go, type)) != null) return c;
			return null;
		}

		// An active object by name, or by a path "a/b/c" of names (a leading '/' anchors at the root).
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var go in Engine.objects)
			{
				if (!go.alive || go.name != parts[^1] || !go.activeInHierarchy) continue;
				var x = go.t;
				int i = parts.Length - 1;
				while (i > 0 && x.parentT != null && x.parentT.go.name == parts[i - 1]) { x = x.parentT; i--; }
				if (i == 0 && (!name.StartsWith("/") || x.parentT == null)) return go;
			}
			return null;
		}

		// Calls the named method (private too) on every script of this object, as Unity does.
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c.alive) continue;
				MethodInfo m = null;
				for (var type = c.GetType(); m == null && type != typeof(MonoBehaviour); type = type.BaseType)
					m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1);
				if (m == null) continue;
				received = true;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
