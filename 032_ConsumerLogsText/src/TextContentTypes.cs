namespace Consumer.Logs.Text
{
    /// <summary>
    /// Selects the formatter; Json also writes an opening bracket to new files.
    /// </summary>
    public enum TextContentTypes
    {
        Plain = 0,
        Json
    }
}
