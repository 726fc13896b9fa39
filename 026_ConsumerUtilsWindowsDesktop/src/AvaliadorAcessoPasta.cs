using System.Collections.Generic;
using System.Security.AccessControl;

namespace Consumer.Utils.WindowsDesktop
{
    /// <summary>
    /// Decide o acesso efetivo a uma pasta repetindo a avaliação que o Windows faz a cada operação de arquivo.
    /// </summary>
    /// <remarks>
    /// A ordem que o Windows usa (e que aqui é reproduzida):
    /// <list type="bullet">
    /// <item>Uma regra de <b>Negar</b> que atinja a conta — seja ela usuária, list/grupo de segurança ou algo como
    /// <c>SYSTEM</c> — vence qualquer permissão que conceda o mesmo acesso. Processo rodando como <c>SYSTEM</c>
    /// escapa disso, por isso as contas de sistema são tratadas aqui como tendo acesso total.</item>
    /// <item>Além da conta em si, o token do processo carrega todo grupo de segurança do qual a conta participa.
    /// Esse é o motivo de uma permissão concedida ao grupo <c>Users</c> também valer para um usuário direto comum.</item>
    /// </list>
    /// </remarks>
    public static class AvaliadorAcessoPasta
    {
        public const string SidSystem = "S-1-5-18";
        public const string SidLocalService = "S-1-5-19";
        public const string SidNetworkService = "S-1-5-20";

        /// <summary>
        /// Grupos de segurança considerados sempre presentes no token do processo, independentemente de conta ou de
        /// privilégio elevado: <c>Todos</c>, <c>Usuários autenticados</c>, <c>BUILTIN\Users</c> e <c>BUILTIN\IIS_IUSRS</c>.
        /// </summary>
        private static readonly string[] SidsGruposImplicitos = new[] { "S-1-1-0", "S-1-5-11", "S-1-5-32-545", "S-1-5-32-568" };

        /// <summary>
        /// Written as a negative int because 0x80000000 does not fit in int; the cast to
        /// FileSystemRights keeps the same bit pattern.
        /// </summary>
        private const int GenericRead = -2147483648; // GENERIC_READ (0x80000000)
        private const int GenericWrite = 0x40000000; // GENERIC_WRITE
        private const int GenericExecute = 0x20000000; // GENERIC_EXECUTE
        private const int GenericAll = 0x10000000; // GENERIC_ALL

        /// <summary>
        /// Bits de direitos específicos e de padrão de segurança do <see cref="FileSystemRights"/>, sem os bits
        /// genéricos (de 0x10000000 para cima). O .NET devolve os genéricos como estão gravados na regra; eles se
        /// traduzem nos específicos por meio do mapeamento de acesso do objeto, e por isso precisam ser separados
        /// antes de comparar uma permissão com outra.
        /// </summary>
        private const int BitsEspecificosEPadrao = 0x01FFFFFF;

        /// <summary>
        /// Calcula o SID da conta de um <i>application pool</i>, como o IIS monta a partir do nome do pool.
        /// </summary>
        /// <remarks>
        /// O prefixo <c>S-1-5-82</c> é reservado às contas de <i>application pool</i>; os
        /// cinco RIDs seguintes são os vinte bytes do SHA1 do nome do pool, em UTF-16 minúsculo,
        /// lidos como inteiros de sequência nativa — a mesma conta que o Windows criaria ao iniciar o pool.
        /// </remarks>
        public static string SidContaPool(string nomePool)
        {
            // Throws on null or empty, so callers must pass a pool name.
            if (string.IsNullOrEmpty(nomePool))
                throw new System.ArgumentException("Nome do pool não informado.", nameof(nomePool));

            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                // The lowercase invariant form makes "DefaultAppPool" and "defaultapppool" yield
                // the same SID.
                var hash = sha.ComputeHash(System.Text.Encoding.Unicode.GetBytes(nomePool.ToLowerInvariant()));
                var sid = new System.Text.StringBuilder("S-1-5-82");
                // Twenty hash bytes become five 32-bit RIDs, bytes 0-3, 4-7 and so on up to 16-19,
                // read in the machine's byte order by BitConverter.
                for (var i = 0; i < 5; i++)
                    sid.Append('-').Append(System.BitConverter.ToUInt32(hash, i * 4));
                return sid.ToString();
            }
        }

        /// <summary>
        /// SID da conta associada a um tipo de identidade do <i>application pool</i>, ou nulo quando ela não pode ser
        /// derivada do nome — que é o caso do <c>SpecificUser</c>, cujo SID é o do usuário cadastrado.
        /// </summary>
        public static string SidDaIdentidade(string tipoIdentidade, string nomePool)
        {
            if (string.Equals(tipoIdentidade, ConfiguracaoIis.IdentidadeApplicationPool, System.StringComparison.OrdinalIgnoreCase))
                return SidContaPool(nomePool);
            if (string.Equals(tipoIdentidade, ConfiguracaoIis.IdentidadeLocalSystem, System.StringComparison.OrdinalIgnoreCase))
                return SidSystem;
            if (string.Equals(tipoIdentidade, ConfiguracaoIis.IdentidadeNetworkService, System.StringComparison.OrdinalIgnoreCase))
                return SidNetworkService;
            if (string.Equals(tipoIdentidade, ConfiguracaoIis.IdentidadeLocalService, System.StringComparison.OrdinalIgnoreCase))
                return SidLocalService;
            // Returns null for SpecificUser and for any unknown type; Avaliar then falls back to
            // the implicit groups only.
            return null;
        }

