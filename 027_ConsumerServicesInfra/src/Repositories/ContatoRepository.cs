using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for contacts (CONTATOS). Customers are the contacts of TIPO "CF" and
    /// collaborators those of TIPO "AA"; a contact is active while DATADELETE is null.
    /// </summary>
    public class ContatoRepository : EFCrudRepository<CONTATOS, int, ConsumerContext>, IContatoRepository
    {
        private const string TipoCliente = "CF";
        private const string TipoColaborador = "AA";
        private const string Sim = "S";

        public ContatoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<CONTATOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>
        /// One row per customer address (a customer without address rows gives one row with the
        /// address kept on the contact). Without dataRef only active customers and addresses come;
        /// with it, the customers and addresses inserted, changed or deleted since then, deleted
        /// ones included so the caller can drop them from its cache.
        /// </summary>
        public IEnumerable<ClienteSearchView> ListarClientesDelivery(DateTime? dataRef)
        {
            var consulta = from c in Db.CONTATOS.AsNoTracking()
                           join e in Db.ENDERECO.AsNoTracking() on c.CODIGO equals e.CODIGOCONTATO into enderecos
                           from e in enderecos.DefaultIfEmpty()
                           where c.TIPO == TipoCliente
                           select new { c, e };

            if (dataRef.HasValue)
            {
                var desde = dataRef.Value;
                consulta = consulta.Where(r => r.c.DATAINSERT >= desde || r.c.DATADELETE >= desde ||
                    r.e.DATAINSERT >= desde || r.e.DATAUPDATE >= desde || r.e.DATADELETE >= desde);
            }
            else
            {
                consulta = consulta.Where(r => r.c.DATADELETE == null && (r.e == null || r.e.DATADELETE == null));
            }

            return consulta
                .OrderBy(r => r.c.NOME)
                .ToList()
                .Select(r => new ClienteSearchView
                {
                    Codigo = r.c.CODIGO,
                    CodigoEndereco = r.e?.CODIGO,
                    Nome = r.c.NOME,
                    FonePrincipal = r.c.FONEPRINCIPAL ?? string.Empty,
                    FoneRecados = r.c.FONERECADOS ?? string.Empty,
                    FoneCelular = r.c.FONECELULAR ?? string.Empty,
                    CPFouCNPJ = r.c.CNPJOUCPF,
                    Email = r.c.EMAIL ?? string.Empty,
                    DescricaoEndereco = r.e?.DESCRICAO,
                    Endereco = r.e != null ? r.e.LOGRADOURO : r.c.ENDERECO,
                    Numero = r.e != null ? r.e.NUMERO : r.c.NUMERO,
                    EnderecoPrincipal = r.e?.PRINCIPAL ?? true,
                    DataDeleteEndereco = r.e?.DATADELETE,
                    DataDeleteContato = r.c.DATADELETE,
                })
                .ToList();
        }

        /// <summary>
        /// Active collaborators by name; with todasFuncoes false only those holding the function
        /// codFuncao (a null code then gives all).
        /// </summary>
        public IEnumerable<CONTATOS> ListarColaboradores(bool todasFuncoes, int? codFuncao)
        {
            var consulta = Db.CONTATOS.AsNoTracking().Where(r => r.TIPO == TipoColaborador && r.DATADELETE == null);
            if (!todasFuncoes && codFuncao.HasValue)
            {
                var funcao = codFuncao.Value;
                consulta = consulta.Where(r => r.CONTATOFUNCAO.Any(f => f.CODIGOFUNCAO == funcao));
            }

            return consulta.OrderBy(r => r.NOME).ToList();
        }

        /// <summary>Active contacts with current-account (tab) entries that are not archived, by name.</summary>
        public IEnumerable<CONTATOS> ListarComContaCorrente()
        {
            return Db.CONTATOS.AsNoTracking()
                .Where(r => r.DATADELETE == null && r.CONTACORRENTE.Any() && (r.ARQUIVARFIADO == null || r.ARQUIVARFIADO != Sim))
                .OrderBy(r => r.NOME)
                .ToList();
        }

        /// <summary>The contacts that point at codContatoPrincipal as their principal; tracked.</summary>
        public IEnumerable<CONTATOS> ListarSecundarios(int codContatoPrincipal)
        {
            return Db.CONTATOS.Where(r => r.CODIGOCONTATOPRINCIPAL == codContatoPrincipal).OrderBy(r => r.CODIGO).ToList();
        }

        public CONTATOS SelecionarCliente(int codCliente, bool somenteAtivos)
        {
            return Db.CONTATOS.FirstOrDefault(r => r.CODIGO == codCliente && r.TIPO == TipoCliente && (!somenteAtivos || r.DATADELETE == null));
        }

        /// <summary>The collaborator when it holds the function codFuncao; null otherwise.</summary>
        public CONTATOS SelecionarColaborador(int codContato, bool somenteAtivos, int codFuncao)
        {
            return Db.CONTATOS.FirstOrDefault(r => r.CODIGO == codContato && r.TIPO == TipoColaborador
                && (!somenteAtivos || r.DATADELETE == null)
                && r.CONTATOFUNCAO.Any(f => f.CODIGOFUNCAO == codFuncao));
        }

        /// <summary>The customer of the order, or else the contact of its delivery; null when it has none.</summary>
        public CONTATOS SelecionarPorPedido(int codPedido)
        {
            var codigos = Db.PEDIDOS.AsNoTracking()
                .Where(p => p.CODIGO == codPedido)
                .Select(p => new { p.CODIGOCONTATOCLIENTE, CodigoContatoDelivery = (int?)p.DELIVERY.CODIGOCONTATO })
                .FirstOrDefault();

            var codContato = codigos?.CODIGOCONTATOCLIENTE ?? codigos?.CodigoContatoDelivery;
            if (codContato == null)
                return null;

            return Db.CONTATOS.FirstOrDefault(r => r.CODIGO == codContato.Value);
        }
    }
}
