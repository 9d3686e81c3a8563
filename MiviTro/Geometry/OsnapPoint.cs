using System;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Render;

namespace MiviTro.Geometry
{
	/// <summary>
	/// An object snap point: the point, the snap mode, the object it was taken from and the
	/// matrices from that object to the world and to the view.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IOsnapPoint))]
	public class OsnapPoint : gPoint, IOsnapPoint
	{
		/// <summary>
		/// The system the point coordinates are given in.
		/// </summary>
		public enum PointCoordSystem
		{
			/// <summary>
			/// As stored when constructing; asked of GetPosition, the world system.
			/// </summary>
			Default = 0,
			World = 1,
			WCS = World,
			Wcs = World,
			/// <summary>
			/// The object (ECS) system of Object2World.
			/// </summary>
			ECS = 2,
			ocs2d = ECS,
			object3d = ECS,
			/// <summary>
			/// The view system of Object2view.
			/// </summary>
			View = 3,
		}

		OsnapMode mMode = OsnapMode.NONE;
		Matrix mObject2World = new Matrix();
		Matrix mObject2View = new Matrix();
		PointCoordSystem mCoordSystem = PointCoordSystem.World;
		object mObjectSnap;
		IvdRenderViewProperties mRender;

		public OsnapPoint() { }

		/// <summary>
		/// A snap at pt (in the system cs) with the object to view and object to world matrices.
		/// </summary>
		public OsnapPoint(gPoint pt, OsnapMode mode, Matrix object2view, Matrix object2world, PointCoordSystem cs)
			: base(pt)
		{
			mMode = mode;
			if (object2view != null) mObject2View = new Matrix(object2view);
			if (object2world != null) mObject2World = new Matrix(object2world);
			mCoordSystem = cs;
		}

		public OsnapPoint(gPoint pt, OsnapMode mode, Matrix object2view, Matrix object2world, PointCoordSystem cs, object objectSnap, IvdRenderViewProperties render)
			: this(pt, mode, object2view, object2world, cs)
		{
			mObjectSnap = objectSnap;
			mRender = render;
		}

		/// <summary>
		/// As above for the copy of pt raised by thickness along the z of cs (the snap on the top of an object with thickness).
		/// </summary>
		public OsnapPoint(gPoint pt, double thickness, OsnapMode mode, Matrix object2view, Matrix object2world, PointCoordSystem cs, object objectSnap, IvdRenderViewProperties render)
			: this(pt, mode, object2view, object2world, cs, objectSnap, render)
		{
			z += thickness;
		}

		public OsnapMode Mode { get { return mMode; } set { mMode = value; } }

		public object ObjectSnap { get { return mObjectSnap; } }

		/// <summary>
		/// The snap of the other object this snap was combined with (intersections, extensions).
		/// </summary>
		public OsnapPoint ReferenceObjectSnap { get; set; }

		/// <summary>
		/// Data the caller attaches to the snap.
		/// </summary>
		public object CustomData { get; set; }

		public Matrix Object2World { get { return mObject2World; } }

		public Matrix Object2view { get { return mObject2View; } }

		public IvdRenderViewProperties RenderingObject { get { return mRender; } }

		/// <summary>
		/// The point in the world system: with a render, its point in the view taken to the world by the render, as Object2view
		/// takes the point from where the object lies (a part of a figure, a figure in a block) to the view.
		/// </summary>
		gPoint WorldPoint()
		{
			if (mRender != null) return mRender.View2Worldmatrix.Transform(GetPosition(PointCoordSystem.View));
			switch (mCoordSystem)
			{
				case PointCoordSystem.ECS: return mObject2World.Transform(this);
				case PointCoordSystem.View: return mObject2World.Transform(mObject2View.GetInvertion().Transform(this));
				default: return new gPoint(this);
			}
		}

