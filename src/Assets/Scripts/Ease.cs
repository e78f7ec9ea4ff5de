// イージング（t は 0～1）
public static class Ease {
	public static float InQuad( float from, float to, float t ) {
		return from + ( to - from ) * t * t;
	}

	public static float InCube( float from, float to, float t ) {
		return from + ( to - from ) * t * t * t;
	}

	/// <summary>
	/// t 0.5 gives u -0.5 and weight 0.875, so the value passes halfway early.
	/// </summary>
	public static float OutCube( float from, float to, float t ) {
		float u = t - 1.0f;
		return from + ( to - from ) * ( u * u * u + 1.0f );
	}
}
