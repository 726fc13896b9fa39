using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace Consumer.Services.V20.Fiscal;

/// <summary>
/// Índice leve dos arquivos XML gerados na máquina.
/// <para>
/// Indexa apenas o nome dos arquivos (chave de acesso e tipo de documento),
/// sem abrir os documentos, o que mantém o uso de memória baixo independente
/// da quantidade de arquivos da pasta.
/// </para>
/// <para>
/// O nome dos arquivos segue o padrão definido por TS.Componente.Fiscal:
/// <i>{chave de acesso}-{extensão}.xml</i>.
/// </para>
/// </summary>
public class IndiceArquivoXml
{
    private const string FILTRO_XML = "*.xml";

    /// <summary>
    /// Separador entre a chave de acesso e o tipo no nome do arquivo.
    /// </summary>
    private const char SEPARADOR_NOME = '-';

    private readonly ILogger logger;

    /// <summary>
    /// Total de arquivos XML encontrados em disco.
    /// </summary>
    public int TotalArquivos { get; private set; }

    /// <summary>
    /// Total de arquivos que não seguem o padrão de nomenclatura.
    /// </summary>
    public int TotalForaDoPadrao { get; private set; }

    /// <summary>
    /// Identificadores (chave de acesso + tipo) das autorizações em disco.
    /// </summary>
    private readonly HashSet<string> arquivos = new(StringComparer.OrdinalIgnoreCase);

    public IndiceArquivoXml(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Monta o identificador único de uma autorização.
    /// <para>
    /// A chave de acesso é a mesma para NF-e e NFC-e, por isso o tipo de
    /// documento compõe o identificador e evita colisão entre eles.
    /// </para>
    /// </summary>
    private static string MontarIdentificador(string chaveAcesso, string tipoDocumento)
    {
        return $"{chaveAcesso}|{tipoDocumento}";
    }

    /// <summary>
    /// Retorna o tipo da autorização conforme o modelo do documento.
    /// </summary>
    private static string RetornarTipoAutorizacao(short modeloDocumentoFiscal)
    {
        // Any model other than NF-e is looked up as an NFC-e authorization.
        string sufixo = modeloDocumentoFiscal == (short)CALVONO.Common.Fiscal.ModelosDocFiscal.NFe
            ? CYSAREX.Componente.Fiscal.TiposExtensaoXmlNF.AutorizadaNFe
            : CYSAREX.Componente.Fiscal.TiposExtensaoXmlNF.AutorizadaNFCe;

        // Both the index and the lookup must use the type without its leading hyphen, because
        // Indexar splits on the hyphen and stores the type that way.
        return sufixo.TrimStart(SEPARADOR_NOME);
    }

    private void Indexar(string caminhoArquivo)
    {
        string nomeSemExtensao = Path.GetFileNameWithoutExtension(caminhoArquivo);
        // Empty parts are dropped, so a leading, trailing or doubled hyphen does not yield an
        // empty key or type. Only the first two parts are kept: "K-procNFe-x.xml" indexes as
        // "K|procNFe".
        string[] partes = nomeSemExtensao.Split(new[] { SEPARADOR_NOME }, StringSplitOptions.RemoveEmptyEntries);

        // Every enumerated file counts toward the total, including the ones rejected below, so
        // TotalArquivos minus TotalForaDoPadrao is the number of names that reached the set.
        TotalArquivos++;

        // A name without a hyphen yields one part and cannot be matched to a key and type, so it
        // is only counted.
        if (partes.Length < 2)
        {
            TotalForaDoPadrao++;
            return;
        }

        // The set ignores case and duplicates, so the same key and type found in two subfolders
        // counts once here but twice in TotalArquivos.
        arquivos.Add(MontarIdentificador(partes[0], partes[1]));
    }

    private void IndexarPasta(string diretorio, SearchOption opcao)
    {
        try
        {
            // An access error ends only the enumeration of this folder. Files already indexed from
            // it stay in the set, and the other folders are still read.
            foreach (string caminhoArquivo in Directory.EnumerateFiles(diretorio, FILTRO_XML, opcao))
            {
                Indexar(caminhoArquivo);
            }
        }
        catch (UnauthorizedAccessException erro)
        {
            logger?.WriteAlert($"Sem permissão de leitura em '{diretorio}': {erro.Message}");
        }
        catch (IOException erro)
        {
            logger?.WriteAlert($"Falha ao ler '{diretorio}': {erro.Message}");
        }
    }

    /// <summary>
    /// Carrega o índice a partir da pasta do mês.
    /// <para>
    /// A leitura abrange os arquivos da raiz da pasta do mês e, por completo,
    /// as suas subpastas.
    /// </para>
    /// </summary>
    public IExecutionResponse Carregar(string diretorioMes)
    {
        try
        {
            // The counters and the set are reset first so that a reused instance does not mix
            // months, and so a missing folder leaves an empty index.
            arquivos.Clear();
            TotalArquivos = 0;
            TotalForaDoPadrao = 0;

            if (!Directory.Exists(diretorioMes))
            {
                return new ExecutionResponse(false, $"Pasta de XMLs não localizada: {diretorioMes}");
            }

            // Arquivos na raiz da pasta do mês.
            IndexarPasta(diretorioMes, SearchOption.TopDirectoryOnly);

            // Subpastas, lidas por completo.
            foreach (string subdiretorio in Directory.EnumerateDirectories(diretorioMes))
            {
                // Each subfolder gets its own call so that an unreadable subfolder is logged and
                // skipped without stopping the rest. Reading the root recursively would abort the
                // whole walk on the first error.
                IndexarPasta(subdiretorio, SearchOption.AllDirectories);
            }

            logger?.WriteAlert($"Arquivos XML indexados em '{diretorioMes}': {TotalArquivos}");

            if (TotalForaDoPadrao > 0)
            {
                logger?.WriteAlert($"Arquivos fora do padrão de nomenclatura, ignorados no índice: {TotalForaDoPadrao}");
            }

            return new ExecutionResponse();
        }
        catch (Exception erro)
        {
            logger?.WriteException(erro);
            return new ExecutionResponse(erro, "Não foi possível ler a pasta de XMLs.");
        }
    }

    /// <summary>
    /// Verifica se existe o XML de autorização de um documento fiscal.
    /// </summary>
    /// <param name="chaveAcesso">Chave de acesso da NF-e ou NFC-e.</param>
    /// <param name="modeloDocumentoFiscal">Modelo do documento fiscal.</param>
    public bool ContemAutorizacao(string chaveAcesso, short modeloDocumentoFiscal)
    {
        if (string.IsNullOrWhiteSpace(chaveAcesso))
        {
            return false;
        }

        // The key is trimmed to match names on disk, and Contains ignores case like the set does.
        string identificador = MontarIdentificador(chaveAcesso.Trim(), RetornarTipoAutorizacao(modeloDocumentoFiscal));
        return arquivos.Contains(identificador);
    }
}
