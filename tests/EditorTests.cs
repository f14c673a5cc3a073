/*
 * Drives the editor app through a form driver: it feeds mouse moves, button presses and keys frame
 * by frame, then checks the model, the app's selection and mode fields, and the screen pixels it
 * leaves. The later groups of tests skip the window. They call the model, the contour CSG and the
 * secret bank directly, on small fixtures: a floor with a U above it, and a 100 px square. The
 * helpers find vertices by position within half a pixel and measure bitmaps by colour and ink
 * extent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.editor.DCEL;
using TestApp.editor.ExportedData;
using TestApp.editor.SecretComputation;
using Xunit;

namespace TestApp.Tests
{
	public class EditorTests
	{
		// The window starts with the segments (600,400)-(650,450) and (650,400)-(600,400).
		static FormDriver App(){
			FormDriver d = new FormDriver( new App_DCELTest() );
			d.Frame( 2 );
			return d;
		}

		static DCEL_Model Model( FormDriver d ){
			// Field reads the app's field by name. The model comes back as the live object, so
			// edits made through it show up on the next frame.
			return (DCEL_Model)d.Field( "model" );
		}

		static List<DCEL_Vertex> Verts( DCEL_Model m ){
			return m.TEMP_GetNearbyVerts( new vec2( 0, 0 ), 1e6 );
		}

		static int Segs( DCEL_Model m ){
			return m.TEMP_GetNearbySegs( new vec2( 0, 0 ), 1e6 ).Count;
		}

		// the TEMP_GetNearby queries return everything
		static DCEL_Vertex VertAt( DCEL_Model m, double x, double y ){
			foreach( DCEL_Vertex v in Verts( m ) ){
				// The first vertex within 0.5 px wins. Null means none is that close, which the
				// tests use to check that a vertex has moved away.
				if( m.GetVertexPosition_Public( v ).To( new vec2( x, y ) ).Len() < 0.5 ){ return v; }
			}
			return null;
		}

		static DCEL_Lineseg SegFrom( DCEL_Model m, double x0, double y0, double x1, double y1 ){
			// Looks among the segments at the first point's vertex for one whose other end is the
			// vertex at the second point, in either orientation. Find returns null when there is
			// none.
			return m.GetVertexLinesegs( VertAt( m, x0, y0 ) ).Find( s => m.GetLinesegStartVert( s ) == VertAt( m, x1, y1 ) || m.GetLinesegEndVert( s ) == VertAt( m, x1, y1 ) );
		}

		static void Hover( FormDriver d, double x, double y ){
			d.Move( x, y );
			// Each hover runs a frame, so the app updates its selection from the new mouse
			// position.
			d.Frame();
		}

		// hover, press, move in one frame, release
		static void Drag( FormDriver d, double x0, double y0, double x1, double y1 ){
			Hover( d, x0, y0 );
			// The press follows a hover at the same spot, so the item under the cursor is already
			// selected when the button goes down.
			d.Down( x0, y0 );
			Hover( d, x1, y1 );
			d.Up();
		}

		static void DragWith( FormDriver d, Keys k, double x0, double y0, double x1, double y1 ){
			// The key is held through the whole drag. After release, one more frame runs with the
			// key up.
			d.KeyDown( k );
			Drag( d, x0, y0, x1, y1 );
			d.KeyUp( k );
			d.Frame();
		}

		static int Count( Bitmap b, Color c ){
			int n = 0;
			for( int x=0; x<b.Width; x++ ){
				for( int y=0; y<b.Height; y++ ){
					// Colours are compared as ARGB integers, because Color equality also compares
					// whether a colour is named, and GetPixel never returns named colours.
					if( b.GetPixel( x, y ).ToArgb() == c.ToArgb() ){ n++; }
				}
			}
			return n;
		}

		// horizontal extent of the non-black pixels that differ from the baseline
		static int InkWidth( Bitmap b, Bitmap baseline, int y0, int y1 ){
			// If no pixel differs, minX stays at the width and maxX at 0, so the result is
			// negative.
			int minX = b.Width, maxX = 0;
			for( int y=y0; y<y1; y++ ){
				for( int x=0; x<b.Width; x++ ){
					Color c = b.GetPixel( x, y );
					if( c != baseline.GetPixel( x, y ) && c.R > 0 ){
						minX = Math.Min( minX, x );
						maxX = Math.Max( maxX, x );
					}
				}
			}
			// This is the distance between the outermost ink columns, one less than the number of
			// columns spanned.
			return maxX - minX;
		}

		static bool Tinted( Bitmap b, int x, int y ){
			Color c = b.GetPixel( x, y );
			// Red and blue must both exceed green by more than 10, so grey, black and green pixels
			// do not count as tinted.
			return c.R - c.G > 10 && c.B - c.G > 10;
		}

		// A floor (100,300)-(500,300) and, 5 px above it, a U from (200,295) over y 200 to (300,295).
		static void AddFloor( DCEL_Model m ){
			m.CreateLineseg_Loose( 100, 300, 500, 300 );
		}

		static void AddU( DCEL_Model m ){
			// As used here, an appended segment's new point becomes its start vertex. That is why
			// each next append attaches to GetLinesegStartVert.
			DCEL_Lineseg s1 = m.CreateLineseg_Loose( 200, 295, 200, 200 );
			DCEL_Lineseg s2 = m.CreateLineseg_Append( 300, 200, m.GetLinesegEndVert( s1 ) );
			m.CreateLineseg_Append( 300, 295, m.GetLinesegStartVert( s2 ) );
		}

		static void Bridge( DCEL_Model m ){
			// The two feet of the U, 5 px above the floor, become the bridges.
			m.SetVertexIsSecretBridge( VertAt( m, 200, 295 ), true );
			m.SetVertexIsSecretBridge( VertAt( m, 300, 295 ), true );
		}

		static DCEL_Model Square(){
			DCEL_Model m = new DCEL_Model();
			DCEL_Lineseg s = m.CreateLineseg_Loose( 100, 100, 200, 100 );
			DCEL_Lineseg a = m.CreateLineseg_Append( 200, 200, m.GetLinesegEndVert( s ) );
			DCEL_Lineseg b = m.CreateLineseg_Append( 100, 200, m.GetLinesegStartVert( a ) );
			// The join closes the loop from (100,200) back to (100,100), giving a square with
			// corners at 100 and 200.
			m.CreateLineseg_Join( m.GetLinesegStartVert( b ), m.GetLinesegStartVert( s ) );
			return m;
		}

		static SimpleRenderer Renderer( Bitmap b ){
			SimpleRenderer r = new SimpleRenderer();
			r.Clear( Graphics.FromImage( b ) );
			return r;
		}

		//---- mode 0 ----

		[Fact]
		public void HoverSelectsTheNearestVertexElseSegment(){
			FormDriver d = App();
			// (645,455) is about 7.1 px from the vertex (650,450), close enough for the vertex to
			// take the selection over its segment.
			Hover( d, 645, 455 );
			Assert.Same( VertAt( Model( d ), 650, 450 ), d.Field( "selectedVert" ) );
			Assert.Null( d.Field( "selectedSeg" ) );

			// (630,392) is 8 px above the segment on y 400 and over 21 px from both of its ends,
			// so only the segment is picked.
			Hover( d, 630, 392 );
			DCEL_Lineseg seg = (DCEL_Lineseg)d.Field( "selectedSeg" );
			Assert.Null( d.Field( "selectedVert" ) );
			Assert.Equal( 400, Model( d ).GetVertexPosition_Public( Model( d ).GetLinesegStartVert( seg ) ).y );
			Assert.Equal( 400, Model( d ).GetVertexPosition_Public( Model( d ).GetLinesegEndVert( seg ) ).y );

			// At 20 px above the segment, nothing is in reach.
			Hover( d, 630, 380 );
			Assert.Null( d.Field( "selectedVert" ) );
			Assert.Null( d.Field( "selectedSeg" ) );
		}

		[Fact]
		public void DragMovesAVertexToTheMouse(){
			FormDriver d = App();
			// The vertex lands exactly on the release point (700,480). It does not keep the 2 px
			// grab offset, which would put it at (702,478).
			Drag( d, 648, 452, 700, 480 );
			Assert.NotNull( VertAt( Model( d ), 700, 480 ) );
			Assert.Null( VertAt( Model( d ), 650, 450 ) );
		}

		[Fact]
		public void DragMovesASegmentByTheMouseMotion(){
			FormDriver d = App();
			// The segment moves by the mouse delta (10,-20): (600,400) to (610,380) and (650,400)
			// to (660,380). The vertex (650,450) is not on it and stays.
			Drag( d, 630, 392, 640, 372 );
			Assert.NotNull( VertAt( Model( d ), 610, 380 ) );
			Assert.NotNull( VertAt( Model( d ), 660, 380 ) );
			Assert.NotNull( VertAt( Model( d ), 650, 450 ) );
		}

		[Fact]
		public void ZClickAppendsSplitsOrStartsASegment(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// Pressing on an existing vertex appends a new segment from it.
			DragWith( d, Keys.Z, 650, 450, 700, 500 );
			Assert.Contains( VertAt( m, 650, 450 ), m.GetVertexAdjacentVerts( VertAt( m, 700, 500 ) ) );

			// (625,400) is the middle of the segment (600,400)-(650,400), so the click splits it,
			// and the new vertex joins the two halves.
			DragWith( d, Keys.Z, 625, 400, 625, 400 );
			Assert.Equal( 2, m.GetVertexDegree( VertAt( m, 625, 400 ) ) );

			DragWith( d, Keys.Z, 300, 100, 350, 100 );
			Assert.Contains( VertAt( m, 300, 100 ), m.GetVertexAdjacentVerts( VertAt( m, 350, 100 ) ) );
			Assert.Equal( 7, Verts( m ).Count );
			// Counts from the start of 3 vertices and 2 segments: the append gives 4 and 3, the
			// split 5 and 4, and the loose segment 7 and 5.
			Assert.Equal( 5, Segs( m ) );
		}

		[Fact]
		public void XClickDeletesAVertexSegmentsOrASegment(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// Deleting the lone-ended vertex also removes its one segment, leaving 1.
			DragWith( d, Keys.X, 650, 450, 650, 450 );
			Assert.Equal( 1, Segs( m ) );
			Assert.Null( VertAt( m, 650, 450 ) );

			DragWith( d, Keys.X, 625, 400, 625, 400 );
			Assert.Equal( 0, Segs( m ) );
			// One more frame runs the app with an empty model.
			d.Frame();
		}

		[Fact]
		public void QDragMovesAndWDragRotatesTheGroup(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// The whole group moves by (30,-30): (600,400) to (630,370), (650,400) to (680,370)
			// and (650,450) to (680,420).
			DragWith( d, Keys.Q, 630, 392, 660, 362 );
			Assert.NotNull( VertAt( m, 630, 370 ) );
			Assert.NotNull( VertAt( m, 680, 370 ) );
			Assert.NotNull( VertAt( m, 680, 420 ) );

			// a quarter turn about the press point
			DragWith( d, Keys.W, 680, 420, 680, 510 );
			// (680,370) is 50 px from the pivot (680,420); a quarter turn takes it to (630,420) or
			// (730,420), depending on direction, so either is accepted.
			Assert.True( VertAt( m, 630, 420 ) != null || VertAt( m, 730, 420 ) != null );
			Assert.Null( VertAt( m, 680, 370 ) );
		}

		[Fact]
		public void DTogglesTheGroupDynamicWithMassShownByKey3(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// The group is taken before the toggle, so both asserts look at the same group.
			DCEL_Group g = m.GetVertexGroup( VertAt( m, 650, 450 ) );
			Hover( d, 630, 392 );
			d.Press( Keys.D );
			Assert.False( m.GetGroupIsStatic( g ) );
			// D3 turns group drawing on; without it, neither colour would be drawn.
			d.Press( Keys.D3 );
			// a dynamic group is drawn purple with its centre of mass and labels, a static one green
			Color purple = Color.FromArgb( 136, 34, 136 );
			Assert.NotEqual( 0, Count( d.screen, purple ) );

			d.Press( Keys.D );
			Assert.True( m.GetGroupIsStatic( g ) );
			// With groups still drawn, a static group leaves no purple pixel.
			Assert.Equal( 0, Count( d.screen, purple ) );
		}

		[Fact]
		public void EMakesBridgesAndASecretAreaAppears(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			AddFloor( m );
			AddU( m );
			// D5 turns secret drawing on before any bridge exists.
			d.Press( Keys.D5 );
			// (250,250) lies inside the U and above the floor.
			Assert.False( Tinted( d.screen, 250, 250 ) );

			Hover( d, 200, 295 );
			d.Press( Keys.E );
			Assert.True( m.GetVertexIsSecretBridge( VertAt( m, 200, 295 ) ) );
			Hover( d, 300, 295 );
			d.Press( Keys.E );
			// Only once both feet are bridges does the area inside the U get tinted.
			Assert.True( Tinted( d.screen, 250, 250 ) );
		}

		[Fact]
		public void EnterSanitizesTheModel(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// crosses (600,400)-(650,450) at (635,435)
			m.CreateLineseg_Append( 620, 470, VertAt( m, 650, 400 ) );
			d.Press( Keys.Enter );
			Assert.NotNull( VertAt( m, 635, 435 ) );
			// The new segment crosses one of the 3 existing ones; splitting both at (635,435)
			// gives 5.
			Assert.Equal( 5, Segs( m ) );
		}

		[Fact]
		public void ZAndXShowTheirCursors(){
			FormDriver d = App();
			Hover( d, 300, 300 );
			d.KeyDown( Keys.Z );
			d.Frame();
			// Each cursor is drawn a few pixels off the mouse, in its own colour: blue for Z, dark
			// red for X.
			Assert.Equal( Color.FromArgb( 34, 34, 255 ).ToArgb(), d.screen.GetPixel( 300, 304 ).ToArgb() );
			d.KeyUp( Keys.Z );
			d.KeyDown( Keys.X );
			d.Frame();
			Assert.Equal( Color.FromArgb( 136, 34, 34 ).ToArgb(), d.screen.GetPixel( 304, 304 ).ToArgb() );
		}

		//---- mode 1 ----

		[Fact]
		public void TabThenEdgeHandleDragSetsThicknessAndTheTwins(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			d.Press( Keys.Tab );
			// Tab switches editMode from 0 to 1, the edge mode.
			Assert.Equal( 1, (int)d.Field( "editMode" ) );
			Hover( d, 625, 392 );
			DCEL_Halfedge h = (DCEL_Halfedge)d.Field( "selectedEdge" );
			Assert.NotNull( h );
			// The twin is the halfedge on the other side of the same segment.
			DCEL_Halfedge t = m.GetHalfedgeTwin( h );

			// the handle sits 8 px out along the edge's normal; motion along it adds thickness
			Drag( d, 625, 392, 625, 382 );
			// Starting from the default 8, a 10 px pull outward gives h 18, while the twin stays
			// at 8.
			Assert.Equal( new double[]{ 18, 8 }, new double[]{ h.thickness, t.thickness } );
			DragWith( d, Keys.E, 625, 392, 625, 382 );
			// With E, the twin is set equal to h: 18 + 10 gives 28 on both.
			Assert.Equal( new double[]{ 28, 28 }, new double[]{ h.thickness, t.thickness } );
			DragWith( d, Keys.Q, 625, 392, 625, 382 );
			// With Q, both sides grow by 10: 38 and 38.
			Assert.Equal( new double[]{ 38, 38 }, new double[]{ h.thickness, t.thickness } );
			DragWith( d, Keys.W, 625, 392, 625, 382 );
			// With W, h grows by 10 and the twin shrinks by 10: 48 and 28.
			Assert.Equal( new double[]{ 48, 28 }, new double[]{ h.thickness, t.thickness } );
			Drag( d, 625, 392, 625, 592 );
			// A pull 200 px inward would go below zero, so the thickness stops at its least value
			// of 4.
			Assert.Equal( 4, h.thickness );
			Drag( d, 625, 392, 625, 192 );
			// From 4, a 200 px pull outward stops at the greatest value of 96. The handle stays at
			// (625,392) whatever the thickness.
			Assert.Equal( 96, h.thickness );
		}

		[Fact]
		public void DTogglesAClosedContourFilled(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			// The join closes the two segments into a triangle, so it has an inside contour.
			m.CreateLineseg_Join( VertAt( m, 650, 450 ), VertAt( m, 650, 400 ) );
			d.Press( Keys.Tab );
			// inside the triangle, by the edge x = 650
			Hover( d, 642, 425 );
			DCEL_Contour c = m.GetHalfedgeContour( (DCEL_Halfedge)d.Field( "selectedEdge" ) );
			Assert.Equal( ContourType.regular, m.GetContourType( c ) );
			d.Press( Keys.D );
			Assert.Equal( ContourType.filled, m.GetContourType( c ) );
			d.Press( Keys.D );
			Assert.Equal( ContourType.regular, m.GetContourType( c ) );
		}

		[Fact]
		public void ASStepThroughTheSeventeenEndcaps(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			DCEL_Vertex v = VertAt( m, 650, 450 );
			d.Press( Keys.Tab );
			// the endcap handle lies 10 px behind the lone vertex
			Hover( d, 657, 457 );
			Assert.NotNull( d.Field( "selectedEndcap" ) );
			d.Press( Keys.S );
			// S steps the endcap ID from 0 to 1.
			Assert.Equal( 1, m.GetVertexEndcapID( v ) );
			d.Press( Keys.A );
			d.Press( Keys.A );
			// A steps back: 1 to 0, then wraps to 16, so the IDs run from 0 to 16.
			Assert.Equal( 16, m.GetVertexEndcapID( v ) );
		}

		//---- both modes ----

		[Fact]
		public void SpaceUndoesAndShiftSpaceResetsDroppingTheSelection(){
			FormDriver d = App();
			DCEL_Model m = Model( d );
			Drag( d, 650, 450, 700, 480 );
			d.Press( Keys.Space );
			// Space undoes the drag, and the vertex is back at (650,450).
			Assert.NotNull( VertAt( m, 650, 450 ) );

			// undo in the middle of a drag, then Q and W with the mouse still down
			Hover( d, 650, 450 );
			d.Down( 650, 450 );
			Hover( d, 660, 460 );
			d.Press( Keys.Space );
			// The undo drops the selected vertex while the button is still down.
			Assert.Null( d.Field( "selectedVert" ) );
			d.KeyDown( Keys.Q );
			// The Q and W moves that follow run with the button down and nothing selected.
			Hover( d, 670, 470 );
			d.KeyUp( Keys.Q );
			d.KeyDown( Keys.W );
			Hover( d, 680, 480 );
			d.KeyUp( Keys.W );
			d.Up();

			Drag( d, 650, 450, 700, 480 );
			DragWith( d, Keys.Z, 300, 100, 350, 100 );
			d.KeyDown( Keys.ShiftKey );
			d.Press( Keys.Space );
			d.KeyUp( Keys.ShiftKey );
			Assert.NotNull( VertAt( m, 650, 450 ) );
			// Shift+Space returns to the starting model: the dragged vertex is back, and the two
			// vertices made by Z are gone, leaving the original 3.
			Assert.Equal( 3, Verts( m ).Count );
		}

		[Fact]
		public void NumberKeysSwitchStylesAndJointLabelsShowSolvedTypes(){
			FormDriver d = App();
			Hover( d, 100, 100 );
			d.Press( Keys.D4 );
			Bitmap arrows = (Bitmap)d.screen.Clone();
			d.Press( Keys.D4 );
			// the label of the lone vertex's endcap is the only change in these rows
			int labelWidth = InkWidth( d.screen, arrows, 440, 475 );
			Bitmap blank = new Bitmap( 100, 30 );
			Graphics.FromImage( blank ).Clear( d.form.BackColor );
			Bitmap error = (Bitmap)blank.Clone();
			SimpleRenderer r = Renderer( error );
			r.SetStyle( 1, 0, 0, 0, 0.5 );
			r.DrawString( 0, 0, "error" );
			// "endcap" is one letter longer than "error"
			Assert.True( labelWidth > InkWidth( error, blank, 0, 30 ) + 3 );

			Keys[] keys = { Keys.D1, Keys.D2, Keys.D3, Keys.D5, Keys.D6 };
			foreach( Keys k in keys ){
				// Each key is pressed once from its default.
				d.Press( k );
			}
			Assert.Equal( 1, (int)d.Field( "drawFillStyle" ) );
			Assert.True( Model( d ).DEBUG_DrawJointPointLines );
			Assert.True( (bool)d.Field( "drawGroups" ) );
			Assert.Equal( 1, (int)d.Field( "drawSecretsStyle" ) );
			Assert.Equal( 1, (int)d.Field( "drawModelStyle" ) );
		}

		//---- jobs for a caller ----

		[Fact]
		public void ContourGenerationTestCSGTracesTheThickenedLoop(){
			DCEL_Model m = Square();
			// The traced edge is the right side of the square's bottom segment.
			ContourGenerationTestCSG csg = new ContourGenerationTestCSG( m.GetLinesegRightEdge( SegFrom( m, 100, 100, 200, 100 ) ) );
			Assert.Equal( 1, csg.BatchProcess() );
			Bitmap b = new Bitmap( 300, 300 );
			csg.Draw( Renderer( b ) );
			// offset by the default thickness 8 inside every side
			int grey = Color.FromArgb( 136, 136, 136 ).ToArgb();
			// Each probe sits 8 px in from a side: y 108 under the side at 100, x 192 inside the
			// side at 200.
			Assert.Equal( grey, b.GetPixel( 150, 108 ).ToArgb() );
			Assert.Equal( grey, b.GetPixel( 192, 150 ).ToArgb() );
			Assert.Equal( grey, b.GetPixel( 150, 192 ).ToArgb() );
			Assert.Equal( grey, b.GetPixel( 108, 150 ).ToArgb() );

			// a hexagon of radius 50: its 120 degree corners stay 8 inside, at radius 50 - 8 / cos 30 (about 40.8)
			m = new DCEL_Model();
			// The hexagon's corners lie at radius 50 around (150,150), starting at angle 0
			// (200,150), then 60 degrees and 120 degrees.
			DCEL_Lineseg first = m.CreateLineseg_Loose( 200, 150, 175, 150 + 25 * Math.Sqrt( 3 ) );
			DCEL_Lineseg s = m.CreateLineseg_Append( 125, 150 + 25 * Math.Sqrt( 3 ), m.GetLinesegEndVert( first ) );
			for( int i=3; i<6; i++ ){
				// i from 3 to 5 adds the corners at 180, 240 and 300 degrees.
				s = m.CreateLineseg_Append( 150 + 50 * Math.Cos( i * Math.PI / 3 ), 150 + 50 * Math.Sin( i * Math.PI / 3 ), m.GetLinesegStartVert( s ) );
			}
			m.CreateLineseg_Join( m.GetLinesegStartVert( s ), m.GetLinesegStartVert( first ) );
			csg = new ContourGenerationTestCSG( m.GetLinesegRightEdge( first ) );
			Assert.Equal( 1, csg.BatchProcess() );
			b = new Bitmap( 300, 300 );
			csg.Draw( Renderer( b ) );
			// A flat side of the hexagon lies 43.3 px from the centre, so the inner contour runs
			// at 35.3 px, in pixel row 185.
			Assert.Equal( grey, b.GetPixel( 150, 150 + 35 ).ToArgb() );
			for( int x=0; x<300; x++ ){
				for( int y=0; y<300; y++ ){
					// The bound of 42 is just above the inner corner radius of about 40.8.
					if( b.GetPixel( x, y ).ToArgb() == grey ){ Assert.True( Math.Sqrt( ( x - 150 ) * ( x - 150 ) + ( y - 150 ) * ( y - 150 ) ) < 42 ); }
				}
			}
		}

		[Fact]
		public void SecretBankFindsSecretsInOneModelAndAcrossModels(){
			DCEL_Model one = new DCEL_Model();
			AddFloor( one );
			AddU( one );
			Bridge( one );
			DCEL_Model floor = new DCEL_Model();
			AddFloor( floor );
			DCEL_Model u = new DCEL_Model();
			AddU( u );
			Bridge( u );

			// The same scene is run once as one model and once split into a floor model and a U
			// model.
			foreach( DCEL_Model[] models in new DCEL_Model[][]{ new DCEL_Model[]{ one }, new DCEL_Model[]{ floor, u } } ){
				SecretBank bank = new SecretBank();
				bank.CreateSecrets( models );
				Secret s = Assert.Single( bank.GetSecretList() );
				// The rectangle inside the U is made of two triangles.
				Assert.Equal( 2, s.area.numTris );
				// two bridges, each also reversed
				Assert.Equal( 4, s.bridgeList.Count );
				// AddBridgesMutual appends the reverses after the originals, so bridge 2 is bridge
				// 0 reversed, and its groupB is bridge 0's groupA.
				Assert.Equal( s.bridgeList[0].groupA, s.bridgeList[2].groupB );
				// There are only 2 paths, for the 2 original bridges, so the paths were made
				// before the reverses were added.
				Assert.Equal( 2, s.pathList.Count );
				foreach( List<vec2> path in s.pathList ){
					// The third point is the centre of the area's triangle closest to the landing,
					// so it lies inside the U.
					vec2 end = path[2];
					Assert.True( end.x > 200 && end.x < 300 && end.y > 200 && end.y < 295 );
				}
			}
		}

		//---- rules ----

		[Fact]
		public void RecordsRoundTripEveryVertexField(){
			DCEL_Model m = Square();
			DCEL_Vertex v = VertAt( m, 100, 100 );
			m.SetVertexIsSecretBridge( v, true );
			m.SetVertexEndcapID( v, 5 );
			v.endcapOrn = 0.25;
			m.SetHalfedgeThickness( v.halfedge, 20 );
			// undo and reset go through the same records
			m.ResetModelFromRecord( m.RecordFullModel() );
			DCEL_Vertex w = VertAt( m, 100, 100 );
			Assert.True( w.isSecretBridge );
			Assert.Equal( 5, w.endcapID );
			Assert.Equal( 0.25, w.endcapOrn );
			// The halfedge link is rebuilt from its serialID, so the vertex's halfedge still
			// starts at it.
			Assert.Same( w, w.halfedge.startvert );
			Assert.Equal( 20, w.halfedge.thickness );
			// The bridge flag stays on the vertex it was set on.
			Assert.False( VertAt( m, 200, 100 ).isSecretBridge );
		}

		[Fact]
		public void PartialRecordKeepsTheGroupsAndContoursOfItsSegments(){
			DCEL_Model m = Square();
			m.CreateLineseg_Loose( 300, 100, 400, 100 );
			// Only the loose segment is recorded, so the square's group and contours are left out.
			DCEL_ModelRecord rec = m.RecordPartialModel( new List<DCEL_Lineseg>{ SegFrom( m, 300, 100, 400, 100 ) } );
			Assert.Single( rec.groupRecords );
			Assert.Single( rec.contourRecords );
			DCEL_Model copy = new DCEL_Model();
			copy.AddModelFromRecord( rec );
			// The copy holds just the segment's two vertices.
			Assert.Equal( 2, Verts( copy ).Count );
			Assert.Equal( ContourType.regular, copy.GetContourType( copy.GetHalfedgeContour( VertAt( copy, 300, 100 ).halfedge ) ) );
		}

		[Fact]
		public void SanitizeSplitsCrossingsAndMergesNearVertices(){
			Bitmap b = new Bitmap( 10, 10 );
			DCEL_Model m = new DCEL_Model();
			DCEL_Lineseg s1 = m.CreateLineseg_Loose( 100, 100, 200, 200 );
			DCEL_Lineseg s2 = m.CreateLineseg_Append( 200, 100, m.GetLinesegStartVert( s1 ) );
			// The diagonal (100,100)-(200,200) and the segment (100,200)-(200,100) cross at
			// (150,150).
			m.CreateLineseg_Append( 100, 200, m.GetLinesegStartVert( s2 ) );
			// as the editor does, the model is recorded (and its groups built) first
			m.RecordFullModel();
			m.SanitizeModel( Renderer( b ), false );
			Assert.Equal( 4, m.GetVertexDegree( VertAt( m, 150, 150 ) ) );
			// Splitting both at the crossing turns 3 segments into 5, with 4 of them meeting at
			// the centre.
			Assert.Equal( 5, Segs( m ) );

			m = new DCEL_Model();
			s1 = m.CreateLineseg_Loose( 100, 100, 200, 100 );
			s2 = m.CreateLineseg_Append( 150, 150, m.GetLinesegEndVert( s1 ) );
			// (103,103) lies about 4.24 px from (100,100), near enough to merge.
			m.CreateLineseg_Append( 103, 103, m.GetLinesegStartVert( s2 ) );
			m.RecordFullModel();
			m.SanitizeModel( Renderer( b ), false );
			// (100,100) and (103,103) are one vertex now, closing a triangle
			Assert.Equal( 3, Verts( m ).Count );
			Assert.All( Verts( m ), v => Assert.Equal( 2, m.GetVertexDegree( v ) ) );
		}

		[Fact]
		public void ClosedLoopGivesTwoContoursAndFillsItsInside(){
			Bitmap b = new Bitmap( 10, 10 );
			DCEL_Model m = Square();
			// the loop's outer side, thickened by 8
			m.SetContourType( m.GetHalfedgeContour( SegFrom( m, 100, 100, 200, 100 ).halfedge ), ContourType.filled );
			ExportedGeometry g = m.GenerateExportedGeometry( Renderer( b ) );
			Assert.Equal( 2, g.contourList.Count );
			List<vec2> pl = g.groupList[0].pointList;
			double filledArea = 0;
			foreach( ExportedGeometryFill f in g.fillList ){
				for( int i=0; i<f.numTris; i++ ){
					IndexedTriangle t = g.triList[f.startingIndex + i];
					filledArea += Math.Abs( pl[t.i0].To( pl[t.i1] ).PerpDot( pl[t.i0].To( pl[t.i2] ) ) ) / 2;
				}
			}
			// 116 is 100 plus 8 on each side, so the filled outer side spans 92 to 208.
			Assert.Equal( 116 * 116, filledArea, 6 );
		}

		[Fact]
		public void DynamicGroupMassCentreAndMomentOfTheRing(){
			Bitmap b = new Bitmap( 10, 10 );
			DCEL_Model m = Square();
			m.SetGroupIsStatic( m.GetVertexGroup( VertAt( m, 100, 100 ) ), false );
			ExportedGeometryGroup_Dynamic g = Assert.Single( m.GenerateExportedGeometry( Renderer( b ) ).dynamicGroupList );
			// a 116 square less an 84 square, both centred on (150,150)
			Assert.Equal( 116 * 116 - 84 * 84, g.mass, 6 );
			// 84 is 100 less 8 on each side.
			Assert.Equal( 150, g.centerOfMass.x, 6 );
			Assert.Equal( 150, g.centerOfMass.y, 6 );
			// A square of side a has a polar moment of a^4/6 about its centre, so the ring's
			// moment is the difference of the two squares' moments.
			Assert.Equal( ( Math.Pow( 116, 4 ) - Math.Pow( 84, 4 ) ) / 6, g.momentOfInertia, 3 );
		}

		[Fact]
		public void BridgesMakeASecretAreaBetweenTwoGroups(){
			// the bridges land on the floor segment, then on floor vertices under them
			foreach( bool onVerts in new[]{ false, true } ){
				Bitmap b = new Bitmap( 10, 10 );
				DCEL_Model m = new DCEL_Model();
				if( onVerts ){
					DCEL_Lineseg f = m.CreateLineseg_Loose( 100, 300, 200, 300 );
					f = m.CreateLineseg_Append( 300, 300, m.GetLinesegEndVert( f ) );
					// The floor is split at x 200 and 300, so each foot of the U sits over a floor
					// vertex.
					m.CreateLineseg_Append( 500, 300, m.GetLinesegStartVert( f ) );
				}else{
					AddFloor( m );
				}
				AddU( m );
				Bridge( m );
				ExportedGeometry g = m.GenerateExportedGeometry( Renderer( b ) );
				ExportedGeometrySecretArea a = Assert.Single( g.secretAreaList );
				Assert.Equal( 2, a.numBridges );
				double area = 0;
				for( int i=0; i<a.numTris; i++ ){
					HeteroIndexedTriangle t = g.secretTriList[a.startingTriIndex + i];
					vec2 p0 = g.groupList[t.g0].pointList[t.i0];
					area += Math.Abs( p0.To( g.groupList[t.g1].pointList[t.i1] ).PerpDot( p0.To( g.groupList[t.g2].pointList[t.i2] ) ) ) / 2;
				}
				// inside the U, down to the floor: 96 wide, 93.5 high
				Assert.Equal( 96 * 93.5, area, 6 );
				ExportedGeometrySecretBridge br = g.secretBridgeList[a.startingBridgeIndex];
				// Each bridge joins the U's group to the floor's group, so its two ends lie in
				// different groups.
				Assert.NotEqual( br.groupA, br.groupB );
			}
		}
	}
}
