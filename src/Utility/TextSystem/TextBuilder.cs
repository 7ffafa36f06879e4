using System;
using System.Collections.Generic;

namespace Utility.TextSystem
{
    /// <summary>
    /// Lines of text, each indented by the level at which it was appended.
    /// </summary>
    public class TextBuilder
    {
        private const string IndentText = "    ";

        private readonly List<string> m_lines = new List<string>();
        private int m_indent;

        public void AppendLine(string text)
        {
            var prefix = string.Concat(System.Linq.Enumerable.Repeat(IndentText, m_indent));
            foreach (var line in (text ?? string.Empty).Split('\n')) m_lines.Add(prefix + line.TrimEnd('\r'));
        }

        /// <summary>
        /// Appends the lines of another builder at this one's indent.
        /// </summary>
        public void Append(TextBuilder other)
        {
            foreach (var line in other.m_lines) AppendLine(line);
        }

        public void Indent(int level) => m_indent += level;

        public void Dedent(int level) => m_indent = Math.Max(0, m_indent - level);

        public void Clear()
        {
            m_lines.Clear();
            m_indent = 0;
        }

        public override string ToString() => string.Join("\n", m_lines);
    }
}
