/*
 * Carries the state of one cash register session to a mobile view: whether it is open, who opened
 * it, opening and current balances, the recorded movements and what the user may do with it. The
 * Display attributes take their captions from StatusCaixaRes, so the visible labels live in
 * resources and not in this class.
 */
using CALVONO.Consumer.Data.DbClient;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.Resources.Mobile.Comanda.Views.Caixa;


namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class CaixaViewModel
    {
        public bool IsOpen { get; set; }
        /// <summary>
        /// A plain flag set by whoever builds the model; nothing here derives it from DataAbertura.
        /// </summary>
        public bool AbertoHaMaisDe24Horas { get; set; }
        public bool PodeVerHistorico { get; set; }
        public bool PodeAbrirFechar { get; set; }
        public string NomeUsuario { get; set; }
        public int Codigo { get; set; }

        [Display(Name = "DataAbertura", ResourceType = typeof(StatusCaixaRes))]
        public DateTime DataAbertura { get; set; }

        [Display(Name = "SaldoInicial", ResourceType = typeof(StatusCaixaRes))]
        public decimal SaldoInicial { get; set; }

        [Display(Name = "SaldoAtual", ResourceType = typeof(StatusCaixaRes))]
        public decimal SaldoAtual { get; set; }

        /// <summary>
        /// Starts as an empty list so a view can enumerate a register with no movements without a
        /// null check; assigning null replaces it.
        /// </summary>
        public List<MovimentacaoCaixaItem> Movimentacoes { get; set; } = new List<MovimentacaoCaixaItem>();

        [Display(Name = "Observacao", ResourceType = typeof(StatusCaixaRes))]
        public string Observacao { get; set; }

        public string MesaOuComanda { get; set; }
    }
}
