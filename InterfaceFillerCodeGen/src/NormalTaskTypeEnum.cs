namespace InterfaceFillerCodeGen
{
    /// <summary>
    /// How a method's return type is awaited: not at all, as a Task, or as a Task&lt;T&gt;.
    /// </summary>
    public enum NormalTaskTypeEnum
    {
        Other,
        Task,
        TaskGeneric,
    }
}
