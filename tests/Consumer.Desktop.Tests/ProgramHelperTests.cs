/*
 * Checks that SepararArgumentosValor turns each argument into a dictionary entry split at its
 * first '=', so a value may itself contain '='.
 */
using System;
using Consumer.Utils.WindowsDesktop;
using Xunit;

namespace Consumer.Desktop.Tests
{
    /// <summary>Command-line arguments in the form key=value.</summary>
    public class ProgramHelperTests
    {
        [Fact]
        public void Separa_no_primeiro_igual()
        {
            // An argument with no '=' gets a null value, while a trailing '=' gives an empty
            // value.
            var argumentos = ProgramHelper.SepararArgumentosValor(new[] { "modo=servico", "conexao=Server=localhost;Port=3050", "silencioso", "vazio=" });

            Assert.Equal(4, argumentos.Count);
            Assert.Equal("servico", argumentos["modo"]);
            Assert.Equal("Server=localhost;Port=3050", argumentos["conexao"]);
            Assert.Null(argumentos["silencioso"]);
            Assert.Equal("", argumentos["vazio"]);
        }

        [Fact]
        public void Sem_argumentos_e_chave_repetida()
        {
            Assert.Empty(ProgramHelper.SepararArgumentosValor(new string[0]));
            // A repeated key is refused rather than the later value winning.
            Assert.Throws<ArgumentException>(() => ProgramHelper.SepararArgumentosValor(new[] { "a=1", "a=2" }));
        }
    }
}
