/*
 * Builds the pieces of a multiline and the joint data attached to its vertices.
 * MultilineSegmentLine cuts a straight span into dashes at given distances from its start, and
 * MultilineSegmentArc holds one arc. Either one can be turned into vdCurves entities through
 * GetLinesOfElement or drawn through a vdRender. MultiLineJoint holds a vertex, an offset, a miter
 * point and a list of joint distances, and it serializes them by field name. MultiLineJoints keeps
 * these joints in order, copies them deeply, looks them up by vertex, and serializes each one
 * under the same "_item" name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using MiviTro.Serialize;
namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// The default members return null and draw nothing, so a subclass has to override them to
	/// produce any geometry.
	/// </summary>
	internal class MultiLineSegment
	{
		public MultiLineSegment()
		{
		}

	    public virtual vdCurves GetLinesOfElement()
		{
			return null;
		}

		public virtual void Draw(vdRender render, object sender, int segment)
		{
		}

		public virtual void Draw(vdRender render, object sender)
		{
		}
	}

	internal class MultilineSegmentLine : MultiLineSegment
	{
		/// <summary>
		/// A flat list of points that is read two at a time, so each consecutive pair is one drawn
		/// piece.
		/// </summary>
		private gPoints pts = new gPoints();

        public MultilineSegmentLine(gPoint start, gPoint end)
		{
			pts.Add(new gPoint(start));
			pts.Add(new gPoint(end));
		}

        /// <summary>
        /// For example, joints [0, 2, 5] place points at 0, 2 and 5 along start to end. Because the
        /// count is odd, end is added, which gives the pieces 0–2 and 5–end.
        /// </summary>
        public MultilineSegmentLine(gPoint start, gPoint end, DoubleArray joints)
		{
			// With fewer than two distances there is nothing to pair, so the whole span from start
			// to end becomes a single piece.
			if (joints.Count < 2)
			{
				pts.Add(new gPoint(start));
				pts.Add(new gPoint(end));
				return;
			}
			// Each distance is measured from start along the direction from start toward end.
			double ang = Globals.GetAngle(start, end);
            foreach (double d in joints)
            {
                gPoint p = gPoint.Polar(start, ang, d);
                pts.Add(p);
            }
			// An odd count would leave the last point without a partner. Adding end closes the
			// final piece and keeps the count even for the pairwise loops.
			if (this.IsOdd(joints.Count))
			{
				pts.Add(new gPoint(end));
			}
		}

        public gPoint Start
		{
			get
			{
				return pts[0];
			}
		}

        public gPoint End
		{
			get
			{
				// This is the last stored point. With an even number of joint distances it is the
				// last joint position, not the end passed in.
				return pts[pts.Count - 1];
			}
		}

		public int PointsCount
		{
			get
			{
				return pts.Count;
			}
		}

		private bool IsOdd(int value)
		{
			return value % 2 != 0;
		}

	    public override vdCurves GetLinesOfElement()
		{
			vdCurves objects = new vdCurves();
			// Steps by two over the pairs, which depends on the constructors always storing an
			// even number of points.
			for (int i = 0; i < pts.Count; i += 2)
			{
				vdLine line = new vdLine(pts[i], pts[i + 1]);
				objects.Add(line);
			}
			return objects;
		}

		public override void Draw(vdRender render, object sender, int segment)
		{
			for (int i = 0; i < pts.Count; i += 2)
			{
				render.DrawLine(sender, pts[i], pts[i + 1], segment);
			}
		}

		public override void Draw(vdRender render, object sender)
		{
			for (int i = 0; i < pts.Count; i += 2)
			{
				render.DrawLine(sender, pts[i], pts[i + 1]);
			}
		}
	}

	/// <summary>
	/// Holds one arc as a center, a radius and a start and end angle, and passes them on unchanged.
	/// </summary>
	internal class MultilineSegmentArc : MultiLineSegment
	{
		private double mradius;

		private double mstartangle;

		private double mendangle;

	    private gPoint mCenter;


        public MultilineSegmentArc(gPoint center, double startangle, double endangle, double radius)
		{
			mCenter = new gPoint(center);
			Radius = radius;
			StartAngle = startangle;
			EndAngle = endangle;
		}

        public gPoint Center
		{
			get
			{
				return this.mCenter;
			}
			set
			{
				// Copies into the point already stored, so the caller's point is not shared.
				this.mCenter.CopyFrom(value);
			}
		}

		public double Radius
		{
			get
			{
				return this.mradius;
			}
			set
			{
				this.mradius = value;
			}
		}

		public double StartAngle
		{
			get
			{
				return this.mstartangle;
			}
			set
			{
				this.mstartangle = value;
			}
		}

		public double EndAngle
		{
			get
			{
				return this.mendangle;
			}
			set
			{
				this.mendangle = value;
			}
		}

	    public override vdCurves GetLinesOfElement()
		{
			vdCurves objects = new vdCurves();
			// Wraps the stored values in a single vdArc, so the returned collection always holds
			// exactly one entity.
			vdArc arc = new vdArc();
			arc.Center = this.Center;
			arc.Radius = this.mradius;
			arc.StartAngle = this.mstartangle;
			arc.EndAngle = this.mendangle;
			objects.Add(arc);
			return objects;
		}

		public override void Draw(vdRender render, object sender)
		{
			// The caller-supplied object is passed as the sender.
			render.DrawArc(sender, this.mCenter, this.mstartangle, this.mendangle, this.mradius);
		}
	}


	/// <summary>
	/// Defines a multiline block (Is implemented for compatibility with AutoCad and it is not recomended to use)
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof(IMultiLineJoint))]
	[System.Runtime.InteropServices.Guid("48C29244-7465-4fc4-B584-D8048FF6C738")]
    public class MultiLineJoint : IVDSerialise, IMultiLineJoint
	{

        private gPoint mMiterpoint;

        private Vertex mVertex;

        private double moffset;

        /// <summary>
        /// Created on first read of Joints, so that property never returns null.
        /// </summary>
        private DoubleArray mJoints;

		public MultiLineJoint()
		{
		}

        public MultiLineJoint(Vertex v, double offset, DoubleArray joints, gPoint miterpoint)
		{
			this.VertexPoint = v;
			this.Offset = offset;
            mMiterpoint = new gPoint(miterpoint);
            // Goes through the property, so the values are copied into this joint's own array.
            Joints.AddRange(joints);
		}

        public DoubleArray Joints
		{
			get
			{
                if (mJoints == null)
                {
                    mJoints = new DoubleArray();
                }
                return this.mJoints;
			}
			set
			{
                // Keeps the given reference, unlike VertexPoint and MiterPoint, which copy into
                // their own point.
                this.mJoints=value;
			}
		}

		public double Offset
		{
			get
			{
				return this.moffset;
			}
			set
			{
				this.moffset = value;
			}
		}

        public Vertex VertexPoint
		{
			get
			{
                if (mVertex == null)
				{
                    mVertex = new Vertex();
				}
                return this.mVertex;
			}
			set
			{
				// Reading VertexPoint first creates the vertex if needed, and the new value is
				// then copied into it.
				this.VertexPoint.CopyFrom(value);
			}
		}

        public gPoint MiterPoint
		{
			get
			{
                if (mMiterpoint == null)
				{
                    mMiterpoint = new gPoint();
				}
                return this.mMiterpoint;
			}
			set
			{
				this.MiterPoint.CopyFrom(value);
			}
		}

		public void Serialize(Serializer serializer)
		{
			serializer.Serialize(this.moffset, "Offset");
            // Passes the fields as they are. They stay null on a default-built joint whose
            // VertexPoint and MiterPoint were never read. Joints goes through its property, so it
            // is never null.
            serializer.Serialize(this.mVertex, "Vertex");
            serializer.Serialize(this.mMiterpoint, "Miterpoint");
            serializer.Serialize(Joints, "Joints");
        }


        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// The names must match those written in Serialize. Returning false tells the caller
			// this field was not taken.
			if (fieldname== "Offset")
			{
				this.moffset = (double)value;
			}
			else if (fieldname== "Vertex")
			{
                this.mVertex = (Vertex)value;
			}
			else if (fieldname== "Miterpoint")
			{
                this.mMiterpoint = (gPoint)value;
			}
			else if (fieldname== "Joints")
			{

                this.Joints = ((DoubleArray)value);
			}
			else
			{
				return false;
			}
			return true;
		}
	}


	/// <summary>
    /// Defines a joints collection of a multiline. Note that Joints are only supported for compatibility with AutoCad.
	/// It is not recomended to use MiviTro multilines in AutoCad, since AutoCad does't supports miviTro objects 
	/// and the communication is achieved with a wrapper which holds a lot of resources. If you are looking for 
    /// AutoCad communication you can exporting the drawing as a dwg file.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof(IMultiLineJoints))]
	[System.Runtime.InteropServices.Guid("3F6BAC85-BC6D-40ab-AACE-75916BCFF54F")]
    public class MultiLineJoints : IVDSerialise, IEnumerable, IMultiLineJoints
	{
        private vdArray<MultiLineJoint> mJoints = new vdArray<MultiLineJoint>();

		public MultiLineJoints()
		{
		}

		/// <summary>
		/// Builds new vertex, array and point copies for each joint, so the two collections share
		/// no objects. A null argument gives an empty collection.
		/// </summary>
		public MultiLineJoints(MultiLineJoints joints)
		{
			if (joints != null)
			{
				foreach (MultiLineJoint joint in joints)
				{
                    this.AddItem(new MultiLineJoint(new Vertex(joint.VertexPoint), joint.Offset, new DoubleArray(joint.Joints), new gPoint(joint.MiterPoint)));
				}
			}
		}

		public int Count
		{
			get
			{
                return (int)this.mJoints.Count;
			}
		}

        public MultiLineJoint this[int index]
		{
			get
			{
				return (this.mJoints[index]);
			}
			set
			{
				this.mJoints[index]=value;
			}
		}

        public void AddItem(MultiLineJoint value)
        {
            mJoints.AddItem(value);
		}

		public IEnumerator GetEnumerator()
		{
            return mJoints.GetEnumerator();
		}

        /// <summary>
        /// finds the MultiLineJoint that its vertex position = v and either its offset = offset or its miterpoint = miterpoint
        /// </summary>
        public MultiLineJoint Find(gPoint v, double offset, gPoint miterpoint)
        {
            // Returns the first match in stored order, or null if none matches.
            foreach (MultiLineJoint item in mJoints)
            {
                if (((gPoint)item.VertexPoint).AreEqual(v, 0.0001))
                {
                    // The offset must match exactly, while the miter point is compared within
                    // 0.0001.
                    if (item.Offset == offset || item.MiterPoint.AreEqual(miterpoint, 0.0001))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

		public void Serialize(Serializer serializer)
		{
            if (mJoints != null)
            {
                foreach (MultiLineJoint _item in this)
                {
                    // Every joint uses the same name "_item". DeSerialize appends each one as it
                    // arrives, which keeps the stored order.
                    serializer.Serialize(_item, "_item");
                }
            }
		}

		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "_item")
			{
                this.AddItem((MultiLineJoint)value);
			}
			else
			{
				return false;
			}
			return true;
		}
	}
}
