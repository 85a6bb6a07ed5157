// Stand-in for Unity's UI graphics (Graphic, Text, Image, Mask, Outline): they hold their values; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string value = "";
		public string text { get { return value; } set { this.value = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public float lineSpacing { get; set; } = 1f;
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public bool alignByGeometry { get; set; }
		/// <summary>An estimate of the laid-out width: half the font size a character, the longest line.</summary>
		public float preferredWidth { get { float w = 0; foreach (string line in Lines()) w = Math.Max(w, line.Length * fontSize * 0.5f); return w; } }
		public float preferredHeight { get { return value.Length == 0 ? 0 : Lines().Length * fontSize * lineSpacing; } }
		string[] Lines() { return value.Split('\n'); }
	}

	public class Image : MaskableGraphic
	{
		public enum Origin360 { Bottom, Right, Top, Left }
		float fill = 1f;
		public Sprite sprite { get; set; }
		Sprite overrideValue;
		public Sprite overrideSprite { get { return overrideValue != null ? overrideValue : sprite; } set { overrideValue = value; } }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
		public int fillOrigin { get; set; }
		/// <summary>Sizes the rectangle to the sprite's pixel size (blank sprites have none and leave it).</summary>
		public void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s != null && s.rect.width > 0 && s.rect.height > 0 && rectTransform != null) rectTransform.sizeDelta = s.rect.size;
		}
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}

	public class Outline : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
		public bool useGraphicAlpha { get; set; } = true;
	}
}
