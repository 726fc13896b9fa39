/*
 * Maps one order item row of Firebird.ITENSPEDIDO. It derives the item's status, totals,
 * service-charge base and printable description from its columns and loaded related rows. Items
 * form a tree through ITENSPEDIDOFILHOS, and the value properties walk children at most two levels
 * deep, skipping any whose DATADELETE is set. Stored values such as VALORITEM, VALORTOTAL and
 * VALORCOMPLEMENTO take priority over computed sums when they are not null. Most computed members
 * dereference PRODUTODETALHE.PRODUTOS and PEDIDOS, so those navigations must be loaded before use.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    
    [Table("Firebird.ITENSPEDIDO")]
    [MetadataType(typeof(ItensPedidoMetadata))]
    public class ITENSPEDIDO
    {
        public ITENSPEDIDO()
        {
            this.CAMPANHAEXTRATO = new HashSet<CAMPANHAEXTRATO>();
            this.ESTOQUEMOVIMENTACAO = new HashSet<ESTOQUEMOVIMENTACAO>();
            this.IFOODPEDIDOITENS = new HashSet<IFOODPEDIDOITENS>();
            this.ITENSPEDIDOFILHOS = new HashSet<ITENSPEDIDO>();
            this.LOG = new HashSet<LOG>();
            this.PROMOCAO = new HashSet<PROMOCAO>();
            this.PAGAMENTOPARCIAL = new HashSet<PAGAMENTOPARCIAL>();
            this.ITEMPEDIDOFICHA = new HashSet<ITEMPEDIDOFICHA>();
            this.ITEMPEDIDOTRANSF = new HashSet<ITEMPEDIDOTRANSF>();
            // New items start with IMPRESSOFICHACONSUMO set to "N"; the other collections start
            // empty so children, logs and payments can be added at once.
            this.IMPRESSOFICHACONSUMO = "N";
        }
    
        [Key]
        public int CODIGO { get; set; }
        public Nullable<int> CODIGOPEDIDO { get; set; }
        public Nullable<int> CODIGOPRODUTO { get; set; }
        public Nullable<decimal> QUANTIDADE { get; set; }
        public Nullable<decimal> VALORUNITARIO { get; set; }
        [Required]
        [StringLength(255)]
        public string DETALHES { get; set; }
        [Required]
        [StringLength(1)]
        public string IMPRESSO { get; set; }
        public decimal PRECOCUSTO { get; set; }
        [Required]
        [StringLength(1)]
        public string JUNCAOMESA { get; set; }
        public Nullable<int> CODIGOCOLABORADOR { get; set; }
        public Nullable<System.DateTime> DATAHORACADASTRO { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<System.DateTime> DATAHORAPRODUZIDO { get; set; }
        public Nullable<System.DateTime> DATAHORAENTREGUE { get; set; }
        public Nullable<int> CODIGOPAGAMENTO { get; set; }
        public Nullable<int> CODIGOPRODUTODETALHE { get; set; }
        public Nullable<int> CODIGOPAI { get; set; }
        [StringLength(255)]
        public string NOMEPRODUTO { get; set; }
        public Nullable<int> CODIGOITEMPEDIDOTIPO { get; set; }
        public Nullable<decimal> VALOROUTRO { get; set; }
        public Nullable<decimal> VALORDESCONTO { get; set; }
        /// <summary>
        /// The database computes this value and the one below, so Entity Framework reads them back
        /// and never writes them.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public Nullable<int> TEMPOENTREGAMINUTOS { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public Nullable<int> TEMPOPRODUCAOMINUTOS { get; set; }
        public Nullable<int> CODIGOCOLABORADORPRODUZIDO { get; set; }
        public Nullable<int> CODIGOCOLABORADORENTREGUE { get; set; }
        public string IMPRESSOFICHACONSUMO { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        public Nullable<decimal> VALORITEM { get; set; }
        public Nullable<decimal> VALORCOMPLEMENTO { get; set; }
        public Nullable<decimal> VALORFILHO { get; set; }
        public Nullable<decimal> VALORTOTAL { get; set; }
        public Nullable<decimal> VALORICMSDESON { get; set; }
        public Nullable<short> ICMSDESONDESCNF { get; set; }
        public Nullable<int> CODIGOITEMORIGEM { get; set; }
        public int CODIGOPEDIDOORIGEM { get; set; }
    
        public virtual ICollection<CAMPANHAEXTRATO> CAMPANHAEXTRATO { get; set; }
        public virtual CONTATOS CONTATOS { get; set; }
        public virtual CONTATOS CONTATOSENTREGUE { get; set; }
        public virtual CONTATOS CONTATOSPRODUZIDO { get; set; }
        public virtual ICollection<ESTOQUEMOVIMENTACAO> ESTOQUEMOVIMENTACAO { get; set; }
        public virtual ICollection<IFOODPEDIDOITENS> IFOODPEDIDOITENS { get; set; }
        public virtual ITEMPEDIDOFISCAL ITEMPEDIDOFISCAL { get; set; }
        public virtual ITEMPEDIDOTIPO ITEMPEDIDOTIPO { get; set; }
        public virtual ITEMPEDIDOWIZARDOPCAO ITEMPEDIDOWIZARDOPCAO { get; set; }
        /// <summary>
        /// Self-referencing navigations. The value and description properties read
        /// ITENSPEDIDOFILHOS and its children, so the children must be loaded for sums to be
        /// complete.
        /// </summary>
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDOFILHOS { get; set; }
        public virtual ITENSPEDIDO ITEMPEDIDOPAI { get; set; }
        public virtual PAGAMENTOS PAGAMENTOS { get; set; }
        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        /// <summary>
        /// Marked obsolete; every computed member below reaches the product through
        /// PRODUTODETALHE.PRODUTOS instead.
        /// </summary>
        [Obsolete] public virtual PRODUTOS PRODUTOS { get; set; }
        public virtual PEDIDOORIGEM PEDIDOORIGEM { get; set; }
        public virtual ITENSPEDIDO ITEMORIGEM { get; set; }
        public virtual ICollection<LOG> LOG { get; set; }
        public virtual ICollection<PROMOCAO> PROMOCAO { get; set; }
        public virtual ICollection<PAGAMENTOPARCIAL> PAGAMENTOPARCIAL { get; set; }
        public virtual ICollection<ITEMPEDIDOFICHA> ITEMPEDIDOFICHA { get; set; }
        public virtual ICollection<ITEMPEDIDOTRANSF> ITEMPEDIDOTRANSF { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSORIGEMFILHOS { get; set; }
        
        /// <summary>
        /// The checks run from the latest stage to the earliest, so the first non-null date wins.
        /// For example, an item with both DATADELETE and DATAHORAENTREGUE set reports "Excluído".
        /// With all four dates null the status is "Pendente".
        /// </summary>
        [NotMapped]
        public string Status{
            get{
                if(this.DATADELETE != null){return "Excluído";}
                if(this.DATAHORAENTREGUE != null){return "Entregue";}
                if(this.DATAHORAPRODUZIDO != null){return "Pronto";}
                if(this.DATAHORACADASTRO != null){return "Enviado";}

                return "Pendente";
            }
        }

        /// <summary>
        /// Returns 0 when the product or order is not loaded, or when the product is exempt ("S").
        /// Otherwise it is the unit price times the order's percentage rate: VALORUNITARIO 10 with
        /// TaxaServico 10 gives 1.
        /// </summary>
        [NotMapped]
        public decimal ValorUnitarioServico{
            get{
                if (this.PRODUTODETALHE != null && this.PRODUTODETALHE.PRODUTOS != null && this.PEDIDOS != null)
                {
                    if (this.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO == "S") { return 0; }

                    return (this.VALORUNITARIO ?? 0) * this.PEDIDOS.TaxaServico / 100;
                }            

                return 0;
            }
        }

        /// <summary>
        /// A stored VALORITEM is used as is. Otherwise the unit price is rounded to cents before
        /// multiplying, and the product is rounded again: QUANTIDADE 3 and VALORUNITARIO 1.335 give
        /// 1.34 × 3 = 4.02. Null quantity or price counts as 0.
        /// </summary>
        [NotMapped]
        public decimal ValorTotal{
            get
            {
                decimal valorTotal = 0;
                if (this.VALORITEM != null) { valorTotal = (decimal)this.VALORITEM; }
                else
                {                    
                    valorTotal = Math.Round((this.QUANTIDADE ?? 0) * Math.Round((this.VALORUNITARIO ?? 0), 2, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                }

                return valorTotal;
            }
        }
        /// <summary>
        /// A stored VALORTOTAL overrides everything. Otherwise it adds ValorTotal of non-deleted
        /// children and of their non-deleted children, and deeper levels are ignored. Example:
        /// parent 20, children 5 and 3, and a grandchild 2 under the first child give 30.
        /// </summary>
        [NotMapped]
        public decimal ValorTotalIncluindoFilhos{
            get{
                decimal valorTotal = 0;
                if (this.VALORTOTAL != null) { valorTotal = (decimal)this.VALORTOTAL; }
                else 
                {
                    valorTotal = this.ValorTotal;
                    if(this.ITENSPEDIDOFILHOS.Count(i=> i.DATADELETE == null) > 0)
                    {
                        valorTotal = valorTotal + this.ITENSPEDIDOFILHOS.Where(i=>i.DATADELETE == null).Sum(i=> i.ValorTotal);

                        foreach (var item in this.ITENSPEDIDOFILHOS.Where(i => i.DATADELETE == null))
                        {
                            if (item.ITENSPEDIDOFILHOS.Count(i => i.DATADELETE == null) > 0)
                            {
                                valorTotal += item.ITENSPEDIDOFILHOS.Where(i => i.DATADELETE == null).Sum(i => i.ValorTotal);
                            }
                        }
                     }
                }
                return valorTotal;
            }
        }
        /// <summary>
        /// Returns 0 unless the product and order are loaded. The parent counts when its product is
        /// not exempt. Promotion children (type 2) follow the parent's exemption, while other
        /// children follow their own. A non-exempt child's non-deleted children are added without
        /// checking their exemption. Every non-promotion child needs PRODUTODETALHE.PRODUTOS
        /// loaded. Example: parent 30, promotion child 4, exempt child 10 with child 2, and
        /// non-exempt child 6 with child 1 give 30+4+6+1 = 41.
        /// </summary>
        public decimal ValorBaseCalculoServicoIncluindoFilhos
        {
            get
            {
                decimal valorBaseCalculo = 0;
                
                if (this.PRODUTODETALHE != null && this.PRODUTODETALHE.PRODUTOS != null && this.PEDIDOS != null)
                {
                    var isentoTaxaPai = this.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO == "S";
                    valorBaseCalculo += !isentoTaxaPai ? this.ValorTotal : 0;

                    foreach (var item in this.ITENSPEDIDOFILHOS.Where(i => i.DATADELETE == null))
                    {
                        // Valores dos itens de promoção devem ser somados, por serem filhos do pedido e não de cada produto:
                        if(item.CODIGOITEMPEDIDOTIPO == 2)
                        {
                            valorBaseCalculo += !isentoTaxaPai ? item.ValorTotal : 0;
                        }
                        else
                        {
                            var isento = item.PRODUTODETALHE.PRODUTOS.ISENTOTAXASERVICO == "S";
                            valorBaseCalculo += (!isento)? item.ValorTotal : 0;
                            if (!isento)
                            {
                                foreach (var itemItem in item.ITENSPEDIDOFILHOS.Where(i => i.DATADELETE == null))
                                {
                                    valorBaseCalculo += (itemItem.ValorTotal);
                                }
                            }
                        }
                    }
                }
                return valorBaseCalculo;
            }
        }

        /// <summary>
        /// Adds VALORCOMPLEMENTO when stored. Otherwise it adds non-deleted children whose product
        /// type is 3. The branch is entered only if at least one such child has ValorTotal ≥ 0, but
        /// then all of them are summed. Example: ValorTotal 12 with complements 2 and 1.5 gives
        /// 15.5.
        /// </summary>
        [NotMapped]
        public decimal ValorTotalComComplementos{
            get{
                decimal valorTotal = this.ValorTotal;
                if (this.VALORCOMPLEMENTO != null) { valorTotal += (decimal)this.VALORCOMPLEMENTO; }
                else if(this.ITENSPEDIDOFILHOS.Count(i=> i.DATADELETE == null && i.ValorTotal >= 0 && i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3) > 0)
                {
                    // Se não há valores de complemento, se há itens filhos, soma os complementos:
                    valorTotal += this.ITENSPEDIDOFILHOS.Where(i => i.DATADELETE == null && i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3).Sum(i => i.ValorTotal);
                }

                return valorTotal;
            }
        }

        /// <summary>
        /// Not persisted; holds the chosen combo option in memory only.
        /// </summary>
        [NotMapped]
        public COMBOITEMOPCAO ComboItemOpcaoSelecionado { get; set; }


        /// <summary>
        /// Description with each observation on its own indented line.
        /// </summary>
        [NotMapped]
        public string NomeComDetalheQuebraLinha
        {
            get
            {
                return this.FormatarDescricaoProduto(true, true);
            }
        }

        /// <summary>
        /// DETALHES is split on commas, dropping empty entries, and each observation becomes
        /// separator + "*" + trimmed text + break. The name comes first: NOMEPRODUTO if not blank;
        /// otherwise TipoProdutoPersonalizado when any child's product type is 5, else
        /// NomeExtendido. The final Trim removes the trailing break. With NOMEPRODUTO "Suco" and
        /// DETALHES "sem gelo, limão", passing false gives "Suco *sem gelo *limão". Passing true
        /// puts each observation on its own line, indented by five spaces.
        /// </summary>
        public string FormatarDescricaoProduto(bool quebrarLinha, bool exibirObs)
        {
            try
            {
                var quebra = " ";
                var separador = "";
                if (quebrarLinha)
                {
                    quebra = "\r\n";
                    separador = "     ";
                }
                var detalhes = "";
                if (DETALHES != null & exibirObs)
                {
                    var observacoes = this.DETALHES.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < observacoes.Length; i++)
                    {
                        detalhes += separador + "*" + observacoes[i].Trim() + quebra;
                    }
                }
                detalhes = (!string.IsNullOrWhiteSpace(NOMEPRODUTO)?NOMEPRODUTO: (ITENSPEDIDOFILHOS.Any(i=>i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5)? this.PRODUTODETALHE.PRODUTOS.TipoProdutoPersonalizado:this.PRODUTODETALHE.NomeExtendido)) + quebra + detalhes;

                return detalhes.Trim();

            }
            catch (Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// Not persisted; in-memory selection only.
        /// </summary>
        [NotMapped]
        public int? OpcaoWizardSelecionada { get; set; }

        /// <summary>
        /// Returns IMPRESSO only for kitchen items: the product's ITEMCOZINHA is "S", or the
        /// order's CODIGOPEDIDOORIGEM is 3 or 8. The item must also be top-level (CODIGOPAI null)
        /// or of type 1, 4 or 5. In all other cases it returns null. PRODUTODETALHE.PRODUTOS and
        /// PEDIDOS must be loaded.
        /// </summary>
        [NotMapped]
        public string ImpressoOrNull
        {
            get
            {
                var isCozinha = this.PRODUTODETALHE.PRODUTOS.ITEMCOZINHA == "S" || this.PEDIDOS.CODIGOPEDIDOORIGEM == 3 || this.PEDIDOS.CODIGOPEDIDOORIGEM == 8;
                var isPaiOrFilho = (this.CODIGOPAI == null || this.CODIGOITEMPEDIDOTIPO == 1 || this.CODIGOITEMPEDIDOTIPO == 4 || this.CODIGOITEMPEDIDOTIPO == 5);

                if (isCozinha && isPaiOrFilho)
                {
                    return this.IMPRESSO;
                }
                return null;
            }
        }
    }
}
