/// <summary>
/// Values of Global.Language for the languages the screens name (the ones shown with the larger font).
/// </summary>
public static class Languages
{
	public const int ENGLISH = 0;
	public const int GERMANY = 2;
	public const int FRANCE = 3;
}
