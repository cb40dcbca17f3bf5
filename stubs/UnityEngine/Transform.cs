// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, local and world placement).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent => parentT;
		public Transform root { get { var x = this; while (x.parentT != null) x = x.parentT; return x; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.ToWorld(localPosition);
			set => localPosition = parentT == null ? value : parentT.ToLocal(value);
		}
		public Quaternion rotation => parentT == null ? localRotation : Quaternion.Mul(parentT.rotation, localRotation);
		internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		Vector3 ToWorld(Vector3 p)
		{
			p = localPosition + Quaternion.Rotate(localRotation, Vector3.Scale(localScale, p));
			return parentT == null ? p : parentT.ToWorld(p);
		}
		Vector3 ToLocal(Vector3 p)
		{
			if (parentT != null) p = parentT.ToLocal(p);
			p = Quaternion.Rotate(Quaternion.Inverse(localRotation), p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				localRotation = p == null ? rot : Quaternion.Mul(Quaternion.Inverse(p.rotation), rot);
				position = pos;
			}
			if (go.activeInHierarchy) Engine.AwakeTree(go);
			else Engine.StopInactiveCoroutines();
		}

		// A child by name, or a path "a/b" of names below this transform (inactive ones too).
		public Transform Find(string n)
		{
			var x = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in x.children) if (c.go.name == part && c.alive) { next = c; break; }
				if ((x = next) == null) return null;
			}
			return x;
		}

		public void Rotate(Vector3 eulers) => localRotation = Quaternion.Mul(localRotation, Quaternion.Euler(eulers));
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}
}
