/*
 * Anti-aliasing choices and blur direction sets for highlighting.
 */
namespace HighlightingSystem
{
    public enum AntiAliasing
    {
        QualitySettings,
        Disabled,
        MSAA2x,
        MSAA4x,
        MSAA8x,
    }

    public enum BlurDirections
    {
        Diagonal,

        Straight,

        All,
    };
}
