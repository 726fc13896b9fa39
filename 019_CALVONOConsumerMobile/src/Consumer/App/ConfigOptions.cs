/*
 * Plain holder for three string settings and one flag, without validation or defaults.
 */
namespace Consumer.App
{
    public class ConfigOptions
    {
        public string Server { get; set; }
        public string Database { get; set; }
        public string Instance { get; set; }
        public bool UsePool { get; set; }
    }
}
