/// <summary>
/// Holds one village entry: an EVillagePeople type, a Point2D position and an EDirec10 direction,
/// set by the constructor.
/// </summary>
public class VillageObject{
	public	EVillagePeople	mType = EVillagePeople.Invalid;
	public	Point2D			mPosition = new Point2D();
	public	EDirec10		mAkariDirec = EDirec10.Neutral;

	public VillageObject(EVillagePeople type, Point2D pos,EDirec10 direc){
		mType = type;
		mPosition = pos;
		mAkariDirec = direc;
	}
}
