using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Consumer.Impressao.Itens;
using Consumer.ServiceAbstractions.Services;

namespace Consumer.Impressao
{
    /// <summary>
    /// Base of the receipts: a receipt is built by adding its pieces in print order; a printer or
    /// <see cref="GerenciadorConteudoTexto"/> then lays them out.
    /// </summary>
    public abstract class CupomBaseV2
    {
        protected readonly IServiceFactory factory;
        protected readonly StringAlignment center = StringAlignment.Center;

        protected CupomBaseV2(IServiceFactory factory, CupomSettings settings)
        {
            this.factory = factory;
            this.Settings = settings;
        }

        public CupomSettings Settings { get; }

        public List<ItemImpressao> Itens { get; } = new List<ItemImpressao>();

        /// <summary>Adds the establishment's logo of this machine's printer settings, when there is one.</summary>
        protected void AddLogo()
        {
            var logo = Settings?.ImpressaoLocal?.Logo;
            if (logo != null && logo.Length > 0)
                Itens.Add(new LogoImpressao(logo));
        }

        protected void AddItem(string texto) => AddItem(texto, StringAlignment.Near, EstilosFonte.Normal);

        protected void AddItem(string texto, EstilosFonte estilo) => AddItem(texto, StringAlignment.Near, estilo);

        protected void AddItem(string texto, StringAlignment alinhamento) => AddItem(texto, alinhamento, EstilosFonte.Normal);

        protected void AddItem(string texto, StringAlignment alinhamento, EstilosFonte estilo)
        {
            Itens.Add(new LinhaImpressao(new[] { ImpressaoCreator.CriarTexto(texto, alinhamento, estilo) }));
        }

        /// <summary>Adds one line whose texts stand side by side as columns.</summary>
        protected void AddItems(IEnumerable<TextoImpressao> textos)
        {
            Itens.Add(new LinhaImpressao(textos));
        }

        protected void AddItems(IEnumerable<string> textos)
        {
            AddItems(textos.Select(texto => ImpressaoCreator.CriarTexto(texto)));
        }

        protected void AddLinhaPontilhada()
        {
            Itens.Add(new LinhaPontilhadaImpressao());
        }

        protected void AddQrCode(string conteudo)
        {
            Itens.Add(new QrCodeImpressao(conteudo));
        }
    }
}
