/*
 * Reads provider rows into ProviderIdInfo, with the ID narrowed through Helper.ToInt16. It also
 * reads single VALOR cells into strings through Helper.ToStringOrNull rather than the plain
 * ToString used for NAME.
 */
using System;
using CALVONO.Common;
using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class DHMap
    {
        public static ProviderIdInfo MapToProviderIdInfo (IDataReader reader)
        {
            var retorno = new ProviderIdInfo();
            retorno.Id = Helper.ToInt16(reader["ID"]);
            retorno.Name = reader["NAME"].ToString();

            return retorno;
        }
    
        public static String MapToString(IDataReader reader)
        {
            var retorno = Helper.ToStringOrNull(reader["VALOR"]);
            
            return retorno;
        }
    }
}
