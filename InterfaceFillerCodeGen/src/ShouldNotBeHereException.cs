/*
 * Exception type with an optional message that adds no state of its own.
 */
using System;

namespace InterfaceFillerCodeGen
{
    public class ShouldNotBeHereException : Exception
    {
        public ShouldNotBeHereException()
        { }

        public ShouldNotBeHereException(string message) : base(message)
        {
        }
    }
}
