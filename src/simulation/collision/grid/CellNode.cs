namespace TestApp.simulation.collision.grid
{
    /**CellNode<T> is a node used in a linked list within each cell. It has a feature of type T and a pointer to the next CellNode in the cell. (Called "next.")*/
    public class CellNode<T> where T : class
    {
        public CellNode<T> next;
        public T feature;

        /**Default constructor for CellNode<T>. Initially, the next node is null and the feature is null.*/
        public CellNode()
        {
            this.next = null;
            this.feature = null;
        }
    }
}
