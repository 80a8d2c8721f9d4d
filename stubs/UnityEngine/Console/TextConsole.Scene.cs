// Part of the UnityEngine stand-in's text console (TextConsole.cs): the 3D view, which the screen shows and the mouse
// moves, as text.
//   scene [PATH]        without PATH: the skybox and the main camera; with PATH: every scene object the path matches,
//                       active or not, one a line: path, active state, position, rotation, scale, children (active
//                       ones), and what it shows (line points and colour, text, renderer and material, projection)
//   mouse DX DY KEY...  holds the keys (Mouse0 left, Mouse1 right, Mouse2 middle button, LeftShift...) during one frame
//                       while the mouse moves by DX, DY (the "Mouse X" and "Mouse Y" axes)
//   scroll AMOUNT       turns the mouse wheel by AMOUNT (the "Mouse ScrollWheel" axis) during one frame
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static partial class TextConsole
    {
        private static void Scene(string path)
        {
            if (path.Length == 0)
            {
                Write("skybox " + (RenderSettings.skybox != null ? Quote(RenderSettings.skybox.name) : "none"));
                if (Camera.main != null) Write(DescribeSceneObject(Camera.main.gameObject));
                return;
            }
            string[] names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            List<GameObject> found = Lifecycle.SceneObjects().Where(go => Matches(go, names)).ToList();
            if (found.Count == 0) Error("no scene object matches '" + path + "'");
            foreach (GameObject go in found) Write(DescribeSceneObject(go));
        }

        private static string DescribeSceneObject(GameObject go)
        {
            Transform t = go.transform;
            int active = 0;
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) active++;
            string line = PathOf(go, null) + "  " + (go.activeInHierarchy ? "active" : "inactive") + "  pos " + Format(t.position) +
                          "  rot " + Format(t.eulerAngles) + "  scale " + Format(t.localScale) + "  children " + t.childCount + " (" + active + " active)";
            if (go.GetComponent<LineRenderer>() is LineRenderer lineRenderer)
                line += "  line " + lineRenderer.positionCount + " " + Hex(lineRenderer.startColor);
            else if (go.GetComponent<Renderer>() is Renderer renderer)
                line += "  renderer " + (renderer.enabled ? "on" : "off") + (renderer.sharedMaterial != null ? " " + Quote(renderer.sharedMaterial.name) : string.Empty);
            if (go.GetComponent<TextMesh>() is TextMesh textMesh) line += "  text " + Quote(textMesh.text);
            if (go.GetComponent<Camera>() is Camera camera) line += "  camera " + (camera.orthographic ? "orthographic" : "perspective");
            return line;
        }

        private static string Hex(Color color)
        {
            Color32 c = color;
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }

        private static string Format(Vector3 v) =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", Round(v.x), Round(v.y), Round(v.z));

        /// <summary>Rounds to the printed precision and turns -0 into 0.</summary>
        private static float Round(float value)
        {
            float rounded = (float)Math.Round(value, 2);
            return rounded == 0f ? 0f : rounded;
        }

        private static void MouseMove(string rest)
        {
            if (!float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float dx) ||
                !float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
            {
                Error("mouse takes the movement DX DY, then the keys held");
                return;
            }
            var keys = new List<KeyCode>();
            for (string name = Token(ref rest); name.Length > 0; name = Token(ref rest))
            {
                if (char.IsLetter(name[0]) && Enum.TryParse(name, true, out KeyCode key)) keys.Add(key);
                else Error("no key named " + name);
            }
            Input.HoldKeys(keys.ToArray());
            Input.SetAxis("Mouse X", dx);
            Input.SetAxis("Mouse Y", dy);
        }

        private static void Scroll(string rest)
        {
            if (float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float amount)) Input.SetAxis("Mouse ScrollWheel", amount);
            else Error("scroll takes a number");
        }
    }
}
