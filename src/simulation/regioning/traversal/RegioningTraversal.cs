using TestApp.simulation.regioning.regionstruct;

namespace TestApp.simulation.regioning.traversal
{
    /// <summary>
    /// A query that walks the marks of a registration record. RunCheckRoutine decides whether a
    /// mark is entered, ExpandContent pushes its content down to the child marks, and Terminate
    /// runs once when the walk is over.
    /// </summary>
    public abstract class RegioningTraversal
    {
        public abstract bool RunCheckRoutine(RegistrationRecord registry, RegistrationMark mark);
        public abstract void Terminate(RegistrationRecord registry);
        public abstract void ExpandContent(RegistrationRecord registry, RegistrationMark mark);
    }
}
