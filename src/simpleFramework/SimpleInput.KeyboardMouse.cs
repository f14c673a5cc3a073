/*
 * Collects keyboard and mouse events from a form and turns them into per-frame state. The event
 * handlers only write raw values: cursor position, button flag and key flags. Tick, called once
 * per frame, compares these with the previous frame to set pressed and released edges, and it
 * records positions for velocity and for the press and release points. Edge queries between two
 * Ticks therefore all see the same result.
 */
using System.Windows.Forms;


using TestApp.math;


namespace TestApp.simpleFramework{
	// keyboard + mouse input
	public partial class SimpleInput {

		private Form eventSource;

		// raw
		private double  xmouse;
		private double  ymouse;
		/// <summary>
		/// mouseWasDown holds the button state seen by the previous Tick.
		/// </summary>
		private bool  mouseWasDown;
		private bool  mouseIsDown;

		// derived (for public)
		private bool  stateDown;
		private bool  statePressed;
		private bool  stateReleased;

		private double  posx;
		private double  posy;
		private double  oldx;
		private double  oldy;

		private double  downposx;
		private double  downposy;
		private double  upposx;
		private double  upposy;

		/// <summary>
		/// Indexed by key code; keytriggers holds +1 for a key pressed since the last Tick, -1 for
		/// one released, and 0 otherwise.
		/// </summary>
		private bool[] keys;
		private bool[] oldkeys;
		private int[] keytriggers;


		public SimpleInput( Form f ){

			eventSource = f;

			// shared
			mouseIsDown = false;
			mouseWasDown = false;
			posx = 0;
			posy = 0;
			oldx = 0;
			oldy = 0;

			// reset
			downposx = 0;
			downposy = 0;
			upposx = 0;
			upposy = 0;
			stateDown = false;
			statePressed = false;
			stateReleased = false;

			// local
			keys = new bool[256];
			oldkeys = new bool[256];
			keytriggers = new int[256];

			// Runs Tick twice before any handler is attached, so the previous and current states
			// both start from these initial values.
			Tick();
			Tick();

			// listen
			eventSource.MouseDown += new MouseEventHandler( HandleMouseDown );
			eventSource.MouseUp += new MouseEventHandler( HandleMouseUp ); 
			eventSource.MouseMove += new MouseEventHandler( HandleMouseMoved );

			eventSource.KeyDown += new KeyEventHandler( HandleKeyDown );
			eventSource.KeyUp += new KeyEventHandler( HandleKeyUp );
		}

		public void Tick(){

			// reset the keystate sentinel
			for( int i=0; i<keytriggers.Length; i++ ){
				keytriggers[i] = 0;
			}

			// goingies in the public state
			oldx = posx;
			oldy = posy;
			stateDown = false;
			statePressed = false;
			stateReleased = false;
			// Reads the cursor written by HandleMouseMoved, and a press or release records where
			// it happened.
			vec2 p = GetMousePos();
			if( mouseIsDown ){
				stateDown = true;
				if( !mouseWasDown ){
					statePressed = true;
					downposx = p.x;
					downposy = p.y;
				}
			} else if( mouseWasDown ){
				stateReleased = true;
				upposx = p.x;
				upposy = p.y;
			}

			// flipping flags
			mouseWasDown = mouseIsDown;
			posx = p.x;
			posy = p.y;

			// compare
			for( int i=0; i<keys.Length; i++ ){
				// IsKeyDown reads the live key array, which is compared here with the copy taken
				// at the last Tick.
				if( IsKeyDown((byte)i) ){
					if( !oldkeys[i] ){
						keytriggers[i] = 1;
					}
				} else if( oldkeys[i] ){
					keytriggers[i] = -1;
				}
			}

			// flip buffers
			for( int i=0; i<oldkeys.Length; i++ ){
				// Copies the current key states so the next Tick can compare against them.
				oldkeys[i] = keys[i];
			}

			// TickGravity runs last, after the key and mouse state has been updated.
			TickGravity();
		}

		public vec2 GetMousePos(){
			// Builds a new vec2 on each call from the latest mouse-move coordinates.
			vec2 p = new vec2( xmouse, ymouse );
			return p;
		}

		public vec2 GetMousePos_Down(){
			vec2 p = new vec2( downposx, downposy );
			return p;
		}

		public vec2 GetMousePos_Up(){
			vec2 p = new vec2( upposx, upposy );
			return p;
		}

		public vec2 GetMouseVel(){
			// Movement between the positions recorded at the last two Ticks.
			vec2 p = new vec2( posx-oldx, posy-oldy );
			return p;
		}

		public bool IsMouseDown(){
			return stateDown;
		}
		public bool IsMousePressed(){
			return statePressed;
		}
		public bool IsMouseReleased(){
			return stateReleased;
		}

		public bool IsKeyDown( byte keyCode ){
			// Live state from the key handlers, unlike IsKeyPressed and IsKeyReleased, which only
			// change at Tick.
			bool state = keys[ keyCode ];
			return state;
		}
		public bool IsKeyPressed( byte keyCode ){
			return keytriggers[ keyCode ] > 0;
		}
		public bool IsKeyReleased( byte keyCode ){
			return keytriggers[ keyCode ] < 0;
		}


		// the one and only keypress that has an on/off value (the order shouldn't matter)
		public bool CapsLock(){
			return Control.IsKeyLocked( Keys.Capital );
		}

		// message handlers

		public void HandleMouseMoved( object sender, MouseEventArgs e ) {
			xmouse = e.X;
			ymouse = e.Y;
		}
		
		public void HandleMouseDown( object sender, MouseEventArgs e ) {
			mouseIsDown = true;
		}
		
		public void HandleMouseUp( object sender, MouseEventArgs e ) {
			mouseIsDown = false;
		}

		public void HandleKeyDown( object sender, KeyEventArgs e ){
			// The key code cast to int indexes the 256-entry array.
			keys[ (int)e.KeyCode ] = true;
		}
		
		public void HandleKeyUp( object sender, KeyEventArgs e ){
			keys[ (int)e.KeyCode ] = false;
		}


	} // end class SimpleInput

} // end namespace
