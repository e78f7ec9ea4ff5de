/*
 * Timeline actor that plays the CriAtomSource on its GameObject. Starting applies Volume, Pitch
 * and IsLoop and then plays; seeking stops the player and sets its start offset; quitting stops
 * it.
 */
using SELLEZO;
using UnityEngine;

namespace SELLEZO
{
	public class SELLEZOMusicActor : SELLEZOActor
	{
		protected override void initImpl()
		{
			mActorType = EActorType.UISprite;

			mMusicSource = GetComponent<CriAtomSource>();
		}

		public override void invokeActor()
		{
			mMusicSource.volume = Volume;
			mMusicSource.pitch = Pitch;
			mMusicSource.loop = IsLoop;

			mMusicSource.Play();
		}

		public override void seekActor(float time)
		{
			if (mMusicSource.player != null)
			{
				mMusicSource.player.Stop();
				// Converts seconds to milliseconds, so 1.25 becomes 1250.
				mMusicSource.player.SetStartTime(Mathf.RoundToInt(time * 1000f));
			}
		}

		public override void quitActor()
		{
			if (mMusicSource.player != null)
			{
				mMusicSource.player.Stop();
			}
		}

		public SELLEZOMusicActor()
		{
		}

		public float Volume = 1f;

		public float Pitch;

		public bool IsLoop;

		private CriAtomSource mMusicSource;
	}
}
