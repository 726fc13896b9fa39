/*
 * Draws a random numeric code and repeats until no stored note or pending request of the chosen
 * model already uses it. Gerar alternates between GerarCodigo and VerificarExistencia, which query
 * through the inherited Db context. Each rejected code is sent to the optional Progress sink and
 * followed by a one-second pause.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Threading;

namespace Consumer.Services.Fiscal
{
    public class CodigoAleatorioService : ServiceContext
    {
        CONFIG config;
        CONFIGNFCE configNfce;
        /// <summary>
        /// Optional; Report does nothing when it is null.
        /// </summary>
        public IProgress<string> Progress { get; set; }
        private DbService dbService;

        public CodigoAleatorioService(ILogger logger, DbAccessSettings settings) : base(logger, settings)
        {
        }

        public CodigoAleatorioService(ILogger logger, ConsumerContext context) : base(logger, context)
        {
        }

        public override void Inicializar()
        {
            config = Db.CONFIG.FirstOrDefault();
            configNfce = Db.CONFIGNFCE.FirstOrDefault();

            dbService = new DbService(Logger, Db);
        }

        private void Report(string valor)
        {
            if (Progress != null)
            {
                Progress.Report(valor);
            }
        }

        /// <summary>
        /// There is no attempt limit, because the loop ends only when VerificarExistencia accepts a
        /// code. A crowded code range can therefore mean many one-second waits. notaConsumidor
        /// chooses which model and which request table are checked.
        /// </summary>
        public int Gerar(int tamanho, int codigoPedido, bool notaConsumidor)
        {
            int codigo = 0;
            int? semente = null;
            int tentativas = 0;
            do
            {
                semente = null;

                // Every attempt uses an unseeded Random except the third, whose seed comes from
                // the order and the clock.
                if (tentativas == 2)
                {
                    semente = GerarSemente(codigoPedido);
                }

                codigo = GerarCodigo(tamanho, semente);

                if (VerificarExistencia(codigo, notaConsumidor))
                {
                    tentativas = 0;
                    break;
                }
                else
                {
                    tentativas++;
                    Report(codigo.ToString());
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
            while (tentativas > 0);

            return codigo;
        }

        /// <summary>
        /// The seed is the order's last decimal digit plus the current second, so it lies in 0..68.
        /// For order 1234 at second 30 it is 4 + 30 = 34.
        /// </summary>
        private int? GerarSemente(int codigoPedido)
        {
            int? semente = null;
            var dateNow = DateTime.Now;
            string pedido = codigoPedido.ToString();
            int second = dateNow.Second;

            try
            {
                pedido = pedido.Substring(pedido.Length - 1);
                semente = (Convert.ToInt32(pedido) + second);
            }
            catch (Exception)
            {
                semente = null;
            }

            return semente;
        }

        /// <summary>
        /// tamanho must be 1 to 9. For 8 the bound is 99999999, and Next returns 1..99999998
        /// because its upper bound is exclusive. With 10 or more nines the value exceeds Int32, and
        /// Convert.ToInt32 throws OverflowException.
        /// </summary>
        private int GerarCodigo(int tamanho, int? semente)
        {
            var random = semente.HasValue ? new Random(semente.Value) : new Random();
            var maximo = Convert.ToInt32(new string('9', tamanho));
            return random.Next(1, maximo);
        }

        /// <summary>
        /// Returns true only when the code is unused. That means no NFINFO row has that B03_CNF
        /// with model 65 (nfce) or 55, and no row in SOLICEMICUPOMFISCAL or NFESOLICITACAO,
        /// respectively, matches it. The second query runs only when the first one found nothing.
        /// </summary>
        private bool VerificarExistencia(int codigo, bool nfce)
        {
            bool ok = false;
            int count = 0;
            short modelo = nfce ? (short)65 : (short)55;

            System.Linq.Expressions.Expression<Func<NFINFO, bool>> filter = (r => (r.B03_CNF == codigo && r.B06_MOD == modelo));

            count = Db.NFINFO.Where(filter).Count();

            if (count == 0)
            {
                if (nfce)
                {
                    count = Db.SOLICEMICUPOMFISCAL.Where(r => r.CODIGONUMERICOALEATORIO == codigo).Count();
                }
                else
                {
                    count = Db.NFESOLICITACAO.Where(r => r.CODIGONF == codigo).Count();
                }

                if (count == 0)
                {
                    ok = true;
                }
            }

            return ok;
        }

    }
}
