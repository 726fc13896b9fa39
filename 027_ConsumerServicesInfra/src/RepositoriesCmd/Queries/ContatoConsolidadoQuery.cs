    /*
     * Builds the SQL for finding duplicate 'CF' contacts and for summarizing the data tied to
     * them. CreateSelecaoUnificacao combines the shared ContatosComEndereco text with a DUPLICATAS
     * grouping, whose pieces come from four private builders switched on the same confidence
     * level, and the column list from BuildColunasConsolidado. CreateSelecaoPorCodigo reuses that
     * CTE and column list for one contact. The other methods return one row per contact for
     * orders, campaign balances, integrations or main address, a name-based candidate list, and a
     * log of consolidations within a period. Only the single-contact and log commands bind
     * parameters.
     */
    using Consumer.Abstractions.Data.Sql;
    using Consumer.ServiceAbstractions.Services.Clientes.Models;
    using CALVONO.Common.Data.Command.Sql;

    namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

    public static class ContatoConsolidadoQuery
    {
        // Normalização reutilizável via interpolação
        // CPF: remove pontos/traços/barras/espaços e valida formato (11 ou 14 dígitos)
        // {0} substituído pelo nome da coluna qualificada, ex: c.CNPJOUCPF
        private const string NormCpf =
            @"(CASE WHEN TRIM(REPLACE(REPLACE(REPLACE(REPLACE({0}, '.', ''), '-', ''), '/', ''), ' ', ''))
                     SIMILAR TO '[0-9]{{11}}|[0-9]{{14}}'
              THEN TRIM(REPLACE(REPLACE(REPLACE(REPLACE({0}, '.', ''), '-', ''), '/', ''), ' ', ''))
              ELSE NULL END)";

        // Telefone: remove parênteses/traços/espaços/+
        // {0} substituído pelo nome da coluna qualificada, ex: c.FONEPRINCIPAL
        private const string NormFone =
            "NULLIF(TRIM(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE({0}, '(', ''), ')', ''), '-', ''), ' ', ''), '+', '')), '')";

        // Contatos CF ativos com o endereço canônico (ENDERECO principal ou mais antigo),
        // usando as colunas do próprio CONTATOS quando não houver endereço
        private const string ContatosComEndereco = @"
            SELECT
                c.CODIGO,
                c.NOME,
                c.CNPJOUCPF,
                c.OBSERVACAO,
                c.FONEPRINCIPAL,
                c.FONECELULAR,
                c.EMAIL,
                c.DATANASCIMENTO,
                c.SALDOATUALCONTACORRENTE,
                c.RGOUIE,
                c.ARQUIVARFIADO,
                COALESCE(e.LOGRADOURO, c.ENDERECO)    AS LOGRADOURO,
                COALESCE(e.NUMERO,     c.NUMERO)      AS NUMERO,
                COALESCE(e.BAIRRO,     c.BAIRRO)      AS BAIRRO,
                COALESCE(e.COMPLEMENTO,c.COMPLEMENTO) AS COMPLEMENTO,
                COALESCE(e.REFERENCIA, c.REFERENCIA)  AS REFERENCIA,
                COALESCE(e.CIDADE,     c.CIDADE)      AS CIDADE,
                COALESCE(e.UF,         c.UF)          AS UF,
                COALESCE(e.CEP,        c.CEP)         AS CEP
            FROM CONTATOS c
            LEFT JOIN ENDERECO e ON e.CODIGO = (
                SELECT FIRST 1 e2.CODIGO
                FROM ENDERECO e2
                WHERE e2.CODIGOCONTATO = c.CODIGO
                  AND e2.DATADELETE IS NULL
                ORDER BY e2.PRINCIPAL DESC NULLS LAST, e2.CODIGO ASC
            )
            WHERE c.DATADELETE IS NULL
              AND c.TIPO = 'CF'";

        /// <summary>
        /// Puts the column expression, as raw text, into the {0} slots of NormCpf; the doubled
        /// braces come out single, so SQL receives [0-9]{11}|[0-9]{14}. For example,
        /// '123.456.789-09' becomes '12345678909' and passes, while '12.345' becomes '12345' and
        /// yields NULL.
        /// </summary>
        private static string CpfNorm(string campo) => string.Format(NormCpf, campo);
        /// <summary>
        /// For example, '(11) 98765-4321' turns into '11987654321'. A value made only of stripped
        /// characters ends as '', which NULLIF turns into NULL, so the WHERE filter drops it.
        /// </summary>
        private static string FoneNorm(string campo) => string.Format(NormFone, campo);

        /// <summary>
        /// Busca todos os contatos CF ativos com duplicatas detectadas conforme o nível de confiança.
        ///
        /// CONTATOS_COM_ENDERECO CTE resolve o endereço canônico por contato:
        ///   1º tenta ENDERECO WHERE CODIGOCONTATO = c.CODIGO AND DATADELETE IS NULL
        ///      ORDER BY PRINCIPAL DESC NULLS LAST, CODIGO ASC (FIRST 1)
        ///   2º fallback: colunas snapshot do CONTATOS (c.ENDERECO, c.NUMERO, etc.)
        /// Isso garante que contatos sem endereço na tabela ENDERECO ainda tenham dados
        /// disponíveis para a consolidação.
        /// </summary>
        public static ISqlCmd CreateSelecaoUnificacao(string nivelConfianca)
        {
            // All four builders switch on the same upper-cased level, so the SELECT columns,
            // WHERE, GROUP BY and join always use the same keys. A null or unknown level falls to
            // the name-only case in each of them.
            var colsDuplicatas = BuildDuplicatasCols(nivelConfianca);
            var groupBy = BuildDuplicatasGroup(nivelConfianca);
            var whereExtra = BuildDuplicatasWhere(nivelConfianca);
            var joinCondition = BuildJoinCondition(nivelConfianca);
            // The label is placed inside a SQL string literal for NIVELCONFIANCA, so single quotes
            // are doubled. Null becomes 'FRACA', while any other value is echoed upper-cased, e.g.
            // 'xyz' gives 'XYZ' with name-only grouping.
            var nivelLabel = (nivelConfianca?.ToUpperInvariant() ?? "FRACA").Replace("'", "''");

            // DUPLICATAS keeps only key combinations shared by at least two contacts, one row per
            // combination. The inner join then returns each contact of such a group once, ordered
            // so that same-name contacts sit together. Example at EXATA: 'Ana ' with CPF
            // '111.222.333-44' and 'ANA' with '11122233344' share GRP_NOME 'ANA' and GRP_CPF
            // '11122233344', so both are returned.
            var sql = $@"
                WITH CONTATOS_COM_ENDERECO AS (
                    {ContatosComEndereco}
                ),
                DUPLICATAS AS (
                    SELECT {colsDuplicatas}
                    FROM CONTATOS_COM_ENDERECO
                    WHERE {whereExtra}
                    GROUP BY {groupBy}
                    HAVING COUNT(*) >= 2
                )
                SELECT
                    {BuildColunasConsolidado($"'{nivelLabel}'")}
                FROM CONTATOS_COM_ENDERECO c
                INNER JOIN DUPLICATAS d ON {joinCondition}
                ORDER BY UPPER(TRIM(c.NOME)), c.CODIGO";

            return new SqlCmd(sql);
        }

        /// <summary>
        /// Versão leve: nome + CPF/CNPJ de TODOS os CF ativos, já agrupados por nome pelo banco.
        /// Contatos sem nenhum grupo com QUANTIDADEGRUPO >= 2 são descartados pelo WHERE final.
        /// </summary>
        public static ISqlCmd CreateSelecaoCandidatos()
        {
            // Reads only CONTATOS, so the address comes from the contact's own columns and not
            // from ENDERECO. The window COUNT runs over every active CF row with a non-blank name
            // before the outer WHERE filters it. As a result, each kept row shares its NOMEGRUPO
            // with at least one other contact: 'Joao' and ' JOAO ' count 2 under 'JOAO'. There is
            // no ORDER BY.
            var sql = @"
                SELECT
                    x.CODIGO,
                    x.NOME,
                    x.NOMEGRUPO,
                    x.CPFCNPJ,
                    x.INFO,
                    x.FONEPRINCIPAL,
                    x.FONECELULAR,
                    x.EMAIL,
                    x.DATANASCIMENTO,
                    x.SALDOATUALCONTACORRENTE,
                    x.RGOUIE,
                    x.BLOQUEADOFIADO,
                    x.LOGRADOURO,
                    x.NUMERO,
                    x.BAIRRO,
                    x.COMPLEMENTO,
                    x.REFERENCIA,
                    x.CIDADE,
                    x.UF,
                    x.CEP
                FROM (
                    SELECT
                        c.CODIGO,
                        c.NOME,
                        UPPER(TRIM(c.NOME))                                AS NOMEGRUPO,
                        c.CNPJOUCPF                                        AS CPFCNPJ,
                        c.OBSERVACAO                                       AS INFO,
                        c.FONEPRINCIPAL,
                        c.FONECELULAR,
                        c.EMAIL,
                        c.DATANASCIMENTO,
                        c.SALDOATUALCONTACORRENTE,
                        c.RGOUIE,
                        CASE WHEN c.ARQUIVARFIADO = 'S' THEN 1 ELSE 0 END  AS BLOQUEADOFIADO,
                        c.ENDERECO                                         AS LOGRADOURO,
                        c.NUMERO,
                        c.BAIRRO,
                        c.COMPLEMENTO,
                        c.REFERENCIA,
                        c.CIDADE,
                        c.UF,
                        c.CEP,
                        COUNT(*) OVER (PARTITION BY UPPER(TRIM(c.NOME)))   AS QUANTIDADEGRUPO
                    FROM CONTATOS c
                    WHERE c.DATADELETE IS NULL
                      AND c.TIPO = 'CF'
                      AND UPPER(TRIM(c.NOME)) <> ''
                ) x
                WHERE x.QUANTIDADEGRUPO >= 2";

            return new SqlCmd(sql);
        }

        /// <summary>
        /// Agrega pedidos por contato ignorando os deletados.
        /// Retorna uma linha por contato com os agregados.
        /// </summary>
        public static ISqlCmd CreateSelecaoResumoPedidos()
        {
            // Retorna UMA linha por contato (leitura única, sem index walk per-contact)
            // Índices necessários no Firebird: PEDIDOS(CODIGOCONTATOCLIENTE, DATADELETE)
            var sql = @"
                SELECT
                    p.CODIGOCONTATOCLIENTE                                     AS CODIGOCONTATO,
                    COUNT(*)                                                   AS TOTALPEDIDOS,
                    SUM(CASE WHEN p.DATAFECHAMENTO IS NULL THEN 1 ELSE 0 END)  AS QUANTIDADEPEDIDOSABERTOS,
                    MAX(p.DATAABERTURA)                                        AS DATAULTIMOPEDIDO,
                    MAX(CASE WHEN p.CODIGOPEDIDOORIGEM = 1 THEN 1 ELSE 0 END)  AS TEMORIGEMPDV
                FROM PEDIDOS p
                WHERE p.DATADELETE IS NULL
                  AND p.CODIGOCONTATOCLIENTE IS NOT NULL
                GROUP BY p.CODIGOCONTATOCLIENTE";

            // Returns one row per contact that has at least one non-deleted order; a contact
            // without orders has no row. An order counts as open while DATAFECHAMENTO is null.
            // TEMORIGEMPDV is 1 when any order has CODIGOPEDIDOORIGEM 1, the same test
            // BuildColunasConsolidado uses to add 'PDV' to ORIGENS.
            return new SqlCmd(sql);
        }

        /// <summary>
        /// Agrega saldos de campanhas por contato (cashback e pontos-fidelidade).
        /// Retorna uma linha por contato com os agregados.
        /// </summary>
        public static ISqlCmd CreateSelecaoResumoCampanhas()
        {
            // Retorna UMA linha por contato (leitura única, sem index walk per-contact)
            // Índices necessários no Firebird: CAMPANHACONTATO(CODIGOCONTATO, DATADELETE)
            var sql = @"
                SELECT
                    cc.CODIGOCONTATO,
                    COALESCE(SUM(CASE WHEN UPPER(cam.TIPO) = 'CASHBACK'
                                      THEN cc.SALDOATUAL ELSE 0 END), 0)  AS SALDOCASHBACK,
                    COALESCE(SUM(CASE WHEN UPPER(cam.TIPO) = 'PONTOSCARIMBOS'
                                      THEN cc.SALDOATUAL ELSE 0 END), 0)  AS SALDOPONTOSFIDELIDADE
                FROM CAMPANHACONTATO cc
                JOIN CAMPANHA cam ON cam.CODIGO = cc.CODIGOCAMPANHA
                WHERE cc.DATADELETE IS NULL
                  AND cam.DATADELETE IS NULL
                GROUP BY cc.CODIGOCONTATO";

            // TIPO is compared upper-cased, so 'cashback' also counts, and other campaign types
            // add 0. COALESCE turns a sum made only of null SALDOATUAL into 0. A contact appears
            // when it has any non-deleted link to a non-deleted campaign, even if both totals are
            // 0.
            return new SqlCmd(sql);
        }

        /// <summary>
        /// Agrega integrações por contato: qtd total, origens ativas (DATADELETE IS NULL).
        /// Uma linha por contato.
        /// Índice Firebird recomendado: CLIENTEINTEGRACAO(CODIGOCONTATO, DATADELETE)
        /// </summary>
        public static ISqlCmd CreateSelecaoResumoIntegracoes()
        {
            var sql = @"
                SELECT
                    ci.CODIGOCONTATO,
                    COUNT(*)  AS QUANTIDADETOTAL,
                    CAST(LIST(DISTINCT CASE WHEN ci.DATADELETE IS NULL THEN ci.ORIGEM END, ',')
                         AS VARCHAR(500))  AS ORIGENS
                FROM CLIENTEINTEGRACAO ci
                GROUP BY ci.CODIGOCONTATO";

            // QUANTIDADETOTAL has no DATADELETE filter, so it counts deleted integrations. ORIGENS
            // lists only active ones, because the CASE yields null for deleted rows and LIST skips
            // nulls. For example, origins A, A and a deleted B give a count of 3 and ORIGENS 'A';
            // if every row is deleted, ORIGENS is null.
            return new SqlCmd(sql);
        }

        /// <summary>
        /// Retorna o endereço principal (ou o mais antigo) de cada contato — sem deletados.
        /// ROW_NUMBER() seleciona um endereço por contato em uma única leitura de ENDERECO.
        /// </summary>
        public static ISqlCmd CreateSelecaoEnderecoPrincipal()
        {
            // ROW_NUMBER ranks each contact's non-deleted addresses in the same order as the FIRST
            // 1 subquery in ContatosComEndereco, so both pick the same address. When several
            // addresses tie on PRINCIPAL, the lowest CODIGO wins. Contacts with no active address
            // have no row.
            var sql = @"
                SELECT
                    x.CODIGOCONTATO,
                    x.LOGRADOURO,
                    x.NUMERO,
                    x.BAIRRO,
                    x.COMPLEMENTO,
                    x.REFERENCIA,
                    x.CIDADE,
                    x.UF,
                    x.CEP
                FROM (
                    SELECT
                        e.CODIGOCONTATO,
                        e.LOGRADOURO,
                        e.NUMERO,
                        e.BAIRRO,
                        e.COMPLEMENTO,
                        e.REFERENCIA,
                        e.CIDADE,
                        e.UF,
                        e.CEP,
                        ROW_NUMBER() OVER (
                            PARTITION BY e.CODIGOCONTATO
                            ORDER BY e.PRINCIPAL DESC NULLS LAST, e.CODIGO ASC
                        ) AS ORDEM
                    FROM ENDERECO e
                    WHERE e.DATADELETE IS NULL
                ) x
                WHERE x.ORDEM = 1";

            return new SqlCmd(sql);
        }

        /// <summary>
        /// Busca os dados consolidados de um único contato pelo código.
        /// NIVELCONFIANCA retorna vazio.
        /// </summary>
        public static ISqlCmd CreateSelecaoPorCodigo(int codigo)
        {
            // Uses the same CTE and column list as CreateSelecaoUnificacao without the duplicate
            // filter. A code belonging to a deleted or non-CF contact yields no row.
            var sql = $@"
                WITH CONTATOS_COM_ENDERECO AS (
                    {ContatosComEndereco}
                )
                SELECT
                    {BuildColunasConsolidado("''")}
                FROM CONTATOS_COM_ENDERECO c
                WHERE c.CODIGO = @CodigoContato";

            var query = new SqlCmd(sql);
            query.Parameters.Add(new SqlCmdParam("@CodigoContato", codigo));
            return query;
        }

        /// <summary>
        /// Expects a source aliased c that has the CONTATOS_COM_ENDERECO columns. nivelExpr is
        /// pasted as raw SQL, so callers pass a finished literal. Each total is a correlated
        /// subquery run per row, using the same filters as the Resumo queries; DATAFORMATO holds
        /// the latest non-deleted DATAABERTURA. POSSUIINTEGRACAO also counts deleted integrations,
        /// while ORIGENS takes active ones plus 'PDV' when a non-deleted order has
        /// CODIGOPEDIDOORIGEM 1; RDB$DATABASE supplies the single row for that literal. With no
        /// origins, ORIGENS is ''. BLOQUEADOFIDELIDADE is always 0.
        /// </summary>
        private static string BuildColunasConsolidado(string nivelExpr) =>
            $@"
                    c.CODIGO,
                    {nivelExpr}                                               AS NIVELCONFIANCA,
                    c.NOME,
                    UPPER(TRIM(c.NOME))                                       AS NOMEGRUPO,
                    c.CNPJOUCPF                                               AS CPFCNPJ,
                    c.OBSERVACAO                                              AS INFO,
                    c.FONEPRINCIPAL,
                    c.FONECELULAR,
                    c.EMAIL,
                    c.DATANASCIMENTO,
                    c.SALDOATUALCONTACORRENTE,
                    c.RGOUIE,
                    c.LOGRADOURO,
                    c.NUMERO,
                    c.BAIRRO,
                    c.COMPLEMENTO,
                    c.REFERENCIA,
                    c.CIDADE,
                    c.UF,
                    c.CEP,
                    0                                                         AS BLOQUEADOFIDELIDADE,
                    CASE WHEN c.ARQUIVARFIADO = 'S' THEN 1 ELSE 0 END        AS BLOQUEADOFIADO,
                    CASE WHEN EXISTS(
                        SELECT 1 FROM PEDIDOS p
                        WHERE p.CODIGOCONTATOCLIENTE = c.CODIGO
                          AND p.DATAFECHAMENTO IS NULL
                          AND p.DATADELETE IS NULL
                    ) THEN 1 ELSE 0 END                                       AS PEDIDOSEMABERTO,
                    (SELECT COUNT(*) FROM PEDIDOS p
                     WHERE p.CODIGOCONTATOCLIENTE = c.CODIGO
                       AND p.DATAFECHAMENTO IS NULL
                       AND p.DATADELETE IS NULL)                              AS QUANTIDADEPEDIDOSABERTOS,
                    COALESCE(
                        (SELECT SUM(cc.SALDOATUAL)
                         FROM CAMPANHACONTATO cc
                         JOIN CAMPANHA cam ON cam.CODIGO = cc.CODIGOCAMPANHA
                         WHERE cc.CODIGOCONTATO = c.CODIGO
                           AND UPPER(cam.TIPO) = 'CASHBACK'
                           AND cc.DATADELETE IS NULL
                           AND cam.DATADELETE IS NULL), 0)                    AS SALDOCASHBACK,
                    COALESCE(
                        (SELECT SUM(cc.SALDOATUAL)
                         FROM CAMPANHACONTATO cc
                         JOIN CAMPANHA cam ON cam.CODIGO = cc.CODIGOCAMPANHA
                         WHERE cc.CODIGOCONTATO = c.CODIGO
                           AND UPPER(cam.TIPO) = 'PONTOSCARIMBOS'
                           AND cc.DATADELETE IS NULL
                           AND cam.DATADELETE IS NULL), 0)                    AS SALDOPONTOSFIDELIDADE,
                    CASE WHEN EXISTS(
                        SELECT 1 FROM CLIENTEINTEGRACAO ci
                        WHERE ci.CODIGOCONTATO = c.CODIGO
                    ) THEN 1 ELSE 0 END                                       AS POSSUIINTEGRACAO,
                    (SELECT COUNT(*) FROM PEDIDOS p
                     WHERE p.CODIGOCONTATOCLIENTE = c.CODIGO
                       AND p.DATADELETE IS NULL)                               AS TOTALPEDIDOS,
                    (SELECT MAX(p.DATAABERTURA) FROM PEDIDOS p
                     WHERE p.CODIGOCONTATOCLIENTE = c.CODIGO
                       AND p.DATADELETE IS NULL)                               AS DATAFORMATO,
                    COALESCE(
                        (SELECT LIST(DISTINCT ORIGEM_TXT, ', ')
                         FROM (
                             SELECT ci2.ORIGEM AS ORIGEM_TXT
                             FROM CLIENTEINTEGRACAO ci2
                             WHERE ci2.CODIGOCONTATO = c.CODIGO
                               AND ci2.DATADELETE IS NULL
                             UNION ALL
                             SELECT 'PDV' AS ORIGEM_TXT
                             FROM RDB$DATABASE
                             WHERE EXISTS (
                                 SELECT 1 FROM PEDIDOS p
                                 WHERE p.CODIGOCONTATOCLIENTE = c.CODIGO
                                   AND p.CODIGOPEDIDOORIGEM = 1
                                   AND p.DATADELETE IS NULL
                             )
                         ) origem_unificada),
                        ''
                    )                                                          AS ORIGENS";

        /// <summary>
        /// BuildDuplicatasGroup must repeat these expressions in the same order, and
        /// BuildJoinCondition compares against the GRP_ aliases defined here. Adding a level
        /// therefore means adding the same case to all four builders.
        /// </summary>
        private static string BuildDuplicatasCols(string nivel) => nivel?.ToUpperInvariant() switch
        {
            "EXATA" => @"UPPER(TRIM(NOME)) AS GRP_NOME,
                              " + CpfNorm("CNPJOUCPF") + " AS GRP_CPF",
            "PROVAVEL" => @"UPPER(TRIM(NOME)) AS GRP_NOME,
                              " + FoneNorm("FONEPRINCIPAL") + " AS GRP_FONE",
            _ => "UPPER(TRIM(NOME)) AS GRP_NOME"
        };

        /// <summary>
        /// Groups by the expressions rather than by the aliases, term for term with
        /// BuildDuplicatasCols, so each DUPLICATAS row is one key combination.
        /// </summary>
        private static string BuildDuplicatasGroup(string nivel) => nivel?.ToUpperInvariant() switch
        {
            "EXATA" => @"UPPER(TRIM(NOME)),
                              " + CpfNorm("CNPJOUCPF"),
            "PROVAVEL" => @"UPPER(TRIM(NOME)),
                              " + FoneNorm("FONEPRINCIPAL"),
            _ => "UPPER(TRIM(NOME))"
        };

        /// <summary>
        /// Drops blank names. At EXATA and PROVAVEL it also drops contacts whose normalized CPF or
        /// phone is NULL, so missing or malformed values never form a group. For example, two 'ANA'
        /// contacts with no phone are not PROVAVEL duplicates.
        /// </summary>
        private static string BuildDuplicatasWhere(string nivel) => nivel?.ToUpperInvariant() switch
        {
            "EXATA" => @"UPPER(TRIM(NOME)) <> ''
                              AND " + CpfNorm("CNPJOUCPF") + " IS NOT NULL",
            "PROVAVEL" => @"UPPER(TRIM(NOME)) <> ''
                              AND " + FoneNorm("FONEPRINCIPAL") + " IS NOT NULL",
            _ => "UPPER(TRIM(NOME)) <> ''"
        };

        // c é o alias da CTE CONTATOS_COM_ENDERECO
        private static string BuildJoinCondition(string nivel) => nivel?.ToUpperInvariant() switch
        {
            "EXATA" => @"UPPER(TRIM(c.NOME)) = d.GRP_NOME
                              AND " + CpfNorm("c.CNPJOUCPF") + " = d.GRP_CPF",
            "PROVAVEL" => @"UPPER(TRIM(c.NOME)) = d.GRP_NOME
                              AND " + FoneNorm("c.FONEPRINCIPAL") + " = d.GRP_FONE",
            _ => "UPPER(TRIM(c.NOME)) = d.GRP_NOME"
        };

        public static ISqlCmd CreateSelecaoLog(PesquisaClienteUnificacadoLogParam param)
        {
            var abc = new System.Text.StringBuilder();
            // BETWEEN includes both ends, so a row created exactly at Periodo.Termino is listed.
            // The inner joins drop log rows whose principal or secondary code has no CONTATOS row.
            // The left joins keep rows with null or unknown user codes, giving null logins. NOME
            // is the principal contact's name, and there is no ORDER BY.
            abc.AppendLine(@"select cc.CRIADOEM,
	                               cc.CODIGOCONTATOPRINCIPAL,
	                               cc.CODIGOCONTATOSECUNDARIO,
  	                               cc.OBSERVACAO,
                                   CP.NOME,
	                               u1.LOGIN USUARIOLOGADO,
	                               u2.LOGIN USUARIOAUTORIZOU
                            from CONTATOCONSOLIDADO cc
                            join CONTATOS cp on cp.CODIGO = cc.CODIGOCONTATOPRINCIPAL
                            join CONTATOS cs on cs.CODIGO = cc.CODIGOCONTATOSECUNDARIO
                            left join USUARIOS u1 on u1.CODIGO = cc.CODIGOUSUARIOLOGADO
                            left join USUARIOS u2 on u2.CODIGO = cc.CODIGOUSUARIOAUTORIZOU
                            where cc.CRIADOEM BETWEEN @DataInicio AND @DataFim ");

            var query = new SqlCmd(abc.ToString());

            // param and its Periodo must be non-null, or reading Inicio throws before any command
            // is returned.
            query.Parameters.Add(new SqlCmdParam("@DataInicio", param.Periodo.Inicio));
            query.Parameters.Add(new SqlCmdParam("@DataFim", param.Periodo.Termino));

            return query;
        }
    }
