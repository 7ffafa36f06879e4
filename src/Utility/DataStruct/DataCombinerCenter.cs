using System;
using System.Collections.Generic;

namespace Utility.DataStruct
{
    /// <summary>
    /// The data combiners by name. Every one passes a Null side through, so folding starts from a
    /// Null base.
    /// </summary>
    public static class DataCombinerCenter
    {
        private static readonly Dictionary<string, DataCombiner> m_combiners = new Dictionary<string, DataCombiner>
        {
            { "Override", (a, b) => b.IsNull ? a : b },
            { "Add", Numbers((a, b) => a + b) },
            { "Multiply", Numbers((a, b) => a * b) },
            { "TakeMax", Numbers(Math.Max) },
            { "TakeMin", Numbers(Math.Min) },
            { "Or", Or },
            { "And", (a, b) => a.IsNull ? b : b.IsNull ? a : (Data)(a.AsBool() && b.AsBool()) },
        };

        public static DataCombiner Get(string name)
        {
            if (m_combiners.TryGetValue(name, out var combiner)) return combiner;
            throw new KeyNotFoundException("No data combiner: " + name);
        }

        private static DataCombiner Numbers(Func<double, double, double> func)
        {
            return (a, b) => a.IsNull ? b : b.IsNull ? a : func(a.AsDouble(), b.AsDouble());
        }

        // Bools are or-ed, enum values are or-ed as flags and keep their enum type.
        private static Data Or(Data a, Data b)
        {
            if (a.IsNull) return b;
            if (b.IsNull) return a;
            if (a.DataType == Data.Types.Enum) return a.WithEnumCode((long)a.AsDouble() | (long)b.AsDouble());

            return a.AsBool() || b.AsBool();
        }
    }
}
