/*
 * Stand-in for SuperTreeView's CustomEvent: the kinds of event a row raises through its tree view.
 * Compiled into src (it sits beside src/SuperTreeView's ItemPool), not into Plugins.
 */
namespace SuperTreeView
{
    public enum CustomEvent
    {
        ItemPointerEnter,
        ItemPointerExit,
        ItemPointerLeftDown,
        ItemPointerRightDown,
    }
}
