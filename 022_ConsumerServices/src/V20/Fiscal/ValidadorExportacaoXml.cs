using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using System;
using System.Collections.Generic;
using System.Linq;
using YearMonth = Consumer.Abstractions.Common.YearMonth<int>;

namespace Consumer.Services.V20.Fiscal;

/// <summary>
/// Parâmetros do validador de exportação de XMLs.
/// </summary>
public class ValidadorExportacaoXmlParam
{
    public INFCeService NFCe { get; set; }
    public INFeService NFe { get; set; }
    public INFXmlService NFXml { get; set; }
    public FiscalSyncConfig ConfigSync { get; set; }
}

/// <summary>
/// Confere se cada nota autorizada possui o seu XML na pasta da exportação.
/// <para>
/// Cruza o que o ERP registra como autorizado no mês com o índice de arquivos
/// da máquina, e classifica cada ausência para distinguir perda de arquivo de
/// falha de geração.
/// </para>
/// </summary>
public class ValidadorExportacaoXml
{
    /// <summary>
    /// Máximo de notas ausentes detalhadas por mês, para limitar o uso de
    /// memória. Notas acima do teto seguem apenas na contagem.
    /// </summary>
    private const int LIMITE_DETALHAMENTO = 500;

    private readonly ILogger logger;
    private readonly ValidadorExportacaoXmlParam param;

    public ValidadorExportacaoXml(ILogger logger, ValidadorExportacaoXmlParam param)
    {
        this.logger = logger;
        this.param = param;
    }

    /// <summary>
    /// Monta o intervalo do mês, ajustando o início para não consultar período anterior ao início da gravação dos arquivos.
    /// </summary>
    private Intervalo<DateTime> MontarPeriodo(YearMonth anoMes)
    {
        // The month is built from the first day at midnight, so the end, one month later, is the
        // first instant of the next month.
        DateTime inicioMes = new DateTime(anoMes.Year, anoMes.Month, 1);
        DateTime inicio = inicioMes;

        // If recording started mid-month, the start moves forward. If it started after this month,
        // the start ends up at or past the end, and the caller skips the check.
        if (inicio < param.ConfigSync.InicioGravacaoArquivoEm)
        {
            inicio = param.ConfigSync.InicioGravacaoArquivoEm;
        }

        return new Intervalo<DateTime>(inicio, inicioMes.AddMonths(1));
    }

    /// <summary>
    /// Lista as notas que devem possuir XML esperado, por modelo de documento.
    /// </summary>
    /// <param name="periodo">Período de emissão consultado.</param>
    /// <param name="modelos">Modelos de documento a considerar.</param>
    private ListResponse<NFInfoValidacaoXml> ListarNotas(Intervalo<DateTime> periodo, List<short> modelos)
    {
        List<NFInfoValidacaoXml> notas = new List<NFInfoValidacaoXml>();

        // A null modelos list throws here and is caught in ValidarConsolidacao. An empty list
        // returns no invoices.
        if (modelos.Contains((short)ModelosDocFiscal.NFCe))
        {
            ListResponse<NFInfoValidacaoXml> resposta = param.NFCe.ListarComXmlEsperadoPorPeriodo(periodo);

            if (!resposta.Success)
            {
                return resposta;
            }

            // A successful response with a null model counts as zero invoices, not as a failure.
            List<NFInfoValidacaoXml> lote = resposta.Model?.ToList() ?? Enumerable.Empty<NFInfoValidacaoXml>().ToList();

            notas.AddRange(lote);
            logger?.WriteAlert($"NFC-e com XML esperado no período: {lote.Count}");
        }

        if (modelos.Contains((short)ModelosDocFiscal.NFe))
        {
            ListResponse<NFInfoValidacaoXml> resposta = param.NFe.ListarComXmlEsperadoPorPeriodo(periodo);

            if (!resposta.Success)
            {
                return resposta;
            }

            List<NFInfoValidacaoXml> lote = resposta.Model?.ToList() ?? Enumerable.Empty<NFInfoValidacaoXml>().ToList();

            notas.AddRange(lote);
            logger?.WriteAlert($"NF-e com XML esperado no período: {lote.Count}");
        }

        return new ListResponse<NFInfoValidacaoXml>(notas);
    }

