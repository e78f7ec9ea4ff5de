/*
 * Tile animation that also applies a _TintColor at setup and can change it later.
 */
using UnityEngine;

public class UVPatternColored : UVPatternAnim {
	
	public Color cColor = new Color();

	protected override void setupImpl() {
		mMaterial.SetColor( "_TintColor", cColor );
	}

	public void setColor( Color color ) {
		mMaterial.SetColor( "_TintColor", color );
	}
}
