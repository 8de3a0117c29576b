/*
 * Draws a line graph with Vectrosity on VectorLine.canvas, filling the world-space area of a given
 * RectTransform. Awake creates the two axis-name labels and a fixed pool of ten X and five Y grid
 * labels once. Each drawGraph call destroys the previous segments and reads the rows of
 * gl.GraphData selected by start_array_idx and lines. It then picks a Y scale and lays out the
 * frame, ticks, month labels and one colored polyline per row. The public configuration fields
 * must be set before drawGraph runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Graph view class.
/// </summary>
public class GraphView : MonoBehaviour
{
    /// <summary>
    /// Graph segments of the last drawGraph call; they stay referenced until the next call, which
    /// destroys them before drawing its own.
    /// </summary>
    List<VectorLine> line_list;

    // UI Element
    Text labelXLabel;
    Text labelYLabel;
    Text[] labelXGrid;
    Text[] labelYGrid;


    Canvas mother;
    Vector2 position;

    [HideInInspector]
    public Color line_color;
    [HideInInspector]
    public Color frame_color;
    [HideInInspector]
    public string x_axis_label;
    [HideInInspector]
    public string y_axis_label;
    [HideInInspector]
    public float line_width;
    [HideInInspector]
    public float frame_width;
    [HideInInspector]
    public int start_array_idx;
    [HideInInspector]
    public int lines;
    [HideInInspector]
    public int x_points;
    [HideInInspector]
    public int x_grid_gap;
    public long y_max_value;
    long y_grid_max_value;
    long y_grid_min_value;

    float average_ratio = 1;
    void Awake()
    {

        // Scale factor against a 1280x960 reference, averaging both axes; 1920x1080 gives (1.5 +
        // 1.125) / 2 = 1.3125.
        average_ratio = (((float)Screen.width / 1280.0f) + ((float)Screen.height / 960.0f)) / 2.0f;

        // Pool sizes cap the layout: drawGraph indexes up to x_points / x_grid_gap X labels and
        // exactly five Y labels.
        labelXGrid = new Text[10];
        labelYGrid = new Text[5];
        line_list = new List<VectorLine>();
        mother = VectorLine.canvas;

        GameObject original = Resources.Load<GameObject>("Prefabs/Graph/Coordinate Label");

        GameObject labelx_go = GameObject.Instantiate(original);
        GameObject labely_go = GameObject.Instantiate(original);


        labelx_go.transform.SetParent(mother.transform);
        labely_go.transform.SetParent(mother.transform);
        labelXLabel = labelx_go.GetComponent<Text>();
        labelYLabel = labely_go.GetComponent<Text>();
        labelXLabel.rectTransform.anchoredPosition = new Vector2(0, 0);
        labelYLabel.rectTransform.anchoredPosition = new Vector2(0, 0);
        labelXLabel.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        labelYLabel.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Font sizes are scaled once in Awake, so a later resolution change is not
        // reflected.
        labelXLabel.fontSize = (int)(labelXLabel.fontSize * average_ratio);
        labelYLabel.fontSize = (int)(labelYLabel.fontSize * average_ratio);

        labelx_go = null;
        labely_go = null;
        original = null;
        // Y Grid

        original = Resources.Load<GameObject>("Prefabs/Graph/Y Grid Label");
        for (int i = 0; i < labelYGrid.Length; i++)
        {
            labelYGrid[i] = GameObject.Instantiate(original).GetComponent<Text>();
            labelYGrid[i].rectTransform.SetParent(mother.transform);
            labelYGrid[i].rectTransform.anchoredPosition = new Vector2(0, 0);
            labelYGrid[i].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            labelYGrid[i].name = "Label Y Grid";

            labelYGrid[i].fontSize = (int)(labelYGrid[i].fontSize * average_ratio);
        }
        original = null;

        // X Grid

        original = Resources.Load<GameObject>("Prefabs/Graph/X Grid Label");

        for (int i = 0; i < labelXGrid.Length; i++)
        {
            labelXGrid[i] = GameObject.Instantiate(original).GetComponent<Text>();
            labelXGrid[i].rectTransform.SetParent(mother.transform);
            labelXGrid[i].rectTransform.anchoredPosition = new Vector2(0, 0);
            labelXGrid[i].rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            labelXGrid[i].name = "Label X Grid";

            labelXGrid[i].fontSize = (int)(labelXGrid[i].fontSize * average_ratio);
        }
        original = null;

    }

    public void drawGraph(Global gl, RectTransform rt)
    {
        VectorLine.Destroy(line_list);

        float width_ratio = (float)Screen.width / 1280.0f;
        float height_ratio = (float)Screen.height / 960.0f;



        Vector3[] corners = new Vector3[4];
        corners[0] = new Vector3(rt.rect.xMin, rt.rect.yMin, 0);
        corners[1] = new Vector3(rt.rect.xMin, rt.rect.yMax, 0);
        corners[2] = new Vector3(rt.rect.xMax, rt.rect.yMin, 0);
        corners[3] = new Vector3(rt.rect.xMax, rt.rect.yMax, 0);

        // GetWorldCorners overwrites the whole array in the order bottom-left, top-left,
        // top-right, bottom-right, so the values written above do not matter. Index 2 minus index
        // 0 gives the width, and index 2 minus index 3 gives the height.
        rt.GetWorldCorners(corners);

        // Rect : Entire Graph View Area
        Rect r = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[3].y);

        position = (Vector2)corners[0];

        // The plot area is inset by 40 left, 30 right, 60 bottom and 70 top reference pixels, each
        // scaled by the screen ratios.
        float xmin = position.x + (40.0f * width_ratio);
        float xmax = position.x + r.width - (30.0f * width_ratio);
        float ymax = position.y + r.height - (70.0f * height_ratio);
        float ymin = position.y + (60.0f * height_ratio);

        float zero_ypos;

        // Find Graph Point

        long ymin_val = gl.GraphData[start_array_idx, 0];
        long ymax_val = gl.GraphData[start_array_idx, 0];

        for (int i = start_array_idx; i < (start_array_idx + lines); i++)
        {
            for (int j = 0; j < x_points; j++)
            {
                if (gl.GraphData[i, j] > ymax_val)
                {
                    ymax_val = gl.GraphData[i, j];
                }
                if (gl.GraphData[i, j] < ymin_val)
                {
                    ymin_val = gl.GraphData[i, j];
                }
            }
        }

        // With this floor the automatic top is never below 200, since 100 rounds up to 200.
        if (ymax_val < 100)
        {
            ymax_val = 100;
        }

        // A y_max_value of 0 selects the automatic top, which is the next multiple strictly above
        // ymax_val of the largest power of ten not above it. For 3450 the loop stops at 10000 and
        // steps back to 1000, and the top becomes (3 + 1) * 1000 = 4000. An exact 3000 also gives
        // 4000.
        if (y_max_value == 0)
        {
            y_grid_max_value = 10;
            for (int i = 0; i < 20; i++)
            {
                if (ymax_val < y_grid_max_value)
                {
                    y_grid_max_value = (long)(y_grid_max_value * 0.1);
                    break;
                }
                else
                {
                    y_grid_max_value *= 10;
                }
            }
            y_grid_max_value = ((ymax_val / y_grid_max_value) + 1) * y_grid_max_value;
        }
        else
        {
            y_grid_max_value = y_max_value;
        }


        // Positive-only data puts the bottom at 0; otherwise the bottom is the lowest value
        // itself, which is 0 or negative.
        if (ymin_val > 0)
        {            
            y_grid_min_value = 0;
        }
        else
        {
            y_grid_min_value = ymin_val;
        }

        // Screen height of value 0, placed so y_grid_max_value maps to ymax and y_grid_min_value
        // to ymin. With a minimum of 0 it equals ymin; with 4000 and -1000 it sits 80% of the way
        // down from ymax.
        zero_ypos = (ymin - ymax) * y_grid_max_value / (y_grid_max_value-y_grid_min_value) + ymax;

        // Every value v later plots at zero_ypos + v / y_grid_max_value * y_pos_gap, and point j
        // sits at xmin + x_pos_gap * (j + 1).
        float x_pos_gap = (xmax - xmin) / x_points;
        float y_pos_gap = ymax - zero_ypos;


        // Label X Axis
        labelXLabel.text = x_axis_label;
        labelXLabel.rectTransform.position = new Vector2(xmax - (30.0f * width_ratio), zero_ypos);
        labelXLabel.rectTransform.anchoredPosition = new Vector2(labelXLabel.rectTransform.anchoredPosition.x, labelXLabel.rectTransform.anchoredPosition.y + (16.0f * height_ratio));

        // Label Y Axis
        labelYLabel.text = y_axis_label;
        labelYLabel.rectTransform.position = new Vector2(xmin, ymax - (40.0f * height_ratio));
        // This nudge is in anchored canvas units and, unlike the X label's, is not scaled by the
        // screen ratio.
        labelYLabel.rectTransform.anchoredPosition = new Vector2(labelYLabel.rectTransform.anchoredPosition.x, labelYLabel.rectTransform.anchoredPosition.y + (30.0f));

        // Drawing Graph Frame
        Vector2[] points = new Vector2[2];

        // Width is scaled into a local, so the field keeps its value across calls; the clamp keeps
        // it at least 1.
        float scaled_frame_width = frame_width * average_ratio;
        scaled_frame_width = Mathf.Clamp(scaled_frame_width, 1f, scaled_frame_width);
        
        // The first frame segment is the vertical axis at xmin. The second is the horizontal axis
        // on the zero line and runs 5 scaled pixels past xmax.
        points[0] = new Vector2(xmin, ymax);
        points[1] = new Vector2(xmin, ymin);
        line_list.Add(new VectorLine("Frame Line X", points, null, scaled_frame_width, LineType.Simple));
        line_list[0].SetColor(frame_color);


        points[0] = new Vector2(xmin, zero_ypos);
        points[1] = new Vector2(xmax + (5.0f * width_ratio), zero_ypos);
        line_list.Add(new VectorLine("Frame Line Y", points, null, scaled_frame_width, LineType.Simple));
        line_list[1].SetColor(frame_color);

        // Setting Grid X lines

        int x_grid_num = 0;
        // One tick every x_grid_gap data points; x_points 12 with x_grid_gap 3 gives ticks under
        // points 3, 6, 9 and 12. x_grid_gap must be nonzero and the tick count at most 10.
        for (int i = 0; i < (x_points / x_grid_gap); i++)
        {
            points[0] = new Vector2(xmin + (x_pos_gap * (i + 1)) * x_grid_gap, zero_ypos);
            points[1] = new Vector2(xmin + (x_pos_gap * (i + 1)) * x_grid_gap, zero_ypos - (6.0f * height_ratio));
            line_list.Add(new VectorLine("X Grid", points, null, 2f, LineType.Simple));
            labelXGrid[i].rectTransform.position = new Vector2(xmin + (x_pos_gap * (i + 1)) * x_grid_gap, zero_ypos - (10.0f * height_ratio));
            labelXGrid[i].gameObject.SetActive(true);
            x_grid_num = i + 1;
        }

        // Unused X labels are hidden; the tick loop above reactivates them on a later call with
        // more ticks.
        for (int i = x_grid_num; i < labelXGrid.Length; i++)
        {
            labelXGrid[i].gameObject.SetActive(false);
        }

        // Setting Grid Y lines         

        for (int i = -2; i < 3; i++)
        {
            if (zero_ypos - (y_pos_gap * 0.5f) * i > ymin)
            {
                points[0] = new Vector2(xmin, zero_ypos - (y_pos_gap * 0.5f) * i);
                points[1] = new Vector2(xmin - (6.0f * width_ratio), zero_ypos - (y_pos_gap * 0.5f) * i);
                line_list.Add(new VectorLine("Y Grid", points, null, 2f, LineType.Simple));
                if (i == 0)
                {
                    labelYGrid[i + 2].text = "0";
                }
                else
                {
                    labelYGrid[i + 2].text = getConversionValue((-1) * (y_grid_max_value/2)*i);
                }
                labelYGrid[i + 2].rectTransform.position = new Vector2(xmin - (10.0f * width_ratio), zero_ypos - (y_pos_gap * 0.5f) * i);
            }
            else
            {
                labelYGrid[i + 2].text = string.Empty;
            }
        }

        // Setting Grid X value

        int month_pos = (gl.TurnNum % 12) + 1 - 1; // Last Month Turn
        int year_pos = 1960 + (gl.TurnNum / 12);
        if (month_pos == 0)
        {
            month_pos = 12;
            year_pos--;
        }

        int val = x_points;

        // With fewer points than one grid gap, the month moves forward by the shortfall and the
        // countdown starts at 4 instead of x_points.
        if (x_points < x_grid_gap)
        {
            for (int i = x_points; i < x_grid_gap; i++)
            {
                month_pos++;
                if (month_pos == 13)
                {
                    month_pos = 1;
                    year_pos++;
                }
            }
            val = 4;
        }

        // Walks back from the rightmost point, stepping the month back once per point. At each
        // tick it writes the month and adds a two-digit year such as "1/62'" when the month is
        // within the first x_grid_gap months of a year.
        for (int i = val; i > 0; i--)
        {
            if (i % x_grid_gap == 0)
            {
                if (month_pos <= x_grid_gap)
                {
                    string temp = year_pos.ToString();
                    temp = temp.Remove(0, 2);
                    labelXGrid[i / x_grid_gap - 1].text = string.Format("{0}/{1}'", month_pos, temp);
                }
                else
                {
                    labelXGrid[i / x_grid_gap - 1].text = "" + month_pos;
                }
            }

            month_pos--;
            if (month_pos == 0)
            {
                month_pos = 12;
                year_pos--;
            }
        }

        // Drawing Lines

        float scaled_line_width = line_width * average_ratio;
        scaled_line_width = Mathf.Clamp(scaled_line_width, 1f, scaled_line_width);

        // Colors follow the absolute row index i, not the position within the drawn range. A
        // single row uses line_color, and rows from 4 on share one tint.
        for (int i = start_array_idx; i < (start_array_idx + lines); i++)
        {

            Color color;

            if (lines == 1)
            {
                color = line_color;
            }
            else if (i == 0)
            {
                color = new Color(128.0f / 255.0f, 128.0f / 255.0f, 1.0f);
            }
            else if (i == 1)
            {
                color = new Color(128.0f / 255.0f, 1.0f, 128.0f / 255.0f);
            }
            else if (i == 2)
            {
                color = new Color(1.0f, 128.0f / 255.0f, 128.0f / 255.0f);
            }
            else if (i == 3)
            {
                color = new Color(1.0f, 1.0f, 128.0f / 255.0f);
            }
            else
            {
                color = new Color(128.0f / 255.0f, 1.0f, 1.0f);
            }

            // Each row becomes separate two-point VectorLines, one per pair of neighboring values,
            // so x_points values yield x_points - 1 segments.
            points[0] = new Vector2(xmin + x_pos_gap, zero_ypos + ((float)gl.GraphData[i, 0] / (float)y_grid_max_value) * y_pos_gap);

            for (int j = 1; j < x_points; j++)
            {
                points[1] = new Vector2(xmin + (x_pos_gap * (j + 1)), zero_ypos + ((float)gl.GraphData[i, j] / (float)y_grid_max_value) * y_pos_gap);
                line_list.Add(new VectorLine("Graph Line", points, null, scaled_line_width, LineType.Simple));
                line_list[line_list.Count - 1].SetColor(color);
                points[0] = points[1];
            }
        }


        for (int i = 0; i < line_list.Count; i++)
        {
            line_list[i].Draw();
        }

        // The canvas sorting order is written only when it differs from -5.
        if (VectorLine.canvas.sortingOrder != -5)
        {
            VectorLine.canvas.sortingOrder = -5;
        }
    }

    /// <summary>
    /// Unit suffix is chosen from the grid max, not from value, so all Y labels share one unit; the
    /// quotient keeps one decimal, e.g. 1500 gives "1.5K".
    /// </summary>
    private string getConversionValue(long value)
    {        
        string ret_text;       
        if (y_grid_max_value >= 1000000000000)
        {
            ret_text = (value / 1000000000000.0).ToString("0.#", CultureInfo.InvariantCulture) + "T";
        }
        else if (y_grid_max_value >= 1000000000)
        {
            ret_text = (value / 1000000000.0).ToString("0.#", CultureInfo.InvariantCulture) + "B";
        }
        else if (y_grid_max_value >= 1000000)
        {
            ret_text = (value / (1000000.0)).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        }
        else if (y_grid_max_value >= 1000)
        {
            ret_text = (value / (1000.0)).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        }
        else
        {
            ret_text = ((int)value).ToString();
        }

        return ret_text;


    }
}
