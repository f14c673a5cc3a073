/*
 * Drives App_GeomTest through FormDriver and checks it by reading its private fields through
 * reflection and the pixels of each painted frame. Draw clicks the five corners of a concave
 * outline into the editor. The tests then hold Z while clicking to leave the editor (appMode 1),
 * press D1, D2 or Enter in the next modes, and press Back to return to appMode 0 with the outline
 * cleared. Two tests call Triangulate and GenerateConvexHull directly, and two test SimpleInput
 * and SimpleRenderer on their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TestApp.math;
using TestApp.simpleFramework;
using Xunit;

namespace TestApp.Tests
{
	public class GeomTests
	{
		// Drawn clockwise on screen; D is the one concave corner, the hull is A B C E with the pocket C D E.
		static readonly int[,] shape = { { 100, 100 }, { 300, 100 }, { 300, 300 }, { 200, 200 }, { 100, 300 } };

		/// <summary>
		/// Clicks each corner 1 px right and 3 px below its grid point; the editor must still store
		/// (200, 200) for D, as the first test asserts.
		/// </summary>
		static FormDriver Draw(){
			FormDriver d = new FormDriver( new App_GeomTest() );
			// Paints two frames before any input, so the clicks reach a window that has already
			// drawn.
			d.Frame( 2 );
			for( int i=0; i<shape.GetLength( 0 ); i++ ){
				d.Click( shape[i,0] + 1, shape[i,1] + 3 );
			}
			return d;
		}

		/// <summary>
		/// Scans the 7x7 pixels centred on (x, y) and returns on the first exact RGB match, so a
		/// marker drawn a few pixels off still counts.
		/// </summary>
		static bool MarkedNear( Bitmap b, int x, int y ){
			for( int i=-3; i<=3; i++ ){
				for( int j=-3; j<=3; j++ ){
					Color c = b.GetPixel( x+i, y+j );
					if( c.R == 136 && c.G == 34 && c.B == 34 ){ return true; }
				}
			}
			return false;
		}

		[Fact]
		public void EditorSnapsRemovesMarksAndCloses(){
			FormDriver d = Draw();
			// This is the editor's own list, not a copy, so the later Count checks see each edit
			// as it happens.
			List<vec2> verts = (List<vec2>)d.Field( "vertList" );
			Assert.Equal( 5, verts.Count );
			Assert.Equal( 200, verts[3].x );
			Assert.Equal( 200, verts[3].y );

			// Holding X while clicking removes a vertex: 5 becomes 4.
			d.ClickWith( Keys.X, 50, 50 );
			Assert.Equal( 4, verts.Count );
			// Clicking near (100, 300) puts the removed corner back, snapped to the grid.
			d.Click( 101, 303 );
			d.Frame();
			// only the concave corner of the clockwise outline gets a marker
			Assert.True( MarkedNear( d.screen, 200, 200 ) );
			Assert.False( MarkedNear( d.screen, 100, 100 ) );
			Assert.False( MarkedNear( d.screen, 300, 300 ) );

			// With Z held, a click leaves the editor for appMode 1.
			d.ClickWith( Keys.Z, 0, 0 );
			Assert.Equal( 1, (int)d.Field( "appMode" ) );
		}

		[Fact]
		public void ProcessorTriangulatesHullsAndReturns(){
			FormDriver d = Draw();
			d.ClickWith( Keys.Z, 0, 0 );
			d.Press( Keys.D1 );
			// Five vertices give 5 - 2 = 3 triangles.
			Assert.Equal( 3, ((IList)d.Field( "triList" )).Count );
			d.Press( Keys.D2 );
			// The hull is A B C E; D is left out.
			Assert.Equal( 4, ((List<int>)d.Field( "hullList" )).Count );
			d.Press( Keys.Back );
			Assert.Equal( 0, (int)d.Field( "appMode" ) );
			// Back also empties the outline.
			Assert.Empty( (List<vec2>)d.Field( "vertList" ) );
		}

		[Fact]
		public void BorderViewFillsPocketsAroundTheCamera(){
			FormDriver d = Draw();
			d.ClickWith( Keys.Z, 0, 0 );
			d.Press( Keys.Enter );
			// Enter switches to appMode 2, and the pocket C D E becomes the one border polygon.
			Assert.Equal( 2, (int)d.Field( "appMode" ) );
			Assert.Single( (IList)d.Field( "borderPolygons" ) );

			d.Move( 400, 400 );
			d.Frame();
			// the camera box is white, centred on the mouse
			Assert.Equal( Color.White.ToArgb(), d.screen.GetPixel( 400, 325 ).ToArgb() );
			// the pocket C D E is drawn in red
			Assert.True( MarkedNear( d.screen, 200, 200 ) );
			d.Press( Keys.Back );
			Assert.Equal( 0, (int)d.Field( "appMode" ) );
		}

		[Fact]
		public void TriangulationCoversAConcavePolygonAndHullSkipsItsNotch(){
			FormDriver d = Draw();
			d.ClickWith( Keys.Z, 0, 0 );
			List<vec2> verts = (List<vec2>)d.Field( "vertList" );
			var app = typeof( App_GeomTest );
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// Calls the private methods directly, on the outline the editor has just accepted.
			IList tris = (IList)app.GetMethod( "Triangulate", flags ).Invoke( d.form, new object[]{ verts } );
			double area = 0;
			foreach( object t in tris ){
				int i0 = (int)t.GetType().GetField( "i0" ).GetValue( t );
				int i1 = (int)t.GetType().GetField( "i1" ).GetValue( t );
				int i2 = (int)t.GetType().GetField( "i2" ).GetValue( t );
				vec2 a = verts[i0], b = verts[i1], c = verts[i2];
				// Adds half the absolute cross product of two edges, which is each triangle's area
				// whatever its winding.
				area += Math.Abs( (b.x - a.x)*(c.y - a.y) - (c.x - a.x)*(b.y - a.y) ) / 2;
			}
			// 200x200 square less the notch triangle of 200x100 / 2
			Assert.Equal( 30000, area );

			List<int> hull = (List<int>)app.GetMethod( "GenerateConvexHull", flags ).Invoke( d.form, new object[]{ verts } );
			Assert.Equal( 4, hull.Count );
			// FindIndex gives 3, the index of D.
			Assert.DoesNotContain( verts.FindIndex( v => v.x == 200 && v.y == 200 ), hull );
		}

		[Fact]
		public void InputReportsPressHoldAndReleaseOnce(){
			FormDriver d = new FormDriver( new App_GeomTest() );
			var input = d.input;
			// SimpleInput stores raw events and only reports pressed or released states after
			// Tick: a press shows on the first Tick after the event and is gone by the second.
			d.input.HandleMouseDown( d.form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			d.KeyDown( Keys.Left );
			input.Tick();
			Assert.True( input.IsMousePressed() && input.IsMouseDown() && !input.IsMouseReleased() );
			// The Keys overload and the int 37 overload of IsKeyDown must agree, since 37 is the
			// value of Keys.Left.
			Assert.True( input.IsKeyPressed( (byte)Keys.Left ) && input.IsKeyDown( Keys.Left ) && input.IsKeyDown( 37 ) );
			input.Tick();
			Assert.True( !input.IsMousePressed() && input.IsMouseDown() );
			Assert.False( input.IsKeyPressed( (byte)Keys.Left ) );
			d.input.HandleMouseUp( d.form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			d.KeyUp( Keys.Left );
			input.Tick();
			Assert.True( input.IsMouseReleased() && !input.IsMouseDown() );
			// A release shows up once, on the first Tick after the key or button goes up.
			Assert.True( input.IsKeyReleased( (byte)Keys.Left ) && !input.IsKeyDown( 37 ) );
			input.Tick();
			Assert.False( input.IsMouseReleased() );
		}

		[Fact]
		public void FillDoubleSquareFillsOnlyTheBandBetweenItsSquares(){
			Bitmap b = new Bitmap( 800, 600 );
			SimpleRenderer r = new SimpleRenderer();
			r.Clear( Graphics.FromImage( b ) );
			r.SetStyle( 1, 255, 0, 0, 1 );
			// the view maps the unit to 10 pixels about (400, 300): the band lies between 380..420 and 390..410
			r.FillDoubleSquare( -2, -2, 2, 2, -1, -1, 1, 1 );
			// Samples the band 15 px from the centre on all four sides, between the inner edge at
			// 10 px and the outer edge at 20 px.
			Assert.True( b.GetPixel( 400, 285 ).A > 0 && b.GetPixel( 400, 315 ).A > 0 && b.GetPixel( 385, 300 ).A > 0 && b.GetPixel( 415, 300 ).A > 0 );
			for( int x=250; x<550; x++ ){
				for( int y=150; y<450; y++ ){
					// Everything outside the outer square, with a 1 px margin, must stay fully
					// transparent.
					if( x < 379 || x > 421 || y < 279 || y > 321 ){ Assert.Equal( 0, b.GetPixel( x, y ).A ); }
				}
			}
		}
	}
}
