/*
 * Unit tests for the filter building blocks, run without a database. They cover FilterItemFactory
 * turning a column type, an operator and a raw value into typed filter items, the FilterHelper and
 * FilterColumn checks, and the operator lists shown to the user. The factory returns a list
 * because one requested filter can become several items, as a date equality does, and the list is
 * empty for a column type it does not handle. The display tests check which operators each data
 * type gets and which text each one shows.
 */
using System;
using System.Linq;
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Filters;
using Consumer.Common.Filters.Lists;
using Consumer.Common.Filters.Values;
using Xunit;

namespace Consumer.Base.Tests
{
    public class FilterItemFactoryTests
    {
        /// <summary>
        /// Every test column is PEDIDOS.CAMPO; only its data type changes between cases.
        /// </summary>
        private static FilterColumn Coluna(ColumnDataTypes tipo) => new FilterColumn("PEDIDOS", "CAMPO", tipo);

        [Theory]
        [InlineData(ColumnDataTypes.Char)]
        [InlineData(ColumnDataTypes.SmallInt)]
        [InlineData(ColumnDataTypes.Integer)]
        public void IntegerLikeColumns_GiveOneInt32Filter(ColumnDataTypes tipo)
        {
            // The raw value is the string "42", so the factory converts it to Int32. Each of the
            // three integer-like types yields exactly one Int32FilterItem.
            var itens = FilterItemFactory.Create(Coluna(tipo), FilterOperators.GreaterThan, "42");

            var item = Assert.IsType<Int32FilterItem>(Assert.Single(itens));
            Assert.Equal(42, item.Value);
            Assert.Equal(FilterOperators.GreaterThan, item.Operator);
        }

        [Fact]
        public void DateEquals_BecomesRangeOverTheWholeDay()
        {
            // With a time of 14:00, the lower bound stays at that exact time; only the upper bound
            // moves, to the last tick before the next midnight.
            var valor = new DateTime(2024, 5, 10, 14, 0, 0);

            var itens = FilterItemFactory.Create(Coluna(ColumnDataTypes.DateTime), FilterOperators.Equals, valor)
                .Cast<DateTimeFilterItem>().ToList();

            Assert.Equal(2, itens.Count);
            Assert.Equal(FilterOperators.GreaterThanOrEqualTo, itens[0].Operator);
            Assert.Equal(valor, itens[0].Value);
            Assert.Equal(FilterOperators.LessThanOrEqualTo, itens[1].Operator);
            // Next midnight minus one tick is the last instant of the same day, so
            // LessThanOrEqualTo reaches it without touching the next day.
            Assert.Equal(new DateTime(2024, 5, 11).AddTicks(-1), itens[1].Value);
        }

        [Theory]
        [InlineData(FilterOperators.LessThan, "2024-05-10")]
        [InlineData(FilterOperators.Equals, null)]
        public void DateOtherOperatorOrNull_GivesOneFilterUnchanged(FilterOperators operador, string valor)
        {
            // A date string under LessThan is parsed to a DateTime at midnight. A null under
            // Equals is not split into a range and stays null.
            var itens = FilterItemFactory.Create(Coluna(ColumnDataTypes.DateTime), operador, valor);

            var item = Assert.IsType<DateTimeFilterItem>(Assert.Single(itens));
            Assert.Equal(operador, item.Operator);
            Assert.Equal(valor == null ? (DateTime?)null : new DateTime(2024, 5, 10), item.Value);
        }

        [Fact]
        public void DecimalAndText_KeepValueAndNull()
        {
            // The int 10 comes back from GetValue as the decimal 10.
            var dec = Assert.IsType<DecimalFilterItem>(Assert.Single(FilterItemFactory.Create(Coluna(ColumnDataTypes.Decimal), FilterOperators.Equals, 10)));
            Assert.Equal(10m, dec.GetValue());

            // A null text value stays null.
            var texto = Assert.IsType<StringFilterItem>(Assert.Single(FilterItemFactory.Create(Coluna(ColumnDataTypes.String), FilterOperators.Contains, null)));
            Assert.Null(texto.GetValue());
        }

        [Fact]
        public void UnsupportedType_GivesNoFilter()
        {
            // Int64 is not among the handled types: Create gives an empty list, and
            // CreateCollection gives null rather than throwing.
            Assert.Empty(FilterItemFactory.Create(Coluna(ColumnDataTypes.Int64), FilterOperators.Equals, 1L));
            Assert.Null(FilterItemFactory.CreateCollection(Coluna(ColumnDataTypes.Int64), new[] { 1L }));
        }

        [Fact]
        public void Collection_IsAnInFilterOfTheColumnType()
        {
            // A Text column gives a string collection with the In operator, and its values come
            // back as an object array in the order given.
            var item = Assert.IsType<StringCollectionFilterItem>(FilterItemFactory.CreateCollection(Coluna(ColumnDataTypes.Text), new[] { "a", "b" }));

            Assert.Equal(FilterOperators.In, item.Operator);
            Assert.Equal(new object[] { "a", "b" }, item.GetValues());
            // A collection item built with no values reports null, not an empty array.
            Assert.Null(new Int32CollectionFilterItem().GetValues());
        }

