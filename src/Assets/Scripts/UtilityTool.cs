/*
 * Static helpers for wrapping counters, ratios, parsing, colours, text line counts, odds and scene
 * object lookup, plus UtilTimer, a millisecond stopwatch. UtilTimer works on Unity time, scaled or
 * unscaled, and is driven by calling invoke and then update each frame.
 */
using UnityEngine;
using System.Collections;

using System;

using System.Collections.Generic;

public class Util {
	// now以上maxに行かない
	public static int Increment( int _base, int _max, int _min = 0 ) {
		// Wraps within min to max-1: Increment(4,5) returns 0.
		_base += 1;
		if ( _base >= _max ) {
			_base = _min;
		}
		return _base;
	}
	// now以下minに行かない
	public static int Decrement( int _base, int _max, int _min = 0 ) {
		// Wraps within min to max-1: Decrement(0,5) returns 4.
		_base -= 1;
		if ( _base < _min ) {
			_base = _max - 1;
		}
		return _base;
	}

	/// <summary>
	/// Folds values above 1 back down: 1.5 becomes 0.5.
	/// </summary>
	public static float TurnBack01( float val ) {
		return val > 1.0f ? 2.0f - val : val;
	}

	public static float TurnBack01( float now, float max ) {
		// Rises from 0 to 1 over the first half of max, then falls: now=3 with max=4 gives 1.5,
		// which folds to 0.5.
		float rate = now * 2.0f / max;
		return rate > 1.0f ? 2.0f - rate : rate;
	}

	// RepeatのintVersion
	public static int Repeat( int now, int max ) {
		// Integer wrap into 0 to max-1 by repeated addition or subtraction, so large values take
		// many steps. Repeat(-3,5) is 2, and a zero max gives 0.
		if ( max == 0 ) {
			return 0;
		}
		if ( now < 0 ) {
			for ( ; now < 0 ; now += max ) {
			}
		}
		else if ( now >= max ) {
			for ( ; now >= max ; now -= max ) {
			}	
		}
		return now;
	}

	// 桁数を取得する関数。 Log10はfloatしか使わないので。
	public static int Digit( int num ) {
		// Zero is treated as one digit. 100 gives (int)2+1=3.
		return num == 0 ? 1 : (int)Mathf.Log10(num)+1;
	}

	/// <summary>
	/// Values within 0.01 of either end are replaced by a random number. Otherwise 0.25 becomes
	/// 0.375, 0.49 becomes about 0.97 and 0.75 becomes 0.625.
	/// </summary>
	public static float Noise1F( float val ) {
		if ( val < 0.01f || val > 0.99f ) {
			return UnityEngine.Random.Range( 0, 1.0f );
		}
		else if ( val < 0.5f ) {
			return val + 2.0f * val * val;
		}
		else {
			return val - 2.0f * ( 1.0f - val ) * ( 1.0f - val );
		}
	}

	//----------------------------------------------------------
	//
	//	テキストウィンドウ用
	//
	//----------------------------------------------------------
	// textから改行コードの数を数える
	public static int CountLines( string str ) {
		// Counts newlines plus one, so an empty string is one line.
		int num = 0;
		for ( int i=0, size; i<( size=str.Length ) ; i++ ) {
			if ( str[i] == '\n' ) {
				num ++;
			}
		}
		return num + 1;
	}
	// 文字数でも改行とみなす場合
	public static int CountLines( string str, int sentence_max ) {
		// A character that overflows sentence_max starts a new line and resets the count to 0.
		// "abcde" with max 2 returns 2. A newline falling on an overflow is counted once.
		int num = 0;
		int linechar = 0;
		for ( int i=0, size; i<( size=str.Length ) ; i++ ) {
			if ( ( ++linechar ) > sentence_max ) {
				linechar = 0;
				num ++;
			}
			else if ( str[i] == '\n' ) {
				linechar = 0;
				num ++;
			}
		}
		return num + 1;
	}
	// 切り捨て
	public static string GetLimitedString( string str, int limit ) {
		// Truncated results are limit+3 characters long because of the appended "...".
		return str.Length > limit ? str.Substring(0, limit) + "..." : str;
	}

