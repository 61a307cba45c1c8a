namespace alviVia
{
    /// <summary>The owner of a sync Cargo-IMP engine: asked for the schema of a message it meets.</summary>
    internal interface BLf
    {
        void FireResolveSchema(string messageIdentifier, string version);
    }
}
