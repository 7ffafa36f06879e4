/*
 * Stores the occupancy of a square tile's eight neighbours as one byte. Edges sit at even bits (0,
 * 2, 4, 6) and the corner between each pair of edges at the odd bit in between. Patterns can be
 * rotated in quarter steps, reduced to a canonical rotation, and combined bitwise. GetFallBack
 * first prunes corners and then optionally minimizes the rotation.
 */
using System;
using System.Collections.Generic;
using Utility.Mathematics;

namespace Utility.GameSystem.TilingSystem
{
    public readonly struct SquareAdjacencyPattern : IEquatable<SquareAdjacencyPattern>
    {
        public byte BitMask { get; }

        public SquareAdjacencyPattern(byte bitMask)
        {
            this.BitMask = bitMask;
        }

        /// <summary>
        /// Only the low eight bits are kept in the default unchecked context, so 0x1FF becomes
        /// 0xFF.
        /// </summary>
        public SquareAdjacencyPattern(int bitMask)
        {
            this.BitMask = (byte)bitMask;
        }

        public SquareAdjacencyPattern(bool b0, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6, bool b7)
        {
            int mask = 0;
            mask += b0 ? 0x01 : 0x00;
            mask += b1 ? 0x02 : 0x00;
            mask += b2 ? 0x04 : 0x00;
            mask += b3 ? 0x08 : 0x00;
            mask += b4 ? 0x10 : 0x00;
            mask += b5 ? 0x20 : 0x00;
            mask += b6 ? 0x40 : 0x00;
            mask += b7 ? 0x80 : 0x00;
            this.BitMask = (byte)mask;
        }
        
        /// <summary>
        /// Four flags are edges only and go to bits 0, 2, 4 and 6: {true, false, true, false} gives
        /// 0b0001_0001. Eight flags map one to one. A null list or any other count throws.
        /// </summary>
        public SquareAdjacencyPattern(IList<bool> flags)
        {
            switch (flags?.Count)
            {
                case 4:
                    int mask2 = 0;
                    for (int i = 0; i < 4; i++)
                        mask2 += flags[i] ? (1 << (i * 2)) : 0;
                    this.BitMask = (byte)mask2;
                    break;
                case 8:
                    int mask8 = 0;
                    for (int i = 0; i < 8; i++)
                        mask8 += flags[i] ? (1 << i) : 0;
                    this.BitMask = (byte)mask8;
                    break;
                default:
                    throw new ArgumentException(nameof(flags));
            }
        }

        private static int Rotate(int i, int n = 1)
        {
            // Passes 2 * n as the amount, so each quarter step moves the mask by one
            // edge-and-corner pair of bits.
            return BitOperation.RotateLeft(i, 0, 8, 2 * n);
        }
        
        /// <summary>
        /// [使用该方法时需要先约简再旋转]
        /// </summary>
        public SquareAdjacencyPattern GetFallBack(bool ignoreCorner, bool allowRotation, out Rotation4 rotation)
        {
            // With ignoreCorner, only the edge bits survive. Otherwise a corner is cleared
            // whenever either adjacent edge is missing. For example, 0b0000_0011 loses bit 1
            // because edge bit 2 is clear, leaving 0b0000_0001.
            byte i = BitMask;
            if (ignoreCorner)
            {
                i &= 0b_0101_0101;
            }
            else
            {
                if ((i & (1 << 0)) == 0)
                    i &= 0b_0111_1100;
                if ((i & (1 << 2)) == 0)
                    i &= 0b_1111_0001;
                if ((i & (1 << 4)) == 0)
                    i &= 0b_1100_0111;
                if ((i & (1 << 6)) == 0)
                    i &= 0b_0001_1111;
            }

            rotation = default;
            if (allowRotation)
                i = MinimizeRotation(i, out rotation);

            return new SquareAdjacencyPattern(i);
        }

        public Rotation4 GetMinSymmetryRotation()
        {
            // Returns 1 when one Rotate step leaves the mask unchanged, 2 when two steps do, and 4
            // otherwise.
            int i = BitMask, j;
            if (i == (j = Rotate(i)))
                return new Rotation4(1);
            else if(i==Rotate(j))
                return new Rotation4(2);
            else
                return new Rotation4(4);
        }

        public SquareAdjacencyPattern Rotate(Rotation4 rotation)
        {
            return new SquareAdjacencyPattern(Rotate(BitMask, rotation.DirCode));
        }


        /// <summary>
        /// Picks the numerically smallest of the four rotations, preferring v0, then v1, then v2
        /// when values tie. It returns in r the negation of the rotation that produced it.
        /// </summary>
        internal static byte MinimizeRotation(byte i, out Rotation4 r)
        {
            int v0 = i;
            int v1 = Rotate(v0);
            int v2 = Rotate(v1);
            int v3 = Rotate(v2);
            int min = Math.Min(Math.Min(i, v1), Math.Min(v2, v3));
            r = -new Rotation4(min == v0 ? 0 : min == v1 ? 1 : min == v2 ? 2 : 3);
            return (byte)min;
        }


        public static SquareAdjacencyPattern Empty { get; } = new SquareAdjacencyPattern(0);

        public static SquareAdjacencyPattern Full { get; } = new SquareAdjacencyPattern(255);


        public override string ToString()
        {
            // Most significant bit first, padded to eight digits, so 5 prints as 00000101.
            return Convert.ToString(BitMask, 2).PadLeft(8, '0');
        }

        public bool Equals(SquareAdjacencyPattern other)
        {
            return this.BitMask == other.BitMask;
        }

        public override bool Equals(object obj)
        {
            if (obj is SquareAdjacencyPattern other)
                return Equals(other);
            else
                return false;
        }

        public override int GetHashCode()
        {
            return BitMask.GetHashCode();
        }

        public static SquareAdjacencyPattern operator &(SquareAdjacencyPattern a, SquareAdjacencyPattern b)
        {
            return new SquareAdjacencyPattern(a.BitMask & b.BitMask);
        }
        public static SquareAdjacencyPattern operator |(SquareAdjacencyPattern a, SquareAdjacencyPattern b)
        {
            return new SquareAdjacencyPattern(a.BitMask | b.BitMask);
        }
    }
}
