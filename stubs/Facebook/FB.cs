// Stand-in for the Facebook SDK for Unity (Facebook.Unity): prints each call.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init()
        {
            Console.WriteLine("[Facebook] Init");
        }
    }
}
