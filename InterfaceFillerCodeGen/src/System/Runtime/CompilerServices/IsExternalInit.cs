#if NETSTANDARD2_0

namespace System.Runtime.CompilerServices
{
    // this class is just here so that we can access init in support to netstandard2.0

    public class IsExternalInit
    {

    }
}
#endif
