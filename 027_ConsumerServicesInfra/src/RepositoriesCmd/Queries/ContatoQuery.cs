/*
 * Builds parameterized SQL commands (ISqlCmd) over the Contatos table and related tables, in a
 * dialect using SELECT FIRST n and LIST aggregates. The commands cover the next code of a given
 * type, duplicate checks by CPF/CNPJ, main phone or e-mail, and two variants of the client
 * listing. CreateListagemClientes gets its WHERE fragment as plain text from
 * BuildFiltrosListarClientes and binds the placeholders that fragment uses itself.
 * CreateListagemClientes02 instead receives a command from BuildFiltrosListarClientes02 that
 * carries both the fragment and its parameters. Both variants embed tag codes as literals after
 * SanitizarCodigosTag keeps only entries that parse as long.
 */
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    public static class ContatoQuery
    {
        /// <summary>
        /// Returns at most one row: the smallest CODIGO above codAtual with the given TIPO and no
        /// DATADELETE. For example, with active codes 3, 7 and 9 and codAtual 7, the row is 9. With
        /// codAtual 9 there is no row at all.
        /// </summary>
        public static ISqlCmd CreateSelecaoProximoCodigo(int codAtual, string tipo)
        {
            var sql = new StringBuilder();
            sql.AppendLine("select first 1 ");
            sql.AppendLine("  CODIGO ");
            sql.AppendLine("from CONTATOS ");
            sql.AppendLine("where ");
            sql.AppendLine("  CODIGO > @Codigo and ");
            sql.AppendLine("  TIPO = @Tipo and ");
            sql.AppendLine("  DATADELETE is null ");
            sql.AppendLine("order by ");
            sql.AppendLine("  CODIGO; ");

            ISqlCmd cmd = new SqlCmd(sql.ToString());
            cmd.Parameters.Add(new SqlCmdParam("@Codigo", codAtual));
            cmd.Parameters.Add(new SqlCmdParam("@Tipo", tipo));

            return cmd;
        }

        /// <summary>
        /// The text of the single query depends on whether a search term or tag filter is present.
        /// With neither and a Limit, a grouped CTE picks the newest N contacts first. Otherwise
        /// every matching contact is listed and order counts come from correlated subqueries.
        /// </summary>
        public static ISqlCmd CreateListagemClientes(ListagemClienteParam param)
        {
            string termoPesquisa = param.TermoPesquisa ?? "";
            string tagFiltro = param.TagFiltro ?? "";
            // Any term or tag makes this a full search: results are sorted by name, and Limit is
            // ignored because the FIRST clause only exists in the limited branch.
            bool buscaCompleta = !string.IsNullOrEmpty(termoPesquisa) || !string.IsNullOrEmpty(tagFiltro);

            // The same fragment is placed either inside the ContatosOrdenados CTE or in the
            // TotalContatos WHERE, depending on the branch chosen below. In both places it refers
            // to alias c.
            string filtrosWhere = BuildFiltrosListarClientes(param, termoPesquisa, tagFiltro);

            // DataOrdenacao is produced by both branches: inside the ContatosOrdenados CTE in the
            // limited branch, and by the outer CASE otherwise. So the DESC ordering always has a
            // column to sort on.
            string orderBy = buscaCompleta
                ? "ORDER BY tc.Nome ASC"
                : "ORDER BY DataOrdenacao DESC";

            // A correlated subquery over tc.Codigo that lists each contact's distinct tag
            // descriptions. Its leading comma lets it be appended directly after another select
            // item.
            string cteTags = param.IncluirTags
                ? @",
  (SELECT LIST(DISTINCT t.Descricao, ', ')
     FROM ContatoTag ct
     JOIN Tag t ON t.Codigo = ct.CodigoTag
    WHERE ct.CodigoContato = tc.Codigo) AS Tags"
                : "";

            string cteLimit;
            string joinParam;
            string whereExtra;

            string selectExtraInterno;
            string selectExtraExterno;

            // The limited branch applies filters and FIRST inside ContatosOrdenados, then
            // TotalContatos inner-joins to it, so only those N contacts are expanded. That is why
            // whereExtra stays empty here. In the CASE, a contact without orders has a NULL MAX,
            // the comparison is not true, and DataInsert is used instead.
            if (!buscaCompleta && param.Limit.HasValue)
            {
                // The string ends by opening the TotalContatos CTE; the closing parenthesis comes
                // from sqlText after whereExtra.
                cteLimit = $@"WITH ContatosOrdenados AS (
  SELECT FIRST {param.Limit.Value}
    c.Codigo,
    COUNT(p.Codigo)       AS QtdPedidos,
    MAX(p.DataFechamento) AS DataUltimoPedido,
    CASE
      WHEN MAX(p.DataFechamento) > CAST(c.DataInsert AS TIMESTAMP)
      THEN MAX(p.DataFechamento)
      ELSE CAST(c.DataInsert AS TIMESTAMP)
    END AS DataOrdenacao
  FROM Contatos c
  LEFT JOIN Pedidos p ON p.CodigoContatoCliente = c.Codigo AND p.DataDelete IS NULL
  WHERE c.Tipo = 'CF'
    {filtrosWhere}
  GROUP BY c.Codigo, c.DataInsert
  ORDER BY DataOrdenacao DESC
),
TotalContatos AS (";

                // The leading newline keeps the join on its own line after "FROM Contatos c".
                joinParam = "\n  INNER JOIN ContatosOrdenados co ON co.Codigo = c.Codigo";
                whereExtra = "";

                selectExtraInterno = @"    co.QtdPedidos,
    co.DataUltimoPedido,
    co.DataOrdenacao";

                // DataOrdenacao already arrives through tc.* from the CTE, so only the optional
                // tags column is added outside.
                selectExtraExterno = cteTags;
            }
            else
            {
                // Without a limit, one CTE holds every filtered contact. DataOrdenacao must be
                // computed in the outer select because it needs DataUltimoPedido from that CTE.
                cteLimit = @"WITH TotalContatos AS (";

                joinParam = "";

                // filtrosWhere is empty or starts with " AND", so it continues the Tipo condition
                // directly.
                whereExtra = $@"  WHERE c.Tipo = 'CF'
    {filtrosWhere}";

                // NULL DataFechamento values are excluded explicitly, so DataUltimoPedido is NULL
                // for a contact whose orders have no closing date.
                selectExtraInterno = @"    (SELECT COUNT(p2.Codigo)
       FROM Pedidos p2
      WHERE p2.CodigoContatoCliente = c.Codigo
        AND p2.DataDelete IS NULL)         AS QtdPedidos,
    (SELECT MAX(p2.DataFechamento)
       FROM Pedidos p2
      WHERE p2.CodigoContatoCliente = c.Codigo
        AND p2.DataDelete IS NULL
        AND p2.DataFechamento IS NOT NULL) AS DataUltimoPedido";

                // The same greater-of rule as the limited CTE: the later of the last order date
                // and DataInsert, falling back to DataInsert when there is no order date. The tags
                // column, when requested, follows it.
                selectExtraExterno = $@",
  CASE
      WHEN tc.DataUltimoPedido > CAST(tc.DataInsert AS TIMESTAMP)
      THEN tc.DataUltimoPedido
      ELSE CAST(tc.DataInsert AS TIMESTAMP)
    END AS DataOrdenacao{cteTags}";
            }

            // The select list ends with "DescricaoClienteOrigem," so selectExtraInterno must begin
            // with a column. Address fields prefer the joined Endereco row, where Principal is 1
            // or NULL and not deleted, and fall back to the contact's own columns when that row or
            // field is missing.
            string sqlText = $@"{cteLimit}
  SELECT
    c.Codigo,
    c.Nome,
    c.FonePrincipal,
    c.FoneCelular,
    c.FoneRecados,
    c.Email,
    COALESCE(e.Logradouro,      c.Endereco)       AS Endereco,
    COALESCE(e.Numero,          c.Numero)          AS Numero,
    COALESCE(e.Bairro,          c.Bairro)          AS Bairro,
    COALESCE(e.Cidade,          c.Cidade)          AS Cidade,
    COALESCE(e.Uf,              c.Uf)              AS Uf,
    COALESCE(e.Cep,             c.Cep)             AS Cep,
    COALESCE(e.Complemento,     c.Complemento)     AS Complemento,
    COALESCE(e.Referencia,      c.Referencia)      AS Referencia,
    COALESCE(e.CodigoMunicipio, c.CodigoMunicipio) AS CodigoMunicipio,
    e.CodigoPais,
    c.CnpjOuCpf,
    c.RgOuIe,
    c.CodigoTaxaEntrega,
    c.DataNascimento,
    EXTRACT(MONTH FROM c.DataNascimento) AS AniversarioMes,
    EXTRACT(DAY   FROM c.DataNascimento) AS AniversarioDia,
    c.LimiteCreditoContaCorrente,
    c.BloquearVendaAposLimite,
    c.SaldoAtualContaCorrente,
    c.ComissaoColaborador,
    c.CodigoClienteOrigem,
    c.Sexo,
    c.DataInsert,
    c.Lat,
    c.Lon,
    c.DataDelete,
    c.CodigoTipoDocumentoDestinatario,
    c.IcmsDesonDiminuiValorNF,
    cl.Descricao                        AS DescricaoClienteOrigem,
{selectExtraInterno}
  FROM Contatos c{joinParam}
  LEFT JOIN ClienteOrigem cl ON cl.Codigo = c.CodigoClienteOrigem
  LEFT JOIN Endereco e
         ON e.CodigoContato = c.Codigo
        AND e.DataDelete IS NULL
        AND (e.Principal = 1 OR e.Principal IS NULL)
  {whereExtra}
)
SELECT tc.*{selectExtraExterno}
FROM TotalContatos tc
{orderBy}";

            // Parameters are added only for placeholders the filters actually wrote. Tag codes
            // need none because they are embedded as literals.
            ISqlCmd cmd = new SqlCmd(sqlText);

            if (!string.IsNullOrEmpty(termoPesquisa))
            {
                // Wrapping in % makes LIKE match the term anywhere in the column.
                cmd.Parameters.Add(new SqlCmdParam("@TermoPesquisa", $"%{termoPesquisa}%"));

                // These are exactly the filter cases whose SQL in BuildFiltrosListarClientes
                // references @TermoPesquisaSomenteNumeros. The two lists must change together, or
                // the command will lack a binding or carry an unused one.
                if (param.Filtro == TipoFiltroCliente.TodosOsCampos ||
                    param.Filtro == TipoFiltroCliente.Telefone ||
                    param.Filtro == TipoFiltroCliente.CpfCnpj)
                {
                    // The % signs are not digits and drop out, leaving only the term's digits. For
                    // example, "(11) 9876" becomes "119876".
                    string termoNumeros = new string(
                        $"%{termoPesquisa}%".Where(char.IsDigit).ToArray());
                    // Fewer than three digits falls back to "%NULL%". Then the digit comparisons
                    // match only a stripped column that contains the text NULL: "12" gives
                    // "%NULL%", while "123" gives "%123%".
                    string paramNumeros = termoNumeros.Length >= 3
                        ? $"%{termoNumeros}%"
                        : "%NULL%";
                    cmd.Parameters.Add(new SqlCmdParam("@TermoPesquisaSomenteNumeros", paramNumeros));
                }
            }

            return cmd;
        }

        private static string BuildFiltrosListarClientes(ListagemClienteParam param, string termoPesquisa, string tagFiltro)
        {
            string filtros = "";

            // Unless deleted contacts are requested, only rows with no DataDelete pass.
            if (!param.ExibirExcluidos)
            {
                filtros += " AND c.DataDelete IS NULL";
            }

            if (!string.IsNullOrEmpty(termoPesquisa))
            {
                // A Filtro value not listed here adds no term condition, although the caller still
                // binds @TermoPesquisa.
                switch (param.Filtro)
                {
                    case TipoFiltroCliente.TodosOsCampos:
                        // Phones are stripped of '-', ' ', '(' and ')', and CnpjOuCpf of '-', ' ',
                        // '/' and '.', before comparison with the digits-only pattern. Name,
                        // Endereco and Bairro are compared with the raw term.
                        filtros += @" AND (
              (c.Nome LIKE @TermoPesquisa)
              OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
              OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FoneCelular,   '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
              OR (c.Endereco LIKE @TermoPesquisa)
              OR (c.Bairro   LIKE @TermoPesquisa)
              OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";
                        break;
                    case TipoFiltroCliente.Nome:
                        filtros += " AND (c.Nome LIKE @TermoPesquisa)";
                        break;
                    case TipoFiltroCliente.EnderecoBairro:
                        filtros += @" AND (
              (c.Endereco LIKE @TermoPesquisa)
              OR (c.Bairro LIKE @TermoPesquisa))";
                        break;
                    case TipoFiltroCliente.Telefone:
                        filtros += @" AND (
              (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
              OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FoneCelular,   '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";
                        break;
                    case TipoFiltroCliente.CpfCnpj:
                        // Matches either the formatted text as typed or the digits alone. For
                        // example, "123.456" matches through the first test, and its digits
                        // "123456" through the second.
                        filtros += @" AND (
              (c.CnpjOuCpf LIKE @TermoPesquisa)
              OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";
                        break;
                    case TipoFiltroCliente.Email:
                        filtros += " AND (c.Email LIKE @TermoPesquisa)";
                        break;
                }
            }

            if (!string.IsNullOrEmpty(tagFiltro))
            {
                // Tag codes go into the IN list as literal text rather than parameters. A contact
                // passes if it has at least one of the listed tags.
                filtros += $@" AND EXISTS (
              SELECT 1 FROM ContatoTag ct
              JOIN Tag t ON t.Codigo = ct.CodigoTag
              WHERE ct.CodigoContato = c.Codigo
                AND t.Codigo IN ({SanitizarCodigosTag(tagFiltro)}))";
            }

            return filtros;
        }

        /// <summary>
        /// Splits on commas, trims, and keeps only entries that parse as long. For example, "5, x,
        /// 12" gives "5, 12". With no valid entry it returns "NULL", so IN (NULL) matches no tag.
        /// </summary>
        private static string SanitizarCodigosTag(string tagFiltro)
        {
            var codigos = tagFiltro
                .Split(',')
                .Select(codigo => codigo.Trim())
                .Where(codigo => long.TryParse(codigo, out _))
                .ToArray();

            return codigos.Length > 0 ? string.Join(", ", codigos) : "NULL";
        }

        /// <summary>
        /// Returns codes of other active CF contacts whose CnpjOuCpf equals the trimmed text as
        /// typed, or whose value, stripped of '-', ' ', '/' and '.', equals the unmasked text.
        /// codigoDesconsiderar keeps the contact with that code out of the result.
        /// </summary>
        public static ISqlCmd CreateBuscaCodigosPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar)
        {
            var textoFiltro = (cnpjCpf ?? "").Trim();
            var textoFiltroSoDigito = textoFiltro.RetornarCnpjCpfSemMascara();

            ISqlCmd cmd = new SqlCmd(@"SELECT Contatos.Codigo
FROM Contatos
WHERE Contatos.Tipo = 'CF'
    AND Contatos.DataDelete IS NULL
    AND Contatos.Codigo <> @CodigoDesconsiderar
  AND (
    Contatos.CnpjOuCpf = @CnpjCpf
    OR REPLACE(REPLACE(REPLACE(REPLACE(Contatos.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') = @CnpjCpfDigitos
  )");
            cmd.Parameters.Add(new SqlCmdParam("@CnpjCpf", textoFiltro));
            cmd.Parameters.Add(new SqlCmdParam("@CnpjCpfDigitos", textoFiltroSoDigito));
            cmd.Parameters.Add(new SqlCmdParam("@CodigoDesconsiderar", codigoDesconsiderar));

            return cmd;
        }

        public static ISqlCmd CreateBuscaCodigosPorTelefonePrincipal(string telefone, int codigoDesconsiderar)
        {
            // Only digits are kept, and they are compared for equality with FonePrincipal stripped
            // of '-', ' ', '(' and ')'. FoneCelular is not checked.
            var soNumerosTelefone = new string((telefone ?? "").Trim().Where(char.IsDigit).ToArray());

            ISqlCmd cmd = new SqlCmd(@"SELECT Contatos.Codigo
FROM Contatos
WHERE Contatos.Tipo = 'CF'
  AND Contatos.DataDelete IS NULL
  AND Contatos.Codigo <> @CodigoDesconsiderar
  AND REPLACE(REPLACE(REPLACE(REPLACE(Contatos.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') = @TelefoneDigitos");
            cmd.Parameters.Add(new SqlCmdParam("@TelefoneDigitos", soNumerosTelefone));
            cmd.Parameters.Add(new SqlCmdParam("@CodigoDesconsiderar", codigoDesconsiderar));

            return cmd;
        }

        public static ISqlCmd CreateBuscaCodigosPorEmail(string email, int codigoDesconsiderar)
        {
            // Trimmed and compared through UPPER on both sides, so the match ignores letter case.
            var textoFiltro = (email ?? "").Trim();

            ISqlCmd cmd = new SqlCmd(@"SELECT Contatos.Codigo
FROM Contatos
WHERE Contatos.Tipo = 'CF'
  AND Contatos.DataDelete IS NULL
  AND Contatos.Codigo <> @CodigoDesconsiderar
  AND UPPER(Contatos.Email) = UPPER(@Email)");
            cmd.Parameters.Add(new SqlCmdParam("@Email", textoFiltro));
            cmd.Parameters.Add(new SqlCmdParam("@CodigoDesconsiderar", codigoDesconsiderar));

            return cmd;
        }

        /// <summary>
        /// Offers the same filter options as BuildFiltrosListarClientes, but against alias vc of
        /// the VisaoContatos CTE. It returns a command whose SqlText is the fragment and whose
        /// Parameters already hold every placeholder the fragment uses.
        /// </summary>
        private static ISqlCmd BuildFiltrosListarClientes02(ListagemClienteParam param)
        {
            var filtros = new List<string>();
            var complementoFiltro = "";
            ISqlCmd command = new SqlCmd();
            string tagFiltro = param.TagFiltro ?? "";
            string termoPesquisa = param.TermoPesquisa ?? "";

            if (!param.ExibirExcluidos)
            {
                filtros.Add(" and vc.DataDelete is null");
            }

            if (!string.IsNullOrEmpty(termoPesquisa))
            {
                var textoPesquisaForLike = $"%{termoPesquisa}%";
                var textoPesquisaSomenteNumerosForLike = textoPesquisaForLike.ExtrairNumerosStringPesquisa();
                // Same three-digit threshold as the first listing: shorter digit runs become
                // "%NULL%".
                var textoPesquisaSomenteNumerosQueFiltra = textoPesquisaSomenteNumerosForLike.Length >= 3
                    ? $"%{textoPesquisaSomenteNumerosForLike}%"
                    : "%NULL%";

                switch (param.Filtro)
                {
                    case TipoFiltroCliente.TodosOsCampos:
                        complementoFiltro = @" and
                            (
                                vc.Nome like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or
                                (cast(replace(replace(replace(replace(vc.FoneCelular,   '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or
                                vc.Endereco like @TermoPesquisa or
                                vc.Bairro like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";
                        // The digits parameter is added only in the cases whose SQL references it:
                        // all fields, phone, and CPF/CNPJ.
                        command.Parameters.Add(new SqlCmdParam("@TermoPesquisaSomenteNumeros", textoPesquisaSomenteNumerosQueFiltra));
                        break;

                    case TipoFiltroCliente.Nome:
                        complementoFiltro = " and vc.Nome like @TermoPesquisa";
                        break;

                    case TipoFiltroCliente.EnderecoBairro:
                        complementoFiltro = @" and
                            (
                                vc.Endereco like @TermoPesquisa or
                                vc.Bairro like @TermoPesquisa
                            )";
                        break;

                    case TipoFiltroCliente.Telefone:
                        complementoFiltro = @" and
                            (
                                (cast(replace(replace(replace(replace(vc.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or
                                (cast(replace(replace(replace(replace(vc.FoneCelular, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";
                        command.Parameters.Add(new SqlCmdParam("@TermoPesquisaSomenteNumeros", textoPesquisaSomenteNumerosQueFiltra));
                        break;

                    case TipoFiltroCliente.CpfCnpj:
                        complementoFiltro = @" and
                            (
                                vc.CnpjOuCpf like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";
                        command.Parameters.Add(new SqlCmdParam("@TermoPesquisaSomenteNumeros", textoPesquisaSomenteNumerosQueFiltra));
                        break;

                    case TipoFiltroCliente.Email:
                        complementoFiltro = " and vc.Email like @TermoPesquisa";
                        break;
                }

                // Added even when no case matched, in which case complementoFiltro is still the
                // empty string it started as.
                filtros.Add(complementoFiltro);

                // Bound whenever a term exists, including for filters that use only the digits
                // placeholder.
                command.Parameters.Add(new SqlCmdParam("@TermoPesquisa", textoPesquisaForLike));
            }

            if (!string.IsNullOrEmpty(tagFiltro))
            {
                complementoFiltro = @" and exists
                (
                    select 1
                    from ContatoTag ct
                    inner join Tag t on t.Codigo = ct.CodigoTag
                    where
                        ct.CodigoContato = vc.Codigo and
                        t.Codigo in (" + SanitizarCodigosTag(tagFiltro) + @")
                )";

                filtros.Add(complementoFiltro);
            }

            // Each entry starts with " and", so the joined text continues the vc.Tipo condition in
            // CreateListagemClientes02.
            command.SqlText = filtros.Concatenar(" ", true);

            return command;
        }

        /// <summary>
        /// Reads order totals and the last order and message dates from CRMCLIENTE instead of
        /// computing them from Pedidos. DataOrdenacao is the first non-null of the last order, the
        /// last message and DataInsert. All filtering happens on the VisaoContatos CTE in the outer
        /// WHERE.
        /// </summary>
        public static ISqlCmd CreateListagemClientes02(ListagemClienteParam param)
        {
            var termoPesquisa = param.TermoPesquisa ?? "";
            var tagFiltro = param.TagFiltro ?? "";
            bool buscaCompleta = !string.IsNullOrEmpty(termoPesquisa) || !string.IsNullOrEmpty(tagFiltro);

            var complementoWhere = BuildFiltrosListarClientes02(param);

            string topo = "";

            // For example, Limit 50 with no term and no tag gives "select first 50". With any term
            // or tag, topo stays empty and every match is returned.
            if (!buscaCompleta && param.Limit != null)
            {
                topo = $"first {param.Limit.Value}";
            }

            string tagsCTE = "";
            string tagsJoin = "";
            string tagsSelectCampo = "";

            if (param.IncluirTags)
            {
                // Tags are grouped once per contact and left-joined, so contacts without tags keep
                // a NULL Tags column. The leading comma chains this CTE after VisaoContatos.
                tagsCTE = @",
                        TagContatos as
                        (
                            select
                                ct.CODIGOCONTATO,
                                list(distinct t.Descricao, ', ') as Tags
                            from ContatoTag ct
                            inner join Tag t on t.Codigo = ct.CodigoTag
                            group by
                                ct.CODIGOCONTATO
                        )";
                tagsJoin = @"left join TagContatos tc on tc.CODIGOCONTATO = vc.CODIGO";
                tagsSelectCampo = ", tc.Tags";
            }

            // Same rule as the first listing: a search sorts by name, while the plain listing
            // shows the most recent activity first.
            string orderBy = buscaCompleta ? "vc.Nome asc" : "vc.DataOrdenacao desc";

            // VisaoContatos has no WHERE of its own. Type, soft-delete, term and tag filters are
            // all applied to vc in the outer query, after FIRST, order and joins are set up.
            var sqlCommand = new SqlCmd($@"
                    with VisaoContatos as
                    (
                      select
                        c.Codigo,
                        c.Tipo,
                        c.Nome,
                        c.FonePrincipal,
                        c.FoneCelular,
                        c.FoneRecados,
                        c.Email,
                        coalesce(e.Logradouro, c.Endereco) as Endereco,
                        coalesce(e.Numero, c.Numero) as Numero,
                        coalesce(e.Bairro, c.Bairro) as Bairro,
                        coalesce(e.Cidade, c.Cidade) as Cidade,
                        coalesce(e.Uf, c.Uf) as Uf,
                        coalesce(e.Cep, c.Cep) as Cep,
                        coalesce(e.Complemento, c.Complemento) as Complemento,
                        coalesce(e.Referencia, c.Referencia) as Referencia,
                        coalesce(e.CodigoMunicipio, c.CodigoMunicipio) as CodigoMunicipio,
                        e.CodigoPais,
                        c.CnpjOuCpf,
                        c.RgOuIe,
                        c.CodigoTaxaEntrega,
                        c.DataNascimento,
                        extract(month from c.DataNascimento) as AniversarioMes,
                        extract(day from c.DataNascimento) as AniversarioDia,
                        c.LimiteCreditoContaCorrente,
                        c.BloquearVendaAposLimite,
                        c.SaldoAtualContaCorrente,
                        c.ComissaoColaborador,
                        c.CodigoClienteOrigem,
                        c.Sexo,
                        c.DataInsert,
                        c.Lat,
                        c.Lon,
                        c.DataDelete,
                        c.CodigoTipoDocumentoDestinatario,
                        c.IcmsDesonDiminuiValorNF,
                        cl.Descricao as DescricaoClienteOrigem,
                        crm.QUANTIDADETOTALPEDIDO as QtdPedidos,
                        crm.ULTIMOPEDIDOEM as DataUltimoPedido,
                        coalesce(crm.ULTIMOPEDIDOEM, crm.ULTIMAMENSAGEMEM, cast(c.DataInsert as timestamp)) as DataOrdenacao
                      from Contatos c
                      left join CRMCLIENTE crm on crm.CODIGO = c.CODIGO
                      left join ClienteOrigem cl on cl.Codigo = c.CodigoClienteOrigem
                      left join Endereco e on e.CodigoContato = c.Codigo and e.DataDelete is null and (e.Principal = 1 or e.Principal is null)
                    ){tagsCTE}
                    select {topo}
                        vc.Codigo,
                        vc.Nome,
                        vc.FonePrincipal,
                        vc.FoneCelular,
                        vc.FoneRecados,
                        vc.Email,
                        vc.Endereco,
                        vc.Numero,
                        vc.Bairro,
                        vc.Cidade,
                        vc.Uf,
                        vc.Cep,
                        vc.Complemento,
                        vc.Referencia,
                        vc.CodigoMunicipio,
                        vc.CodigoPais,
                        vc.CnpjOuCpf,
                        vc.RgOuIe,
                        vc.CodigoTaxaEntrega,
                        vc.DataNascimento,
                        vc.AniversarioMes,
                        vc.AniversarioDia,
                        vc.LimiteCreditoContaCorrente,
                        vc.BloquearVendaAposLimite,
                        vc.SaldoAtualContaCorrente,
                        vc.ComissaoColaborador,
                        vc.CodigoClienteOrigem,
                        vc.Sexo,
                        vc.DataInsert,
                        vc.Lat,
                        vc.Lon,
                        vc.DataDelete,
                        vc.CodigoTipoDocumentoDestinatario,
                        vc.IcmsDesonDiminuiValorNF,
                        vc.DescricaoClienteOrigem,
                        vc.QtdPedidos,
                        vc.DataUltimoPedido,
                        vc.DataOrdenacao
                        {tagsSelectCampo}
                    from VisaoContatos vc
                    {tagsJoin}
                    where
                        vc.Tipo = 'CF'
                        {complementoWhere.SqlText}
                    order by
                        {orderBy}")
            {
                // Reusing the filter command's parameters binds exactly the placeholders written
                // into complementoWhere.SqlText.
                Parameters = complementoWhere.Parameters
            };

            return sqlCommand;
        }
    }
}
