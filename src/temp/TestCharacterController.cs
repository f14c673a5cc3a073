namespace TestApp.temp {
	
	using TestApp.simulation;
	using TestApp.simpleFramework;
	
 	/// <summary>
 	/// Implementers advance one step per Tick from simulation and input, and render separately
 	/// through Draw.
 	/// </summary>
 	public interface TestCharacterController {
 		void Tick(Metaphysics sim,SimpleInput input);
		void Draw(SimpleRenderer rend);
	}
 }
