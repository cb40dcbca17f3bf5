// Stand-in for the Unity engine (UnityEngine.UI): the uGUI components the scripts use, holding their state (no renderer).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public Color color = new Color(0.196f, 0.196f, 0.196f, 1f);
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
	}

	public class Button : Behaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;
	}

	public class Slider : Behaviour
	{
		[SerializeField] float min, max = 1f, val;
		public bool wholeNumbers;
		public float minValue { get => min; set { min = value; this.value = val; } }
		public float maxValue { get => max; set { max = value; this.value = val; } }
		/// <summary>
		/// Unlike Unity's Slider, setting value here raises no onValueChanged event; this stub has
		/// no such event.
		/// </summary>
		public float value
		{
			get => val;
			set { float v = value < min ? min : value > max ? max : value; val = wholeNumbers ? (float)Math.Round(v) : v; }
		}
	}

	public class Scrollbar : Behaviour
	{
		[SerializeField] float val;
		public float value { get => val; set => val = value < 0f ? 0f : value > 1f ? 1f : value; }
	}

	public class ScrollRect : Behaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public bool horizontal = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}

	public class InputField : Behaviour
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[SerializeField] string txt = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		// Like Unity's, a change of the text (typed or set) raises onValueChanged.
		public string text
		{
			get => txt;
			set { if ((value ?? "") == txt) return; txt = value ?? ""; onValueChanged.Invoke(txt); }
		}
	}

	public class GraphicRaycaster : Behaviour { }
}
