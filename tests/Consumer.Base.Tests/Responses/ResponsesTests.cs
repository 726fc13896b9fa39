/*
 * Covers the response types and their helpers: how construction sets Success and messages,
 * ThrowWhenFalse with ResponseException, conversion between response types, CriarResponse over a
 * list of validation messages, and the CNPJ check-digit validator. All tests use in-memory values
 * only.
 */
using System;
using System.Collections.Generic;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Validations;
using Xunit;

namespace Consumer.Base.Tests.Responses
{
    public class ResponsesTests
    {
        [Fact]
        public void Construction_DecidesSuccessAndMessage()
        {
            // A response built without failure data is successful, even with a null model.
            Assert.True(new ExecutionResponse().Success);
            Assert.True(new SingleResponse<int>(7).Success);
            Assert.True(new SingleResponse<int?>(null).Success);
            Assert.True(new ListResponse<string>(new[] { "a" }).Success);

            // With an inner exception, Message comes from the inner one (causa), while Exception
            // keeps the outer object, and ErrorMessage equals Message.
            var falha = new SingleResponse<int>(new InvalidOperationException("externa", new Exception("causa")));
            Assert.False(falha.Success);
            Assert.Equal("causa", falha.Message);
            Assert.Equal(falha.Message, falha.ErrorMessage);
            Assert.IsType<InvalidOperationException>(falha.Exception);

            // A message passed together with the exception takes the place of the exception text
            // in ErrorMessage.
            var comMensagem = new ExecutionResponse(new Exception("técnica"), "Erro ao salvar");
            Assert.False(comMensagem.Success);
            Assert.Equal("Erro ao salvar", comMensagem.ErrorMessage);

            // A failed list response still has an empty list, not null, as its Model.
            Assert.Empty(new ListResponse<int>(false, "x").Model);
        }

        [Fact]
        public void ThrowWhenFalse_PassesSuccessAndCarriesFailureUp()
        {
            var ok = new SingleResponse<int>(3);
            // A successful response comes back as the same instance, so calls can be chained.
            Assert.Same(ok, ok.ThrowWhenFalse());

            var falha = new ExecutionResponse(false, "Pedido não localizado") { ErrorMessages = new List<string> { "regra" } };
            // The exception carries the failing response object itself.
            var ex = Assert.Throws<ResponseException>(() => falha.ThrowWhenFalse());
            Assert.Same(falha, ex.Response);

            // O serviço que captura converte para o tipo que devolve, sem perder o motivo.
            var convertida = ex.Response.ToSingleResponse<bool>();
            // Conversion to another response type keeps Success, ErrorMessage and ErrorMessages.
            Assert.False(convertida.Success);
            Assert.Equal("Pedido não localizado", convertida.ErrorMessage);
            Assert.Equal(new[] { "regra" }, convertida.ErrorMessages);
            Assert.False(ex.Response.ToListResponse<int>().Success);
            // Converting a successful response to a validation response gives a Model of true.
            Assert.True(new ExecutionResponse().ToValidationResponse().Model);

            // Uma resposta criada a partir da exceção fala pela mensagem dela e leva as validações.
            var daExcecao = new ListResponse<int>(new ResponseException(falha, "Falha ao listar"));
            // The message given to ResponseException overrides the response's own message, while
            // ErrorMessages come from the wrapped response.
            Assert.Equal("Falha ao listar", daExcecao.Message);
            Assert.Equal(new[] { "regra" }, daExcecao.ErrorMessages);
        }

        [Fact]
        public void CriarResponse_AggregatesValidations()
        {
            // An empty list yields a successful response.
            Assert.True(new List<string>().CriarResponse().Success);

            var mensagens = new List<string> { "Pedido fechado", "Nota emitida" };
            var padrao = mensagens.CriarResponse();
            Assert.False(padrao.Success);
            // With no message, the fixed text Existem validações is used and the list is kept as
            // ErrorMessages. Passing true instead joins the messages with Environment.NewLine into
            // the ErrorMessage.
            Assert.Equal("Existem validações", padrao.ErrorMessage);
            Assert.Equal(mensagens, padrao.ErrorMessages);

            Assert.Equal("O pedido 5 possui validações.", mensagens.CriarResponse("O pedido 5 possui validações.").ErrorMessage);
            Assert.Equal("Pedido fechado" + Environment.NewLine + "Nota emitida", mensagens.CriarResponse(true).ErrorMessage);
        }

        /// <summary>
        /// Rows cover formatted and unformatted numbers, letters in the leading positions, a wrong
        /// final check digit, a 13-character value and null.
        /// </summary>
        [Theory]
        [InlineData("11.222.333/0001-81", true)]
        [InlineData("11222333000181", true)]
        [InlineData("12.ABC.345/01DE-35", true)]
        [InlineData("11.222.333/0001-82", false)]
        [InlineData("1122233300018", false)]
        [InlineData(null, false)]
        public void ValidadorCnpj_ChecksDigitsOfNumericAndAlphanumeric(string documento, bool valido)
        {
            Assert.Equal(valido, ValidadorCnpj.Validar(documento));
        }
    }
}
