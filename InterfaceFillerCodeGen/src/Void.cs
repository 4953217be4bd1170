namespace InterfaceFillerShared
{
    /// <summary>
    /// The one value returned where a Fmap lambda needs a result but has none to give.
    /// </summary>
    public enum Void
    {
        Void,
    }
}
