/// <summary>
/// Layers of the top-most canvas, as indices into TopMostCanvas.levelTransforms (later layers draw on top): confirm
/// panels share layer 0 with the tutorial dialogues over them, alerts sit in layer 3.
/// </summary>
public enum HudCanvasViews
{
	confirm = 0,
	alertLayer = 3
}
