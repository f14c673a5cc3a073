using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using TestApp.simpleFramework;
using Xunit;

// The windows share the process's Windows Forms state; one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestApp.Tests
{
	/// <summary>
	/// Drives a window as a user does: input through SimpleInput's own handlers, then one paint per frame.
	/// </summary>
	class FormDriver
	{
		public readonly Form form;
		public readonly SimpleInput input;
		public readonly Bitmap screen = new Bitmap( 800, 600 );

		public FormDriver( Form f ){
			form = f;
			input = (SimpleInput)Field( "input" );
		}

		public object Field( string name ){
			return form.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( form );
		}

		public void Frame( int n = 1 ){
			MethodInfo paint = form.GetType().GetMethod( "OnPaint", BindingFlags.NonPublic | BindingFlags.Instance );
			for( int i=0; i<n; i++ ){
				using( Graphics g = Graphics.FromImage( screen ) ){
					g.Clear( form.BackColor );
					paint.Invoke( form, new object[]{ new PaintEventArgs( g, new Rectangle( 0, 0, 800, 600 ) ) } );
				}
			}
		}

		public void Move( double x, double y ){
			input.HandleMouseMoved( form, new MouseEventArgs( MouseButtons.None, 0, (int)x, (int)y, 0 ) );
		}

		public void Down( double x, double y ){
			Move( x, y );
			input.HandleMouseDown( form, new MouseEventArgs( MouseButtons.Left, 1, (int)x, (int)y, 0 ) );
			Frame();
		}

		public void Up(){
			input.HandleMouseUp( form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			Frame();
		}

		public void Click( double x, double y ){
			Down( x, y );
			Up();
		}

		public void KeyDown( Keys k ){
			input.HandleKeyDown( form, new KeyEventArgs( k ) );
		}

		public void KeyUp( Keys k ){
			input.HandleKeyUp( form, new KeyEventArgs( k ) );
		}

		/// <summary>
		/// Holds k for a click at (x, y).
		/// </summary>
		public void ClickWith( Keys k, double x, double y ){
			KeyDown( k );
			Click( x, y );
			KeyUp( k );
			Frame();
		}

		public void Press( Keys k ){
			KeyDown( k );
			Frame();
			KeyUp( k );
			Frame();
		}
	}
}
