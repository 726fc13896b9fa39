/*
 * Parameter object with three constructors: one leaves it empty, one sets Origem only, and one
 * sets Origem with both Gestor codes.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Connect.ConnectModels
{
    public class AtribuicaoIdentificadorParam
    {
        public AtribuicaoIdentificadorParam()
        {
        }

        public AtribuicaoIdentificadorParam(string origem)
        {
            Origem = origem;
        }
        public AtribuicaoIdentificadorParam(string origem, Int32? codigoGestorAtual, Int32 codigoGestorNovo)
        {
            Origem = origem;
            CodigoGestorAtual = codigoGestorAtual;
            CodigoGestorNovo = codigoGestorNovo;
        }

        public string Origem { get; set; }
        public Int32? CodigoGestorAtual { get; set; }
        /// <summary>
        /// This field is nullable, yet the three-argument constructor always sets it from a
        /// non-null int. It stays null after the other two constructors.
        /// </summary>
        public Int32? CodigoGestorNovo { get; set; }
    }
}
