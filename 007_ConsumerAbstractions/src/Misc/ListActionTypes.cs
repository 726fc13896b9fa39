namespace Consumer.Abstractions.Misc
{
    /// <summary>
    /// Numbers are explicit so stored values keep their meaning if reordered.
    /// </summary>
    public enum ListActionTypes
    {
        None = 0,
        Increase = 1,
        Decrease = 2,
        CreateNew = 3,
        CreateNewRemovePrevious = 4,
        Remove = 5,
        Clear = 6,

        // Other names the callers use for the same stored values.
        Clone = Increase,
        Subtract = Decrease,
        Add = CreateNew,
    }
}
