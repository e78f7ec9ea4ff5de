// アニメーション1コマ分のデータ
public class AnimFrameData
{
	public int ID;
	public int Frame;
	public int x_offset;
	public int y_offset;
	public int Jump;
}
