/*
 * Holds fixed identifiers and credential strings. They are grouped as id/value pairs for
 * homologation, production and a test migration group, with a sharing user and password exposed
 * through properties.
 */
namespace Consumer.Common
{
    public static class Constantes
    {
        #region ORIGINAIS

        /// <summary>
        /// const values are copied into every calling assembly at compile time, so changing one
        /// needs those callers rebuilt.
        /// </summary>
        public const string CNPJCONSUMER = "00000000000000";

        public const string GrupoPDV = "PDV";

        //HOMOLOG
        public const string IDCSRT_PR_HOM = "01";
        public const string CSRT_PR_HOM = "CSRT_HOMOLOGACAO_PLACEHOLDER";

        //PROD
        public const string IDCSRT_PR_PRO = "02";
        public const string CSRT_PR_PRO = "CSRT_PRODUCAO_PLACEHOLDER";

        #region TESTE -> MIGRAÇÃO

        public const string CNPJTS = "00000000000000";

        //IDCSRT_PR_TS
        public const string IDCSRTPRTS = "03";

        ////PROD_TS
        public const string CSRTPRTS = "CSRT_PRODUCAO_TS_PLACEHOLDER";

        #endregion

        #endregion

        public static string UsuarioCompartilhamento
        {
            get
            {
                return "UsuarioConsumer";

            }
        }

        public static string SenhaCompartilhamento
        {
            get { return "SENHA_COMPARTILHAMENTO_PLACEHOLDER"; }
        }
    }
}
