/*
 * Timeline actor that enables its UI Image while active and disables it otherwise. It starts
 * disabled, since init ends by calling quitActor.
 */
using SELLEZO;

namespace SELLEZO
{
	public class SMCUISpriteActor : SELLEZOActor
	{
		protected override void initImpl()
		{
			mActorType = EActorType.UISprite;

			mImage = GetComponent<UnityEngine.UI.Image>();
		}

		public override void invokeActor()
		{
			mImage.enabled = true;
		}

		public override void quitActor()
		{
			mImage.enabled = false;
		}

		public SMCUISpriteActor()
		{
		}

		private UnityEngine.UI.Image mImage;
	}
}
