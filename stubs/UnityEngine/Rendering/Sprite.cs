// Stand-in for UnityEngine.Sprite: named after its texture; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { name = texture != null ? texture.name : string.Empty };
        }
    }
}
