// Stand-in for the Vectrosity plug-in (lines drawn on a canvas of their own): each line keeps its name, width and
// colour, and Draw places it on the shared canvas, which is made on first use (and again after it is destroyed);
// Destroy takes a list of lines off it. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Simple }

    public class VectorLine
    {
        static Canvas s_canvas;

        public static Canvas canvas
        {
            get
            {
                if (s_canvas == null)
                {
                    GameObject go = new GameObject("VectorCanvas");
                    s_canvas = go.AddComponent<Canvas>();
                }
                return s_canvas;
            }
        }

        public readonly string name;
        public readonly float width;
        public Color color = Color.white;
        GameObject lineObject;

        public VectorLine(string name, Vector2[] points, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            this.width = width;
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        // Places the line on the canvas: an object named after it, whose component holds the line.
        public void Draw()
        {
            if (lineObject == null)
            {
                lineObject = new GameObject(name);
                lineObject.transform.SetParent(canvas.transform);
                lineObject.AddComponent<VectorLineObject>().line = this;
            }
        }

        // Destroys the object of each line that was drawn and empties the list.
        public static void Destroy(List<VectorLine> lines)
        {
            foreach (VectorLine line in lines)
            {
                if (line.lineObject != null)
                {
                    Object.Destroy(line.lineObject);
                }
            }
            lines.Clear();
        }
    }

    // Not Vectrosity API: what a drawn line's object holds, so a reader of the canvas finds the lines.
    public class VectorLineObject : MonoBehaviour
    {
        [System.NonSerialized] public VectorLine line;
    }
}