	//----------------------------------------------------------
	//
	//	DontDestroyとかGetComponentしたときにNPその他対応用
	//
	//----------------------------------------------------------
	public static Type GetComponentSafe<Type>( string gameobject_name ) where Type : Component {
		// Returns null with a warning when no object has that name. If the object exists but lacks
		// the component, GetComponent's own result is returned.
		GameObject obj = GameObject.Find( gameobject_name );
		if ( ( ! obj ) ) {
			Debug.Log(":::WARNING::: [GetComponentSafe] Object '" + gameobject_name + "' is not found." );
			return null;
		}
		return obj.GetComponent<Type>();
	}

	public static Type GetComponentSafe<Type>( Transform parent , string gameobject_name ) where Type : Component {
		// Searches only under parent by name or path, not the whole scene.
		Transform t = parent.Find(gameobject_name);
		if ( ! t ) {
			Debug.Log("[GetComponentSafe] Object '" + gameobject_name + "' is not found." );
			return null;
		}
		return t.GetComponent<Type>();
	}

	public static GameObject InstantiateEX( UnityEngine.Object prefab, Transform parent, Vector3 localposition ) {
		 // The prefab must instantiate to a GameObject, or obj is null and the next line throws.
		 // SetParent keeps the world position, then localPosition overrides it.
		 GameObject obj = UnityEngine.Object.Instantiate( prefab ) as GameObject;
		 var instance_tf = obj.transform;
		 instance_tf.SetParent( parent );
		 instance_tf.localPosition = localposition;
		 return obj;
	}

	public static Type GetPermanent<Type>( string gameobject_name, GameObject prefab, bool dont_destroy = true ) where Type : Component {
		// Reuses the object by name if present. A new copy is renamed so that later calls find it
		// instead of creating another.
		GameObject obj = GameObject.Find( gameobject_name );
		if ( obj == null ) {
			obj = GameObject.Instantiate( prefab );
			obj.name = gameobject_name;
			if ( dont_destroy ) {
				GameObject.DontDestroyOnLoad( obj );
			}
		}
		return obj.GetComponent<Type>();
	}

	// now が begin から end に行ってるときがちょうど 0.0f から 1.0f になる時specialvalue用
	public static float GetRatio( float now, float begin, float end ) {
		// Clamped to 0 to 1: now 5 between 0 and 10 gives 0.5. When begin equals end the division
		// is by zero, so now==begin yields NaN, which passes the clamp.
		float rate = ( now - begin ) / ( end - begin ) ;
		return ( rate <= 0.0f ? 0.0f : ( rate >= 1.0f ? 1.0f : rate ) );
	}
	public static float GetRatio( float now, float max ) {
		float rate = now / max ;
		return ( rate <= 0.0f ? 0.0f : ( rate >= 1.0f ? 1.0f : rate ) );
	}
	// 上はClampするけどこっちはタイマー用等にclampしない
	public static float GetRatioRaw( float now, float begin, float end ) {
		// Unclamped, so it keeps going past 1 or below 0 as a timer runs on.
		return ( now - begin ) / ( end - begin ) ;
	}
	// (now,begin,end)から計算した割合でsrcからdestへ変換した結果を受け取る
	public static float ConvertRatio( float src, float dest, float now, float begin, float end ) {
		// Example: src 10, dest 20, now 5 between 0 and 10 gives 15. Results stay between src and
		// dest because the ratio is clamped.
		return GetRatio( now, begin, end ) * ( dest - src ) + src;
	}

