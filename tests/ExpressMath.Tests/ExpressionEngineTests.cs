using System;
using System.Collections.Generic;
using System.Linq;
using ExpressMath;
using Xunit;

namespace ExpressMath.Tests
{
    // The engine's rounding settings are static, so every ExpressMath test runs in one collection.
    [Collection("ExpressMath")]
    public class ExpressionEngineTests
    {
        static ExpressionEngine Engine(params BaseFeeDetail[] lines) =>
            new ExpressionEngine { Variables = lines.GroupBy(l => l.VariableName.ToUpper()).ToDictionary(g => g.Key, g => g.ToList<IFeeDetail>()) };

        [Fact]
        public void Calculates_a_fee_formula_with_variables_and_dates()
        {
            var e = Engine(new BaseFeeDetail { VariableName = "AMOUNT", BaseValue = 1200m },
                new BaseFeeDetail { VariableName = "DUE", VariableType = FeeVariableType.DateVariable, DateVariable = new DateTime(2015, 10, 30, 14, 0, 0) },
                new BaseFeeDetail { VariableName = "PAID", VariableType = FeeVariableType.DateVariable, DateVariable = new DateTime(2016, 1, 5) });
            Assert.Equal(65.5m, e.Calculate("{amount}*0.01*MonthDiff({DUE},{PAID}) + DateDiff({DUE},{PAID})/2 - 4"));
            Assert.Contains("After Replace Variables", e.Log);
        }

        [Theory]
        [InlineData("2+3*4", 14)]
        [InlineData("2-3*4", -10)]
        [InlineData("10-2-3", 5)]
        [InlineData("8/2*3", 12)]
        [InlineData("2^3*2", 16)]
        [InlineData("7%4+1", 4)]
        [InlineData("2*(3+(4-1))", 12)]
        [InlineData("5-(2)", 3)]
        [InlineData("3-(1-2)", 4)]
        [InlineData("(2)(3)", 6)]
        [InlineData("2*-3", -6)]
        [InlineData("5/0", 0)]
        public void Applies_precedence_left_to_right_and_parentheses(string formula, decimal expected)
        {
            Assert.Equal(expected, new ExpressionEngine().Calculate(formula));
        }

        [Theory]
        [InlineData("Max(4,10)+Min(4,10)", 14)]
        [InlineData("Ceiling(10000.2)+CeilingPer100(10001)", 10102)]
        [InlineData("!(5)", 120)]
        [InlineData("Round(.444)+Round(1.23456,3)", 1.675)]
        [InlineData("Math.Sqrt(16)+Math.Abs(-3)", 7)]
        [InlineData("Math.Sqrt(-1)", 0)]
        [InlineData("Math.Ceiling(.2)+Math.Max(4,10)+Math.Min(4,10)+Math.Round(2.5)+Round(.444)", 17.44)]
        [InlineData("Max(2*3,5)+Ceiling(9/2)+Round(10/3)", 14.33)]
        public void Evaluates_functions_and_their_argument_expressions(string formula, decimal expected)
        {
            Assert.Equal(expected, new ExpressionEngine().Calculate(formula));
        }

        [Theory]
        [InlineData(2015, 1, 15, 2015, 3, 15, 2, 1, 2)]
        [InlineData(2015, 1, 15, 2015, 3, 20, 2, 2, 3)]
        [InlineData(2015, 1, 31, 2015, 2, 1, 1, 0, 1)]
        [InlineData(2015, 3, 15, 2015, 1, 15, -2, -2, -2)]
        public void Month_differences_follow_their_day_rules(int dy, int dm, int dd, int py, int pm, int pd, int month, int monthDay, int monthDay2)
        {
            DateTime due = new DateTime(dy, dm, dd), paid = new DateTime(py, pm, pd);
            Assert.Equal(month, ExpressionEngine.MonthDiff(paid, due));
            Assert.Equal(monthDay, ExpressionEngine.MonthDayDiff(paid, due));
            Assert.Equal(monthDay2, ExpressionEngine.MonthDay2Diff(paid, due));
        }

        [Fact]
        public void Date_functions_give_zero_for_an_empty_or_earlier_date()
        {
            var e = Engine(new BaseFeeDetail { VariableName = "DUE", VariableType = FeeVariableType.DateVariable, DateVariable = new DateTime(2015, 3, 1) },
                new BaseFeeDetail { VariableName = "NONE", VariableType = FeeVariableType.DateVariable },
                new BaseFeeDetail { VariableName = "EARLY", VariableType = FeeVariableType.DateVariable, DateVariable = new DateTime(2015, 1, 1) });
            Assert.Equal(0m, e.Calculate("DateDiff({NONE},{DUE})+MonthDiff({DUE},{EARLY})+MonthDayDiff({DUE},{NONE})"));
            Assert.Equal(7m, e.Calculate("DateDiff({DUE},DateAdd({DUE},7))"));
        }

        [Fact]
        public void Variables_refer_to_other_lines_and_stratified_tiers()
        {
            var e = Engine(new BaseFeeDetail { VariableName = "BASE", BaseValue = 10m },
                new BaseFeeDetail { VariableName = "Double", FormulaFunction = "{BASE}*2/3", Disburse = true },
                new BaseFeeDetail { VariableName = "TIER", MinAmount = 0m, MaxAmount = 1000m, BaseValue = 5m },
                new BaseFeeDetail { VariableName = "TIER", MinAmount = 1000.01m, MaxAmount = 9999m, FormulaFunction = "{BASE}*3" });
            Assert.Equal(6.67m, e.Calculate("{double}"));
            Assert.Equal(35m, e.Calculate("Stratified(TIER,{BASE}*200)+Stratified(TIER,500)"));
            Assert.Equal(0m, e.Calculate("Stratified(TIER,99999)"));
        }

        [Fact]
        public void Rounds_results_by_the_tie_breaking_rule()
        {
            Assert.Equal(2.34m, new ExpressionEngine().Calculate("2.345", true));
            ExpressionEngine.RoundingRule = ExpressionEngine.RoundingTieBreakingRule.AwayFromZero;
            try { Assert.Equal(2.35m, new ExpressionEngine().Calculate("2.345", true)); }
            finally { ExpressionEngine.RoundingRule = ExpressionEngine.RoundingTieBreakingRule.ToEven; }
        }

        [Theory]
        [InlineData("(2+3")]
        [InlineData("2+3)")]
        [InlineData("2**3")]
        [InlineData("*2")]
        [InlineData("2+")]
        [InlineData("{BASE")]
        [InlineData("{NOPE}+1")]
        [InlineData("Max(1,2,3)")]
        [InlineData("DateAdd(1,2)")]
        public void Rejects_a_formula_it_cannot_read(string formula)
        {
            var ex = Assert.Throws<Exception>(() => Engine(new BaseFeeDetail { VariableName = "BASE" }).Calculate(formula));
            Assert.StartsWith("Bad Formula", ex.Message);
        }
    }
}
