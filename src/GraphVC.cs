/*
 * Draws a one-line history graph from the shared global game state. Init copies the history chosen
 * by GraphIndex into row 0 of the shared GraphData array, trims its leading zeros and sets the
 * localized title. It then starts a coroutine that adds a GraphView and draws into graphPanel.
 * OnTouchClose destroys the Vectrosity canvas and this object.
 */
using Etc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class GraphVC : MonoBehaviour
{
    Global gl;
    Etc.Classes.Lang.Lang lang_mgr;

    public Text graphTitle;
    public Image graphPanel;

    string graph_name;

    /// <summary>
    /// Number of history samples read, and the number of GraphData slots used in each row.
    /// </summary>
    int GraphDataNum = 60;

    private void Start()
    {
        gl = GameObject.FindWithTag("Global").GetComponent<Global>();

        Init();
    }

    private void Init()
    {
        // Without the global state there is nothing to plot, so no title is set and no graph is
        // drawn.
        if (SceneLoader.gl == null)
            return;

        // 값 반대로 넣기
        for (int i = 0; i < GraphDataNum; i++)
        {
            // History index i goes to slot 59 - i, so history[0] becomes the rightmost point.
            // Company value is multiplied by 1,000,000 and fuel price by 1000 before it is stored
            // as a long.
            if (SceneLoader.gl.GraphIndex == 0)
                SceneLoader.gl.GraphData[0, GraphDataNum - 1 - i] = SceneLoader.gl.User.value_history[i] * 1000000;
            else if (SceneLoader.gl.GraphIndex == 1)
                SceneLoader.gl.GraphData[0, GraphDataNum - 1 - i] = SceneLoader.gl.User.passenger_history[i];
            else if (SceneLoader.gl.GraphIndex == 2)
                SceneLoader.gl.GraphData[0, GraphDataNum - 1 - i] = SceneLoader.gl.User.cargo_history[i];
            else if (SceneLoader.gl.GraphIndex == 3)
                SceneLoader.gl.GraphData[0, GraphDataNum - 1 - i] = (long)SceneLoader.gl.TravelerHistory[i];
            else
                SceneLoader.gl.GraphData[0, GraphDataNum - 1 - i] = (long)(SceneLoader.gl.FuelPriceHistory[i] * 1000);
        }

        // 데이터 위치 옮기기
        int num_to_print = GraphDataNum;
        // Counts zeros from slot 0 up to the first nonzero value. For example, 50 leading zeros
        // give num_to_print = 10, and an all-zero row gives 0.
        for (int i = 0; i < GraphDataNum; i++)
        {
            if (SceneLoader.gl.GraphData[0, i] == 0)
                num_to_print -= 1;
            else
                break;
        }
        for (int i = 0; i < num_to_print; i++)
        {
            // Shifts rows 0 to 3 left by the zero count, so in the example slots 50..59 move to
            // 0..9. Slots at num_to_print and beyond keep their old values.
            for (int j = 0; j < 4; j++)
                SceneLoader.gl.GraphData[j, i] = SceneLoader.gl.GraphData[j, i + GraphDataNum - num_to_print];
        }

        // 그래프 타이틀 설정
        lang_mgr = new Etc.Classes.Lang.Lang("language", "graph_" + SceneLoader.gl.Language);

        // Any GraphIndex outside 0 to 3 gets the fuel price label, which matches the data branch
        // above.
        if (SceneLoader.gl.GraphIndex == 0)
            graph_name = lang_mgr.getString("companyvalue");
        else if (SceneLoader.gl.GraphIndex == 1)
            graph_name = lang_mgr.getString("passenger");
        else if (SceneLoader.gl.GraphIndex == 2)
            graph_name = lang_mgr.getString("cargo");
        else if (SceneLoader.gl.GraphIndex == 3)
            graph_name = lang_mgr.getString("worldtraveler");
        else
            graph_name = lang_mgr.getString("fuelprice");
        graphTitle.text = graph_name + " " + lang_mgr.getString("title");

        StartCoroutine(ShowGraph(num_to_print));
    }

    IEnumerator ShowGraph(int data_num)
    {
        yield return new WaitForSeconds(0.01f);

        // Plots data_num points from array row 0, with an x grid gap of 6, empty axis labels and a
        // y_max_value of 0.
        AddGraph(0, 1, SceneLoader.gl.Yellow, 2.5f, new Color(1, 1, 1), 2.5f, data_num, 6, "", "", 0);
    }

    private void AddGraph(int start_array_idx, int lines, Color line_color, float line_width, Color frame_color, float frame_width, int x_points, int x_grid_gap, string x_axis_label, string y_axis_label, long y_max_value)
    {
        GraphView graph = gameObject.AddComponent<GraphView>();

        graph.start_array_idx = start_array_idx;
        graph.lines = lines;
        graph.line_color = line_color;
        graph.line_width = line_width;
        graph.frame_color = frame_color;
        graph.frame_width = frame_width;
        graph.x_points = x_points;
        graph.x_grid_gap = x_grid_gap;
        graph.x_axis_label = x_axis_label;
        graph.y_axis_label = y_axis_label;
        graph.y_max_value = y_max_value;

        graph.drawGraph(SceneLoader.gl, graphPanel.rectTransform);
    }

    public void OnTouchClose()
    {
        // The shared Vectrosity canvas is destroyed before the panel itself is destroyed.
        Destroy(VectorLine.canvas.gameObject);

        gl.PlaySound_ClosingPage();

        Destroy(gameObject);
    }
}
