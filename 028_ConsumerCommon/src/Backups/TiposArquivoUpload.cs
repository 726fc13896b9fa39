/*
 * Three fixed string keys that tag kinds of uploaded file; each read returns the same literal.
 */
namespace Consumer.Common.Backups
{
    public static class TiposArquivoUpload
    {
        public static string DbBackup => "DBBackup";
        public static string XmlNF => "XmlNF";
        public static string FotosProduto => "FotoProduto";
    }
}
