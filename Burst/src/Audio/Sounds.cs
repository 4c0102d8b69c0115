/*
 * Enumerates the sound and music identifiers used across the game.
 */
namespace Burst.Audio
{
	public enum Sounds
	{
		/// <summary>
		/// Values start at one, so a default zero matches no member.
		/// </summary>
		ButtonMoveFocus = 0x1,
		ButtonConfirm,
		ButtonCancel,

		TitleMusic,

		DesertStageMusic,
		FieldStageMusic,
		Bomb,
		BoatCollide,
		FireBullet,
		FireLaser,
		FireMissile,
		GetItem,
		GrassStageMusic,
		LevelUp,
		ModeSetupMusic,
		DeadExplode
	}
}
