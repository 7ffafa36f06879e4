using System;
using System.Collections.Generic;

namespace Utility.GridSystem
{
    /// <summary>
    /// A cell of a square grid, x to the right and y up.
    /// </summary>
    public readonly struct SquareGridCoord : IEquatable<SquareGridCoord>
    {
        public readonly int x;
        public readonly int y;

        public SquareGridCoord(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// The eight offsets round a cell, counterclockwise from the right edge: edges at even
        /// indices, the corner between two edges at the odd index between them.
        /// </summary>
        public static IReadOnlyList<SquareGridCoord> Neighbors8 { get; } = new[]
        {
            new SquareGridCoord(1, 0), new SquareGridCoord(1, 1),
            new SquareGridCoord(0, 1), new SquareGridCoord(-1, 1),
            new SquareGridCoord(-1, 0), new SquareGridCoord(-1, -1),
            new SquareGridCoord(0, -1), new SquareGridCoord(1, -1),
        };

        public static SquareGridCoord operator +(SquareGridCoord a, SquareGridCoord b)
        {
            return new SquareGridCoord(a.x + b.x, a.y + b.y);
        }

        public bool Equals(SquareGridCoord other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is SquareGridCoord other && Equals(other);
        }

        public override int GetHashCode()
        {
            return x * 397 ^ y;
        }
    }
}
