/*
 * Declares marker attributes for fields and methods, one keeping the strings passed to it, and an
 * interface whose members each take the next step as a delegate returning Task<T>, Task or T.
 */
using System;

namespace InterfaceFillerCodeGen
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class InterfaceFillerAttribute : Attribute
    {
        public InterfaceFillerAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class InterfaceFiller2Attribute : Attribute
    {
        public InterfaceFiller2Attribute(params string[] de)
        {
            De = de;
        }
        /// <summary>
        /// Typed object, so readers must cast De back to string[] to use the values.
        /// </summary>
        public object De { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class WrapperAttribute : Attribute
    {
        public WrapperAttribute()
        {
        }
    }
 public interface IWrapper
    {
        System.Threading.Tasks.Task<T> WrapperAsync<T>(Func<System.Threading.Tasks.Task<T>> next);

        System.Threading.Tasks.Task WrapperAsync(Func<System.Threading.Tasks.Task> next);

        T Wrapper<T>(Func<T> next);
    }

}
