/*
 * Plain data records for prefix and suffix entries, each with id, name, element, specials and an
 * is_auto flag defaulting to true; suffixes add graphic type and area.
 */
using UnityEngine;


// 厳密には、infoの一種ではないが、こっちのほうが都合がいいのでここで書く
public class prefixInfo
{
	public int id;
	public string name;
	public EElemental elemental;
	public ESpecial special;

	public bool is_auto = true;
}

public class suffixInfo
{
	public int id;
	public string name;
	public EElemental elemental;
	public ESpecial specialA;
	public ESpecial specialB;
	public EGraphicType graphic_type = EGraphicType.Invalid;
	public EArea area = EArea.Invalid;
	public bool is_auto = true;

	public bool isSpecial(ESpecial sp)
	{
		return specialA == sp ||
				specialB == sp;
	}
}
