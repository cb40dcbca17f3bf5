// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, Camera, SpriteRenderer, Animator.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	// Orthographic camera of size 5 looking at its position; the screen maps linearly onto the view.
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any active, enabled camera counts; Unity's takes only one tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (var go in Engine.objects)
					if (go.alive && go.activeInHierarchy && go.GetComponent(typeof(Camera)) is Camera c && c.enabled) return c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = 5f, w = h * Screen.width / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Empty in this stub; Unity rebinds or plays the named state.
		/// </summary>
		public void Rebind() { }
		public void Play(string stateName) { }
	}
}
