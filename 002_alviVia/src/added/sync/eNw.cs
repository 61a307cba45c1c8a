namespace alviVia
{
    /// <summary>
    /// Marks the sync engine's event receivers (the component-side callback interfaces and the
    /// engines that relay them). Nothing is called through it; each derived interface carries its
    /// own callbacks.
    /// </summary>
    internal interface eNw
    {
    }
}
