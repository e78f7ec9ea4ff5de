/*
 * Defines actor kinds and the actor states Wait, Active and Done.
 */
namespace SELLEZO
{
	public enum EActorType
	{
		Invalid	= -1,

		UISprite,
		Music,

		/// <summary>
		/// Max equals 2, the number of valid types.
		/// </summary>
		Max,
	}

	public enum EActorState
	{
		Wait	= 0,
		Active,
		Done,
	}
}
