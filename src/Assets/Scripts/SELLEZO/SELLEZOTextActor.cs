/*
 * Timeline actor that shows every UI Text on its object and its descendants while active and hides
 * them otherwise. Because init calls quitActor after initImpl, the texts start hidden.
 */
using SELLEZO;

namespace SELLEZO
{
	public class SELLEZOTextActor : SELLEZOActor
	{
		protected override void initImpl()
		{
			mActorType = EActorType.UISprite;

			mText = GetComponentsInChildren<UnityEngine.UI.Text>();
		}

		public override void invokeActor()
		{
			if (mText != null)
			{
				foreach (UnityEngine.UI.Text text in mText)
				{
					text.enabled = true;
				}
			}
		}

		public override void quitActor()
		{
			if (mText != null)
			{
				foreach (UnityEngine.UI.Text text in mText)
				{
					text.enabled = false;
				}
			}
		}

		public SELLEZOTextActor()
		{
		}

		private UnityEngine.UI.Text[] mText;
	}
}
