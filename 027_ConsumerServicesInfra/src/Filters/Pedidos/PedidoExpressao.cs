/*
 * Builds LINQ expression trees that filter PEDIDOS rows, with one public method per filterable
 * field. Each method casts its IFilterItem to the typed item for that field, reads its Value, and
 * maps its Operator to a lambda that compares the field with that value. The methods share no
 * state and can be called in any order; combining the returned predicates is left to the caller.
 * Builders for fields on PEDIDOS itself start from null and return null for an operator they do
 * not handle. Builders for fields reached through DELIVERY start from a DELIVERY != null predicate
 * and return it unchanged in that case.
 */
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Filters.Values;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Extensions;

namespace Consumer.Services.Infra.Filters.Pedidos
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls, and each method reads only its
    /// argument.
    /// </summary>
    public class PedidoExpressao
    {
        /// <summary>
        /// Cria uma expressão de filtro de filtro padrão. <br />
        /// Condiz com o na propriedade CODIGO
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarCodigo(IFilterItem filtro)
        {
            // Stays null when Operator matches none of the six comparison cases. For example, a
            // Contem operator on this integer field returns null, so the caller must test the
            // result before combining it.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // The direct cast throws InvalidCastException unless the item is an Int32FilterItem,
            // and a null filtro makes the Value access throw NullReferenceException. The nullable
            // value is passed on without checking whether it has a value.
            int? valor = ((Int32FilterItem)filtro).Value;

            // There is no default branch, so every operator other than the six listed falls
            // through with expressao still null.
            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // The lambda captures the local valor, so the tree refers to that variable
                    // instead of embedding a constant. valor is never reassigned after the cast,
                    // so later evaluation or translation sees the value read above.
                    expressao = r => r.CODIGO == valor;
                    break;
                case FilterOperators.Diferente:
                    expressao = r => r.CODIGO != valor;
                    break;
                case FilterOperators.MenorQue:
                    // Because valor is int?, the comparison is lifted. Evaluated in memory, <
                    // gives false when valor has no value, so MenorQue with an empty value keeps
                    // no rows.
                    expressao = r => r.CODIGO < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.CODIGO <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.CODIGO > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.CODIGO >= valor;
                    break;
            }

            // Returns either the single comparison lambda or null when the operator was not
            // matched.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de filtro padrão. <br />
        /// Condiz com o na propriedade SENHA
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarCodigoPersonalizado(IFilterItem filtro)
        {
            // Same shape as CriarCodigo, but the comparisons target SENHA instead of CODIGO, and
            // an unmatched operator again returns null.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // Requires an Int32FilterItem as well, and any other item type throws
            // InvalidCastException at this cast.
            int? valor = ((Int32FilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Equality is lifted over int?. Evaluated in memory, it is false when valor
                    // has no value and SENHA is a plain integer.
                    expressao = r => r.SENHA == valor;
                    break;
                case FilterOperators.Diferente:
                    expressao = r => r.SENHA != valor;
                    break;
                case FilterOperators.MenorQue:
                    expressao = r => r.SENHA < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.SENHA <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.SENHA > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.SENHA >= valor;
                    break;
            }

            // The result is null for any operator outside the six comparisons.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de filtro padrão. <br />
        /// Condiz com o na propriedade CODIGOCOLABORADOR
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarCodigoColaborador(IFilterItem filtro)
        {
            // Null start again, so for example a Contem filter on the collaborator field returns
            // null.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // Same cast precondition as the other integer builders: the item must be an
            // Int32FilterItem.
            int? valor = ((Int32FilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Compares CODIGOCOLABORADOR on the order itself, without going through
                    // DELIVERY, so no DELIVERY check is added.
                    expressao = r => r.CODIGOCOLABORADOR == valor;
                    break;
                case FilterOperators.Diferente:
                    expressao = r => r.CODIGOCOLABORADOR != valor;
                    break;
                case FilterOperators.MenorQue:
                    expressao = r => r.CODIGOCOLABORADOR < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.CODIGOCOLABORADOR <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.CODIGOCOLABORADOR > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.CODIGOCOLABORADOR >= valor;
                    break;
            }

            // Returns the comparison lambda, or null when no case matched.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de texto.<br />
        /// Condiz com o na propriedade NOME do cliente do delivery do pedido
        /// </summary>
        /// <param name="filtro">Filtro</param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>> CriarNomeCliente(IFilterItem filtro)
        {
            // The starting value is the DELIVERY != null predicate. Any operator other than Igual
            // or Contem, such as MaiorQue, therefore yields a filter that keeps every order with a
            // DELIVERY, whatever valor is.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast throws InvalidCastException unless the item is a StringFilterItem.
            string valor = ((StringFilterItem)filtro).Value;

            // Only Igual and Contem are handled for this text field.
            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // This branch assigns a new lambda over DELIVERY.CONTATOS.NOME in place of the
                    // starting predicate, rather than passing both through And.
                    expressao = r => r.DELIVERY.CONTATOS.NOME == valor;
                    break;
                case FilterOperators.Contem:
                    // The NOME != null test sits to the left of the && so that, when the tree is
                    // compiled and run in memory, Contains is never called on a null name.
                    // String.Contains itself throws ArgumentNullException there if valor is null.
                    expressao = r => r.DELIVERY.CONTATOS.NOME != null && r.DELIVERY.CONTATOS.NOME.Contains(valor);
                    break;
            }

            // Returns the text predicate, or the DELIVERY check when the operator was not Igual or
            // Contem.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de texto.<br />
        /// Condiz com o na propriedade STATUS do delivery do pedido
        /// </summary>
        /// <param name="filtro">Filtro</param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>> CriarStatus(IFilterItem filtro)
        {
            // Starts from the DELIVERY check, which is what an operator other than Igual or
            // Diferente returns unchanged.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // StringFilterItem is required, and any other item type makes this cast throw.
            string valor = ((StringFilterItem)filtro).Value;

            // Unlike the other text builders, which accept Contem, this one handles Igual and
            // Diferente.
            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Igual replaces the starting predicate with a direct comparison of
                    // DELIVERY.STATUS.
                    expressao = r => r.DELIVERY.STATUS == valor;
                    break;
                case FilterOperators.Diferente:
                    // Diferente keeps the starting DELIVERY check and hands it, together with the
                    // inequality, to the And extension. The result is assigned back to expressao.
                    expressao = expressao.And(r => r.DELIVERY.STATUS != valor);
                    break;
            }

            // Returns whichever predicate the switch left in expressao.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de texto.<br />
        /// Condiz com o na propriedade ENDERECO do delivery do pedido
        /// </summary>
        /// <param name="filtro">Filtro</param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>> CriarLogradouro(IFilterItem filtro)
        {
            // Returned unchanged for operators other than Igual and Contem.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a StringFilterItem.
            string valor = ((StringFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Matches ENDERECO exactly. When evaluated in memory, string == is ordinal and
                    // case-sensitive, so a value that differs only in case does not match.
                    expressao = r => r.DELIVERY.ENDERECO == valor;
                    break;
                case FilterOperators.Contem:
                    // Guards the Contains call against a null ENDERECO when the tree runs in
                    // memory, as in the client-name builder.
                    expressao = r => r.DELIVERY.ENDERECO != null && r.DELIVERY.ENDERECO.Contains(valor);
                    break;
            }

            // Returns the street predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de texto.<br />
        /// Condiz com o na propriedade BAIRRO do delivery do pedido
        /// </summary>
        /// <param name="filtro">Filtro</param>
        /// <returns></returns>
        public Expression<Func<PEDIDOS, bool>> CriarBairro(IFilterItem filtro)
        {
            // Same base predicate as the other DELIVERY text builders.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // A non-string filter item throws InvalidCastException here.
            string valor = ((StringFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Exact comparison of BAIRRO, assigned in place of the starting predicate.
                    expressao = r => r.DELIVERY.BAIRRO == valor;
                    break;
                case FilterOperators.Contem:
                    // Contains performs a substring match, so in memory a valor of "Cen" matches
                    // any BAIRRO containing those three letters in that case.
                    expressao = r => r.DELIVERY.BAIRRO != null && r.DELIVERY.BAIRRO.Contains(valor);
                    break;
            }

            // Returns the neighbourhood predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade DATAABERTURA
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarAbertoEm(IFilterItem filtro)
        {
            // Null start, as in the integer builders, so an operator such as Contem on this date
            // field returns null.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // The cast throws InvalidCastException unless the item is a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // DateTime equality compares ticks in memory. A valor at midnight therefore
                    // does not match a DATAABERTURA of 10:30 on the same day; a range built with
                    // MaiorOuIgualQue and MenorQue does.
                    expressao = r => r.DATAABERTURA == valor;
                    break;
                case FilterOperators.Diferente:
                    expressao = r => r.DATAABERTURA != valor;
                    break;
                case FilterOperators.MenorQue:
                    // Lifted comparison: when valor has no value, MenorQue is false for every row
                    // evaluated in memory.
                    expressao = r => r.DATAABERTURA < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.DATAABERTURA <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.DATAABERTURA > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.DATAABERTURA >= valor;
                    break;
            }

            // Returns the date comparison, or null when no case matched.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade DATAFECHAMENTO
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarFechadoEm(IFilterItem filtro)
        {
            // Same structure as CriarAbertoEm, applied to DATAFECHAMENTO.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // Requires a DateTimeFilterItem, like every date builder in this class.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Exact match to the tick when evaluated in memory; use a range of operators
                    // to cover a whole day.
                    expressao = r => r.DATAFECHAMENTO == valor;
                    break;
                case FilterOperators.Diferente:
                    expressao = r => r.DATAFECHAMENTO != valor;
                    break;
                case FilterOperators.MenorQue:
                    expressao = r => r.DATAFECHAMENTO < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.DATAFECHAMENTO <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.DATAFECHAMENTO > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.DATAFECHAMENTO >= valor;
                    break;
            }

            // The result is null for an unmatched operator.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade DATADELETE
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>>? CriarExcluidoEm(IFilterItem filtro)
        {
            // Null start, so an unmatched operator yields null here too.
            Expression<Func<PEDIDOS, bool>>? expressao = null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // If DATADELETE is nullable, lifted == treats two missing values as equal. In
                    // memory, Igual with an empty valor then keeps rows whose DATADELETE is also
                    // empty.
                    expressao = r => r.DATADELETE == valor;
                    break;
                case FilterOperators.Diferente:
                    // With lifted !=, a row whose DATADELETE is empty is unequal to any valor that
                    // has a value.
                    expressao = r => r.DATADELETE != valor;
                    break;
                case FilterOperators.MenorQue:
                    expressao = r => r.DATADELETE < valor;
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = r => r.DATADELETE <= valor;
                    break;
                case FilterOperators.MaiorQue:
                    expressao = r => r.DATADELETE > valor;
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = r => r.DATADELETE >= valor;
                    break;
            }

            // Returns the comparison, or null when the operator was not matched.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade PREPAROPREVISTOEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarPreparoPrevistoEm(IFilterItem filtro)
        {
            // Unlike the date builders on PEDIDOS itself, this one never starts from null. An
            // unmatched operator leaves the DELIVERY check as the result.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // And comes from CALVONO.Common.Extensions. Its result is reassigned to
                    // expressao, which starts from the DELIVERY condition above.
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM == valor);
                    break;
                case FilterOperators.Diferente:
                    // Each branch passes the same starting DELIVERY check to And and differs only
                    // in the relational operator applied to PREPAROPREVISTOEM.
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROPREVISTOEM >= valor);
                    break;
            }

            // Returns the result of And, or the bare DELIVERY check for an operator outside the
            // six.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade PREPAROINICIADOEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarPreparoIniciadoEm(IFilterItem filtro)
        {
            // The DELIVERY check is the base for every branch and is returned unchanged when no
            // case matches.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // Any item type other than DateTimeFilterItem throws InvalidCastException here.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Equality to the tick when evaluated in memory, so an Igual filter rarely
                    // matches a recorded start time unless valor was taken from the same value.
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PREPAROINICIADOEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade ENTREGAPREVISTAEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarEntregaPrevistaEm(IFilterItem filtro)
        {
            // Starts from the DELIVERY check, so this builder never returns null.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Combines the DELIVERY check with an exact comparison of ENTREGAPREVISTAEM
                    // through And.
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    // MenorQue excludes valor itself; use MenorOuIgualQue to include an
                    // ENTREGAPREVISTAEM equal to valor.
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGAPREVISTAEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade ENTREGUEEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarEntregueEm(IFilterItem filtro)
        {
            // Returned as is when the operator is not one of the six comparisons.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Compares ENTREGUEEM through the DELIVERY navigation, joined to the DELIVERY
                    // check by And.
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    // MaiorQue is strict, so in memory a row whose ENTREGUEEM equals valor is
                    // excluded.
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.ENTREGUEEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade RETIRADAPREVISTAEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarRetiradaPrevistaEm(IFilterItem filtro)
        {
            // The same non-null base as the other DELIVERY date builders.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Exact comparison of RETIRADAPREVISTAEM, passed to And together with the
                    // DELIVERY check.
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADAPREVISTAEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade RETIRADOEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarRetiradoEm(IFilterItem filtro)
        {
            // An unmatched operator returns this DELIVERY check unchanged.
            Expression<Func<PEDIDOS, bool>> expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Compares RETIRADOEM through DELIVERY and joins it to the DELIVERY check
                    // through And.
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.RETIRADOEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade PRONTOPARARETIRADAEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarProntoParaRetiradaEm(IFilterItem filtro)
        {
            // The local is declared nullable, but it starts from a non-null lambda and the
            // method's return type is non-nullable.
            Expression<Func<PEDIDOS, bool>>? expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Compares PRONTOPARARETIRADAEM exactly and combines it with the DELIVERY
                    // check through And.
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.PRONTOPARARETIRADAEM >= valor);
                    break;
            }

            // Returns the combined predicate or the DELIVERY check.
            return expressao;
        }

        /// <summary>
        /// Cria uma expressão de filtro de data.<br />
        /// Condiz com o na propriedade SAIUENTREGAEM do delivery do pedido
        /// </summary>
        /// <param name="filtro"></param>
        /// <returns>Retorna a <c>expressão</c></returns>
        public Expression<Func<PEDIDOS, bool>> CriarSaiuEntregaEm(IFilterItem filtro)
        {
            // Declared nullable like the builder above, but it starts from the DELIVERY check and
            // is returned through a non-nullable signature.
            Expression<Func<PEDIDOS, bool>>? expressao = r => r.DELIVERY != null;

            // The cast requires a DateTimeFilterItem.
            DateTime? valor = ((DateTimeFilterItem)filtro).Value;

            switch (filtro.Operator)
            {
                case FilterOperators.Igual:
                    // Compares SAIUENTREGAEM exactly and passes it to And with the DELIVERY check.
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM == valor);
                    break;
                case FilterOperators.Diferente:
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM != valor);
                    break;
                case FilterOperators.MenorQue:
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM < valor);
                    break;
                case FilterOperators.MenorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM <= valor);
                    break;
                case FilterOperators.MaiorQue:
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM > valor);
                    break;
                case FilterOperators.MaiorOuIgualQue:
                    expressao = expressao.And(r => r.DELIVERY.SAIUENTREGAEM >= valor);
                    break;
            }

            // Returns the combined predicate, or the DELIVERY check when no comparison case
            // matched.
            return expressao;
        }
    }
}
