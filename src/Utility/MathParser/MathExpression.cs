/*
 * Text set through ExpressionStr is parsed lazily into a tree of closures, cached against the text
 * it came from, and each Evaluate runs that tree against a DataTable. The nested Parser reads the
 * text once by recursive descent; each level returns a Func that calls the Funcs of its operands,
 * and variable names are looked up only when the tree runs. Parse errors surface as a
 * FormatException, which IsValid turns into false.
 */
using System;
using System.Globalization;
using UnityEngine;
using Utility.DataStruct;

namespace Utility.MathParser
{
    /// <summary>
    /// A math expression over numbers and the variables of a DataTable (such as p0 or id0): + - * /,
    /// unary minus, parentheses and the comparisons &lt; &lt;= &gt; &gt;= == !=. A lone variable
    /// gives its Data as it is; arithmetic reads Data as numbers, and a comparison gives a bool.
    /// </summary>
    [Serializable]
    public class MathExpression
    {
        /// <summary>
        /// This is the only serialized state; the two fields below are rebuilt from it on demand.
        /// </summary>
        [SerializeField] private string expressionStr;

        // The parsed form of m_parsedStr, remade when the text changes.
        [NonSerialized] private string m_parsedStr;
        /// <summary>
        /// Null until the first Parse, and again after deserialization, since it is not serialized.
        /// </summary>
        [NonSerialized] private Func<DataTable, Data> m_evaluate;

        public string ExpressionStr
        {
            get => expressionStr;
            set => expressionStr = value;
        }

        /// <summary>
        /// Checks only the syntax: no DataTable is read, so names are not checked against any
        /// table.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                Parse();
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Throws a FormatException when the text is no expression.
        /// </summary>
        public Data Evaluate(DataTable dataTable)
        {
            return Parse()(dataTable);
        }

        private Func<DataTable, Data> Parse()
        {
            // Reparses whenever the text differs from the cached text, so setting ExpressionStr
            // needs no explicit invalidation. A failed parse leaves the cache as it was, so the
            // next call throws again.
            if (m_evaluate == null || m_parsedStr != expressionStr)
            {
                // Null text parses as empty, which throws because ParsePrimary finds no token.
                m_evaluate = new Parser(expressionStr ?? "").ParseAll();
                m_parsedStr = expressionStr;
            }

            return m_evaluate;
        }

        // Recursive descent: comparison > sum > product > unary > primary.
        private class Parser
        {
            private readonly string m_text;
            private int m_pos;

            public Parser(string text)
            {
                m_text = text;
            }

            public Func<DataTable, Data> ParseAll()
            {
                var result = ParseComparison();
                SkipSpaces();
                // Text left after a full expression is an error: in "1 2" parsing stops after 1,
                // and the 2 remains.
                if (m_pos < m_text.Length)
                {
                    throw Error();
                }

                return result;
            }

            private Func<DataTable, Data> ParseComparison()
            {
                var left = ParseSum();
                // Two-character operators are tried first, so "<=" is not read as "<" followed by
                // "=". Only one comparison is taken: in "1 < 2 < 3" the second "<" is left over,
                // and ParseAll throws.
                foreach (var op in new[] { "<=", ">=", "==", "!=", "<", ">" })
                {
                    if (!Take(op))
                    {
                        continue;
                    }

                    var right = ParseSum();
                    Func<Data, Data, bool> compare;
                    switch (op)
                    {
                        case "<=": compare = (a, b) => a.AsDouble() <= b.AsDouble(); break;
                        case ">=": compare = (a, b) => a.AsDouble() >= b.AsDouble(); break;
                        // Unlike <= and >=, these use the comparison operators that Data defines
                        // rather than AsDouble.
                        case "<": compare = (a, b) => a < b; break;
                        case ">": compare = (a, b) => a > b; break;
                        case "==": compare = Same; break;
                        default: compare = (a, b) => !Same(a, b); break;
                    }

                    return table => compare(left(table), right(table));
                }

                return left;
            }

