/*
 * Returns the Elastic endpoint and API key for the sandbox or the production environment, chosen
 * by the isSandbox flag; both values are fixed in code.
 */
namespace Consumer.Common.Logs {
    public static class ElasticSettings {
        public static string GetUrl(bool isSandbox) {
            if (isSandbox) {
                return "https://elastic-sandbox.logs.example:9200";
            } else {
                return "https://elastic.logs.example:9200";
            }
        }
        public static string GetApiKey(bool isSandbox) {
            if (isSandbox) {
                return "<ELASTIC_SANDBOX_API_KEY>";
            } else {
                return "<ELASTIC_API_KEY>";
            }
        }
    }
}
