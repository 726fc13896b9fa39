/*
 * Declares one three-member enum and nothing else.
 */
namespace Consumer.Logs.Text {
    /// <summary>
    /// Members have implicit values One = 0, Daily = 1 and Momentum = 2.
    /// </summary>
    public enum FileOccurences { One, Daily, Momentum }

}