    /// <summary>
    /// Carrega o registro de geração de cada nota ausente, indexando por chave de acesso.
    /// </summary>
    private Dictionary<string, NFXmlRegistroGeracao> CarregarRegistrosGeracao(List<NFInfoValidacaoXml> notas)
    {
        Dictionary<string, NFXmlRegistroGeracao> registros = new Dictionary<string, NFXmlRegistroGeracao>(StringComparer.OrdinalIgnoreCase);

        if (notas.Count == 0)
        {
            return registros;
        }

        List<ChaveDocumentoFiscal> referencias = notas
            .Select(r => new ChaveDocumentoFiscal(r.ChaveAcesso, r.ModeloDocumentoFiscal))
            .ToList();

        ListResponse<NFXmlRegistroGeracao> resposta = param.NFXml.ListarRegistrosGeracao(referencias);

        if (!resposta.Success)
        {
            logger?.WriteResponse(resposta);
            // Null rather than an empty dictionary tells ClassificarAusencia that the lookup
            // failed, so every invoice becomes Indeterminado instead of SemRegistroGeracao.
            return null;
        }

        foreach (NFXmlRegistroGeracao registro in resposta.Model)
        {
            if (!string.IsNullOrWhiteSpace(registro.ChaveAcesso))
            {
                // The dictionary is keyed by access key only. If NF-e and NFC-e share a key, the
                // later record overwrites the earlier one.
                registros[registro.ChaveAcesso] = registro;
            }
        }

        return registros;
    }

    /// <summary>
    /// Classifica o motivo da ausência do XML a partir do registro de geração.
    /// </summary>
    private static NotaSemXml ClassificarAusencia(NFInfoValidacaoXml nota, Dictionary<string, NFXmlRegistroGeracao> registros)
    {
        NotaSemXml ausente = new NotaSemXml
        {
            CodigoNota = nota.Codigo,
            ChaveAcesso = nota.ChaveAcesso,
            EmitidaEm = nota.EmitidaEm
        };

        // Falha ao consultar o registro: motivo indeterminado.
        if (registros == null)
        {
            ausente.Motivo = MotivoXmlAusente.FalhaConsulta;

            return ausente;
        }

        if (string.IsNullOrWhiteSpace(nota.ChaveAcesso))
        {
            ausente.Motivo = MotivoXmlAusente.FalhaConsulta;

            return ausente;
        }

        // The key is trimmed to match how CarregarRegistrosGeracao stores record keys, which are
        // never blank.
        if (!registros.TryGetValue(nota.ChaveAcesso.Trim(), out NFXmlRegistroGeracao registro))
        {
            ausente.Motivo = MotivoXmlAusente.SemRegistroGeracao;

            return ausente;
        }

        ausente.CodigoRegistroXml = registro.Codigo;

        // The order of these checks matters. Any retry counts as a generation failure even if
        // ProcessadoEm is set, and only a record with no retries and a processing date is treated
        // as a lost file.
        if ((registro.NumeroTentativa ?? 0) > 0)
        {
            ausente.Motivo = MotivoXmlAusente.FalhaGravacao;
        }
        else if (!registro.ProcessadoEm.HasValue)
        {
            ausente.Motivo = MotivoXmlAusente.AguardandoGravacao;
        }
        else
        {
            ausente.Motivo = MotivoXmlAusente.ProcessadoSemArquivo;
        }

        return ausente;
    }

    /// <summary>
    /// Registra uma nota ausente no log.
    /// </summary>
    private void RegistrarAusencia(NFInfoValidacaoXml nota, NotaSemXml ausente)
    {
        logger?.WriteAlert($"XML ausente: {nota.ChaveAcesso} (nota {nota.Codigo}, emitida em {nota.EmitidaEm}, " +
            $"situação {(SituacoesNFCe)nota.SituacaoNF}, motivo {ausente.Motivo})");
    }