	/// <summary>
	/// A failed parse returns 0, which cannot be told apart from a real "0".
	/// </summary>
	public static int SmartParse( string str ) {
		int retval;
		if ( int.TryParse( str, out retval ) ) {
			return retval;
		}
		return 0;
	}

	public static float SmartParseFloat( string str ) {
		float retval;
		if ( float.TryParse( str, out retval ) ) {
			return retval;
		}
		return 0.0f;
	}

	// Lerpは0-1にClampするが、ClampしないLerp
	public static float LerpNoClamp( float from, float to, float t ) {
		// With t=2 from 0 to 10 the result is 20.
		return ( to - from ) * t + from;
	}

	/// <summary>
	/// Projects point onto the segment and clamps to its ends. For begin (0,0,0), end (10,0,0) and
	/// point (4,3,0), percent is 0.4, giving (4,0,0). A zero-length segment returns begin.
	/// </summary>
	public static Vector3 calcNearestPointOnLine( Vector3 begin, Vector3 end, Vector3 point ) {
		Vector3 line = end - begin;
		if ( line.sqrMagnitude == 0.0f ) {
			return begin;
		}
		Vector3 point_from_begin = point - begin;
		float percent = Vector3.Dot( line, point_from_begin ) / line.sqrMagnitude;

		return ( percent < 0.0f ) ? begin :
				( percent > 1.0f ) ? end :
					( 1.0f - percent ) * begin + percent * end;
	}
	// begin end point
	public static float calcLine2PointLength( Vector3 begin, Vector3 end, Vector3 point ) {
		// Distance to the segment, not the infinite line: 3 for the example above.
		return ( point - calcNearestPointOnLine( begin, end, point ) ).magnitude;
	}

	/// <summary>
	/// Standard HSV with h in 0..1 scaled to six sectors. h=1 gives sector 6, handled as 0. s&lt;=0
	/// yields grey v. h=0, s=1, v=1 gives red (1,0,0), since one channel keeps its initial v.
	/// </summary>
	public static Color GetHSVColor( float h, float s, float v ) {
		Color col = new Color( v, v, v );
		if (s > 0)
		{ 
			h *= 6f;
			int i = Mathf.FloorToInt(h);
			float f = h - i;
			float p = v * (1 - s);
			float q = v * (1 - f * s);
			float t = v * (1 + f * s - s);
			
			switch(i) 
			{
			case 0 : case 6 : col.g = t; col.b = p; break;
			case 1 : col.r = q; col.b = p; break;
			case 2 : col.r = p; col.b = t; break;
			case 3 : col.r = p; col.g = q; break;
			case 4 : col.r = t; col.g = p; break;
			case 5 : col.g = p; col.b = q; break;
			}
		}
		return col;
	}

	public static Color getColor255( int r, int g, int b, int a = 255 ) {
		return new Color( r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f );
	}

	public static Color getColor16( int rgb, int a = 255 ) {
		// Splits a 0xRRGGBB integer: 0xFF8000 gives 255, 128, 0.
		return getColor255( ( rgb >> 16 ) & 0xff, ( rgb >> 8 ) & 0xff, ( rgb ) & 0xff, a );
	}

	public static string FormatToHour( long rawtime ) {
		// Seconds to HH:MM:SS, with hours not wrapped: 3725 gives 01:02:05.
		return string.Format("{0:00}:{1:00}:{2:00}" , rawtime/3600, (rawtime%3600)/60, rawtime%60 );
	}

	public static long GetCurrentRawTime() {
		// Whole seconds since 1970-01-01 UTC.
		return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
	}

	//
	//	確率系
	//

	// nの確率でtrue
	public static bool ODDS100( int num ) {
		// Range(0,100) yields 0 to 99, so num is a percentage: 0 or below is never true and 100 or
		// above always is.
		return UnityEngine.Random.Range( 0, 100 ) < num;
	}

	// 半分半分でtrue
	public static bool RAND01() {
		return UnityEngine.Random.Range( 0, 2 ) == 0;
	}

