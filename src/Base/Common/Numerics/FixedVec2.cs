/*
 * Immutable 2D vector with Fixed components that offers dot, determinant, length, distance,
 * component-wise min/max and arithmetic operators. Every member returns a new value instead of
 * changing the vector. Arithmetic results always have IsEmpty false, so only the constructors and
 * copies keep the empty marker. The ordering operators compare squared lengths, not components.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Base.Common.Numerics
{
    public struct FixedVec2 : IEquatable<FixedVec2>
    {
        public readonly Fixed X;
        public readonly Fixed Y;
        /// <summary>
        /// Flags a placeholder vector. Equals and GetHashCode ignore it, so Empty compares equal to
        /// Zero and hashes the same.
        /// </summary>
        public readonly bool IsEmpty;
        /// <summary>
        /// Used only to build Empty, with both components set to zero.
        /// </summary>
        private FixedVec2(bool isEmpty)
        {
            X = Fixed.Zero;
            Y = Fixed.Zero;
            IsEmpty = isEmpty;
        }

        public FixedVec2(Fixed x, Fixed y, bool isEmpty = false)
        {
            X = x;
            Y = y;
            IsEmpty = isEmpty;
        }

        public FixedVec2(FixedVec2 v)
        {
            X = v.X;
            Y = v.Y;
            IsEmpty = v.IsEmpty;
        }

        public static readonly FixedVec2 Zero = new FixedVec2(Fixed.Zero, Fixed.Zero);
        public static readonly FixedVec2 Empty = new FixedVec2(true);
        /// <summary>
        /// Multiply degrees by this to get radians. For example, 90 times Pi/180 gives Pi/2.
        /// </summary>
        public static readonly Fixed DegToRad = Fixed.Pi / (Fixed)180L;

        public FixedVec2 Clone()
        {
            return (FixedVec2)MemberwiseClone();
        }

        // auto generated hash

        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type return false before the cast.
            if (!(obj is FixedVec2)) return false;
            var o = (FixedVec2) obj;
            return o.X == X && o.Y == Y;
        }

        public bool Equals(FixedVec2 p)
        {
            return p.X == X && p.Y == Y;
        }

        public override string ToString()
        {
            return string.Format("({0};{1})", X, Y);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets the multiply by 397 wrap instead of throwing on
                // overflow. Scaling X before the XOR means swapped components such as (a,b) and
                // (b,a) do not simply produce the same hash.
                return (X.GetHashCode()*397) ^ Y.GetHashCode();
            }
        }

        public int CalcHash()
        {
            return GetHashCode();
        }

        // end auto generated hash

        public static Fixed Dot(FixedVec2 v1, FixedVec2 v2)
        {
            return v1.X*v2.X + v1.Y*v2.Y;
        }
        public Fixed Dot(FixedVec2 other)
        {
            return Dot(this, other);
        }

        public static Fixed Det(FixedVec2 v1, FixedVec2 v2)
        {
            // This is the z part of the 2D cross product. With the y axis pointing up, it is
            // positive when v2 turns counterclockwise from v1. For example, (1,0) and (0,1) give
            // 1, swapping them gives -1, and parallel vectors give 0.
            return v1.X*v2.Y - v1.Y*v2.X;
        }
        public Fixed Det(FixedVec2 other)
        {
            return Det(this, other);
        }

        public Fixed LengthSqr()
        {
            return X*X + Y*Y;
        }
        public Fixed Length()
        {
            return Fixed.Sqrt(LengthSqr());
        }

        //  return normalize vector (but if length = 0 return Zero)
        public FixedVec2 Normalized()
        {
            var len = Length();
            // The len > 0 guard keeps a zero vector out of the division and returns Zero instead.
            // For example, (3,4) has length 5 and becomes (0.6,0.8).
            return len > Fixed.Zero ? this/len : Zero;
        }

        //  return distance between this and point
        public Fixed Distance(FixedVec2 v)
        {
            var d = this - v;
            return Fixed.Sqrt(d.X*d.X + d.Y*d.Y);
        }
        //  return squared distance between this and point
        public Fixed DistanceSqr(FixedVec2 p)
        {
            var d = this - p;
            // Skips the square root, so it is cheaper for comparing distances. From (0,0) to (3,4)
            // it gives 25.
            return d.X*d.X + d.Y*d.Y;
        }

        //  return new point from component-wise maximum
        public static FixedVec2 Max(FixedVec2 lhs, FixedVec2 rhs)
        {
            var x = (lhs.X > rhs.X) ? lhs.X : rhs.X;
            var y = (lhs.Y > rhs.Y) ? lhs.Y : rhs.Y;

            return new FixedVec2(x, y);
        }

        //  return new point from component-wise minimum
        public static FixedVec2 Min(FixedVec2 lhs, FixedVec2 rhs)
        {
            var x = (lhs.X < rhs.X) ? lhs.X : rhs.X;
            var y = (lhs.Y < rhs.Y) ? lhs.Y : rhs.Y;

            return new FixedVec2(x, y);
        }

// Operators

        public static bool operator ==(FixedVec2 l, FixedVec2 r)
        {
            return l.Equals(r);
        }
        public static bool operator !=(FixedVec2 l, FixedVec2 r)
        {
            return !(l == r);
        }
        /// <summary>
        /// Orders by squared length only. So (1,0) and (0,1) are neither &lt; nor &gt; each other,
        /// yet they are !=.
        /// </summary>
        public static bool operator <(FixedVec2 l, FixedVec2 r)
        {
            return l.LengthSqr() < r.LengthSqr();
        }
        public static bool operator <=(FixedVec2 l, FixedVec2 r)
        {
            return l.LengthSqr() <= r.LengthSqr();
        }
        public static bool operator >(FixedVec2 l, FixedVec2 r)
        {
            return l.LengthSqr() > r.LengthSqr();
        }
        public static bool operator >=(FixedVec2 l, FixedVec2 r)
        {
            return l.LengthSqr() >= r.LengthSqr();
        }

        public static FixedVec2 operator +(FixedVec2 l, FixedVec2 r)
        {
            return new FixedVec2(l.X + r.X, l.Y + r.Y);
        }
        public static FixedVec2 operator -(FixedVec2 l, FixedVec2 r)
        {
            return new FixedVec2(l.X - r.X, l.Y - r.Y);
        }
        public static FixedVec2 operator -(FixedVec2 other)
        {
            return new FixedVec2(-other.X, -other.Y);
        }

        /// <summary>
        /// Multiplies component by component and is not a dot product. For example, (2,3)*(4,5)
        /// gives (8,15).
        /// </summary>
        public static FixedVec2 operator *(FixedVec2 l, FixedVec2 r)
        {
            return new FixedVec2(l.X*r.X, l.Y*r.Y);
        } // hadamar product
        public static FixedVec2 operator *(FixedVec2 l, Fixed s)
        {
            return new FixedVec2(l.X*s, l.Y*s);
        }
        public static FixedVec2 operator *(Fixed s, FixedVec2 r)
        {
            return r*s;
        }

        /// <summary>
        /// Divides each component by s. Normalized checks that the length is positive before
        /// calling this.
        /// </summary>
        public static FixedVec2 operator /(FixedVec2 l, Fixed s)
        {
            return new FixedVec2(l.X/s, l.Y/s);
        }
    }
}
