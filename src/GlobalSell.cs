/// <summary>
/// Game data of the plane list and its sale screens (SellPlane, SetSellPrice, SetRenovation).
/// </summary>
public partial class Global
{
	// The player's plane the plane screens work on (index into Plane[0, *]).
	public int SelectedPlaneIndex;

	// Price asked on the used-plane market and the satisfaction (%) under which renovation starts.
	public int SellPriceOnUsedMarket;
	public int SetRenovationPercent;

	/// <summary>
	/// Copies the player's plane src into slot dst (a copy: the two slots share no arrays).
	/// </summary>
	public void CopyPlaneData(int dst, int src)
	{
		plane from = Plane[0, src];
		plane to = Plane[0, dst];

		to.idx = from.idx;
		to.model = from.model;
		to.order_status = from.order_status;
		to.value = from.value;
		to.lifetime_left = from.lifetime_left;
		to.satisfaction = from.satisfaction;
		to.engine = from.engine;
		to.coating = from.coating;
		to.speed = from.speed;
		to.flight_range = from.flight_range;
		to.fuel_efficiency = from.fuel_efficiency;
		from.seat_num.CopyTo(to.seat_num, 0);
		from.seat_pitch.CopyTo(to.seat_pitch, 0);
		from.seat_classify.CopyTo(to.seat_classify, 0);
		to.route_idx = from.route_idx;
		to.sell_price = from.sell_price;
		to.delivery_time = from.delivery_time;
		to.renovated_turn = from.renovated_turn;
	}
}
