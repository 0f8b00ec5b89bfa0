// Stands in for Unity's UnityEngine.UI components: they keep the values set on them.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	// A Toggle or Slider tells its listeners of each change of its value, whoever makes it (as Unity's do).
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool _isOn;
		public bool isOn
		{
			get => _isOn;
			set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float _value;
		public float minValue { get; set; } = 0;
		public float maxValue { get; set; } = 1;
		public float value
		{
			get => _value;
			set { float v = Mathf.Clamp(value, minValue, maxValue); if (_value == v) return; _value = v; onValueChanged.Invoke(v); }
		}
	}

	public class Scrollbar : Selectable
	{
		float _value;
		public float value { get => _value; set => _value = Mathf.Clamp01(value); }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public string text { get; set; } = "";
		public ContentType contentType { get; set; }
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 spacing { get; set; }
	}
}
