// Stands in for the IspdNFCeX COM interface of the vendor's NFC-e component; the project calls
// these two methods through it.
namespace NFCeX
{
    public interface IspdNFCeX
    {
        string EnviarNFSincrono(string numeroLote, string xmlNota, bool compactar);

        string GerarXMLEnvioDestinatario(string chave, string envio, string consulta, string arquivoDestino);
    }
}
