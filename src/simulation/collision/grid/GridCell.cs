/*
 * Holds a grid cell's first list node and a timestamp, both starting cleared.
 */
namespace TestApp.simulation.collision.grid
{
    public class GridCell<T> where T : class 
    {
        public CellNode<T> next;
        public uint timestamp;

        public GridCell()
        {
            next = null;
            timestamp = 0;
        }
    }
}
