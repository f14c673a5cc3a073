/*
 * Treats a chain of DOFs as one rope whose scalar state is the total length of the polyline
 * through the world points pList. dofList, rList (local attach points) and pList are parallel
 * lists with one entry per node, and the constructor makes one solver proxy per DOF.
 * CalcCurrentStateAndBuildGradients sums the segment lengths and gives each proxy the unit
 * directions of its adjacent segments. CalcSumOfScaledSquaredGradientLengths and Project then run
 * over all proxies, in that order, within a solver step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.dynrope
{
	public class DynRopeConfigurationOfDOF : ConfigurationOfDOF
	{
		List<DOF> dofList;
		List<vec2> rList;
		List<vec2> pList;
		
		List<DOFSolverProxy> proxyList;
		
		public DynRopeConfigurationOfDOF( List<DOF> dList, List<vec2> localList, List<vec2> worldList )
		{
			//check consistant state
			if( dList.Count != localList.Count || dList.Count != worldList.Count )
			{
				// Mismatched counts only log a warning, and construction continues.
				Console.WriteLine( "WARNING! ConfigurationOfDOF_Rope() was pased inconsistant lists!!: " + dList.Count + "," + localList.Count + "," + worldList.Count );
			}
			
			dofList =dList;
			rList = localList;
			pList = worldList;
			
			proxyList = new List<DOFSolverProxy>();
			for( int i = 0; i < dofList.Count; ++i )
			{
				DOF dof = dofList[i];
				proxyList.Add( dof.GenerateSolverProxy() );
			}
		}
		
		public void SetUID( int n )
		{}
		
		//builds all gradients, returns state
		//---------------------------------------------
		public double CalcCurrentStateAndBuildGradients()
		{
			double d_total = 0;
			List<vec2> dList = new List<vec2>();

			// N points give N-1 segments; each direction is normalised and kept in dList for the
			// gradient pass.
			for( int i = 0; i < pList.Count-1; ++i)
			{
				vec2 a = pList[i];
				vec2 b = pList[i+1];
				vec2 d = a.To( b );
				double len = d.Len();
				d_total += len;
				
				// A zero-length segment has no direction, so every proxy's gradients are cleared
				// and 0 is returned before any gradient is built.
				if( len == 0 )
				{
					Console.WriteLine("ConfigurationOfDOF_Rope.CalcStateAndGradients() found a ropeseg with 0-length: " + len );
					for( int j = 0; j < proxyList.Count; ++j )
					{
						DOFSolverProxy proxy = proxyList[j];
						proxy.ClearGradients();
					}
					return 0;
				}
				d.Scale( 1.0 / len );
				dList.Add( d );
			}

			// Reached with a zero total only when there are fewer than two points, because a zero
			// segment has already returned above.
			if( d_total == 0 )
			{
				Console.WriteLine("ConfigurationOfDOF_Rope.CalcStateAndGradients() found a current 0-distance: " + d_total );
				for( int i = 0; i < proxyList.Count; ++i )
				{
					DOFSolverProxy proxy = proxyList[i];
					proxy.ClearGradients();
				}
				return 0;
			}
			else
			{
				//build first grad
				{
					DOFSolverProxy proxy0 = proxyList[0];
					vec2 d0 = dList[0];
					vec2 r0 = rList[0];
					// The first node has only an outgoing segment, so its incoming direction is
					// passed as (0,0).
					proxy0.BuildGradients_Rope( 0, 0, d0.x, d0.y, r0.x, r0.y );
				}
				//build last grad
				{
					DOFSolverProxy proxySZ = proxyList[proxyList.Count-1];
					vec2 dSZ = dList[dList.Count-1];
					vec2 rSZ = rList[rList.Count-1];
					// The last node gets the final segment as incoming and (0,0) as outgoing.
					proxySZ.BuildGradients_Rope( dSZ.x, dSZ.y, 0, 0, rSZ.x, rSZ.y );
				}
				
				//build middle grads
				for( int i = 1; i < proxyList.Count-1; ++i )
				{
					DOFSolverProxy proxy = proxyList[i];
					vec2 r = rList[i];
					// Interior node i lies between segment i-1 (into it) and segment i (out of
					// it); for example, node 1 gets dList[0] and dList[1].
					vec2 dN = dList[i-1];
					vec2 dP = dList[i];
					
					proxy.BuildGradients_Rope( dN.x, dN.y, dP.x, dP.y, r.x, r.y );
				}
			
				return d_total;
			}
		}
		
		//tool to get state for convergence test
		//------------------------
		public double CalcCurrentState()
		{
			// Same length sum as the gradient pass, used for convergence checks; a zero-length
			// segment also clears gradients here and returns 0.
			double d_total = 0;
			List<vec2> dList = new List<vec2>();

			for( int i = 0; i < pList.Count-1; ++i)
			{
				vec2 a = pList[i];
				vec2 b = pList[i+1];
				vec2 d = a.To( b );
				double len = d.Len();
				d_total += len;
				
				if( len == 0 )
				{
					Console.WriteLine("ConfigurationOfDOF_Rope.CalcStateAndGradients() found a ropeseg with 0-length: " + len );
					for( int j = 0; j < proxyList.Count; ++j )
					{
						DOFSolverProxy proxy = proxyList[j];
						proxy.ClearGradients();
					}
					return 0;
				}
				d.Scale( 1.0 / len );
				
				dList.Add( d );
			}
			
			return d_total;
		}
		
		//projection
		//-------------------------
		public double CalcSumOfScaledSquaredGradientLengths()
		{
			double e = 0;
			for( int i = 0; i < proxyList.Count; ++i )
			{
				DOFSolverProxy proxy = proxyList[i];
				e+= proxy.GetScaledSquaredGradientLength();
			}
			return e;
		}
		
		/// <summary>
		/// Every proxy receives the same scalar q.
		/// </summary>
		public void Project( double q )
		{
			for( int i = 0; i < proxyList.Count; ++i )
			{
				DOFSolverProxy proxy = proxyList[i];
				proxy.Project( q );
			}
		}
		
		//rendering
		//------------------------------
		public void Draw( SimpleRenderer rend )
		{
			for( int i = 0; i < dofList.Count-1; ++i )
			{
				vec2 a = dofList[i].GetPos();
				vec2 b = dofList[i+1].GetPos();
				
				vec2 aR = rList[i];
				vec2 bR = rList[i+1];
				
				// Drawing uses each DOF's current LocalToGlobal of its attach offset, not the
				// stored pList points.
				vec2 aG = dofList[i].LocalToGlobal( aR.x, aR.y );
				vec2 bG = dofList[i+1].LocalToGlobal( bR.x, bR.y );
				
				rend.SetStyle( 0.0, 136, 34, 34, 1.0 );
				rend.DrawLine( aG.x, aG.y, bG.x, bG.y );
			}
		}
		
		public void DrawLimit( SimpleRenderer rend, double limit, double dir )
		{
			
		}
	}
}
