// Stand-in for Unity's UnityEngine.MissingReferenceException (engine not available here): a destroyed object is read.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
