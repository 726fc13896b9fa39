/*
 * Returns fixed Windows folder paths for a bundled Firebird install and for a default Firebird 2.5
 * install in both Program Files folders.
 */
namespace Consumer.Db.Firebird
{
    public static class FbCaminhos
    {
        public static string PastaFirebirdConsumer
        {
            get { return @"C:\Program Files\FirebirdConsumer\"; }
        }

        public static string PastaBinFirebirdConsumer
        {
            get { return @"C:\Program Files\FirebirdConsumer\bin\"; }
        }

        /// <summary>
        /// Unlike the two paths above, this one and the x86 path have no trailing backslash, so
        /// appending a file name by plain concatenation needs a separator.
        /// </summary>
        public static string PastaFirebirdDefault
        {
            get { return @"C:\Program Files\Firebird\Firebird_2_5"; }
        }

        public static string PastaFirebirdDefaultx86
        {
            get { return @"C:\Program Files (x86)\Firebird\Firebird_2_5"; }
        }
    }
}
