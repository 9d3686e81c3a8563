using System;
using System.Collections;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;

namespace RenderFormats
{
	/// <summary>
	/// A render that draws nothing: it records in world coordinates the triangles, meshes and
	/// polylines the figures draw, grouped by the pen they are drawn with, for exports (STL,
	/// hidden line views).
	/// </summary>
	public class PrimitiveRender3d : vdRender
	{
		/// <summary>Options of the recording.</summary>
		[Flags]
		public enum DrawFlags
		{
			NONE = 0,
		}

		/// <summary>A recorded item.</summary>
		public abstract class Primitive
		{
			/// <summary>The figure that drew the item.</summary>
			public object TopItemDrawOwner;
		}

		/// <summary>
		/// A triangle; a set bit of visibility hides an edge (1: p1-p2, 2: p2-p3, 4: p3-p1).
		/// </summary>
		public class TRIANGLE : Primitive
		{
			public gPoint p1, p2, p3;
			public int visibility;

			public TRIANGLE(gPoint p1, gPoint p2, gPoint p3, int visibility, object owner)
			{
				this.p1 = p1;
				this.p2 = p2;
				this.p3 = p3;
				this.visibility = visibility;
				TopItemDrawOwner = owner;
			}

			public Vector normal
			{
				get { return Vector.NormalVector(p1, p2, p3); }
			}
		}

		/// <summary>
		/// Faces of a polyface: four 1-based vertex indexes and a style per face, a negative index
		/// hiding the edge that starts at it.
		/// </summary>
		public class MESH : Primitive
		{
			public gPoints pts;
			public Int32Array faces;

			/// <summary>Calls callback for the triangles of every face (a quad gives two).</summary>
			public void EnumTriangles(Action<TRIANGLE> callback)
			{
				for (int i = 0; i + 4 < faces.Count; i += 5)
				{
					int v1 = faces[i], v2 = faces[i + 1], v3 = faces[i + 2], v4 = faces[i + 3];
					AddFace4(callback, pts[Math.Abs(v1) - 1], pts[Math.Abs(v2) - 1], pts[Math.Abs(v3) - 1], pts[Math.Abs(v4) - 1], v1 > 0, v2 > 0, v3 > 0, v4 > 0, TopItemDrawOwner);
				}
			}
		}

		public class POLYLINE : Primitive
		{
			public gPoints pts;
		}

		/// <summary>A section clip plane applied while recording.</summary>
		public class SECTION
		{
			public gPoint origin;
			public Vector direction;
		}

		/// <summary>The section clips applied while recording; as ISectionClips it is the clips themselves.</summary>
		public class SECTIONS : ISectionClips
		{
			ISectionClips mClips;
			vdArray<SECTION> mItems = new vdArray<SECTION>();

			internal void Set(ISectionClips clips)
			{
				mClips = clips;
				mItems.RemoveAll();
				if (clips == null) return;
				for (int i = 0; i < clips.Count; i++)
				{
					ISectionClip clip = clips.GetItem(i);
					if (clip == null || !clip.Enable) continue;
					mItems.AddItem(new SECTION() { origin = new gPoint(clip.OriginPoint), direction = new Vector(clip.Direction) });
				}
			}

			public int Count { get { return mItems.Count; } }
			public SECTION this[int index] { get { return mItems[index]; } }
			public IEnumerator GetEnumerator() { return mItems.GetEnumerator(); }
			public ISectionClip GetItem(int index) { return mClips.GetItem(index); }
			public ISectionClip GetItemAtIndex(int index) { return mClips.GetItemAtIndex(index); }
			public bool FindItem(ISectionClip item) { return mClips != null && mClips.FindItem(item); }
			public ISectionClip FindFromId(int Id) { return mClips == null ? null : mClips.FindFromId(Id); }
			public bool IsSectionVisible(gPoint pt) { return mClips == null || mClips.IsSectionVisible(pt); }
			public void CreateSectionCoverFacesList(vdRender render, IntPtr vdContext, IRenderListItem listItem) { if (mClips != null) mClips.CreateSectionCoverFacesList(render, vdContext, listItem); }
			public ClipTestFlag CLipPoints(gPoints pts) { return mClips == null ? ClipTestFlag.CompletelyVisible : mClips.CLipPoints(pts); }
			public ClipTestFlag CLipPoints(vdArray<gPoints> pts) { return mClips == null ? ClipTestFlag.CompletelyVisible : mClips.CLipPoints(pts); }
			public bool ClipLine(gPoint p1, gPoint p2, ref gPoint npt1, ref gPoint npt2) { return mClips == null || mClips.ClipLine(p1, p2, ref npt1, ref npt2); }
			public int NumofValid { get { return mClips == null ? 0 : mClips.NumofValid; } }
		}

