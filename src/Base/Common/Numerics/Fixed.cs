using System;
using System.Globalization;

namespace Base.Common.Numerics
{
    /// <summary>
    /// A fixed-point number: a 64-bit integer counting 1/2^32 parts, so results are the same on
    /// every device. Arithmetic wraps on overflow like int; a cast to an integer drops the fraction
    /// toward zero.
    /// </summary>
    public struct Fixed : IEquatable<Fixed>
    {
        private const int FractionBits = 32;
        private const long One = 1L << FractionBits;

        private readonly long _raw;

        public static readonly Fixed Zero = new Fixed(0L);
        public static readonly Fixed Pi = FromRaw(13493037705L);

        public Fixed(long value)
        {
            _raw = value << FractionBits;
        }

        private static Fixed FromRaw(long raw)
        {
            return new Fixed(raw, true);
        }

        private Fixed(long raw, bool isRaw)
        {
            _raw = raw;
        }

        /// <summary>
        /// The square root, rounded down to the nearest 1/2^32; a negative number throws.
        /// </summary>
        public static Fixed Sqrt(Fixed value)
        {
            if (value._raw < 0)
            {
                throw new ArgumentOutOfRangeException("value", "Square root of a negative number");
            }

            // sqrt(raw / 2^32) * 2^32 = sqrt(raw * 2^32)
            var n = (UInt128) (ulong) value._raw << FractionBits;
            if (n == 0)
            {
                return Zero;
            }

            var x = (UInt128) Math.Sqrt((double) n);
            // Newton steps from the floating-point guess, then the exact floor.
            for (var i = 0; i < 4; i++)
            {
                x = (x + n / x) >> 1;
            }
            while (x * x > n)
            {
                x--;
            }
            while ((x + 1) * (x + 1) <= n)
            {
                x++;
            }
            return FromRaw((long) x);
        }

        public static explicit operator Fixed(long value)
        {
            return new Fixed(value);
        }

        public static explicit operator long(Fixed value)
        {
            // Division truncates toward zero, as a cast from double does.
            return value._raw / One;
        }

        public static explicit operator int(Fixed value)
        {
            return (int) (long) value;
        }

        public static Fixed operator +(Fixed l, Fixed r)
        {
            return FromRaw(unchecked(l._raw + r._raw));
        }

        public static Fixed operator -(Fixed l, Fixed r)
        {
            return FromRaw(unchecked(l._raw - r._raw));
        }

        public static Fixed operator -(Fixed value)
        {
            return FromRaw(unchecked(-value._raw));
        }

        public static Fixed operator *(Fixed l, Fixed r)
        {
            return FromRaw(unchecked((long) (((Int128) l._raw * r._raw) >> FractionBits)));
        }

        /// <summary>
        /// Throws DivideByZeroException for a zero divisor.
        /// </summary>
        public static Fixed operator /(Fixed l, Fixed r)
        {
            return FromRaw(unchecked((long) (((Int128) l._raw << FractionBits) / r._raw)));
        }

        public static bool operator ==(Fixed l, Fixed r)
        {
            return l._raw == r._raw;
        }

        public static bool operator !=(Fixed l, Fixed r)
        {
            return l._raw != r._raw;
        }

        public static bool operator <(Fixed l, Fixed r)
        {
            return l._raw < r._raw;
        }

        public static bool operator >(Fixed l, Fixed r)
        {
            return l._raw > r._raw;
        }

        public static bool operator <=(Fixed l, Fixed r)
        {
            return l._raw <= r._raw;
        }

        public static bool operator >=(Fixed l, Fixed r)
        {
            return l._raw >= r._raw;
        }

        public bool Equals(Fixed other)
        {
            return _raw == other._raw;
        }

        public override bool Equals(object obj)
        {
            return obj is Fixed && Equals((Fixed) obj);
        }

        public override int GetHashCode()
        {
            return _raw.GetHashCode();
        }

        /// <summary>
        /// Invariant culture, e.g. "1.5".
        /// </summary>
        public override string ToString()
        {
            return ((decimal) _raw / One).ToString(CultureInfo.InvariantCulture);
        }
    }
}