		/// <summary>
		/// The point in the asked system: World (also for Default), ECS (of Object2World) or View (of Object2view).
		/// </summary>
		public gPoint GetPosition(PointCoordSystem ptcs)
		{
			if (ptcs == mCoordSystem) return new gPoint(this);
			if (ptcs == PointCoordSystem.View) return mObject2View.Transform(mCoordSystem == PointCoordSystem.ECS ? this : mObject2World.GetInvertion().Transform(this));
			gPoint w = WorldPoint();
			switch (ptcs)
			{
				case PointCoordSystem.ECS: return mObject2World.GetInvertion().Transform(w);
				default: return w;
			}
		}

		/// <summary>
		/// A copy with the point in world coordinates.
		/// </summary>
		public OsnapPoint AsWorldOsnap()
		{
			OsnapPoint ret = (OsnapPoint)Clone();
			ret.CopyFrom(WorldPoint());
			ret.mCoordSystem = PointCoordSystem.World;
			return ret;
		}

		public void CopyFrom(OsnapPoint p1)
		{
			base.CopyFrom(p1);
			mMode = p1.mMode;
			mObject2World = new Matrix(p1.mObject2World);
			mObject2View = new Matrix(p1.mObject2View);
			mCoordSystem = p1.mCoordSystem;
			mObjectSnap = p1.mObjectSnap;
			mRender = p1.mRender;
			ReferenceObjectSnap = p1.ReferenceObjectSnap;
			CustomData = p1.CustomData;
		}

		/// <summary>
		/// The world points where the figures of the two snaps (extended) cross; null for none.
		/// </summary>
		public gPoints IntersectWith(OsnapPoint other)
		{
			MiviTro.Professional.vdPrimaries.vdFigure f1 = mObjectSnap as MiviTro.Professional.vdPrimaries.vdFigure;
			MiviTro.Professional.vdPrimaries.vdFigure f2 = (other == null) ? null : other.mObjectSnap as MiviTro.Professional.vdPrimaries.vdFigure;
			if (f1 == null || f2 == null) return null;
			gPoints ret = new gPoints();
			f1.IntersectWith(f2, MiviTro.Professional.Constants.VdConstInters.VdIntExtendBoth, ret);
			return ret.Count > 0 ? ret : null;
		}

		public bool Equals(OsnapPoint p)
		{
			return base.Equals(p) && p.mMode == mMode;
		}

		/// <summary>
		/// Transforms the point.
		/// </summary>
		public void Transform(Matrix mat)
		{
			base.CopyFrom(mat.Transform(this));
		}

		public override object Clone()
		{
			OsnapPoint ret = new OsnapPoint();
			ret.CopyFrom(this);
			return ret;
		}

		public override string ToString()
		{
			return mMode.ToString() + ":" + base.ToString();
		}
	}

	/// <summary>
	/// The snap points found for a render.
	/// </summary>
	public class OsnapPoints : vdArray<OsnapPoint>
	{
		/// <summary>Which crossing points (intersections) a snap search adds.</summary>
		public enum OsnapCrossPointsAddenum
		{
			None = 0,
			Visible = 1,
			All = 2,
		}

		/// <summary>
		/// How many snaps a search keeps by default.
		/// </summary>
		public static int DefaultMaximumOsnaps = 100;

		public OsnapPoints() { }

		/// <summary>
		/// A snap list of at most maxitems, kept in the order of comparer.
		/// </summary>
		public OsnapPoints(object document, int maxitems, double worldTolerance, double pixelSize, System.Collections.Generic.IComparer<OsnapPoint> comparer)
		{
			Document = document;
			MaxItems = maxitems;
			WorldTolerance = worldTolerance;
			PixelSize = pixelSize;
			Comparer = comparer;
		}

		public object Document { get; set; }
		public int MaxItems { get; set; }
		public double WorldTolerance { get; set; }
		public double PixelSize { get; set; }
		public System.Collections.Generic.IComparer<OsnapPoint> Comparer { get; set; }

		/// <summary>
		/// The snaps found around pickPoint (null when there is none).
		/// </summary>
		public OsnapPoints(gPoint pickPoint)
		{
			PickPoint = pickPoint;
		}

		public gPoint PickPoint { get; set; }

		/// <summary>
		/// The render (view) the snaps are taken for.
		/// </summary>
		public object RenderingObject { get; set; }
	}
}
