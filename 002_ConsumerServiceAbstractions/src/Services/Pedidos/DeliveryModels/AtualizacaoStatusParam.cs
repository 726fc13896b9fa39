/*
 * Request to change an order's status, carrying the origin fields inherited from OrigemBaseParam.
 * The Criar factories fill RotuloOrigem through FormatSource from the caller's member name, file
 * path and line number, which C# supplies at the call site through the Caller attributes. Each
 * status change can therefore be traced back to the code that asked for it.
 */
using System;
using System.Runtime.CompilerServices;
using Consumer.ServiceAbstractions.Services.All;
using CALVONO.Common.Extensions;
using static CALVONO.Common.Extensions.FileExtensions;

namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    public class AtualizacaoStatusParam: OrigemBaseParam
    {
        public AtualizacaoStatusParam()
        {
        }

        /// <summary>
        /// Sets only Status; every flag keeps its default.
        /// </summary>
        public AtualizacaoStatusParam(string status)
        {
            Status = status;
        }
        
        public bool OrigemLista { get; set; }

        public string Status { get; set; }

        public DateTime? Momento { get; set; }

        /// <summary>
        /// Defaults to true, while InserirMensagemNotificacao defaults to false.
        /// </summary>
        public bool InserirMensagem { get; set; } = true;

        public bool InserirMensagemNotificacao { get; set; }

        /// <summary>
        /// Whether the new status also goes to the other orders of the order's delivery group
        /// (Smart Delivery route); false when the caller already walks the whole group.
        /// </summary>
        public bool ReplicarNoGrupo { get; set; } = true;

        /// <summary>
        /// Callers leave out the last three arguments so that C# fills in the calling member, file
        /// and line. This overload also sets OrigemOperacao.
        /// </summary>
        public static AtualizacaoStatusParam Criar(string status, TiposOperacao tipo, OrigemOperacao origemOperacao, [CallerMemberName]string memberName = "", [CallerFilePath]string fileName = "", [CallerLineNumber]int lineNumber = 0)
        {
            var atualizacaoStatusParam = new AtualizacaoStatusParam(status)
            {
                RotuloOrigem = FormatSource(memberName, fileName, lineNumber),
                TipoOperacao = tipo,
                OrigemOperacao = origemOperacao
            };

            return atualizacaoStatusParam;
        }
        
        /// <summary>
        /// Same as the overload above, but it leaves OrigemOperacao at its default value.
        /// </summary>
        public static AtualizacaoStatusParam Criar(string status, TiposOperacao tipo, [CallerMemberName]string memberName = "", [CallerFilePath]string fileName = "", [CallerLineNumber]int lineNumber = 0)
        {
            var atualizacaoStatusParam = new AtualizacaoStatusParam(status)
            {
                RotuloOrigem = FormatSource(memberName, fileName, lineNumber),
                TipoOperacao = tipo
            };

            return atualizacaoStatusParam;
        }
    }
}
