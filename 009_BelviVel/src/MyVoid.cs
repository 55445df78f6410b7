/*
 * Holds one shared instance, reachable through Void; the private constructor stops any other being
 * made.
 */
using System;

namespace BelviVel
{
    public sealed class MyVoid
    {
        MyVoid()
        { }

        static readonly MyVoid s_Void = new MyVoid();

        public static MyVoid Void
        {
            get
            {
                return s_Void;
            }
        }
    }
}
