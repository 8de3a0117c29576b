using UnityEngine;

/// <summary>
/// Global's part for the fuel screen and the history graphs: the graph being opened and the points it draws.
/// </summary>
public partial class Global
{
	// Which history GraphVC shows: 0 company value, 1 passengers, 2 cargo, 3 world travellers, else fuel price.
	public int GraphIndex;

	// Rows of points that GraphView draws (FuelTradeVC and GraphVC fill row 0), oldest first.
	public long[,] GraphData = new long[4, HISTORY_NUM];

	// The graphs' line colour.
	public Color Yellow = new Color(1.0f, 1.0f, 0.0f);
}
