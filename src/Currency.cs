using System.Globalization;

/// <summary>
/// Money and counts as grouped numbers: 1234567 gives "1,234,567".
/// </summary>
public static class Currency
{
	public static string currency(this int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string currency(this long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string currencyL(long value)
	{
		return value.currency();
	}
}
