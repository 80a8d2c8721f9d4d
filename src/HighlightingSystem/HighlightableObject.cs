/*
 * Option enums for highlighting: loop and easing choices, renderer filtering and highlighter
 * modes.
 */
namespace HighlightingSystem
{
	public enum LoopMode
	{
		Once,
		Loop,
		PingPong,
		ClampForever,
	}

	public enum Easing
	{
		Linear,
		QuadIn,
		QuadOut,
		QuadInOut,
		CubicIn,
		CubicOut,
		CubicInOut,
		SineIn,
		SineOut,
		SineInOut,
    }

	public enum RendererFilterMode
	{
		None,
		Include,
		Exclude,
    }

    public enum HighlighterMode
    {
        /// <summary>
        /// Set to -1 so that Default keeps the value 0.
        /// </summary>
        Disabled = -1,
        Default,
        Overlay,
        Occluder,
    }
}
