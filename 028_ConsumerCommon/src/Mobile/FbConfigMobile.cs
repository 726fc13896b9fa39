/*
 * Shape of the settings kept in the JSON file at Path: server, database, instance and connection
 * pooling, which defaults to true.
 */
namespace Consumer.Common.Mobile
{
    public class FbConfigMobile
    {
        public static readonly string Path = "C:\\Sites\\ComandaMobile\\fbconfig.json";

        public string server { get; set; }
        public string database { get; set; }
        public string instance { get; set; }
        public bool usepool { get; set; } = true;
    }
}
