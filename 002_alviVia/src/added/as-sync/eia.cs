namespace alviVia
{
    /// <summary>The errors of the sync AS receiving engines (BwJ) as their owners take them.</summary>
    internal interface eia
    {
        void FireError(int code, string description);
    }
}
