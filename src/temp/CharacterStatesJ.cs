/*
 * Declares the same three character states with the same values 0, 2 and 3.
 */
using System.Windows.Forms;
 
namespace TestApp.temp {
	internal enum CharacterStatesJ { OnGround = 0, Jumping = 2, InAir = 3, }
}
