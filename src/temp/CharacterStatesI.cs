 
/*
 * Names three character movement states; numeric value 1 is left unnamed.
 */
namespace TestApp.temp{
   internal enum CharacterStatesI {
       OnGround = 0,
       Jumping = 2,
       InAir = 3,
   }}