            private Func<DataTable, Data> ParseSum()
            {
                var left = ParseProduct();
                while (true)
                {
                    // Copying left gives each closure the operand it was built with. Capturing the
                    // reassigned variable instead would make "1+2+3" call itself endlessly.
                    var l = left;
                    if (Take("+"))
                    {
                        var right = ParseProduct();
                        left = table => l(table).AsDouble() + right(table).AsDouble();
                    }
                    else if (Take("-"))
                    {
                        var right = ParseProduct();
                        // The loop makes the chain left-associative: "8-2-1" builds (8-2)-1 = 5.
                        left = table => l(table) - right(table);
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            private Func<DataTable, Data> ParseProduct()
            {
                var left = ParseUnary();
                while (true)
                {
                    var l = left;
                    if (Take("*"))
                    {
                        var right = ParseUnary();
                        left = table => l(table) * right(table);
                    }
                    else if (Take("/"))
                    {
                        var right = ParseUnary();
                        // Division works on the AsDouble values of both sides.
                        left = table => l(table).AsDouble() / right(table).AsDouble();
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            private Func<DataTable, Data> ParseUnary()
            {
                if (Take("-"))
                {
                    // Unary minus recurses, so "--2" is -(-2) = 2, and it binds tighter than *, so
                    // "-2*3" is (-2)*3.
                    var operand = ParseUnary();
                    return table => -operand(table).AsDouble();
                }

                return ParsePrimary();
            }

            private Func<DataTable, Data> ParsePrimary()
            {
                if (Take("("))
                {
                    // Parentheses restart at comparison level, so a comparison can sit inside
                    // arithmetic only when it is bracketed.
                    var inner = ParseComparison();
                    if (!Take(")"))
                    {
                        throw Error();
                    }

                    return inner;
                }

                var start = m_pos;
                if (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
                {
                    while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.')) m_pos++;
                    if (!double.TryParse(m_text.Substring(start, m_pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    {
                        throw Error();
                    }

                    // Converted once at parse time; the closure returns the same Data on every
                    // evaluation.
                    Data value = number;
                    return table => value;
                }

                while (m_pos < m_text.Length && (char.IsLetter(m_text[m_pos]) || m_text[m_pos] == '_' || (m_pos > start && char.IsDigit(m_text[m_pos])))) m_pos++;
                // A name starts with a letter or underscore and may contain digits after that, as
                // in p0 or id_2. A leading digit was already taken as a number above, so any other
                // character lands here, such as an operator with no operand.
                if (m_pos == start)
                {
                    throw Error();
                }

                var name = m_text.Substring(start, m_pos - start);
                // The name is read from the table at evaluation time, so one parsed expression
                // serves any DataTable.
                return table => table[name];
            }

            // Takes the token if it comes next, after any spaces.
            private bool Take(string token)
            {
                SkipSpaces();
                // Ordinal match at m_pos; at the end of the text the shorter remainder never
                // equals the token.
                if (string.CompareOrdinal(m_text, m_pos, token, 0, token.Length) != 0)
                {
                    return false;
                }

                m_pos += token.Length;
                return true;
            }

            private void SkipSpaces()
            {
                while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) m_pos++;
            }

            private FormatException Error()
            {
                // The message gives the position where parsing stopped and the whole text.
                return new FormatException($"Bad expression at {m_pos}: {m_text}");
            }

            // Numbers, bools and enum values compare as numbers; texts, Guids and Null as text.
            private static bool Same(Data a, Data b)
            {
                // Two numeric kinds compare by value, so Int 1 == Number 1.0 is true. If either
                // side is not numeric, both are compared by ToString.
                return IsNumber(a) && IsNumber(b) ? a.AsDouble() == b.AsDouble() : a.ToString() == b.ToString();
            }

            private static bool IsNumber(Data data)
            {
                var type = data.DataType;
                return type == Data.Types.Number || type == Data.Types.Int || type == Data.Types.Bool || type == Data.Types.Enum;
            }
        }
    }
}
