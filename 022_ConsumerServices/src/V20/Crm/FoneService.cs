/*
 * Splits a raw phone string into country code, area code and two local parts, and formats such a
 * split number back into search text. CriarEstruturaTelefone hands a fixed layout table to
 * CriarEstrutura, which picks a layout by the string's length and cuts the parts from the right
 * end leftwards; whatever is left at the front becomes the country code. The two formatting
 * methods take the resulting NumeroFone and build either "(area) left-right" or a shorter
 * "left-right" text. Every method reports failure inside its SingleResponse instead of throwing.
 */
using CALVONO.Common.Extensions;
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Fone;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Crm
{
    public static class FoneService
    {
        /// <summary>
        /// Returns the split number, or a failed response whose message ends with the phone in
        /// quotes when the input is empty, no layout fits or a cut falls outside the string.
        /// </summary>
        static SingleResponse<NumeroFone> CriarEstrutura(string telefone, EstruturaFone[] estruturas)
        {
            try
            {
                EstruturaFone estrutura = null;

                if (string.IsNullOrEmpty(telefone))
                    throw new ArgumentException("Telefone vazio");

                var tamanhofone = telefone.Length;

                // An exact length match wins. Otherwise the first longer structure in array order
                // whose area code and local parts still fit the number is used, so the order of
                // the array matters.
                estrutura = estruturas.Where(r => r.Tamanho == tamanhofone).FirstOrDefault();
                // Example: an 11-character number with a longer layout whose three parts add to
                // exactly 11 is taken here, and its country code comes out empty.
                if (estrutura == null)
                    estrutura = estruturas.Where(r => r.Tamanho > tamanhofone
                        && r.NumeroTelefoneDireita + r.NumeroTelefoneEsquerda + r.CodigoArea <= tamanhofone).FirstOrDefault();

                if (estrutura == null)
                    throw new System.ArgumentException("Estrutura não identificada");

                int posfone = 0;

                var foneobj = new NumeroFone();

                // Cuts run from the end. With 13 characters, Direita 4, Esquerda 5 and CodigoArea
                // 2, the right part is indexes 9–12, the left part 4–8, the area 2–3 and the
                // country 0–1.
                posfone = tamanhofone - estrutura.NumeroTelefoneDireita;

                foneobj.NumeroTelefoneDireita = telefone.Substring(posfone, estrutura.NumeroTelefoneDireita);

                posfone = posfone - estrutura.NumeroTelefoneEsquerda;

                // If posfone goes negative here, Substring
                // then throws ArgumentOutOfRangeException, which derives from ArgumentException
                // and is reported by the first catch with the phone appended.
                foneobj.NumeroTelefoneEsquerda = telefone.Substring(posfone, estrutura.NumeroTelefoneEsquerda);

                posfone = posfone - estrutura.CodigoArea;

                foneobj.CodigoArea = telefone.Substring(posfone, estrutura.CodigoArea);

                foneobj.CodigoPais = telefone.Substring(0, posfone);

                return new SingleResponse<NumeroFone>(foneobj);
            }
            catch (ArgumentException ex)
            {
                // Null or empty input ends up here as "Telefone vazio: ''".
                var erro = $"{ex.Message}: '{telefone}'";
                return new SingleResponse<NumeroFone>(false, erro);
            }
            catch (Exception e)
            {
                return new SingleResponse<NumeroFone>(e);
            }
        }

        public static SingleResponse<NumeroFone> CriarEstruturaTelefone(string telefone)
        {
            // The order of these entries decides which layout the fallback picks when several are
            // longer than the number and still fit.
            var estruturas = new[]
            {
                new EstruturaFone(13, 4, 5, 2, 2),
                new EstruturaFone(12, 4, 4, 2, 2)
            };

            return CriarEstrutura(telefone, estruturas);
        }

        public static SingleResponse<string> CriarFonePesquisa(NumeroFone fone)
        {
            try
            {
                // A null number fails with a validation message; the interpolated null prints as
                // nothing, so the text ends after the colon.
                if (fone is null) throw new RuleValidationException($"Número de telefone inválido: {fone}");

                // Example: area "11", left "98765" and right "4321" give "(11) 98765-4321".
                var foneFormated = $"({fone.CodigoArea}) {fone.NumeroTelefoneEsquerda}-{fone.NumeroTelefoneDireita}";

                return new SingleResponse<string>(foneFormated);
            }
            catch (ResponseException ex)
            {
                return ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                return new SingleResponse<string>(ex);
            }
        }

        public static SingleResponse<string> CriarFonePesquisaParcial(NumeroFone fone)
        {
            try
            {
                if (fone is null) throw new RuleValidationException($"Número de telefone inválido: {fone}");

                // Drops the area code and passes the left part through LadoDireito with 4 before
                // joining it to the right part with a hyphen.
                var foneFormated = $"{fone.NumeroTelefoneEsquerda.LadoDireito(4)}-{fone.NumeroTelefoneDireita}";

                return new SingleResponse<string>(foneFormated);
            }
            catch (ResponseException ex)
            {
                return ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                return new SingleResponse<string>(ex);
            }
        }
    }
}
