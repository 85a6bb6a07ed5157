// Stand-in for Unity's UI layout components: they hold their settings; children are not laid out.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// Padding, alignment, spacing and the ignore flag are plain stored properties.
	/// </summary>
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
	}
}

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { }
}
