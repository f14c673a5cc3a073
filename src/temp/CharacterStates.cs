/*
 * Two identical character state sets, numbered 0, 2 and 3.
 */
namespace TestApp.temp
{
	internal enum CharacterStatesG
	{
		OnGround = 0,
		Jumping = 2,
		InAir = 3
	}
	
	internal enum CharacterStatesH
	{
		OnGround = 0,
		Jumping = 2,
		InAir = 3
	}
}