		/// <summary>The items drawn with one pen.</summary>
		public class PenStylePrimitiveObjects
		{
			public vdGdiPenStyle PenStyle;
			public vdArray<Primitive> items = new vdArray<Primitive>();
		}

		/// <summary>All that was recorded: the items by pen, their extents and the section clips.</summary>
		public class PrimitivesRender
		{
			public vdArray<PenStylePrimitiveObjects> items = new vdArray<PenStylePrimitiveObjects>();
			public Box extents = new Box();
			public SECTIONS sectionclips = new SECTIONS();
		}

		DrawFlags mFlags;
		PrimitivesRender mPrimitives = new PrimitivesRender();
		bool mStarted;

		public PrimitiveRender3d(DrawFlags drawflags)
		{
			mFlags = drawflags;
			// the figures draw their faces (not their wires) for the record
			RenderMode = vdRender.Mode.MiviTroRender;
		}

		public PrimitivesRender Primitives
		{
			get { return mPrimitives; }
		}

		public override bool Started
		{
			get { return mStarted; }
		}

		public override void StartDraw(bool updateproperties)
		{
			StatusDraw = DrawStatus.Successed;
			mStarted = true;
		}

		public override void EndDraw()
		{
			mStarted = false;
		}

		/// <summary>Records the section clips; the items are recorded whole, the exports clip them.</summary>
		public void ApplySectionClips(ISectionClips sections)
		{
			mPrimitives.sectionclips.Set(sections);
		}

		void Add(Primitive prim)
		{
			vdGdiPenStyle pen = PenStyle;
			PenStylePrimitiveObjects group = mPrimitives.items.Count > 0 ? mPrimitives.items[mPrimitives.items.Count - 1] : null;
			if (group == null || !object.ReferenceEquals(group.PenStyle, pen))
			{
				group = new PenStylePrimitiveObjects() { PenStyle = pen };
				mPrimitives.items.AddItem(group);
			}
			group.items.AddItem(prim);
		}

		gPoint ToWorld(gPoint p)
		{
			gPoint ret = CurrentMatrix.Transform(p);
			mPrimitives.extents.AddPoint(ret);
			return ret;
		}

		static void AddFace4(Action<TRIANGLE> add, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4, object owner)
		{
			int hide1 = visible1 ? 0 : 1, hide2 = visible2 ? 0 : 2;
			if (p4 == null || p4.AreEqual(p3, 0.0))
				add(new TRIANGLE(p1, p2, p3, hide1 | hide2 | (visible4 ? 0 : 4), owner));
			else if (p4.AreEqual(p1, 0.0))
				add(new TRIANGLE(p1, p2, p3, hide1 | hide2 | (visible3 ? 0 : 4), owner));
			else
			{
				// a quad is split on its diagonal p1-p3, which is hidden
				add(new TRIANGLE(p1, p2, p3, hide1 | hide2 | 4, owner));
				add(new TRIANGLE(p1, p3, p4, 1 | (visible3 ? 0 : 2) | (visible4 ? 0 : 4), owner));
			}
		}

		public override void DrawLine(object sender, gPoint sp, gPoint ep)
		{
			gPoints pts = new gPoints();
			pts.Add(ToWorld(sp));
			pts.Add(ToWorld(ep));
			Add(new POLYLINE() { pts = pts, TopItemDrawOwner = sender });
		}

		public override void DrawPLine(object sender, gPoints points)
		{
			if (points == null || points.Count == 0) return;
			gPoints pts = new gPoints(points.Count);
			foreach (gPoint p in points) pts.Add(ToWorld(p));
			Add(new POLYLINE() { pts = pts, TopItemDrawOwner = sender });
		}

		public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
		{
			AddFace4(Add, ToWorld(p1), ToWorld(p2), ToWorld(p3), ToWorld(p4), visible1, visible2, visible3, visible4, sender);
		}

		/// <summary>Records a filled polygon as triangles: a fan, or a strip for TriangleStrip.</summary>
		public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			if (inpoints == null || inpoints.Count < 3) return;
			gPoints pts = new gPoints(inpoints.Count);
			foreach (gPoint p in inpoints) pts.Add(ToWorld(p));
			for (int i = 2; i < pts.Count; i++)
			{
				if (ptype == PolygonType.TriangleStrip)
					Add(new TRIANGLE(pts[i - 2], pts[i - 1], pts[i], 0, sender));
				else
					Add(new TRIANGLE(pts[0], pts[i - 1], pts[i], (i == 2 ? 0 : 1) | (i == pts.Count - 1 ? 0 : 4), sender));
			}
		}

		public override vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
		{
			if (FaceList == null || VertexList == null) return StatusDraw;
			gPoints pts = new gPoints(VertexList.Count);
			foreach (gPoint p in VertexList) pts.Add(ToWorld(p));
			Add(new MESH() { pts = pts, faces = (Int32Array)FaceList.Clone(), TopItemDrawOwner = sender });
			return StatusDraw;
		}
	}
}
