// 魔法合成の上限
public static class MagicComposer {
	/// <summary>
	/// LEVEL_MAX also scales growMagic, so raising it slows all growth.
	/// </summary>
	public const int LEVEL_MAX = 99;
	public const int POWER_MAX = 999;
}
