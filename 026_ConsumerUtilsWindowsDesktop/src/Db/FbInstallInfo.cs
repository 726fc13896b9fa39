/*
 * Data written to and read from the Firebird installation JSON file. Instancia is nullable and
 * stored as its enum name through StringEnumConverter, so a missing value can be detected.
 */
using System;
using Consumer.Db.Firebird;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Consumer.Utils.WindowsDesktop.Db
{
    public class FbInstallInfo
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public InstanciasFirebird? Instancia { get; set; }

        public DateTime InstaladoEm { get; set; }

        public FbInstallInfo() { }

        public FbInstallInfo(InstanciasFirebird instancia, DateTime dataInstalacao)
        {
            this.Instancia = instancia;
            this.InstaladoEm = dataInstalacao;
        }
    }
}
