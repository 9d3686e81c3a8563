using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A rotation quaternion (x, y, z vector part, w scalar part).
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IQuaternion))]
	public class Quaternion : IQuaternion
	{
		double mx, my, mz, mw = 1.0;

		public Quaternion() { }

		public Quaternion(double x, double y, double z, double w) { InitializeFrom(x, y, z, w); }

		/// <summary>
		/// The rotation of angle radians about the axis v.
		/// </summary>
		public Quaternion(Vector v, double angle) { InitializeFrom(v, angle); }

		/// <summary>
		/// The shortest rotation that turns the direction from into the direction to.
		/// </summary>
		public Quaternion(Vector from, Vector to)
		{
			Vector a = new Vector(from), b = new Vector(to);
			if (!a.Normalize() || !b.Normalize()) return;
			double d = a.Dot(b);
			if (d < -1.0 + 1e-12)
			{
				// opposite directions: half a turn about any axis normal to a
				Vector axis = Vector.CrossProduct(new Vector(1, 0, 0), a);
				if (axis.SquaredLenght() < 1e-12) axis = Vector.CrossProduct(new Vector(0, 1, 0), a);
				InitializeFrom(axis, Math.PI);
				return;
			}
			Vector c = Vector.CrossProduct(a, b);
			InitializeFrom(c.x, c.y, c.z, 1.0 + d);
			Normalize();
		}

		public double x { get { return mx; } set { mx = value; } }
		public double y { get { return my; } set { my = value; } }
		public double z { get { return mz; } set { mz = value; } }
		public double w { get { return mw; } set { mw = value; } }

		public bool IsUnitQuaternion()
		{
			return Globals.AreEqual(mx * mx + my * my + mz * mz + mw * mw, 1.0, 1e-10);
		}

		public void CopyFrom(Quaternion q) { InitializeFrom(q.mx, q.my, q.mz, q.mw); }

		public void InitializeFrom(double x, double y, double z, double w) { mx = x; my = y; mz = z; mw = w; }

		public void InitializeFrom(Vector v, double angle)
		{
			Vector a = new Vector(v);
			if (!a.Normalize()) { InitializeFrom(0, 0, 0, 1); return; }
			double s = Math.Sin(angle / 2.0);
			InitializeFrom(a.x * s, a.y * s, a.z * s, Math.Cos(angle / 2.0));
		}

		/// <summary>
		/// The quaternion of the rotation part of the matrix, read as new Matrix(Quaternion) writes it
		/// (transposed), so new Quaternion(new Matrix(q)) is q.
		/// </summary>
		public void InitializeFrom(Matrix m)
		{
			double tr = m.A00 + m.A11 + m.A22;
			if (tr > 0.0)
			{
				double s = Math.Sqrt(tr + 1.0) * 2.0;
				InitializeFrom((m.A12 - m.A21) / s, (m.A20 - m.A02) / s, (m.A01 - m.A10) / s, 0.25 * s);
			}
			else if (m.A00 > m.A11 && m.A00 > m.A22)
			{
				double s = Math.Sqrt(1.0 + m.A00 - m.A11 - m.A22) * 2.0;
				InitializeFrom(0.25 * s, (m.A01 + m.A10) / s, (m.A02 + m.A20) / s, (m.A12 - m.A21) / s);
			}
			else if (m.A11 > m.A22)
			{
				double s = Math.Sqrt(1.0 + m.A11 - m.A00 - m.A22) * 2.0;
				InitializeFrom((m.A01 + m.A10) / s, 0.25 * s, (m.A12 + m.A21) / s, (m.A20 - m.A02) / s);
			}
			else
			{
				double s = Math.Sqrt(1.0 + m.A22 - m.A00 - m.A11) * 2.0;
				InitializeFrom((m.A02 + m.A20) / s, (m.A12 + m.A21) / s, 0.25 * s, (m.A01 - m.A10) / s);
			}
		}

		/// <summary>
		/// Makes this the inverse rotation.
		/// </summary>
		public void Invert()
		{
			double n = mx * mx + my * my + mz * mz + mw * mw;
			if (n == 0.0) return;
			mx = -mx / n; my = -my / n; mz = -mz / n; mw = mw / n;
		}

		public void Normalize()
		{
			double n = Math.Sqrt(mx * mx + my * my + mz * mz + mw * mw);
			if (n == 0.0) return;
			mx /= n; my /= n; mz /= n; mw /= n;
		}

		/// <summary>
		/// The rotations about x, y and z (applied in that order) that make up this rotation.
		/// </summary>
		public Vector getRotations()
		{
			double sinr = 2.0 * (mw * mx + my * mz), cosr = 1.0 - 2.0 * (mx * mx + my * my);
			double sinp = 2.0 * (mw * my - mz * mx);
			double siny = 2.0 * (mw * mz + mx * my), cosy = 1.0 - 2.0 * (my * my + mz * mz);
			double pitch = Math.Abs(sinp) >= 1.0 ? Math.Sign(sinp) * Globals.HalfPI : Math.Asin(sinp);
			return new Vector(Math.Atan2(sinr, cosr), pitch, Math.Atan2(siny, cosy));
		}

		/// <summary>
		/// The rotation angle (radians) and, in v, the unit axis.
		/// </summary>
		public double getAxis_Angle(out Vector v)
		{
			Quaternion q = new Quaternion(mx, my, mz, mw);
			q.Normalize();
			double angle = 2.0 * Math.Acos(Math.Max(-1.0, Math.Min(1.0, q.mw)));
			double s = Math.Sqrt(1.0 - q.mw * q.mw);
			if (s < 1e-12) v = new Vector(1, 0, 0);
			else v = new Vector(q.mx / s, q.my / s, q.mz / s);
			return angle;
		}

		/// <summary>
		/// Makes this = this * q (the rotation q first, then this).
		/// </summary>
		public void mult(Quaternion q)
		{
			double nx = mw * q.mx + mx * q.mw + my * q.mz - mz * q.my;
			double ny = mw * q.my - mx * q.mz + my * q.mw + mz * q.mx;
			double nz = mw * q.mz + mx * q.my - my * q.mx + mz * q.mw;
			double nw = mw * q.mw - mx * q.mx - my * q.my - mz * q.mz;
			InitializeFrom(nx, ny, nz, nw);
		}

		public override string ToString()
		{
			return mx.ToString(CultureInfo.InvariantCulture) + "," + my.ToString(CultureInfo.InvariantCulture) + "," + mz.ToString(CultureInfo.InvariantCulture) + "," + mw.ToString(CultureInfo.InvariantCulture);
		}
	}
}
