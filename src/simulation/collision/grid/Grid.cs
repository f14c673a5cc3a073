using System;
using System.Collections.Generic;
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.simulation.collision.grid
{
	/*
	* A 2D Spatial-Hashing Grid for broad-phase collision detection.
	* 
	* Uses a fixed toric array representation for O(1) construction & teardown (using timestamps).
	* Has a dynamically-sizing linked-list of internal lookup nodes to accomodate variable-size empty nodes and variable-size linked lists.
	*/
	public class Grid<T> where T : class
	{
		// Start with a bunch, just to save performance early. Will expand and shrink to a useful size really quickly anyway
		private const uint STARTING_NODE_LIST_LENGTH = 100;

		private GridCell<T>[,] grid;
		
		private List<CellNode<T>> nodeList;
		private uint current_timestamp;
		
		private int nextfreenodeindex;
		
		private vec2 gridsize;
		private vec2 cellsize;

		// num cols = number of subdivisions of the x axis
		// num rows = number of subdivisions of the y axis
		// cell width = width of each subdivision of the x axis
		// cell height = width of each subdivision of the y axis
		public Grid(uint numcols, uint numrows, double cellwidth, double cellheight)
		{
			// Invalid dimensions leave the grid fields null, so any later call would fail.
			if  (numcols == 0 || numrows == 0 || cellwidth == 0 || cellheight == 0)
			{
				Console.WriteLine("WARNING!! someone's trying to construct a grid with invalid dimensions! " + numcols + "," + numrows + "," + cellwidth + "," + cellheight);
			}
			else
			{
				this.gridsize = new vec2(numcols, numrows);
				this.cellsize = new vec2(cellwidth, cellheight);

				this.nodeList = new List<CellNode<T>>();
				this.nextfreenodeindex = 0;

				for (uint i = 0;  i < STARTING_NODE_LIST_LENGTH; ++i)
				{
					nodeList.Add(new CellNode<T>());
				}
				
				// Starts at 1 because new cells hold timestamp 0; that makes every cell start out
				// empty.
				this.current_timestamp = 1;
				
				this.grid = new GridCell<T>[(uint)gridsize.x,(uint)gridsize.y];
				for (uint i = 0; i < gridsize.x; ++i)
				{
					for (uint j = 0; j < gridsize.y; ++j)
					{
						this.grid[i,j] = new GridCell<T>();
					}
				}
			}
		}

		public void Clear()
		{
			// Clearing only bumps the timestamp and rewinds the node pool; cells with an old
			// timestamp count as empty, and the nodes get reused.
			current_timestamp += 1;
			// On wraparound to 0, reset to 1; cells still stamped 1 from long ago would then look
			// occupied.
			if (current_timestamp == 0)
			{
				Console.WriteLine("WOAH!! Grid.Clear() has a timestamp overflow!? " + current_timestamp);
				current_timestamp = 1;
			}
			
			nextfreenodeindex = 0;
		}
		
		
		public List<T> GetNearbyFeatures(double xmin, double ymin, double xmax, double ymax)
		{
			var feature_list = new List<T>();
			
			vec2 cel1 = Map_WorldToVirtual(xmin, ymin);
			vec2 cel2 = Map_WorldToVirtual(xmax, ymax);

			// A box wider than the grid wraps around and visits some cells twice, so a feature can
			// be returned more than once. Duplicates are normal anyway when a feature spans
			// several cells.
			for (int i = (int)cel1.x; i <= (int)cel2.x; ++i)
			{
				for (int j = (int)cel1.y; j <= (int)cel2.y; ++j)
				{
					vec2 n = Map_VirtualToPhysical(i,j);
					var nc = GetCell((uint)n.x, (uint)n.y);
					
					if (nc.timestamp == current_timestamp)
					{
						var cn = nc.next;
						while (cn != null)
						{
							feature_list.Add(cn.feature);
							cn = cn.next;
						}
					}
				}
			}
			return feature_list;
		}


		public void InsertFeature(double xmin, double ymin, double xmax, double ymax, T f)
		{
			vec2 cel1 = Map_WorldToVirtual(xmin, ymin);
			vec2 cel2 = Map_WorldToVirtual(xmax, ymax);

			for (int i = (int)cel1.x; i <= (int)cel2.x; ++i)
			{
				for (int j = (int)cel1.y; j <= (int)cel2.y; ++j)
				{
					vec2 n = Map_VirtualToPhysical(i,j);
					var nc = GetCell((uint)n.x, (uint)n.y);

					// The first insert into a cell this frame drops its stale list before adding
					// to the front.
					if (nc.timestamp != current_timestamp)
					{
						nc.timestamp = current_timestamp;
						nc.next = null;
					}

					CellNode<T> nn = GetNextFreeNode();
					nn.feature = f;
					nn.next = nc.next;
					nc.next = nn;
				}
			}
		}


		private CellNode<T> GetNextFreeNode()
		{
			// The pool grows by one node at a time and never shrinks.
			if (nextfreenodeindex == nodeList.Count)
			{
				// we're out of pre-allocated nodes. Allocate more.
				nodeList.Add(new CellNode<T>());
			}
			CellNode<T> ret = nodeList[nextfreenodeindex];
			nextfreenodeindex += 1;
			return ret;
		}


		private GridCell<T> GetCell(uint u, uint v)
		{
			// The u, v >= 0 checks are always true for uint; only the upper bounds matter here.
			if (!(u >= 0 && v >= 0 && u < gridsize.x && v < gridsize.y))
			{
				Console.WriteLine("WARNING! Grid.GetCell() was passed invalid physical coords: " + u + "," + v);
				return this.grid[0,0];
			}
			return this.grid[u,v];
		}


		/*
		 * Transforms a world (x,y) coordinate pair into a discretized virtual coordinate space, based on
		 * the grid's cell width and height. The resulting coordinate pair may not be - (discretized coordinates may exceed
		 * the dimensions of our physical coordinates).
		 */
		private vec2 Map_WorldToVirtual(double x, double y)
		{
			// Floor, not truncation, so -0.5 maps to cell -1 and not 0.
			int a = (int)Math.Floor(x / cellsize.x);
			int b = (int)Math.Floor(y / cellsize.y);
			return new vec2(a, b);
		}


		/*
		 * Transforms a virtual coordinate pair into a well-defined physical coordinate pair, based on
		 * the number of columns and rows in the grid's virtual array. This transformation is guaranteed
		 * to return physical coordinates that index correctly into our grid (i.e. they will be suitable for GetCell()).
		 */
		private vec2 Map_VirtualToPhysical(int virtualU, int virtualV)
		{
			//remove NEGATIVE INFINITE wraparound
			int checkU = virtualU;
			int checkV = virtualV;
			
			// Adds one grid width per loop, so far-negative coordinates take many iterations; e.g.
			// -25 with width 10 becomes 5.
			while (checkU < 0)
			{
				checkU += (int)gridsize.x;
			}
			while (checkV < 0)
			{
				checkV += (int)gridsize.y;
			}

			//remove POSITIVE INFINITE wraparound using mod operator
			uint u = (uint)(checkU % gridsize.x);
			uint v = (uint)(checkV % gridsize.y);

			return new vec2(u, v);
		}
		
		
		
		
		public void Draw(SimpleRenderer rend)
		{
			Console.WriteLine("grid state: ");
			
			for (uint j = 0; j < gridsize.y; ++j)
			{
				string ln = "";
				for (uint i = 0; i < gridsize.x; ++i)
				{
					var nc = GetCell(i,j);
					uint ct = 0;
					if (nc.timestamp == current_timestamp)
					{
						for (var g = nc.next; g != null; g = g.next)
						{
							ct += 1;
						}
					}
					ln += "[" + ct + "]";
				}
				Console.WriteLine(ln);
			}
		}
	}
}
