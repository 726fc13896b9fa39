/*
 * An Entity Framework 6 context that exposes one DbSet per entity class, so each set is queried
 * and saved against the table named on that class. The string given to the constructor goes
 * straight to DbContext as a connection string or connection name. Model building changes only how
 * decimal properties are mapped; everything else follows EF's conventions and the attributes on
 * the entities.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Context
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using CALVONO.Consumer.Data.ImportaDados.Entities;

    public class ConsumerImportaDadosContext : DbContext
    {
        public DbSet<COZINHAS> COZINHAS { get; set; }
        public DbSet<COMBOITEM> COMBOITEM { get; set; }
        public DbSet<COMBOITEMOPCAO> COMBOITEMOPCAO { get; set; }
        public DbSet<CONFIGICMS> CONFIGICMS { get; set; }
        public DbSet<ETIQUETAS> ETIQUETAS { get; set; }
        public DbSet<ETIQUETASOBSERVACOES> ETIQUETASOBSERVACOES { get; set; }
        public DbSet<OBSERVACOES> OBSERVACOES { get; set; }
        public DbSet<PRODUTODETALHE> PRODUTODETALHE { get; set; }
        public DbSet<PRODUTODETALHEWIZARD> PRODUTODETALHEWIZARD { get; set; }
        public DbSet<PRODUTOFICHA> PRODUTOFICHA { get; set; }
        public DbSet<PRODUTODETALHECOMPLEMENTO> PRODUTODETALHECOMPLEMENTO { get; set; }
        public DbSet<PRODUTOPERSONALIZADO> PRODUTOPERSONALIZADO { get; set; }
        public DbSet<PRODUTOS> PRODUTOS { get; set; }
        public DbSet<PRODUTOTAMANHO> PRODUTOTAMANHO { get; set; }
        public DbSet<PROMOCAO> PROMOCAO { get; set; }
        public DbSet<PROMOCAOAGENDA> PROMOCAOAGENDA { get; set; }
        public DbSet<PROMOCAOPRODUTODETALHE> PROMOCAOPRODUTODETALHE { get; set; }
        public DbSet<UNIDADECOMERCIALIZACAO> UNIDADECOMERCIALIZACAO { get; set; }
        public DbSet<WIZARD> WIZARD { get; set; }
        public DbSet<WIZARDOPCOES> WIZARDOPCOES { get; set; }
        public DbSet<WIZARDPERGUNTAS> WIZARDPERGUNTAS { get; set; }
        public DbSet<TAXAENTREGA> TAXAENTREGA { get; set; }

        public ConsumerImportaDadosContext(string connString)
            : base(connString)
        {
        }

        /// <summary>
        /// Removes EF's default decimal convention and adds one with precision 16 and scale 4.
        /// Every decimal property without its own configuration then maps to 16 digits with 4 after
        /// the point. For example, 123456789012.3456 fits, but a fifth decimal place does not.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.DecimalPropertyConvention>();
            modelBuilder.Conventions.Add(new System.Data.Entity.ModelConfiguration.Conventions.DecimalPropertyConvention(16, 4));
        }
    }
}
