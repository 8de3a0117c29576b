/// <summary>
/// Game data of the plane screens: the plane catalogue's makers and seat rules (gamedata), and the
/// purchase state that BuyPlane and LeasePlane hand on to the seat configuration and upgrade screens.
/// </summary>
public partial class Global
{
	public const int PLANE_COMPANY_NUM = 13;
	public const int PLANE_FAMILY_NUM = 9;

	// Fixed tables (gamedata): family names by [maker, family] (null = none), the seat space of each
	// class against economy, and the narrowest pitch of each class (E, B, F)
	public string[,] PlaneFamily;
	public float[] SeatRatio;
	public int[] MinSeatPitch;

	// The plane being bought or leased
	public int BuyPlaneIdx;
	public bool IsBuying;				// true: buying, false: leasing
	public bool IsRenovation;
	public bool IsBuyPlaneFromSeatOrUpgrade;
	public int BuyPlanePrice;
	public float BuyPlaneSatisfaction;
	public int BuyPlaneTotalCredit;
	public int BuyPlaneCredit;
	public int BuyPlaneEngine;
	public int BuyPlaneCoating;
	public int BuyPlaneNum;

	// Seats by class (E, B, F): number, pitch, packed type and options, type, options
	public int[] BuyPlaneSeatNum = new int[3];
	public int[] BuyPlanePitch = new int[3];
	public int[] BuyPlaneSeat = new int[3];
	public int[] BuyPlaneSeatType = new int[3];
	public bool[,] BuyPlaneSeatOption = new bool[3, 4];
}
