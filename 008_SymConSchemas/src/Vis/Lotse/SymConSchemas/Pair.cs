namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// Two values that belong together, e.g. a sym con string and its translated name.
    /// </summary>
    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
