// Stand-in for the Unity engine: a 4x4 transformation matrix (column vectors, m<row><column>).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		/// <summary>
		/// Private here, while Unity's row-and-column indexer is public; the flat index is row +
		/// column * 4, so row 1, column 2 reaches m12.
		/// </summary>
		private float this[int row, int column]
		{
			get
			{
				switch (row + column * 4)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (row + column * 4)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public Vector4 GetRow(int index)
		{
			return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
		}

		/// <summary>Translation, rotation and scale: scale first, then rotate, then move.</summary>
		internal static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0f, 0f);
			Vector3 y = q * new Vector3(0f, s.y, 0f);
			Vector3 z = q * new Vector3(0f, 0f, s.z);
			var m = new Matrix4x4();
			m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
			m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
			m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		/// <summary>Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				var a = new float[4, 8];
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
					a[i, i + 4] = 1f;
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
						if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
					if (Math.Abs(a[pivot, col]) < 1E-12f) return new Matrix4x4();
					if (pivot != col)
						for (int j = 0; j < 8; j++) { float t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t; }
					float d = a[col, col];
					for (int j = 0; j < 8; j++) a[col, j] /= d;
					for (int r = 0; r < 4; r++)
					{
						if (r == col) continue;
						float f = a[r, col];
						if (f == 0f) continue;
						for (int j = 0; j < 8; j++) a[r, j] -= f * a[col, j];
					}
				}
				var result = new Matrix4x4();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
						result[i, j] = a[i, j + 4];
				return result;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}
	}
}