        [Fact]
        public void Collection_ElementOfAnotherTypeThrows()
        {
            // Collection elements are not converted: long values for an Int32 column throw
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => FilterItemFactory.CreateCollection(Coluna(ColumnDataTypes.Int32), new[] { 1L }));
        }
    }

    public class FilterColumnAndHelperTests
    {
        [Theory]
        [InlineData(ColumnDataTypes.Char, true)]
        [InlineData(ColumnDataTypes.SmallInt, true)]
        [InlineData(ColumnDataTypes.Int32, true)]
        [InlineData(ColumnDataTypes.Int64, false)]
        [InlineData(ColumnDataTypes.Decimal, false)]
        [InlineData(ColumnDataTypes.Text, false)]
        public void VerifyIntegerType(ColumnDataTypes tipo, bool esperado)
        {
            // Only Char, SmallInt and Int32 count as integer types here; Int64, Decimal and Text
            // do not.
            Assert.Equal(esperado, FilterHelper.VerifyIntegerType(tipo));
        }

        [Fact]
        public void Compare_IgnoresCaseAndType()
        {
            // Compare matches table and column without regard to case and ignores the data type;
            // ToString joins table and column with a dot, keeping their case.
            var a = new FilterColumn("Pedidos", "Codigo", ColumnDataTypes.Int32);

            Assert.True(FilterColumn.Compare(a, new FilterColumn("PEDIDOS", "CODIGO", ColumnDataTypes.Text)));
            Assert.False(FilterColumn.Compare(a, new FilterColumn("Pedidos", "Numero", ColumnDataTypes.Int32)));
            Assert.Equal("Pedidos.Codigo", a.ToString());
        }
    }

    public class DisplayFilterOperatorTests
    {
        [Fact]
        public void Text_FallsBackToTheOperatorDescription()
        {
            // With no label, or an empty one, Text falls back to the operator's own text, such as
            // ">=" or ">"; IsNull shows "IsNull".
            Assert.Equal(">=", new DisplayFilterOperator(FilterOperators.GreaterThanOrEqualTo).Text);
            Assert.Equal("maior", new DisplayFilterOperator(FilterOperators.GreaterThan, "maior").Text);
            Assert.Equal(">", new DisplayFilterOperator(FilterOperators.GreaterThan, "").Text);
            Assert.Equal("IsNull", new DisplayFilterOperator(FilterOperators.IsNull).Text);
        }

        [Fact]
        public void List_TextGetsContainsOthersGetComparisons()
        {
            var lista = new DisplayFilterOperatorList();

            // Text columns get Equals, NotEqualTo and Contains; numeric ones get the six
            // comparisons in the order listed. List with no type returns 7 operators.
            var texto = lista.List(ColumnDataTypes.String).Select(o => o.Operator).ToArray();
            var numero = lista.List(ColumnDataTypes.Int32).Select(o => o.Operator).ToArray();

            Assert.Equal(new FilterOperators[] { FilterOperators.Equals, FilterOperators.NotEqualTo, FilterOperators.Contains }, texto);
            Assert.Equal(new FilterOperators[] { FilterOperators.Equals, FilterOperators.NotEqualTo, FilterOperators.LessThan, FilterOperators.LessThanOrEqualTo,
                FilterOperators.GreaterThan, FilterOperators.GreaterThanOrEqualTo }, numero);
            Assert.Equal(7, lista.List().Count);
        }

        [Fact]
        public void ListForDelivery_FlagWinsOverType()
        {
            // Custom labels replace the default text, as GetByOperator shows for Equals.
            var lista = new DisplayFilterOperatorList(new DisplayFilterOperatorLabels { EqualsText = "igual" });

            // With the flag set, a text column gets only Equals and NotEqualTo; without it,
            // Contains comes first, then Equals. Dates get both equalities plus the two inclusive
            // bounds.
            Assert.Equal(new FilterOperators[] { FilterOperators.Equals, FilterOperators.NotEqualTo },
                lista.ListForDelivery(ColumnDataTypes.String, true).Select(o => o.Operator).ToArray());
            Assert.Equal(new FilterOperators[] { FilterOperators.Contains, FilterOperators.Equals },
                lista.ListForDelivery(ColumnDataTypes.String).Select(o => o.Operator).ToArray());
            Assert.Equal(new FilterOperators[] { FilterOperators.Equals, FilterOperators.NotEqualTo, FilterOperators.GreaterThanOrEqualTo, FilterOperators.LessThanOrEqualTo },
                lista.ListForDelivery(ColumnDataTypes.DateTime).Select(o => o.Operator).ToArray());
            Assert.Equal("igual", lista.GetByOperator(FilterOperators.Equals).Text);
        }

        [Fact]
        public void GetByOperator_UnknownOperatorGivesNull()
        {
            // In has no display entry, and GetByOperator returns null for it.
            Assert.Null(new DisplayFilterOperatorList().GetByOperator(FilterOperators.In));
        }
    }
}
