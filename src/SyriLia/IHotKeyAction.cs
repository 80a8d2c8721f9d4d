/*
 * A shortcut that can be tested against the input state: held now, or completed this frame.
 */
namespace SyriLia
{
    public interface IHotKeyAction
    {
        bool IsActive();

        bool IsActiveInFrame();
    }
}
