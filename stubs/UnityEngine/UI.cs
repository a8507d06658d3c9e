// Stand-in for Unity's UI (UnityEngine.UI) and RectTransformUtility. Not Unity's code; written from the game's calls.
// The GUI is a screen-space overlay: a RectTransform's world position is its pixel position on the screen.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's UI components, which here mostly store values and clamp them to range, plus
	/// a conversion of a screen point to a point in a rect's local space.
	/// </summary>
	public static class RectTransformUtility
	{
		// the screen point's ray (straight into the screen) meets the rect's plane; the answer is in the rect's own space
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The cam argument is ignored in this stub, unlike Unity, which casts the ray through
			// the given camera and only treats the point as plain screen pixels when cam is null.
			localPoint = Vector2.zero;
			Vector3 n = rect.rotation * Vector3.forward;
			if (Math.Abs(n.z) < 1e-6f) return false;
			var p = new Vector3(screenPoint.x, screenPoint.y, 0f);
			float t = Vector3.Dot(rect.position - p, n) / n.z;
			Vector3 local = rect.InverseTransformPoint(p + new Vector3(0f, 0f, t));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		string own_text = "";
		public int fontSize = 14;
		public virtual string text { get { return own_text; } set { own_text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		float fill = 1f;
		public Sprite sprite;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class Selectable : Behaviour
	{
		internal static Selectable selected;
		public bool interactable = true;
		public virtual void Select() { selected = this; }
	}

	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		public bool isOn;
	}

	public class Slider : Selectable
	{
		float min_value, max_value = 1f, own_value;
		public float minValue { get { return min_value; } set { min_value = value; this.value = own_value; } }
		public float maxValue { get { return max_value; } set { max_value = value; this.value = own_value; } }
		public float value
		{
			get { return own_value; }
			set { own_value = Mathf.Clamp(value, min_value, max_value); }
		}
	}

	public class Scrollbar : Selectable
	{
		float own_value, own_size = 0.2f;
		public float value { get { return own_value; } set { own_value = Mathf.Clamp01(value); } }
		public float size { get { return own_size; } set { own_size = Mathf.Clamp01(value); } }
	}

	public class InputField : Selectable
	{
		string own_text = "";
		public Text textComponent;
		public string text
		{
			get { return own_text; }
			set
			{
				own_text = value ?? "";
				if (textComponent != null) textComponent.text = own_text;
			}
		}
		public bool isFocused { get { return selected == this; } }
		public void ActivateInputField() { selected = this; }
	}

	public class ScrollRect : Behaviour
	{
		float vertical = 1f, horizontal;
		public RectTransform content;
		public float verticalNormalizedPosition { get { return vertical; } set { vertical = Mathf.Clamp01(value); } }
		public float horizontalNormalizedPosition { get { return horizontal; } set { horizontal = Mathf.Clamp01(value); } }
	}
}