        /// <param name="sidConta">SID do usuário do processo; obtenha com <see cref="SidDaIdentidade"/> ou <c>WindowsIdentity</c>.</param>
        /// <param name="contaDeSistema">
        /// Quando verdadeiro, devolve <see cref="NivelAcesso.Total"/> sem consultar a pasta: um processo <c>SYSTEM</c>
        /// ignora qualquer lista de controle de acesso. Avaliar o ACL do jeito comum levaria a um diagnóstico errado
        /// justamente nesse caso.
        /// </param>
        public static NivelAcesso Avaliar(IEnumerable<RegraAcesso> regras, string sidConta, bool contaDeSistema)
        {
            if (contaDeSistema)
                return NivelAcesso.Total;

            // The four implicit groups are always in the set, so a rule for Everyone or Users
            // counts even when sidConta is null or empty.
            var sids = new HashSet<string>(SidsGruposImplicitos, System.StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(sidConta))
                sids.Add(sidConta);

            FileSystemRights somados = 0;
            var negaGravacao = false;

            foreach (var regra in regras)
            {
                // Rules that only reach children (AplicaAPasta false) and rules for SIDs outside
                // the token set are ignored entirely, Allow or Deny alike.
                if (!regra.AplicaAPasta || !sids.Contains(regra.Sid))
                    continue;

                // Generic bits must be expanded first; a rule stored as GENERIC_ALL alone would
                // otherwise fail the FullControl test below.
                var direitos = Normalizar(regra.Direitos);
                if (regra.Permitir)
                {
                    somados |= direitos;
                    continue;
                }

                // Any Deny touching ReadData or a Write bit, even a single one, makes the result
                // Negado, regardless of how many Allow rules exist.
                if ((direitos & (FileSystemRights.ReadData | FileSystemRights.Write)) != 0)
                    negaGravacao = true;
            }

            // Negação de gravação prevalece sobre toda permissão de escrita, inclusive as concedidas por outros grupos.
            if (negaGravacao)
                return NivelAcesso.Negado;

            // Checks go from widest to narrowest, so the first full match wins; Modify is a subset
            // of FullControl and must be tested after it.
            if ((somados & FileSystemRights.FullControl) == FileSystemRights.FullControl)
                return NivelAcesso.Total;
            if ((somados & FileSystemRights.Modify) == FileSystemRights.Modify)
                return NivelAcesso.Gravacao;
            // Needs both a Write bit and ReadData; write-only without read falls through to
            // Nenhum.
            if ((somados & FileSystemRights.Write) != 0 && (somados & FileSystemRights.ReadData) != 0)
                return NivelAcesso.GravacaoSemExclusao;
            if ((somados & FileSystemRights.ReadData) != 0)
                return NivelAcesso.Leitura;
            return NivelAcesso.Nenhum;
        }

        /// <summary>
        /// Traduz uma máscara em que os genéricos (G, no sentido da entrada da lista de controle de acesso) se
        /// desdobram nos bits específicos e padrão correspondentes do mapeamento de acesso de pasta.
        /// </summary>
        public static FileSystemRights Normalizar(FileSystemRights direitos)
        {
            var bruto = direitos;
            // Masking with 0x01FFFFFF drops the generic bits 0x10000000-0x80000000 and keeps the
            // specific and standard ones.
            var especificos = bruto & (FileSystemRights)BitsEspecificosEPadrao;

            if ((bruto & (FileSystemRights)GenericAll) != 0) especificos |= FileSystemRights.FullControl;
            if ((bruto & (FileSystemRights)GenericWrite) != 0) especificos |= FileSystemRights.Write;
            if ((bruto & (FileSystemRights)GenericRead) != 0) especificos |= FileSystemRights.Read;
            // GENERIC_EXECUTE is widened to ReadAndExecute, so it also grants ReadData and raises
            // the result to Leitura.
            if ((bruto & (FileSystemRights)GenericExecute) != 0) especificos |= FileSystemRights.ReadAndExecute;

            return especificos;
        }

        /// <summary>Descrição em português do nível de acesso, para as mensagens da tela.</summary>
        public static string Descrever(NivelAcesso nivel)
        {
            switch (nivel)
            {
                case NivelAcesso.Total: return "acesso total";
                case NivelAcesso.Gravacao: return "gravação (Modify)";
                case NivelAcesso.GravacaoSemExclusao: return "gravação sem exclusão";
                case NivelAcesso.Leitura: return "só leitura";
                case NivelAcesso.Negado: return "NEGADO por regra de negação";
                default: return "NENHUM acesso";
            }
        }

        /// <summary>
        /// Descrição em português de uma máscara de <see cref="FileSystemRights"/>, no mesmo vocabulário usado pela
        /// aba Segurança do Windows: “Controle total”, “Modificar”, “Leitura e execução”, “Leitura”, “Gravação”.
        /// </summary>
        public static string DescreverDireitos(FileSystemRights direitos)
        {
            var d = Normalizar(direitos);
            if ((d & FileSystemRights.FullControl) == FileSystemRights.FullControl) return "Controle total";
            if ((d & FileSystemRights.Modify) == FileSystemRights.Modify) return "Modificar";
            if ((d & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute)
                return (d & FileSystemRights.Write) != 0 ? "Leitura, execução e gravação" : "Leitura e execução";
            if ((d & FileSystemRights.Read) == FileSystemRights.Read)
                return (d & FileSystemRights.Write) != 0 ? "Leitura e gravação" : "Leitura";
            if ((d & FileSystemRights.Write) != 0) return "Gravação";
            // Fallback for masks without Read, Write or above, such as Synchronize alone; it shows
            // the enum's own flag names.
            return d.ToString();
        }
    }
}
