namespace alviVia
{
    /// <summary>
    /// Design-time description of a public item type: the names of its descriptive properties and
    /// whether it should be serialised. The public item classes forward both to their inner object
    /// when that object carries them.
    /// </summary>
    internal interface edg
    {
        string[] GetDescriptiveProps();
        bool GetShouldSerialize();
    }
}