	//
	//  コルーチンライブラリ
	//

	public static IEnumerator delayDisable( GameObject obj, float sec ) {
		// Must run through StartCoroutine. WaitForSeconds counts scaled time.
		yield return new WaitForSeconds( sec );
		obj.SetActive( false );
	}
}

/// <summary>
/// Stopwatch that stores elapsed time as total milliseconds (mRawTime) and as minutes, seconds and
/// milliseconds derived from it.
/// </summary>
public class UtilTimer {
	public UtilTimer() {
		init();
	}
	/// <summary>
	/// The fields are given, and the total is derived from them.
	/// </summary>
	public UtilTimer( int min, int sec, int milisec ) {
		init();
		mMin = min;
		mSec = sec;
		mMilisec = milisec;

		adjustRawTime();
	}
	/// <summary>
	/// The total is given, and the fields are derived from it.
	/// </summary>
	public UtilTimer( int rawtime ) {
		init();

		mRawTime = rawtime;

		adjustFromRawTime();
	}

	// 計測中
	public bool mIsInvoked { get; private set; }
	// 合計ミリ秒
	public int mRawTime { get; private set; }
	// 分
	public int mMin { get; private set; }
	// 秒
	public int mSec { get; private set; }
	// ミリ秒
	public int mMilisec { get; private set; }
	// 基準
	public float mRecordedTime { get; private set; }

	public bool mUseUnscaled { get; private set; }

	//
	//	状態制御
	//

	public void init() {
		// Also resets the clock choice to scaled time. Every constructor runs this first.
		mIsInvoked = false;
		mRawTime = mMin = mSec = mMilisec = 0;
		mRecordedTime = 0.0f;
		mUseUnscaled = false;
	}
	public void invoke() {
		mIsInvoked = true;
		mRawTime = mMin = mSec = mMilisec = 0;
		// Samples the clock chosen at this moment, so setUseUnscaled must come before invoke.
		mRecordedTime = mUseUnscaled ? Time.unscaledTime : Time.time;
	}
	public void quit() {
		mIsInvoked = false;
		mRawTime = mMin = mSec = mMilisec = 0;
		mRecordedTime = 0.0f;
	}
	public void pause() {
		// Only stops updates. There is no resume, because invoke restarts from zero.
		mIsInvoked = false;
	}
	public void update( bool is_max10min = false ) {
		if ( ! mIsInvoked ) {
			return;
		}
		// Elapsed milliseconds are recomputed from the start mark each call, not accumulated.
		mRawTime = (int)( ( ( mUseUnscaled ? Time.unscaledTime : Time.time ) - mRecordedTime ) * 1000 );

		// Caps the display at 9:59.999.
		if ( is_max10min && mRawTime >= 600000 ) {
			mRawTime = 599999;
		}

		adjustFromRawTime();
	}
	public override string ToString() {
		// 125432 ms prints as 2:05.432.
		return string.Format("{0}:{1:00}.{2:000}", mMin, mSec, mMilisec);
	}
	public string ToStringAdded( int msecp ) {
		// Formats through a temporary timer and leaves this one unchanged.
		return new UtilTimer( mRawTime + msecp ).ToString();
	}

	public void addSecond( float second ) {
		// Moving the start mark earlier adds that many seconds to later readings.
		mRecordedTime -= second;
	}

	public void setUseUnscaled( bool b ) {
		mUseUnscaled = b;
	}

	private void adjustRawTime() {
		// Fields to total: 2 min, 5 s and 432 ms give 125432.
		mRawTime = mMilisec + mSec * 1000 + mMin * 1000 * 60;
	}

	private void adjustFromRawTime() {
		// Total to fields: 125432 gives 432 ms, 5 s and 2 min.
		mMilisec	= mRawTime % 1000;
		mSec		= (mRawTime % (1000*60)) / 1000;
		mMin		= mRawTime / (1000*60);
	}
}
