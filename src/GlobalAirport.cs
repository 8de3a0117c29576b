/// <summary>
/// Game rules of the airport screens that the server does not send: the price of building an
/// airport, in cash (thousands, as CompanyCash) and in credits.
/// </summary>
public partial class Global
{
	public long AirportBuildCost = 100000000;
	public int AirportBuildCreditUse = 30;
}
