// Stand-in for the Unity engine: a 2D rectangle (x, y, width, height).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public Rect(Vector2 position, Vector2 size)
			: this(position.x, position.y, size.x, size.y)
		{
		}

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
		}

		public float xMin
		{
			// With a negative size the smaller edge comes back (x 10, width -4 gives xMin 6, xMax
			// 10), while Unity gives x itself and x + width; so Contains and Overlaps also work on
			// flipped rects here.
			get { return Mathf.Min(m_XMin, m_XMin + m_Width); }
			set
			{
				float old = xMax;
				m_XMin = value;
				m_Width = old - m_XMin;
			}
		}

		public float yMin
		{
			get { return Mathf.Min(m_YMin, m_YMin + m_Height); }
			set
			{
				float old = yMax;
				m_YMin = value;
				m_Height = old - m_YMin;
			}
		}

		public float xMax
		{
			get { return Mathf.Max(m_XMin, m_XMin + m_Width); }
			set { m_Width = value - m_XMin; }
		}

		public float yMax
		{
			get { return Mathf.Max(m_YMin, m_YMin + m_Height); }
			set { m_Height = value - m_YMin; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
		}

		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
