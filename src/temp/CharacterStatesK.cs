/*
 * Declares the same three states; casting 1 gives an unnamed value.
 */
using System.Windows.Forms;

namespace TestApp.temp {
	internal enum CharacterStatesK { OnGround = 0, Jumping = 2, InAir = 3, }
}
