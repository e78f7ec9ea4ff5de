// 文字列の数値変換（Util.SmartParse の拡張メソッド版）
public static class StringExtension {
	/// <summary>
	/// Forwards to Util.SmartParse so a string can call str.SmartParse().
	/// </summary>
	public static int SmartParse( this string str ) {
		return Util.SmartParse( str );
	}
}
