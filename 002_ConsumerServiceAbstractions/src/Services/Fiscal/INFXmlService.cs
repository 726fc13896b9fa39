using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    /// <summary>
    /// Processing queue for invoice XML files: pending, processed, failed and restarted.
    /// </summary>
    public interface INFXmlService
    {
        /// <summary>
        /// Seleciona um XML pelo código informado
        /// </summary>
        /// <param name="codigo">Código alvo</param>
        /// <returns>XML localizado</returns>
        SingleResponse<NFXml> Selecionar(long codigo);

        /// <summary>
        /// Retorna os últimos xml que ainda não foram processados
        /// </summary>
        /// <param name="quantidade">Quantidade As XML</param>
        /// <returns>XML não processados</returns>
        ListResponse<NFXml> ListarNaoProcessados(int quantidade);

        /// <summary>
        /// Retorna as informações dos últimos xmls processados
        /// </summary>
        /// <param name="quantidade">Quantidade de XML retornados</param>
        /// <param name="processadoAte">Data máxima de geração do arquivo</param>
        /// <returns>Xmls processados</returns>
        ListResponse<NFXmlInfo> ListarProcessados(int quantidade, DateTime processadoAte);

        /// <summary>
        /// Salva o XML
        /// </summary>
        /// <param name="modelo">Modelo base do XML</param>
        /// <returns>Mensagem de retorno</returns>
        SingleResponse<long?> Salvar(NFXml modelo);
        /// <summary>
        /// Same as the overload below but with no note in the XML history.
        /// </summary>
        IExecutionResponse MarcarComoProcessado(long codigo);

        /// <summary>
        /// Marca o xml com processado, e registra a informação no seu Histórico
        /// </summary>
        /// <param name="codigo">Código do XML</param>
        /// <param name="observacao">Observação a ser inserida no Histórico do XML</param>
        /// <returns></returns>
        IExecutionResponse MarcarComoProcessado(long codigo, string observacao);
        /// <summary>
        /// Puts the XML back in the processing queue.
        /// </summary>
        IExecutionResponse Reiniciar(long codigo);

        /// <summary>
        /// Returns a short, so a failure count or status can come back with each failure.
        /// </summary>
        SingleResponse<short?> RegistrarFalha(long codigo, string observacao);
        /// <summary>
        /// Puts failed XML files back in the queue.
        /// </summary>
        IExecutionResponse ReativarFalhas();

        IExecutionResponse Excluir(long codigo);
        SingleResponse<int?> ContarFalhas();
        ListResponse<NFXmlRegistroGeracao> ListarRegistrosGeracao(IEnumerable<ChaveDocumentoFiscal> chaves);
        /// <summary>
        /// Builds the file path for an XML item under the given base directory.
        /// </summary>
        SingleResponse<string> RetornarCaminhoArquivo(INFXml item, string diretorioBase);
    }
}
