/*
 * Fills a two-part description popup for either a magic or an item. Awake finds the upper part
 * (symbol and name) and the lower part with a MagicDesc and an ItemDesc panel, hides both panels,
 * and keeps each part's UIDescOff controller for the exit animation. The magic setup re-parents
 * the popup under the common UI root and writes a column of labels and a matching column of
 * values. Each value is compared either with another magic or with the magic's own base after
 * akari's equipment, element bonuses and badges are applied, and the lower part grows for long
 * special lists. The item setup shows the item panel instead. The resetup methods reuse a live
 * popup, and playEnd plays the exit controllers and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIDescWindow : MonoBehaviour
{
	private Transform mTransform;
	private Transform mMagicDesc;
	private Transform mItemDesc;
	private RectTransform mBelowWindow;

	private UIController mUpperEnd;
	private UIController mBelowEnd;

	private Image mSymbol;
	private Text mName;
	private Text mParameterName;
	private Text mParameterNum;
	private Text mContents;

	private Magic mCurrentMagic;

	const int cUnknownDescriptionID = 3900;

	public Magic getCurrentMagic()
	{
		return mCurrentMagic;
	}

	void Awake()
	{
		mTransform = transform;
		Transform upper = mTransform.Find("UpperWindow");
		Transform below = mTransform.Find("BelowWindow");
		mBelowWindow = below.GetComponent<RectTransform>();

		// If several controllers carry the UIDescOff id the last one wins; if none do, the field
		// stays null and playEnd depends on it.
		foreach (UIController controller in upper.GetComponents<UIController>())
		{
			if (controller.ControllerID == (int)UIAnimID.UIDescOff)
			{
				mUpperEnd = controller;
			}
		}
		foreach (UIController controller in below.GetComponents<UIController>())
		{
			if (controller.ControllerID == (int)UIAnimID.UIDescOff)
			{
				mBelowEnd = controller;
			}
		}
		//	UPPER
		mSymbol = Util.GetComponentSafe<Image>(upper, "Symbol");
		mName = Util.GetComponentSafe<Text>(upper, "Name");
		//	MAGIC
		mMagicDesc = below.Find("MagicDesc");
		mParameterName = Util.GetComponentSafe<Text>(mMagicDesc, "ParameterName");
		mParameterNum = Util.GetComponentSafe<Text>(mMagicDesc, "ParameterNum");
		// Both panels start hidden; each setup overload turns on only its own panel.
		mMagicDesc.gameObject.SetActive(false);
		//	ITEM
		mItemDesc = below.Find("ItemDesc");
		mContents = Util.GetComponentSafe<Text>(mItemDesc, "Contents");
		mItemDesc.gameObject.SetActive(false);
	}

	public void setup(UIManager manager, Magic magic, int slot, Magic comp = null)
	{
		var akari = manager.getWorld().getAkari();
		mCurrentMagic = magic;

		mTransform.SetParent(manager.getUIRootCommon(), false);
		mMagicDesc.gameObject.SetActive(true);

		mSymbol.sprite = manager.getResourceManager().getMagiciteSprite(MagicGenerator.GetBasicElemental(magic.mElemental));
		mName.text = magic.mName;
		// Label rows must line up with the value rows built below. The cast-time row appears only
		// when mCastTime > 0, in both columns. Heal magic uses message 412 in place of 402 for the
		// power row.
		mParameterName.text =
			manager.getMessage(400) + "\n" +
			manager.getMessage(401) + "\n" +
			manager.getMessage((magic.hasSpecial(ESpecial.Heal)) ? 412 : 402) + "\n" +
			((magic.mCastTime > 0) ? manager.getMessage(403) + "\n" : string.Empty) +
			manager.getMessage(404) + "\n" +
			manager.getMessage(405) + "\n" +
			manager.getMessage(406);

		StringBuilder str = new StringBuilder();

		// With comp the values are shown against the comparison magic; without it, against this
		// magic's base values after modifiers.
		if (comp != null)
		{
			// "+0;-0" prints a signed difference: level 5 against 3 gives "(+2)", and equal levels
			// give "(+0)". #c93a3a marks a lower value and #3dc93a one that is equal or higher.
			str.Append("<color=" + (magic.mLevel < comp.mLevel ? "#c93a3a" : "#3dc93a") + ">" + magic.mLevel + "</color> " + "(" + (magic.mLevel - comp.mLevel).ToString("+0;-0") + ") / " + "<color=" + (magic.mMaxLevel < comp.mMaxLevel ? "#c93a3a" : "#3dc93a") + ">Max " + magic.mMaxLevel + "</color> " + "(" + (magic.mMaxLevel - comp.mMaxLevel).ToString("+0;-0") + ")\n");

			if (magic.mHPower > comp.mHPower)
			{
				str.Append("<color=#3dc93a>" + magic.mHPower + "</color> " + "(+" + (magic.mHPower - comp.mHPower) + ")\n");
			}
			else if (magic.mHPower < comp.mHPower)
			{
				str.Append("<color=#c93a3a>" + magic.mHPower + "</color> " + "(-" + (comp.mHPower - magic.mHPower) + ")\n");
			}
			else
			{
				str.Append("" + magic.mHPower + "\n");
			}

			// For MP a smaller cost counts as better, so the colors swap relative to the power
			// row: using less MP than comp gets #3dc93a.
			if (comp.mUseMP > magic.mUseMP)
				str.Append("<color=#3dc93a>" + magic.mUseMP + "</color> " + "(-" + (comp.mUseMP - magic.mUseMP) + ")\n");
			else if (comp.mUseMP < magic.mUseMP)
				str.Append("<color=#c93a3a>" + magic.mUseMP + "</color> " + "(+" + (magic.mUseMP - comp.mUseMP) + ")\n");
			else
			{
				str.Append("" + magic.mUseMP + "\n");
			}

			// In compare mode cast time is printed without a difference.
			if (magic.mCastTime > 0)
				str.Append("" + magic.mCastTime + "\n");
		}
		else
		{
			str.Append("" + magic.mLevel + " (Max " + magic.mMaxLevel + ")\n");

			// Modifiers multiply in order: base 100 with InishieCross gives 140, and an element
			// bonus entry of 1.5 would make it 210. Slot 2 with KoikoiBadge then doubles that to
			// 420.
			float hPower = magic.mHPower;
			if (akari.getEquipItem() == EItemID.InishieCross)
				hPower *= 1.4f;
			else if (akari.getEquipItem() == EItemID.WrathCross)
				hPower *= 0.5f;
			if (magic.mElemental != EElemental.None)
				hPower *= akari.getStatus().ElementBonus[CharaBase.GetElementBonus(magic.mElemental)];
			if (magic.mElemental2 != EElemental.None)
				hPower *= akari.getStatus().ElementBonus[CharaBase.GetElementBonus(magic.mElemental2)];
			if (slot == 2 && akari.hasBadgePower(EItemID.KoikoiBadge))
				hPower *= 2.0f;
			if (slot == 3 && akari.hasBadgePower(EItemID.CospaBadge))
				hPower /= 2.0f;
			// Area attacks scale by cast time plus one, so a cast time of 2 triples the power;
			// SELF-area magic is left out.
			if (akari.hasBadgePower(EItemID.CravviaBadge) && magic.mArea != EArea.SELF)
				hPower *= (float)(magic.mCastTime + 1);
			// The value is floored before it is compared with the base: 50 with WrathCross gives
			// 25, shown as "25 (-25)".
			int hpower = Mathf.FloorToInt(hPower);
			if (hpower > magic.mHPower)
				str.Append("<color=#3dc93a>" + hpower + "</color> " + "(+" + (hpower - magic.mHPower) + ")\n");
			else if (hpower < magic.mHPower)
				str.Append("<color=#c93a3a>" + hpower + "</color> " + "(-" + (magic.mHPower - hpower) + ")\n");
			else
			{
				str.Append("" + hpower + "\n");
			}

			// The real cost per slot comes from akari.getCurrentUseMP; a cost above the base is
			// shown in #c93a3a.
			int mp = akari.getCurrentUseMP(magic.mUseMP, magic, slot);
			if (mp > magic.mUseMP)
				str.Append("<color=#c93a3a>" + mp + "</color> " + "(+" + (mp - magic.mUseMP) + ")\n");
			else if (mp < magic.mUseMP)
				str.Append("<color=#3dc93a>" + mp + "</color> " + "(-" + (magic.mUseMP - mp) + ")\n");
			else
			{
				str.Append("" + mp + "\n");
			}

			if (magic.mCastTime > 0)
			{
				int castTime = magic.mCastTime;

				// MahoujinBadge on slot 1 shortens cast time by one and KoikoiBadge on slot 2
				// lengthens it by one, so at most one applies: 3 becomes 2 and shows "(-1)".
				if (slot == 1 && akari.hasBadgePower(EItemID.MahoujinBadge))
					castTime--;
				else if (slot == 2 && akari.hasBadgePower(EItemID.KoikoiBadge))
					castTime++;

				if (castTime > magic.mCastTime)
					str.Append("<color=#c93a3a>" + castTime + "</color> " + "(+" + (castTime - magic.mCastTime) + ")\n");
				else if (castTime < magic.mCastTime)
					str.Append("<color=#3dc93a>" + castTime + "</color> " + "(-" + (magic.mCastTime - castTime) + ")\n");
				else
				{
					str.Append("" + castTime + "\n");
				}
			}
		}

		str.Append(manager.getMessage(MagicName.GetElementalName(magic.mElemental)));
		if (magic.mElemental2 != EElemental.None)
			str.Append(" / " + manager.getMessage(MagicName.GetElementalName(magic.mElemental2)));
		str.Append("\n");

		str.Append(manager.getMessage(MagicName.GetAreaName(magic.mArea)) + "\n");

		// spec counts the special lines shown, plus one for a cast-time row. The lower window
		// grows 35 per line beyond 4: five specials and a cast time give spec 6, so the height is
		// 345 + 2*35 = 415.
		int spec = 0;

		for (int i = 0; i < magic.mSpecialNum; i++)
		{
			if (magic.mSpecial[0] == ESpecial.None)
				break;
			int msgid = MagicName.GetSpecialName(magic.mSpecial[i]);
			// Specials whose name id is 9999 are skipped and are not counted.
			if (msgid == 9999)
				continue;

			// A newline goes only between entries, so the last special has no trailing line break.
			if (spec > 0) str.Append("\n");

			str.Append(manager.getMessage(msgid));

			spec++;
		}

		if (magic.mCastTime > 0)
			spec++;

		mBelowWindow.sizeDelta = new Vector2(407, 345 + Mathf.Max(0, spec - 4) * 35);

		mParameterNum.text = str.ToString();
	}

	public void resetup(UIManager manager, Magic magic, int slot)
	{
		// Turning the object off and on again runs its OnDisable/OnEnable cycle before reuse. The
		// item panel is hidden here because setup only turns the magic panel on.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		mItemDesc.gameObject.SetActive(false);
		setup(manager, magic, slot);
	}

	public void setup(UIManager manager, Item item)
	{
		mTransform.SetParent(manager.getUIRootCommon(), false);
		mItemDesc.gameObject.SetActive(true);

		mSymbol.sprite = manager.getResourceManager().getItemSprite(item.data.type);
		mName.text = item.data.name;
		// Items ordered before PureSeed show their description only once akari has identified
		// them, and cUnknownDescriptionID text otherwise; later items always show theirs.
		if (item.id < EItemID.PureSeed)
			mContents.text = manager.getMessage(manager.getWorld().getAkari().isIndentified(item.id) ? item.data.descriptionID : cUnknownDescriptionID);
		else
			mContents.text = manager.getMessage(item.data.descriptionID);
		// The item view always uses the base height and does not grow.
		mBelowWindow.sizeDelta = new Vector2(407, 345);
	}

	public void resetup(UIManager manager, Item item)
	{
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		mMagicDesc.gameObject.SetActive(false);
		setup(manager, item);
	}

	public void playEnd()
	{
		mUpperEnd.play();
		mBelowEnd.play();
		// The one-second delay lets both UIDescOff controllers play before the popup is destroyed.
		Destroy(gameObject, 1.0f);
	}
}
