/*
 * Runs ScriptEvaluator against hosts whose LookupValue maps script names to values. RecordHost
 * returns the named column's DataField from a DataHandler's current record, and ValueHost returns
 * fixed .NET objects. NewEvaluator pairs an evaluator with a RecordHost and resets it. Tests that
 * read fields move the handler's cursor first, so an expression sees the row the cursor is on.
 * Variables and functions defined by Execute remain on the same evaluator for later Evaluate
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Xunit;

namespace C1_039.Tests
{
    /// <summary>
    /// The script engine evaluates report expressions and runs report scripts. The report that normally hosts it
    /// cannot be created here (its licence check refuses), so a host over a small data table stands in for the
    /// report's script context: it resolves field names of the current record, as the report's context does.
    /// </summary>
    public class ScriptEngineTests
    {
        private sealed class RecordHost : ValueConverter
        {
            private readonly DataHandler _handler;

            public RecordHost(DataHandler handler)
            {
                _handler = handler;
            }

            public override object LookupValue(string name)
            {
                DataField field;
                // The field object itself is returned rather than its value, and with no handler
                // every name resolves to null.
                return _handler != null && _handler.Fields.DataFields.TryGetValue(name, out field) ? field : null;
            }

            /// <summary>
            /// The invariant culture keeps number parsing and formatting independent of the
            /// machine's settings.
            /// </summary>
            public override CultureInfo Culture
            {
                get { return CultureInfo.InvariantCulture; }
            }
        }

        /// <summary>A host whose names stand for plain .NET values, so scripts can reach their members.</summary>
        private sealed class ValueHost : ValueConverter
        {
            public override object LookupValue(string name)
            {
                if (name == "Word") return "abcd";
                if (name == "Codes") return new Dictionary<string, string> { { "a", "xyz12" } };
                return null;
            }

            public override CultureInfo Culture
            {
                get { return CultureInfo.InvariantCulture; }
            }
        }

        /// <summary>
        /// There are three rows: East with 2 at 10.0, West with 1 at 5.5, and East with 4 at 2.5,
        /// and the tests below rely on this order.
        /// </summary>
        private static DataTable Orders()
        {
            DataTable t = new DataTable("Orders");
            t.Columns.Add("Region", typeof(string));
            t.Columns.Add("Qty", typeof(int));
            t.Columns.Add("Price", typeof(double));
            t.Rows.Add("East", 2, 10.0);
            t.Rows.Add("West", 1, 5.5);
            t.Rows.Add("East", 4, 2.5);
            return t;
        }

        private static ScriptEvaluator NewEvaluator(DataHandler handler)
        {
            ScriptEvaluator evaluator = new ScriptEvaluator { Host = new RecordHost(handler) };
            // The report resets its engine before each rendering; that registers the standard constants.
            evaluator.Reset();
            return evaluator;
        }

        [Fact]
        public void ExpressionsFollowOperatorPrecedenceAndVbRules()
        {
            ScriptEvaluator e = NewEvaluator(null);
            Assert.Equal(7.0, Convert.ToDouble(e.Evaluate("1 + 2 * 3")));
            Assert.Equal(9.0, Convert.ToDouble(e.Evaluate("(1 + 2) * 3")));
            // The backslash is integer division, so 7 \ 3 gives 2.
            Assert.Equal(2.0, Convert.ToDouble(e.Evaluate("7 \\ 3")));
            Assert.Equal(8.0, Convert.ToDouble(e.Evaluate("2 ^ 3")));
            // Numbers and numeric text compare as numbers: 10 > "9".
            Assert.NotEqual(0, Convert.ToInt32(e.Evaluate("10 > \"9\"")));
            // vbCrLf is one of the constants registered by Reset, so this needs the setup done in
            // NewEvaluator.
            Assert.Equal("a" + "\r\n" + "b", e.Evaluate("\"a\" & vbCrLf & \"b\""));
        }

        [Fact]
        public void FieldsOfTheCurrentRecordAreSeenByExpressions()
        {
            DataHandler orders = new DataHandler(Orders());
            ScriptEvaluator e = NewEvaluator(orders);
            orders.MoveFirst();
            // MoveFirst and then MoveNext land on the second row, West with Qty 1 and Price 5.5,
            // so Qty * Price is 1 * 5.5 = 5.5.
            orders.MoveNext();
            Assert.Equal(5.5, Convert.ToDouble(e.Evaluate("Qty * Price")));
            Assert.Equal("West-1", e.Evaluate("Region & \"-\" & Qty"));
        }

        [Fact]
        public void AndAndOrJoinConditions()
        {
            DataHandler orders = new DataHandler(Orders());
            ScriptEvaluator e = NewEvaluator(orders);
            // MoveLast puts the cursor on East, Qty 4, Price 2.5, where 4 >= 3 and 2.5 < 8 both
            // hold.
            orders.MoveLast();
            // True comes back as -1: 3 < 2 is false but the string comparison is true.
            Assert.Equal(-1, Convert.ToInt32(e.Evaluate("3 < 2 Or \"abc\" = \"abc\"")));
            Assert.Equal(-1, Convert.ToInt32(e.Evaluate("Qty >= 3 And Price < 8")));
        }

        [Fact]
        public void ScriptsKeepVariablesAcrossLoopsAndBranches()
        {
            ScriptEvaluator e = NewEvaluator(null);
            e.Execute("total = 0\r\nFor i = 1 To 4\r\nIf i > 2 Then\r\ntotal = total + i * 10\r\nElse\r\ntotal = total + i\r\nEnd If\r\nNext\r\n");
            // For i = 1 and 2 the loop adds 1 + 2 = 3, and for i = 3 and 4 it adds 30 + 40 = 70,
            // so total is 73.
            Assert.Equal(73.0, Convert.ToDouble(e.Evaluate("total")));
        }

        [Fact]
        public void ScriptFunctionsReturnTheValueAssignedToTheirName()
        {
            ScriptEvaluator e = NewEvaluator(null);
            e.Execute("Function Square(x)\r\nSquare = x * x\r\nEnd Function\r\n"
                + "Sub AddTo(v)\r\ntotal = total + v\r\nEnd Sub\r\n"
                + "total = 0\r\nFor i = 1 To 3\r\nAddTo(Square(i))\r\nNext\r\n");
            // AddTo changes the script-level total from inside the Sub, adding the squares 1 + 4 +
            // 9 = 14.
            Assert.Equal(14.0, Convert.ToDouble(e.Evaluate("total")));
        }

        [Fact]
        public void MemberPathsReadIndexersAndPropertiesOfPlainValues()
        {
            ScriptEvaluator e = new ScriptEvaluator { Host = new ValueHost() };
            e.Reset();
            // Word is the string abcd, so its Length is 4, and Codes.Item("a") goes through the
            // dictionary indexer to xyz12, whose length is 5.
            Assert.Equal(4, e.Evaluate("Word.Length"));
            Assert.Equal(5, e.Evaluate("Codes.Item(\"a\").Length"));
        }

        [Fact]
        public void ColonsInsideADateLiteralDoNotSplitTheStatement()
        {
            ScriptEvaluator e = NewEvaluator(null);
            // The colons inside the #...# literal belong to the time, and only the colon after the
            // closing # separates the two statements.
            e.Execute("d = #2020-01-02 10:30:15#: n = 1");
            Assert.Equal(new DateTime(2020, 1, 2, 10, 30, 15), e.Evaluate("d"));
            Assert.Equal(1.0, Convert.ToDouble(e.Evaluate("n")));
        }

        [Fact]
        public void FloatsFollowTheFormatString()
        {
            // A float is formatted with the given pattern, so 1.5 becomes 1.50.
            Assert.Equal("1.50", ValueConverter.FormatValue(1.5f, CultureInfo.InvariantCulture, "0.00"));
        }

        [Fact]
        public void SettingAnExpressionAgainAfterAFixedValueTurnsItBackOn()
        {
            C1.WPF.FlexReport.ScriptStringValue v = new C1.WPF.FlexReport.ScriptStringValue();
            v.Expression = "1 + 2";
            v.Value = "fixed";
            // Setting the same expression again after a fixed Value turns expression mode back on,
            // and ToString marks an expression with a leading equals sign.
            v.Expression = "1 + 2";
            Assert.True(v.IsExpression);
            Assert.Equal("=1 + 2", v.ToString());
        }

        [Fact]
        public void AssigningABuiltInConstantFails()
        {
            ScriptEvaluator e = NewEvaluator(null);
            // Reset registers vbTab as a constant, so assigning to it makes Execute throw.
            Assert.ThrowsAny<Exception>(() => e.Execute("vbTab = 1"));
        }

        [Fact]
        public void NthMostFrequentRanksValuesByCount()
        {
            double[] values = { 1, 2, 2, 3, 3, 3 };
            // The value 3 occurs three times, 2 twice and 1 once, so ranks 1 and 2 give 3 and 2.
            // Rank 4 exceeds the three distinct values and gives null.
            Assert.Equal(3.0, NthMostFrequentAggregate.FindNthMostFrequent(values, 1));
            Assert.Equal(2.0, NthMostFrequentAggregate.FindNthMostFrequent(values, 2));
            Assert.Null(NthMostFrequentAggregate.FindNthMostFrequent(values, 4));
        }

        [Fact]
        public void DataHandlerBookmarksMoveTheCursor()
        {
            DataHandler orders = new DataHandler(Orders());
            orders.MoveLast();
            // This is the last row's bookmark, and the first row's bookmark is 0, as the check
            // after the using block shows.
            int last = orders.GetBookmark();
            orders.MoveFirst();
            using (new DataCursor(orders))
            {
                // Jumping to the bookmark of the last row shows that row's fields, East and 4.
                orders.SetBookmark(last);
                Assert.Equal("East", orders.Fields.DataFields["Region"].Value);
                Assert.Equal(4, orders.Fields.DataFields["Qty"].Value);
            }
            // The cursor restores the position it was created at.
            Assert.Equal(0, orders.GetBookmark());
            orders.MoveLast();
            // From the last row, one more MoveNext passes the end, and EOF becomes true.
            orders.MoveNext();
            Assert.True(orders.EOF());
        }
    }
}
