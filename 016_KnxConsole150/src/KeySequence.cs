internal static partial class KeySequence
{
    internal sealed partial class Iterator : l<int>, i, w<int>, v, k
    {
        private int state;
        private int current;
        private int initialThreadId;
        private int seed;
        public int seedArgument;
        [System.Diagnostics.DebuggerHidden]
        public Iterator(int initialState)
        {
            // The state starts at the given value, and initialThreadId records the constructing
            // thread. Callers set seedArgument through an object initializer after construction.
            state = initialState;
            initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }
    }
}
