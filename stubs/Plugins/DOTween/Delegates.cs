/*
 * Stand-in for DOTween (DG.Tweening): the callback, getter and setter delegates and the ease types.
 */
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// OutQuad is DOTween's default ease; Linear is the one the callers set.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
    }
}
