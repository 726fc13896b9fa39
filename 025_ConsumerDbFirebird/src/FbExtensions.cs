/*
 * Turns FbSettings.UsePool into a connection-string fragment: "Pooling=false;" when pooling is
 * off, otherwise an empty string.
 */
namespace Consumer.Db.Firebird
{
    public static class FbExtensions
    {
        public static string GetFbPool(this FbSettings self)
        {
            var pool = "";
            if (!self.UsePool)
            {
                pool = "Pooling=false;";
            }

            return pool;
        }
    }
}
