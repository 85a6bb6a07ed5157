// Stand-in for Unity's selectable UI controls (Button, Toggle and ToggleGroup, Slider, InputField): they hold their
// values, and setting a value fires its event as Unity does; nothing is drawn and no input is read.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public bool IsInteractable() { return interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>A touch released on the button: onClick runs when it is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		bool on;
		ToggleGroup groupValue;

		public ToggleGroup group
		{
			get { return groupValue; }
			set
			{
				groupValue = value;
				if (value != null && on && InScene()) value.TurnOthersOff(this);
			}
		}

		bool InScene() { return isActiveAndEnabled && !gameObject.isAsset; }
		/// <summary>A touch released on the toggle flips it when it is active and interactable (in a group that allows no
		/// switch-off, the one on stays on).</summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
		void OnEnable() { if (groupValue != null && on && InScene()) groupValue.TurnOthersOff(this); }
		/// <summary>Fires onValueChanged when it changes; in a group, turning one on turns the others off, and the last one on
		/// stays on unless the group allows all off.</summary>
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (groupValue != null && InScene())
				{
					if (!on && !groupValue.allowSwitchOff && !groupValue.AnyOtherOn(this)) on = true;
					if (on) groupValue.TurnOthersOff(this);
					if (on != value) return;
				}
				onValueChanged.Invoke(on);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		/// <summary>The live, active and enabled toggles of this group (those Unity keeps registered).</summary>
		Toggle[] Members() { return Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this); }
		internal bool AnyOtherOn(Toggle t) { return Array.Exists(Members(), o => o != t && o.isOn); }
		internal void TurnOthersOff(Toggle t) { foreach (Toggle o in Members()) if (o != t) o.isOn = false; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f, maxValue = 1f;
		float current;

		/// <summary>Clamped to minValue..maxValue; fires onValueChanged when it changes.</summary>
		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		/// <summary>Fired when the text changes.</summary>
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>Fired when the player ends editing; nothing types here, so only a caller invokes it.</summary>
		public SubmitEvent onEndEdit = new SubmitEvent();
		/// <summary>The Text that shows what the field holds, and the placeholder shown while it is empty.</summary>
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		string value = "";

		public string text
		{
			get { return value; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				bool changed = v != this.value;
				this.value = v;
				if (textComponent != null) textComponent.text = v;
				if (placeholder != null) placeholder.enabled = v.Length == 0;
				if (changed) onValueChanged.Invoke(v);
			}
		}
	}
}
