using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Clientes;
using Consumer.ServiceAbstractions.Services.Clientes.Models;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Consumer.Services.V20.Clientes
{
    public class ClienteUnificacaoService : ServiceUnit, IClienteUnificacaoService
    {
        private const string NivelExata = "EXATA";
        private const string NivelProvavel = "PROVAVEL";
        private const string NivelFraca = "FRACA";

        // Dedup determinístico: cada candidato (codigo) entra em no máximo 1 grupo.
        // Itera EXATA → PROVAVEL → FRACA, marcando os codigos já usados. Assim:
        // - Quem tem CPF ou telefone coincidente aparece em EXATA/PROVAVEL e fica
        //   fora do FRACA, evitando que a mesma pessoa apareça 2x na tela.
        // - Registros sem código (Codigo nulo) sempre passam — não há como marcar uso,
        //   então podem aparecer em múltiplos níveis.
        private static List<GrupoUnificacaoModel> MontarGrupos<TChaveGrupo>(
            IEnumerable<ClienteUnificacaoModel> candidatos,
            Func<ClienteUnificacaoModel, TChaveGrupo> obterChaveGrupo,
            string nivelConfianca,
            HashSet<int> codigosUsados)
        {
            // Members whose Codigo is already taken by a higher level are dropped before grouping.
            // Only keys shared by at least two remaining candidates become groups, so a lone match
            // at this level yields nothing.
            var grupos = candidatos
                .Where(candidato => !candidato.Codigo.HasValue || !codigosUsados.Contains(candidato.Codigo.Value))
                .GroupBy(obterChaveGrupo)
                .Select(grupo => grupo.ToList())
                .Where(membros => membros.Count >= 2)
                .Select(membros => AgregarGrupo(membros, nivelConfianca))
                .ToList();

            // Marca todos os codigos que entraram em algum membro deste grupo como usados,
            // de modo que o próximo nível (PROVAVEL/FRACA) não os re-agrupe.
            foreach (var grupoFeito in grupos)
            {
                // All members of each finished group are marked as used, not only the suggested
                // principal. This is why the calls in PesquisarGrupos must run in the order EXATA,
                // PROVAVEL, FRACA and share one set.
                foreach (var membro in grupoFeito.Membros)
                {
                    if (membro.Codigo.HasValue)
                        codigosUsados.Add(membro.Codigo.Value);
                }
            }

            return grupos;
        }

        // Unificação segura:
        // 1. NÃO deleta os secundários fisicamente (apenas marca DATADELETE).
        // 2. Re-aponta os secundários existentes do cadastro unificado para o pai raiz.
        // 3. Marca o cadastro secundário como unificado (CODIGOCONTATOPRINCIPAL).
        // 4. Registra a unificação em CONTATO_CONSOLIDADO.

        public ListResponse<ClienteUnificacaoModel> Pesquisar(PesquisaClienteUnificacaoParam param)
        {
            try
            {
                return new ListResponse<ClienteUnificacaoModel>(Options.CmdUnit.ContatoConsolidadoCmd.PesquisarUnificacao(param.NivelConfianca));
            }
            catch (ResponseException Ex)
            {
                Logger?.WriteException(Ex);
                return Ex.Response.ToListResponse<ClienteUnificacaoModel>();
            }
            catch (Exception Ex)
            {
                Logger?.WriteException(Ex);
                return new ListResponse<ClienteUnificacaoModel>(Ex);
            }
        }

        // Valida se os secundários da lista podem ser unificados (pedidos em aberto, fiado,
        // cashback, pontos de fidelidade). Regra: cada cliente vinculado ao mesmo principal
        // NÃO pode ter pendências — caso contrário a unificação apaga/mistura essas
        // informações importantes do contato secundário. O principal pode ter pendências
        // próprias e ainda assim é unificado.
        //
        // Devolve uma mensagem por cliente secundário com todas as regras violadas.
        private List<string> ValidarRegrasUnificacaoLote(ClienteUnificacaoLoteRequest request, List<ClienteUnificacaoModel> listaOriginal)
        {
            var secundariosIds = request.CodigosContatoSecundarios.ToHashSet();

            // Only items whose Codigo is in the secondary list are checked. The principal is never
            // in that list, so its own pending balances never block the merge.
            var violadores = listaOriginal
                .Where(x => x.Codigo.HasValue && secundariosIds.Contains(x.Codigo.Value))
                .ToList();

            var mensagens = new List<string>();

            foreach (var cliente in violadores)
            {
                var regrasQuebradas = new List<string>();

                if (cliente.PedidosEmAberto)
                    regrasQuebradas.Add(cliente.QuantidadePedidosEmAberto > 1
                        ? $"{cliente.QuantidadePedidosEmAberto} pedidos em aberto"
                        : "pedido em aberto");

                // A positive current-account balance is an amount the customer owes. It blocks the
                // merge together with the fiado block flag. When only the flag is set, the message
                // shows R$ 0.
                if (cliente.BloqueadoFiado || (cliente.SaldoAtualContaCorrente ?? 0) > 0)
                    regrasQuebradas.Add($"fiado (R$ {(cliente.SaldoAtualContaCorrente ?? 0):N2})");

                // A negative balance is credit in the customer's favour and also blocks. For
                // example, -50 is reported as 50 via Math.Abs. Zero passes both checks.
                if ((cliente.SaldoAtualContaCorrente ?? 0) < 0)
                    regrasQuebradas.Add($"saldo a favor (R$ {Math.Abs(cliente.SaldoAtualContaCorrente!.Value):N2})");

                if (cliente.SaldoCashback > 0)
                    regrasQuebradas.Add($"cashback (R$ {cliente.SaldoCashback:N2})");

                if (cliente.SaldoPontosFidelidade > 0)
                    regrasQuebradas.Add($"pontos de fidelidade ({cliente.SaldoPontosFidelidade:N0} pontos)");

                if (cliente.BloqueadoFidelidade)
                    regrasQuebradas.Add("bloqueio de fidelidade");

                // Customers with no broken rule produce no message, so an empty list means the
                // batch may proceed.
                if (regrasQuebradas.Count > 0)
                    mensagens.Add($"Cliente {cliente.Nome} possui: {string.Join(", ", regrasQuebradas)}.");
            }

            return mensagens;
        }

        public IExecutionResponse UnificarPorLista(List<ClienteUnificacaoModel> lista, int? codigoUsuarioLogado, int? codigoUsuarioAutorizou)
        {
            try
            {
                var request = CriarRequestUnificacao(lista, codigoUsuarioLogado, codigoUsuarioAutorizou);

                // Regra de negócio: validar restrições antes de permitir a unificação
                var erros = ValidarRegrasUnificacaoLote(request, lista);
                if (erros.Any())
                {
                    // Every secondary with pending items is reported at once, and nothing is
                    // written because Unificar is never reached.
                    return new ExecutionResponse(false, "Existem validações")
                    {
                        ErrorMessages = erros
                    };
                }

                return Unificar(request);
            }
            catch (Exception Ex)
            {
                Logger?.WriteException(Ex);
                // Setup or validation exceptions are returned as a failed response carrying the
                // exception message. Nothing has been written at that point.
                var retorno = new SingleResponse<bool>(false, Ex.Message);
                return retorno;
            }
        }

        private ClienteUnificacaoLoteRequest CriarRequestUnificacao(List<ClienteUnificacaoModel> lista, int? codigoUsuarioLogado, int? codigoUsuarioAutorizou)
        {
            if (lista == null || lista.Count == 0)
                throw new Exception("Lista de clientes vazia.");

            // Only the first item with Selecionado set is taken as principal. Any other selected
            // items are treated as candidate secondaries.
            var principal = lista.Find(x => x.Selecionado);

            if (principal == null || principal.Codigo == null)
                throw new Exception("Nenhum cliente principal selecionado.");

            // Items without Codigo, the principal itself, and items that do not match it at its
            // confidence level are silently dropped. An error is raised only if none remain.
            List<int> secundarios = new();

            foreach (var item in lista)
            {
                if (item.Codigo == null)
                    continue;

                if (item.Codigo == principal.Codigo)
                    continue;

                // Só entra quem pertence ao mesmo grupo do principal no nível de confiança;
                // os demais itens da seleção são simplesmente filtrados daqui.
                if (!MesmoGrupo(principal, item, principal.NivelConfianca))
                    continue;

                secundarios.Add(item.Codigo.Value);
            }

            if (secundarios.Count == 0)
                throw new Exception("Nenhum cliente válido para unificação.");

            return new ClienteUnificacaoLoteRequest
            {
                CodigoContatoPrincipal = principal.Codigo.Value,
                CodigosContatoSecundarios = secundarios,
                CodigoUsuarioLogado = codigoUsuarioLogado,
                CodigoUsuarioAutorizou = codigoUsuarioAutorizou,
                Observacao = new string($"Unificação automática. Principal: {principal.Nome} (Confiança: {principal.NivelConfianca})".Take(255).ToArray())
            };
        }
        // Folha genuína "mesmo tipo": o candidato tem exatamente o(s) mesmo(s) campos discriminantes
        // do principal — igualdade dos discriminantes é relação de equivalência, então candidatos
        // destes grupos formam cliques fechados (cadeia transitiva A~B~C vira um grupo único).
        private static bool MesmoGrupo(ClienteUnificacaoModel pai, ClienteUnificacaoModel item, string nivelConfianca)
        {
            var nomeIgual = CamposIguais(item.Nome, pai.Nome);
            var cpfIgual = CamposIguaisNorm(NormCpf(item.CpfCnpj), NormCpf(pai.CpfCnpj));
            var foneIgual = CamposIguaisNorm(NormFone(item.FonePrincipal), NormFone(pai.FonePrincipal));

            // The level is compared case-insensitively. A null or unknown level falls through to
            // name-only matching.
            switch (nivelConfianca?.ToUpperInvariant())
            {
                case NivelExata:
                    return nomeIgual && cpfIgual;
                case NivelProvavel:
                    return nomeIgual && foneIgual;
                default: // FRACA (fallback conservador)
                    return nomeIgual;
            }
        }

        private static string Norm(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;

            var t = s.Trim();
            if (t.Length == 0) return null;

            // Remove acentuação e normaliza para uppercase
            var normalized = t.ToUpperInvariant().Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            foreach (var c in normalized)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static bool CamposIguais(string a, string b)
        {
            var na = Norm(a);
            var nb = Norm(b);
            // Null, empty or blank names never match, not even each other. Two unnamed records are
            // never considered the same person.
            if (na is null || nb is null) return false;
            return na == nb;
        }


        private static string NormFone(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;

            // mantém apenas dígitos (remove +, espaços, parênteses, traços etc.)
            var sb = new StringBuilder();
            // Only digits are kept, so "(11) 9999-0000" and "11 99990000" compare equal. No
            // area-code or country-prefix normalization is done.
            foreach (var ch in s)
                if (char.IsDigit(ch)) sb.Append(ch);

            var t = sb.ToString();
            return t.Length == 0 ? null : t;
        }

        private static string NormCpf(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;

            // Remove formatação (pontos, traços, barras) e qualquer caractere não numérico
            // ANTES de validar, para que "123.456.789-00" não vire null no check.
            var cleaned = s.RetornarCnpjCpfSemMascara();
            // Only 11-digit (CPF) or 14-digit (CNPJ) values count. Any other length, such as a
            // partial document, is treated as absent and never matches.
            if (cleaned.Length != 11 && cleaned.Length != 14) return null;
            // Garantia extra: se sobrar algo não-numérico (caso degenerado), descarta
            if (!cleaned.All(caractere => caractere >= '0' && caractere <= '9')) return null;

            return cleaned;
        }

        private static bool CamposIguaisNorm(string a, string b)
        {
            // Caller já normalizou (NormFone/NormCpf retornam null para vazio/degenerado).
            // Esta função só compara, mantendo a assinatura para preservar os call sites.
            if (a is null || b is null) return false;
            return a == b;
        }

        /// <summary>
        /// Score ranges from 0 to 11, one point per filled field. It is used only as a tie-breaker
        /// when suggesting the principal.
        /// </summary>
        private static int ContarCamposPreenchidos(ClienteUnificacaoModel m)
        {
            int score = 0;
            if (!string.IsNullOrWhiteSpace(m.Email)) score++;
            if (!string.IsNullOrWhiteSpace(m.FonePrincipal)) score++;
            if (!string.IsNullOrWhiteSpace(m.FoneCelular)) score++;
            if (m.DataNascimento.HasValue) score++;
            if (!string.IsNullOrWhiteSpace(m.Logradouro)) score++;
            if (!string.IsNullOrWhiteSpace(m.Numero)) score++;
            if (!string.IsNullOrWhiteSpace(m.Bairro)) score++;
            if (!string.IsNullOrWhiteSpace(m.Cidade)) score++;
            if (!string.IsNullOrWhiteSpace(m.Uf)) score++;
            if (!string.IsNullOrWhiteSpace(m.Cep)) score++;
            if (!string.IsNullOrWhiteSpace(m.RgOuIe)) score++;

            return score;
        }

        // ─────────────── Unificação em cascata ───────────────

        // Sobe a cadeia de pais até chegar à raiz (CODIGOCONTATOPRINCIPAL == null). Usa
        // Find() simples no UnitOfWork (mesma transação, lê entidades modificadas ainda
        // não comitadas).
        private int ResolverPaiRaiz(int codigoContato)
        {
            var contato = Options.Unit.Contato.Find(codigoContato);
            // The walk assumes the parent chain has no cycles and ends at the first contact
            // without a parent. If a link cannot be loaded, the original code is returned.
            while (contato != null && contato.CODIGOCONTATOPRINCIPAL.HasValue)
            {
                contato = Options.Unit.Contato.Find(contato.CODIGOCONTATOPRINCIPAL.Value);
            }
            return contato?.CODIGO ?? codigoContato;
        }

        // Re-aponta TODOS os filhos diretos do código antigo (que está virando folha)
        // para o pai raiz novo. Garante que não fique nenhum contato órfão de pai
        // apontando para código que não é mais raiz.
        private void ReenraizarSecundariosExistentes(int codigoAntigo, int codigoPaiRaiz)
        {
            // Direct children of the contact being merged move to the root, so every contact
            // points at most one level below a root.
            var secundariosExistentes = Options.Unit.Contato.ListarSecundarios(codigoAntigo);
            foreach (var filho in secundariosExistentes)
            {
                filho.CODIGOCONTATOPRINCIPAL = codigoPaiRaiz;
                // Children with an empty ARQUIVARFIADO get Nao when re-pointed, matching what is
                // done to the merged contact itself.
                if (string.IsNullOrEmpty(filho.ARQUIVARFIADO))
                    filho.ARQUIVARFIADO = OpcoesSN.Nao;
                Options.Unit.Contato.Modify(filho);
            }
        }

        // Move cada integração ATIVA do contato secundario para o primario (CODIGOCONTATO
        // re-apontado). O unique index (ORIGEM + CODIGOESTABELECIMENTO + CODIGOCONTATO)
        // impede duplicação: se o primario JÁ TEM uma integração ativa naquela mesma
        // origem, marcamos o registro do secundario como inativo
        // (DATADELETE = now) em vez de tentar re-apontar no UPDATE (teria violado o
        // unique).
        private void TransferirIntegracoesParaPrincipal(int codigoSecundario, int codigoPrincipal)
        {
            var integracoesDoSecundario = Options.Unit.ClienteIntegracao.ListarAtivosDoContato(codigoSecundario);
            foreach (var integracao in integracoesDoSecundario)
            {
                // The principal is checked per origin before moving anything. A duplicate origin
                // is soft-deleted instead of re-pointed to avoid the unique index on origin,
                // establishment and contact.
                if (Options.Unit.ClienteIntegracao.ExisteParaContatoEOrigem(codigoPrincipal, integracao.ORIGEM))
                {
                    integracao.DATADELETE = DateTime.Now; // colapsa unicidade descartando duplicata
                }
                else
                {
                    integracao.CODIGOCONTATO = codigoPrincipal;
                    integracao.DATAUPDATE = DateTime.Now;
                }
                Options.Unit.ClienteIntegracao.Modify(integracao);
            }
        }

        private SingleResponse<bool> Unificar(ClienteUnificacaoLoteRequest request)
        {
            SingleResponse<bool>? retorno = null;
            string? transactionId = null;

            try
            {
                if (request == null)
                    throw new Exception("Request de unificação inválido.");

                if (request.CodigoContatoPrincipal <= 0)
                    throw new Exception("Código do contato principal inválido.");

                if (request.CodigosContatoSecundarios == null || request.CodigosContatoSecundarios.Count == 0)
                    throw new Exception("Nenhum contato filho informado para unificação.");

                // The transaction starts only after the argument checks. An early throw leaves
                // transactionId null, so the finally block neither commits nor rolls back.
                transactionId = Options.Unit.StartTransaction();

                // Cascata: os secundários ficam pendurados no pai raiz do principal.
                var codigoPaiRaiz = ResolverPaiRaiz(request.CodigoContatoPrincipal);

                foreach (var codigoSecundario in request.CodigosContatoSecundarios)
                {
                    var contatoSecundario = Options.Unit.Contato.Find(codigoSecundario, true);
                    // A secondary that cannot be loaded is skipped without error and without a
                    // CONTATO_CONSOLIDADO row.
                    if (contatoSecundario == null)
                        continue;

                    contatoSecundario.CODIGOCONTATOPRINCIPAL = codigoPaiRaiz;
                    // The merged contact is soft-deleted and kept in the tree under the root. Its
                    // history stays reachable through CODIGOCONTATOPRINCIPAL.
                    contatoSecundario.DATADELETE = DateTime.Now;
                    if (string.IsNullOrEmpty(contatoSecundario.ARQUIVARFIADO))
                        contatoSecundario.ARQUIVARFIADO = OpcoesSN.Nao;

                    Options.Unit.Contato.Modify(contatoSecundario);

                    // O contato continua na árvore como filho do pai raiz; seus filhos
                    // diretos são re-apontados para o mesmo pai raiz.
                    ReenraizarSecundariosExistentes(codigoSecundario, codigoPaiRaiz);

                    // Integrations go to the root, not to the requested principal, consistent with
                    // the re-parenting above.
                    TransferirIntegracoesParaPrincipal(codigoSecundario, codigoPaiRaiz);

                    var consolidado = new CONTATOCONSOLIDADO
                    {
                        CODIGOCONTATOPRINCIPAL = codigoPaiRaiz,
                        CODIGOCONTATOSECUNDARIO = codigoSecundario,
                        OBSERVACAO = request.Observacao,
                        CODIGOUSUARIOLOGADO = request.CodigoUsuarioLogado,
                        CODIGOUSUARIOAUTORIZOU = request.CodigoUsuarioAutorizou,
                        CRIADOEM = DateTime.Now
                    };

                    Options.Unit.ContatoConsolidado.Add(consolidado);
                }

                retorno = new SingleResponse<bool>(true);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = new SingleResponse<bool>(false, Resources.Services.PadraoRes.ErroAoSalvar);
            }
            finally
            {
                if (transactionId != null)
                {
                    // The batch is atomic. Any exception for one secondary rolls back every
                    // secondary in the request.
                    if (retorno?.Success == true)
                        Options.Unit.CommitTransaction(transactionId);
                    else
                        Options.Unit.RollbackTransaction(transactionId);
                }
            }

            return retorno;
        }

        public ListResponse<GrupoUnificacaoModel> PesquisarGrupos()
        {
            try
            {
                var candidatos = Options.CmdUnit.ContatoConsolidadoCmd.PesquisarCandidatosUnificacao().ToList();

                // Cada candidato aparece no nível mais alto disponível (EXATA > PROVAVEL > FRACA).
                // Qualquer candidato já visto em um grupo é pulado nos níveis inferiores.
                var codigosUsados = new HashSet<int>();

                // The order of these three calls is the priority. A candidate grouped here by name
                // plus CPF never reappears in the phone or name-only groups.
                var gruposExata = MontarGrupos(
                    candidatos.Where(c => NormCpf(c.CpfCnpj) != null),
                    c => (c.NomeGrupo, NormCpf(c.CpfCnpj)),
                    NivelExata,
                    codigosUsados);

                var gruposProvavel = MontarGrupos(
                    candidatos.Where(c => NormFone(c.FonePrincipal) != null),
                    c => (c.NomeGrupo, NormFone(c.FonePrincipal)),
                    NivelProvavel,
                    codigosUsados);

                var gruposFraca = MontarGrupos(
                    candidatos,
                    c => c.NomeGrupo,
                    NivelFraca,
                    codigosUsados);

                var todosGrupos = gruposExata
                    .Concat(gruposProvavel)
                    .Concat(gruposFraca)
                    .OrderBy(g => OrdemNivel(g.NivelConfianca))
                    .ThenBy(g => g.NomePrincipal)
                    .ToList();

                return new ListResponse<GrupoUnificacaoModel>(todosGrupos);
            }
            catch (ResponseException Ex)
            {
                Logger?.WriteException(Ex);
                return Ex.Response.ToListResponse<GrupoUnificacaoModel>();
            }
            catch (Exception Ex)
            {
                Logger?.WriteException(Ex);
                return new ListResponse<GrupoUnificacaoModel>(Ex);
            }
        }

        public SingleResponse<ClienteUnificacaoModel> AtualizarMembro(int codigo)
        {
            try
            {
                return new SingleResponse<ClienteUnificacaoModel>(Options.CmdUnit.ContatoConsolidadoCmd.PesquisarPorCodigo(codigo));
            }
            catch (ResponseException Ex)
            {
                Logger?.WriteException(Ex);
                return Ex.Response.ToSingleResponse<ClienteUnificacaoModel>();
            }
            catch (Exception Ex)
            {
                Logger?.WriteException(Ex);
                return new SingleResponse<ClienteUnificacaoModel>(Ex);
            }
        }

        private static GrupoUnificacaoModel AgregarGrupo(List<ClienteUnificacaoModel> membros, string nivelConfianca)
        {
            // Confiança definida pelo nível do agrupamento, não recalculada — garante que
            // as 3 seções da tela usem o mesmo eixo determinístico CPF > Telefone > Nome.
            foreach (var membro in membros)
                membro.NivelConfianca = nivelConfianca;

            // Suggested principal, in priority order: most orders, then a valid CPF, then more
            // filled fields, then the latest order, then the lowest Codigo. The last key makes the
            // choice deterministic when everything else ties.
            var principal = membros
                .OrderByDescending(m => m.TotalPedidos)
                .ThenByDescending(m => !string.IsNullOrEmpty(NormCpf(m.CpfCnpj)))
                .ThenByDescending(m => ContarCamposPreenchidos(m))
                .ThenByDescending(m => m.DataUltimoPedido ?? DateTime.MinValue)
                .ThenBy(m => m.Codigo)
                .First();

            // Channels are deduplicated ignoring case after trimming. For example "loja, LOJA
            // ,balcao" yields two channels, and empty entries from ",," are skipped.
            var canais = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var m in membros)
            {
                if (string.IsNullOrEmpty(m.Origens)) continue;

                foreach (var origem in m.Origens.Split(','))
                {
                    var canal = origem.Trim().ToUpperInvariant();
                    if (string.IsNullOrEmpty(canal)) continue;

                    canais.Add(canal);
                }
            }

            var info = new List<string>();
            if (!string.IsNullOrEmpty(principal.CpfCnpj)) info.Add($"CPF: {principal.CpfCnpj}");
            if (!string.IsNullOrEmpty(principal.FonePrincipal)) info.Add($"Tel: {principal.FonePrincipal}");

            return new GrupoUnificacaoModel
            {
                NivelConfianca = nivelConfianca,
                CodigoPrincipalSugerido = principal.Codigo ?? 0,
                NomePrincipal = principal.Nome?.Trim(),
                InfoPrincipal = string.Join(" · ", info),
                TotalCadastros = membros.Count,
                Coincidencias = DerivarCoincidencias(nivelConfianca),
                TotalPedidos = membros.Sum(m => m.TotalPedidos),
                Origens = string.Join(", ", canais),
                DataUltimoPedido = membros.Max(m => m.DataUltimoPedido),
                ChaveGrupo = $"{nivelConfianca}|{principal.NomeGrupo}",
                Membros = membros,
                MotivoPrincipal = DescreverMotivoPrincipal(principal)
            };
        }

        private static string DescreverMotivoPrincipal(ClienteUnificacaoModel principal)
        {
            var motivos = new List<string>();
            if (principal.TotalPedidos > 0) motivos.Add("mais pedidos");
            if (NormCpf(principal.CpfCnpj) != null) motivos.Add("CPF válido");
            if (ContarCamposPreenchidos(principal) > 0) motivos.Add("cadastro completo");
            return motivos.Count > 0 ? $"Sugerido: {string.Join(", ", motivos)}" : "Sugerido automaticamente";
        }

        private static string DerivarCoincidencias(string nivel)
        {
            // Null or unknown levels are labelled name-only, matching the fallback in MesmoGrupo.
            return nivel?.ToUpperInvariant() switch
            {
                NivelExata => "Nome, CPF",
                NivelProvavel => "Nome, Telefone",
                _ => "Nome"
            };
        }

        private static int OrdemNivel(string nivel)
        {
            // Gives the sort rank for sections on screen, with EXATA first. Unknown levels sort
            // last.
            return nivel?.ToUpperInvariant() switch
            {
                NivelExata => 0,
                NivelProvavel => 1,
                _ => 2
            };
        }

        public ListResponse<ClienteUnificacadoLogModel> PesquisarLog(PesquisaClienteUnificacadoLogParam param)
        {
            try
            {
                return new ListResponse<ClienteUnificacadoLogModel>(Options.CmdUnit.ContatoConsolidadoCmd.PesquisarLog(param));
            }
            catch (ResponseException Ex)
            {
                Logger?.WriteException(Ex);
                return Ex.Response.ToListResponse<ClienteUnificacadoLogModel>();
            }
            catch (Exception Ex)
            {
                Logger?.WriteException(Ex);
                return new ListResponse<ClienteUnificacadoLogModel>(Ex);
            }
        }
    }
}