    /// <summary>
    /// Confere a exportação do mês contra os arquivos gravados na pasta.
    /// </summary>
    public SingleResponse<ResultadoValidacaoXml> ValidarConsolidacao(YearMonth anoMes, IEnumerable<short> modelosDocumento, string diretorioMes)
    {
        try
        {
            logger?.WriteAlert($"Exportação XMLs do período {anoMes.Month}/{anoMes.Year}");

            ResultadoValidacaoXml resultado = new ResultadoValidacaoXml();
            Intervalo<DateTime> periodo = MontarPeriodo(anoMes);

            // When there is no valid range, the empty result returns as success without touching
            // the folder or the database.
            if (periodo.Inicio >= periodo.Termino)
            {
                logger?.WriteAlert("Período anterior ao início da gravação dos arquivos XML, conferência dispensada.");

                return new SingleResponse<ResultadoValidacaoXml>(resultado);
            }

            IndiceArquivoXml indice = new IndiceArquivoXml(logger);
            IExecutionResponse resposta = indice.Carregar(diretorioMes);

            // A missing folder is a failure, not a month with every file absent, which would
            // report every invoice as missing.
            if (!resposta.Success)
            {
                logger?.WriteResponse(resposta);

                return new SingleResponse<ResultadoValidacaoXml>(false, resposta.Message);
            }

            resultado.ArquivosNaPasta = indice.TotalArquivos;

            ListResponse<NFInfoValidacaoXml> respNotas = ListarNotas(periodo, modelosDocumento?.ToList());

            if (!respNotas.Success)
            {
                logger?.WriteResponse(respNotas);

                return respNotas.ToSingleResponse<ResultadoValidacaoXml>();
            }

            List<NFInfoValidacaoXml> notas = respNotas.Model.ToList();

            logger?.WriteAlert($"Conferência de {notas.Count} nota(s) contra {indice.TotalArquivos} arquivo(s) na pasta");

            List<NFInfoValidacaoXml> pendentes = new List<NFInfoValidacaoXml>();

            foreach (NFInfoValidacaoXml nota in notas)
            {
                // Each invoice returned is counted, even one with a blank key. ContemAutorizacao
                // returns false for a blank key, so that invoice is counted as absent.
                resultado.NotasComXmlEsperado++;

                if (indice.ContemAutorizacao(nota.ChaveAcesso, nota.ModeloDocumentoFiscal))
                {
                    resultado.XmlEncontrado++;
                    continue;
                }

                // A ausência é classificada adiante em lote, evitando uma consulta por nota.
                pendentes.Add(nota);
            }

            // Only the first 500 missing invoices are sent for the single batch lookup and
            // classified. With 620 missing, 500 are classified and 120 are marked NaoDetalhado.
            List<NFInfoValidacaoXml> ausentesParaClassificar = pendentes.Take(LIMITE_DETALHAMENTO).ToList();
            Dictionary<string, NFXmlRegistroGeracao> registros = CarregarRegistrosGeracao(ausentesParaClassificar);

            foreach (NFInfoValidacaoXml nota in ausentesParaClassificar)
            {
                NotaSemXml ausente = ClassificarAusencia(nota, registros);

                resultado.NotasSemXml.Add(ausente);
                RegistrarAusencia(nota, ausente);
            }

            // Invoices past the cap stay in NotasSemXml so the totals remain complete. They are
            // not logged one by one.
            foreach (NFInfoValidacaoXml nota in pendentes.Skip(LIMITE_DETALHAMENTO))
            {
                resultado.NotasSemXml.Add(new NotaSemXml
                {
                    CodigoNota = nota.Codigo,
                    ChaveAcesso = nota.ChaveAcesso,
                    EmitidaEm = nota.EmitidaEm,
                    Motivo = MotivoXmlAusente.NaoDetalhado
                });
            }

            int naoDetalhado = resultado.Contar(MotivoXmlAusente.NaoDetalhado);

            if (naoDetalhado > 0)
            {
                logger?.WriteAlert($"Teto de detalhamento atingido: {naoDetalhado} nota(s) ausente(s) sem análise individual");
            }

            logger?.WriteAlert(
                $"{anoMes.Month}/{anoMes.Year} -> Notas: {resultado.NotasComXmlEsperado} | " +
                $"XMLs localizados: {resultado.XmlEncontrado} | Ausentes: {resultado.TotalAusente}");

            return new SingleResponse<ResultadoValidacaoXml>(resultado);
        }
        catch (Exception erro)
        {
            logger?.WriteException(erro);

            return new SingleResponse<ResultadoValidacaoXml>(erro, "Ocorreu um erro ao validar a consolidação.");
        }
    }
}
