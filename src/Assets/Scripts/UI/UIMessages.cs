/*
 * Loads two comma-separated text resources on Awake into a map from message ID to text in the
 * World's language, choosing "b" file variants for alternate languages. Lookups can replace "###"
 * or "#1#" and "#2#" placeholders with caller text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIMessages : MonoBehaviour
{
	private World mpWorld;
	private ELanguage mLang;
	private Dictionary<int,string>	mMessages = new Dictionary<int, string>();
	
	public UIMessages()
	{}

	private void Awake()
	{
		mpWorld = Util.GetComponentSafe<World>( "World" );
		
		mLang = mpWorld.getLang();
		
		loadMessages("GameData/Message00" + (Enums.IsAlterLanguage(mLang) ? "b" : string.Empty));
		loadMessages("GameData/Message02" + (Enums.IsAlterLanguage(mLang) ? "b" : string.Empty));
	}
	
	private void loadMessages(string path)
	{
		// Resources.Load returns null for a missing asset, and reading text then throws.
		TextAsset text = Resources.Load(path) as TextAsset;
		
		List<string> lines = text.text.Split(new char[]{'\n'}).ToList();
		// The first two lines are skipped as headers.
		lines.RemoveAt(0);
		lines.RemoveAt(0);
		
		// Column 0 holds the ID, so the language column is the enum value plus one, shifted back
		// by 3 in the alternate-language files.
		int index = (int)(mLang + 1);
		if( Enums.IsAlterLanguage(mLang) )
		{
			index -= 3;
		}
		
		if( mLang == ELanguage.EN || mLang == ELanguage.FR || mLang == ELanguage.KO )
		{
			// For EN, FR and KO, '*' turns back into ',' because commas split columns; in every
			// language '@' becomes a newline.
			foreach( string line in lines )
			{
				List<string>	dats = line.Replace("@","\n").Split(new char[]{','}).ToList();
				// Rows with fewer than three columns or an empty ID are skipped, and a repeated ID
				// makes Dictionary.Add throw.
				if( dats.Count < 3 || dats[0] == string.Empty) continue;
				
				mMessages.Add(dats[0].SmartParse(), dats[index].Replace("*", ","));
			}
		}
		else
		{
			foreach( string line in lines )
			{
				List<string>	dats = line.Replace("@","\n").Split(new char[]{','}).ToList();
				if( dats.Count < 3 || dats[0] == string.Empty) continue;
				
				mMessages.Add(dats[0].SmartParse(), dats[index]);
			}
		}
	}

	/// <summary>
	/// An unknown ID throws KeyNotFoundException.
	/// </summary>
	public string getMessage( int id ){ return mMessages[id]; }
	
	public string getReplacedMessage(int id, string text)
	{
		return mMessages[id].Replace("###", text);
	}
	
	public string getReplacedMessage2(int id, string text, string text2)
	{
		return mMessages[id].Replace("#1#", text).Replace("#2#", text2);
	}
}
