/*
 * Generic pair of Year and Month that share type T; the parameterless constructor leaves both at
 * default(T).
 */
namespace Consumer.Abstractions.Common
{
    public class YearMonth<T>
    {
        public YearMonth()
        {
        }

        public YearMonth(T year, T month)
        {
            Year = year;
            Month = month;
        }

        public T Year { get; set; }
        public T Month { get; set; }
    }
}
