/*
 * Clips the drawing against one plane. A point is kept when its signed distance from the plane
 * through OriginPoint, measured along Direction, is zero or more, and every point is kept while
 * Enable is false. SignedDistance is the one test behind the point checks, the segment cut in
 * ClipLine and the counts in CLipPoints, which sort a point set as fully visible, hidden or partly
 * visible. Property setters raise the before/after modify events and record history. The setters
 * that move the plane drop the cached world-to-section matrix, so Object2SectionMatrix rebuilds it
 * on its next read. Loading also drops that cache.
 */
using System;
using System.ComponentModel;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// A section plane through OriginPoint, normal to Direction: what lies behind the plane (against Direction) is not drawn.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.Guid("2D6A8E51-7C3B-4F9E-B1A2-5E0C7D3F8B46"),
    System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdSectionClip))]
    public sealed class vdSectionClip : vdPrimary, IvdSectionClip, ISectionClip
    {
        string mName = "";
        gPoint mOriginPoint = new gPoint();
        Vector mDirection = new Vector(0.0, 0.0, 1.0);
        bool mEnable = true;
        bool mDrawSectionLines = false;
        /// <summary>
        /// Cache for Object2SectionMatrix; null means it must be rebuilt from the current origin
        /// and direction.
        /// </summary>
        Matrix mObject2Section = null;

        public vdSectionClip()
        {
        }

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Name"), GlobalizedDescription("Get/Set the name of the section clip.")]
        public string Name
        {
            // A null name, which loading can store, reads as an empty string.
            get { return mName == null ? "" : mName; }
            set
            {
                // When a before-modify handler refuses, the value stays and no history is
                // recorded.
                if (!RaiseOnBeforeModify("Name", value)) return;
                AddHistory("Name", value);
                mName = value;
                RaiseOnAfterModify("Name");
            }
        }

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("OriginPoint"), GlobalizedDescription("Get/Set a point of the section plane in world coordinates.")]
        public gPoint OriginPoint
        {
            get { return mOriginPoint; }
            set
            {
                if (!RaiseOnBeforeModify("OriginPoint", value)) return;
                AddHistory("OriginPoint", value);
                // Keeps its own copy of value, so later changes to the caller's point don't move
                // the plane; null resets the plane to the world origin. Clearing the cache makes
                // the next Object2SectionMatrix read use the new origin.
                mOriginPoint = value == null ? new gPoint() : new gPoint(value);
                mObject2Section = null;
                RaiseOnAfterModify("OriginPoint");
            }
        }

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Direction"), GlobalizedDescription("Get/Set the normal of the section plane; it points to the side that stays visible.")]
        public Vector Direction
        {
            get { return mDirection; }
            set
            {
                if (!RaiseOnBeforeModify("Direction", value)) return;
                AddHistory("Direction", value);
                // Copies the components; null falls back to +Z, the default of mDirection.
                mDirection = value == null ? new Vector(0.0, 0.0, 1.0) : new Vector(value.x, value.y, value.z);
                mObject2Section = null;
                RaiseOnAfterModify("Direction");
            }
        }

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Enable"), GlobalizedDescription("Get/Set whether the section clips the drawing.")]
        public bool Enable
        {
            get { return mEnable; }
            set
            {
                // Setting the same value does nothing: no events and no history entry.
                if (mEnable == value) return;
                if (!RaiseOnBeforeModify("Enable", value)) return;
                AddHistory("Enable", value);
                mEnable = value;
                RaiseOnAfterModify("Enable");
            }
        }

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("DrawSectionLines"), GlobalizedDescription("Get/Set whether the cut boundary lines are drawn.")]
        public bool DrawSectionLines
        {
            get { return mDrawSectionLines; }
            set
            {
                if (mDrawSectionLines == value) return;
                if (!RaiseOnBeforeModify("DrawSectionLines", value)) return;
                AddHistory("DrawSectionLines", value);
                mDrawSectionLines = value;
                RaiseOnAfterModify("DrawSectionLines");
            }
        }

        /// <summary>World to section plane coordinates: the origin goes to 0,0,0 and Direction to the z axis.</summary>
        [Browsable(false)]
        public Matrix Object2SectionMatrix
        {
            get
            {
                // Built lazily: first a move of the origin to 0,0,0, then the turn that makes
                // Direction the z axis. The result is kept until OriginPoint, Direction or a load
                // clears it.
                if (mObject2Section == null)
                {
                    Matrix mat = new Matrix();
                    mat.TranslateMatrix(-mOriginPoint.x, -mOriginPoint.y, -mOriginPoint.z);
                    mat.ApplyWCS2ECS(mDirection);
                    mObject2Section = mat;
                }
                return mObject2Section;
            }
        }

        /// <summary>Signed distance of a world point from the plane, positive on the side of Direction.</summary>
        double SignedDistance(gPoint pt)
        {
            // Dividing by the length lets Direction have any non-zero length: with origin 0,0,0
            // and Direction 0,0,2, the point 0,0,3 gives (3*2)/2 = 3. A zero vector gives distance
            // 0 for every point, so everything counts as visible.
            double len = Math.Sqrt(mDirection.x * mDirection.x + mDirection.y * mDirection.y + mDirection.z * mDirection.z);
            if (len == 0.0) return 0.0;
            return ((pt.x - mOriginPoint.x) * mDirection.x + (pt.y - mOriginPoint.y) * mDirection.y + (pt.z - mOriginPoint.z) * mDirection.z) / len;
        }

        public bool IsSectionVisible(gPoint pt)
        {
            if (pt == null) return false;
            // A point on the plane (distance 0) is visible; a disabled section shows every
            // non-null point.
            return !mEnable || SignedDistance(pt) >= 0.0;
        }
        public bool IsSectionVisible(gPoint pt, Matrix object2World)
        {
            if (pt == null) return false;
            // A null matrix means pt is already in world coordinates.
            return IsSectionVisible(object2World == null ? pt : object2World.Transform(pt));
        }
        public bool IsSectionVisible(gPoints pts, Matrix object2World)
        {
            if (pts == null) return false;
            // True as soon as one point is on the visible side; an empty list gives false even
            // when the section is disabled.
            foreach (gPoint pt in pts)
                if (IsSectionVisible(pt, object2World)) return true;
            return false;
        }

        /// <summary>Cuts the segment p1 p2 at the plane; false when nothing of it is on the visible side.</summary>
        public bool ClipLine(gPoint p1, gPoint p2, ref gPoint npt1, ref gPoint npt2)
        {
            double d1 = SignedDistance(p1), d2 = SignedDistance(p2);
            // When the section is disabled, or both ends are on the visible side, the outputs are
            // copies of the input ends, not the same instances.
            if (!mEnable || (d1 >= 0.0 && d2 >= 0.0))
            {
                npt1 = new gPoint(p1);
                npt2 = new gPoint(p2);
                return true;
            }
            // When both ends are behind the plane, npt1 and npt2 keep what the caller passed.
            if (d1 < 0.0 && d2 < 0.0) return false;
            // The ends lie on opposite sides here, so d1 - d2 is never zero. Example: d1 = -1 and
            // d2 = 3 give t = 0.25, so the cut is a quarter of the way from p1; npt1 becomes that
            // cut and npt2 a copy of p2.
            double t = d1 / (d1 - d2);
            gPoint cut = new gPoint(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t, p1.z + (p2.z - p1.z) * t);
            if (d1 < 0.0)
            {
                npt1 = cut;
                npt2 = new gPoint(p2);
            }
            else
            {
                npt1 = new gPoint(p1);
                npt2 = cut;
            }
            return true;
        }

        public ClipTestFlag CLipPoints(gPoints pts)
        {
            // A null or empty set counts as fully visible.
            if (!mEnable || pts == null || pts.Count == 0) return ClipTestFlag.CompletelyVisible;
            int visible = 0;
            foreach (gPoint pt in pts)
                if (SignedDistance(pt) >= 0.0) visible++;
            // Example: of three points, two with distance zero or more give visible = 2, so the
            // result is PartialVisible.
            if (visible == pts.Count) return ClipTestFlag.CompletelyVisible;
            if (visible == 0) return ClipTestFlag.InVisible;
            return ClipTestFlag.PartialVisible;
        }
        public ClipTestFlag CLipPoints(vdArray<gPoints> pts_arr)
        {
            ClipTestFlag ret = ClipTestFlag.CompletelyVisible;
            if (pts_arr == null) return ret;
            bool anyVisible = false, anyHidden = false;
            foreach (gPoints pts in pts_arr)
            {
                ClipTestFlag f = CLipPoints(pts);
                // One partly visible set decides the whole array, so the loop stops there.
                if (f == ClipTestFlag.PartialVisible) return ClipTestFlag.PartialVisible;
                if (f == ClipTestFlag.InVisible) anyHidden = true; else anyVisible = true;
            }
            // Sets that are each wholly visible or wholly hidden still give a partial result when
            // both kinds occur. A null array, an empty array or a null inner set counts as
            // visible.
            if (anyHidden && anyVisible) return ClipTestFlag.PartialVisible;
            return anyHidden ? ClipTestFlag.InVisible : ClipTestFlag.CompletelyVisible;
        }

        /// <summary>The plane itself is not drawn; figures are clipped against it while they draw.</summary>
        internal vdRender.DrawStatus Draw(vdRender render)
        {
            return render.StatusDraw;
        }
        /// <summary>Cover faces close the cut solids; they are built by renders that keep display lists.</summary>
        public void CreateSectionCoverFacesList(vdRender render, IntPtr vdContext, IRenderListItem listItem)
        {
        }
        internal void DrawCoverFaces(vdRender render)
        {
        }
        internal void DrawFaceLines(vdRender render)
        {
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying from itself would only replay the setters with the same values.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdSectionClip sc = _from as vdSectionClip;
            if (sc == null) return;
            // Goes through the public setters, so each copied value raises the modify events and
            // records history, and moving the plane clears the matrix cache.
            Name = sc.Name;
            OriginPoint = sc.OriginPoint;
            Direction = sc.Direction;
            Enable = sc.Enable;
            DrawSectionLines = sc.DrawSectionLines;
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mName, "Name");
            serializer.Serialize(mOriginPoint, "OriginPoint");
            serializer.Serialize(mDirection, "Direction");
            serializer.Serialize(mEnable, "Enable");
            // DrawSectionLines is written only when true; a missing field leaves the default false
            // on load.
            if (mDrawSectionLines) serializer.Serialize(mDrawSectionLines, "DrawSectionLines");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            // Each cast assumes the stored type for its field; an unknown name returns false so
            // the caller can handle it.
            if (fieldname == "Name") mName = (string)value;
            else if (fieldname == "OriginPoint") mOriginPoint = (gPoint)value;
            else if (fieldname == "Direction") mDirection = (Vector)value;
            else if (fieldname == "Enable") mEnable = (bool)value;
            else if (fieldname == "DrawSectionLines") mDrawSectionLines = (bool)value;
            else return false;
            // Any field of this class may move the plane, so the cached matrix is dropped after
            // each one.
            mObject2Section = null;
            return true;
        }
    }
}
