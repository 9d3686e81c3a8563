/*
 * Models a leader entity: a chain of vertices drawn either as straight segments or as a sampled
 * curve, with an optional arrow block inserted at the first point. Style-backed values such as
 * arrow block, size, colour, scale, text offset and vertical justification are read through Get.
 * Get returns a per-leader overwrite stored by SetOverwrite if there is one, and otherwise the
 * dimension style's value or a fixed default. GetLinePoints is the one source of drawn geometry,
 * shared by Draw, BoundingBox and Explode, while grips work on the raw vertices. Overwrites are
 * serialized as "Overwrite_" plus the enum name and parsed back by DeSerialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A leader: a polyline (or spline) through VertexList with an arrow at its first vertex, usually pointing from a vdMText (LeaderMText).
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("2D9F1B47-6C3A-4E58-B7D1-4A2C8E6F9B35"), ComDefaultInterface(typeof(IvdLeader))]
    public class vdLeader : vdFigure, IvdLeader
    {
        /// <summary>How the leader is drawn.</summary>
        public enum DimLeaderType
        {
            Line_with_Arrow = 0,
            Line_without_Arrow = 1,
            Spline_with_Arrow = 2,
            Spline_without_Arrow = 3,
        }
        /// <summary>The style settings a leader can override.</summary>
        public enum DimLeaderOverWrite
        {
            /// <summary>
            /// Each value is also a bit position in DimOverwriteValue, so renumbering a member
            /// changes that mask.
            /// </summary>
            ArrowBlock = 0,
            ArrowSize = 1,
            LineColor = 2,
            ScaleOverall = 3,
            TextOffset = 4,
            TextIsAbove = 5,
        }

        vdDimstyle mStyle;
        DimLeaderType mLeaderType = DimLeaderType.Line_with_Arrow;
        Vertexes mVertexList = new Vertexes();
        Vector mExtrusionVector = new Vector();
        Vector mHorizontalDirection = new Vector(1.0, 0.0, 0.0);
        vdMText mLeaderMText;
        /// <summary>
        /// A key being present means the leader overrides that setting; a missing key means Get
        /// falls back to the style or default. Values are stored boxed and unboxed by Get.
        /// </summary>
        Dictionary<DimLeaderOverWrite, object> mOverwrites = new Dictionary<DimLeaderOverWrite, object>();

        public vdLeader() { }
        public vdLeader(vdDocument document)
            : this()
        {
            // The document must be set first, because setDocumentDefaults reads the document's
            // active or standard dimension style.
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }

        /// <summary>
        /// Unboxing needs the exact stored type: a boxed int stored for ArrowSize would make
        /// Get&lt;double&gt; throw InvalidCastException. When there is no overwrite and styleValue
        /// is null, default(T) is returned, so ArrowBlock yields null.
        /// </summary>
        T Get<T>(DimLeaderOverWrite item, object styleValue)
        {
            object value;
            if (mOverwrites.TryGetValue(item, out value)) return (T)value;
            return (styleValue == null) ? default(T) : (T)styleValue;
        }
        /// <summary>
        /// If RaiseOnBeforeModify returns false the change is vetoed and nothing is recorded.
        /// Otherwise history is added before the value changes. Setting a value equal to the
        /// style's still marks the setting as overwritten.
        /// </summary>
        void SetOverwrite(DimLeaderOverWrite item, object value)
        {
            string name = item.ToString();
            if (!RaiseOnBeforeModify(name, value)) return;
            AddHistory(name, value);
            mOverwrites[item] = value;
            RaiseOnAfterModify(name);
        }
        public bool HasOverwritevalue(DimLeaderOverWrite value)
        {
            return mOverwrites.ContainsKey(value);
        }
        public int DimOverwriteValue
        {
            // Builds a bit mask with one bit per overwritten setting; for example ArrowSize (1)
            // and TextOffset (4) give 2 + 16 = 18.
            get { int v = 0; foreach (DimLeaderOverWrite d in mOverwrites.Keys) v |= 1 << (int)d; return v; }
        }

        public vdDimstyle Style
        {
            get { return mStyle; }
            set { Set(ref mStyle, value, "Style"); }
        }
        public DimLeaderType LeaderType
        {
            get { return mLeaderType; }
            set { Set(ref mLeaderType, value, "LeaderType"); }
        }
        public Vertexes VertexList
        {
            get { return mVertexList; }
            set { Set(ref mVertexList, value, "VertexList"); }
        }
        public Vector ExtrusionVector
        {
            // Recreates the vector lazily if a null was stored, so callers always receive an
            // instance.
            get { if (mExtrusionVector == null) mExtrusionVector = new Vector(); return mExtrusionVector; }
            // Stores a new Vector built from value rather than the caller's instance.
            set { Set(ref mExtrusionVector, new Vector(value), "ExtrusionVector"); }
        }
        /// <summary>The direction the text runs in.</summary>
        public Vector HorizontalDirection
        {
            get { if (mHorizontalDirection == null) mHorizontalDirection = new Vector(1.0, 0.0, 0.0); return mHorizontalDirection; }
            set { Set(ref mHorizontalDirection, new Vector(value), "HorizontalDirection"); }
        }
        /// <summary>The text of the leader (not owned by the leader's collection; the leader only points from it).</summary>
        public vdMText LeaderMText
        {
            get { return mLeaderMText; }
            set { Set(ref mLeaderMText, value, "LeaderMText"); }
        }
        public vdBlock ArrowBlock
        {
            // With no style and no overwrite this returns null; Draw and Explode then fall back to
            // the document's VDDIM_DEFAULT block.
            get { return Get<vdBlock>(DimLeaderOverWrite.ArrowBlock, mStyle != null ? mStyle.ArrowBlock : null); }
            set { SetOverwrite(DimLeaderOverWrite.ArrowBlock, value); }
        }
        public double ArrowSize
        {
            // Without a style, the fallbacks here and below are fixed numbers: 0.18 for the size,
            // 1.0 for the scale and 0.09 for the text offset.
            get { return Get<double>(DimLeaderOverWrite.ArrowSize, mStyle != null ? mStyle.ArrowSize : 0.18); }
            set { SetOverwrite(DimLeaderOverWrite.ArrowSize, value); }
        }
        public vdColor LineColor
        {
            get { return Get<vdColor>(DimLeaderOverWrite.LineColor, mStyle != null ? mStyle.DimLineColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimLeaderOverWrite.LineColor, value); }
        }
        public double ScaleOverall
        {
            get { return Get<double>(DimLeaderOverWrite.ScaleOverall, mStyle != null ? mStyle.ScaleFactor : 1.0); }
            set { SetOverwrite(DimLeaderOverWrite.ScaleOverall, value); }
        }
        public double TextOffset
        {
            get { return Get<double>(DimLeaderOverWrite.TextOffset, mStyle != null ? mStyle.TextDist : 0.09); }
            set { SetOverwrite(DimLeaderOverWrite.TextOffset, value); }
        }
        public VdConstDimTextVerJust TextIsAbove
        {
            get { return Get<VdConstDimTextVerJust>(DimLeaderOverWrite.TextIsAbove, mStyle != null ? mStyle.TextVerJust : VdConstDimTextVerJust.DIMTEXT_CENTER); }
            set { SetOverwrite(DimLeaderOverWrite.TextIsAbove, value); }
        }

        bool HasArrow { get { return mLeaderType == DimLeaderType.Line_with_Arrow || mLeaderType == DimLeaderType.Spline_with_Arrow; } }

        /// <summary>The points the leader line passes (the vertices, or a sampled curve through them for the spline types).</summary>
        gPoints GetLinePoints()
        {
            gPoints pts = new gPoints();
            if (mVertexList == null) return pts;
            // The spline types are only sampled with three or more vertices; a two-vertex spline
            // leader is drawn as one straight segment.
            bool spline = (mLeaderType == DimLeaderType.Spline_with_Arrow || mLeaderType == DimLeaderType.Spline_without_Arrow) && mVertexList.Count > 2;
            if (!spline)
            {
                foreach (Vertex v in mVertexList) pts.Add(new gPoint(v.x, v.y, v.z));
                return pts;
            }
            int n = mVertexList.Count;
            for (int i = 0; i < n - 1; i++)
            {
                // This is a Catmull-Rom segment from p1 to p2, with neighbour indices clamped at
                // the ends. For n = 3 the first segment uses v0,v0,v1,v2 and the second uses
                // v0,v1,v2,v2.
                gPoint p0 = mVertexList[Math.Max(i - 1, 0)], p1 = mVertexList[i], p2 = mVertexList[i + 1], p3 = mVertexList[Math.Min(i + 2, n - 1)];
                // There are eight samples per segment at t = 0..7/8; t = 1 is left out because the
                // next segment starts at that vertex. With n vertices this yields 8(n-1)+1 points,
                // for example 17 for three vertices.
                for (int s = 0; s < 8; s++)
                {
                    // At t = 0 the formula reduces to p1, so each segment starts exactly on its
                    // vertex.
                    double t = s / 8.0, t2 = t * t, t3 = t2 * t;
                    pts.Add(0.5 * ((2.0 * p1) + (p2 - p0) * t + (2.0 * p0 - 5.0 * p1 + 4.0 * p2 - p3) * t2 + (3.0 * p1 - p0 - 3.0 * p2 + p3) * t3));
                }
            }
            // Adds the last vertex, which no segment emits because t never reaches 1.
            pts.Add(new gPoint(mVertexList[n - 1]));
            return pts;
        }
        public override Matrix ECSMatrix
        {
            get
            {
                Matrix m = new Matrix();
                // The matrix is rebuilt from ExtrusionVector on every read.
                m.ApplyECS2WCS(ExtrusionVector);
                return m;
            }
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // When ListStart returns true, the body is skipped and the render's current status
                // is returned.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus res = base.Draw(render);
                if (res == vdRender.DrawStatus.Successed)
                {
                    gPoints pts = GetLinePoints();
                    // With fewer than two points nothing is drawn, not even the arrow, since the
                    // arrow's angle needs a second point.
                    if (pts.Count > 1)
                    {
                        render.DrawPLine(this, pts);
                        if (HasArrow && Document != null)
                        {
                            vdBlock block = ArrowBlock != null ? ArrowBlock : Document.Blocks.VDDIM_DEFAULT;
                            // A non-positive scale counts as 1; for example ArrowSize 0.18 with
                            // ScaleOverall 2 gives 0.36, and with 0 gives 0.18.
                            double size = ArrowSize * (ScaleOverall > 0.0 ? ScaleOverall : 1.0);
                            // pts[1] is the first sampled point, not the second vertex, so on a
                            // spline the arrow follows the curve's start.
                            vdInsert arrow = new vdInsert(Document, block, pts[0], Globals.GetAngle(pts[1], pts[0]), size, size, size);
                            // The arrow gets a clone of LineColor rather than the leader's or
                            // style's instance.
                            arrow.PenColor = (vdColor)LineColor.Clone();
                            arrow.Draw(render);
                        }
                    }
                    res = render.StatusDraw;
                }
                // AfterDraw runs even when base.Draw did not succeed.
                AfterDraw(render);
                if (ListEnd(render)) res = render.StatusDraw;
                return res;
            }
        }
        public override Box BoundingBox
        {
            get
            {
                Box box = new Box();
                // The box covers the sampled line points, so a spline's curvature counts, but the
                // arrow block's extent is not added.
                box.AddPoints(GetLinePoints());
                return box;
            }
        }
        public override gPoints GetGripPoints()
        {
            gPoints pts = new gPoints();
            // Grips are the raw vertices, so grip indexes match VertexList and not the sampled
            // points.
            foreach (Vertex v in mVertexList) pts.Add(new gPoint(v.x, v.y, v.z));
            return pts;
        }
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null) return;
            // Edits a new list and assigns it through the VertexList property so the change goes
            // through Set. Out-of-range indexes are ignored and each vertex keeps its Bulge.
            Vertexes verts = new Vertexes(mVertexList);
            foreach (int i in Indexes)
                if (i >= 0 && i < verts.Count) verts[i] = new Vertex(verts[i].x + dx, verts[i].y + dy, verts[i].z + dz, verts[i].Bulge);
            VertexList = verts;
        }
        public override void Transformby(Matrix mat)
        {
            Vertexes verts = new Vertexes(mVertexList);
            mat.Transform(verts);
            VertexList = verts;
            Vector dir = new Vector(HorizontalDirection);
            mat.TransformVector(dir);
            // Normalizing keeps HorizontalDirection a unit vector even when the matrix scales.
            dir.Normalize();
            HorizontalDirection = dir;
            base.Transformby(mat);
        }
        public override vdEntities Explode()
        {
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(Document);
            vdPolyline pl = new vdPolyline();
            pl.SetUnRegisterDocument(Document);
            pl.MatchProperties(this, Document);
            // The polyline receives the sampled points, so a spline leader explodes into many
            // straight segments.
            pl.VertexList.AddRange(GetLinePoints());
            ents.AddItem(pl);
            if (HasArrow && Document != null && mVertexList.Count > 1)
            {
                vdBlock block = ArrowBlock != null ? ArrowBlock : Document.Blocks.VDDIM_DEFAULT;
                double size = ArrowSize * (ScaleOverall > 0.0 ? ScaleOverall : 1.0);
                gPoints pts = GetLinePoints();
                vdInsert arrow = new vdInsert(Document, block, pts[0], Globals.GetAngle(pts[1], pts[0]), size, size, size);
                arrow.PenColor = (vdColor)LineColor.Clone();
                ents.AddItem(arrow);
            }
            return ents;
        }
        public override bool IsTableObjectDependOn(vdPrimary table)
        {
            // A leader depends on its own dimension style in addition to whatever the base
            // reports.
            return object.ReferenceEquals(table, mStyle) || base.IsTableObjectDependOn(table);
        }

        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults()) return false;
            mStyle = Document.ActiveDimStyle;
            // Falls back to the Standard style when the document has no active dimension style.
            if (mStyle == null) mStyle = Document.DimStyles.Standard;
            return true;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // When the leader moves to another document, its style is replaced by a copy inserted
            // into that document's style table.
            if (mStyle != null && Document != null && mStyle.Document != Document) mStyle = Document.DimStyles.InsertCopyOf(mStyle);
            return true;
        }
        public override void InitializeProperties()
        {
            // mStyle is not reset here; InternalsetDocumentDefaults assigns it.
            mLeaderType = DimLeaderType.Line_with_Arrow;
            mVertexList = new Vertexes();
            mExtrusionVector = new Vector();
            mHorizontalDirection = new Vector(1.0, 0.0, 0.0);
            mLeaderMText = null;
            mOverwrites.Clear();
            base.InitializeProperties();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdLeader from = _from as vdLeader;
            if (from == null) return;
            // A style from another document is copied into thisdocument's style table instead of
            // being referenced across documents.
            Style = (thisdocument != null && from.Style != null && from.Style.Document != thisdocument) ? thisdocument.DimStyles.InsertCopyOf(from.Style) : from.Style;
            LeaderType = from.LeaderType;
            VertexList = new Vertexes(from.VertexList);
            ExtrusionVector = from.ExtrusionVector;
            HorizontalDirection = from.HorizontalDirection;
            // The dictionary is a new one, but the stored values, such as a vdBlock or vdColor,
            // are the same objects as in the source.
            mOverwrites = new Dictionary<DimLeaderOverWrite, object>(from.mOverwrites);
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Nothing more is added once the object has been found or when the leader is deleted.
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mStyle);
            if (mStyle != null) mStyle.GetTableDependecies(args);
        }
        public override string ToString()
        {
            return GlobalizedDictionary.Dictionary[GetType().Name];
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mStyle, "Style");
            serializer.Serialize(mLeaderType, "LeaderType");
            serializer.Serialize(mVertexList, "VertexList");
            // The extrusion is written only when it is not (0,0,1); when absent on read, the field
            // keeps what construction gave it.
            if (!ExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
            serializer.Serialize(HorizontalDirection, "HorizontalDirection");
            if (mLeaderMText != null) serializer.Serialize(mLeaderMText, "LeaderMText");
            // Each key becomes a field such as "Overwrite_ArrowSize", which DeSerialize parses
            // back.
            foreach (KeyValuePair<DimLeaderOverWrite, object> item in mOverwrites)
                serializer.Serialize(item.Value, "Overwrite_" + item.Key.ToString());
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Style": mStyle = (vdDimstyle)value; break;
                case "LeaderType": mLeaderType = (DimLeaderType)value; break;
                case "VertexList": mVertexList = (Vertexes)value; break;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; break;
                case "HorizontalDirection": mHorizontalDirection = (Vector)value; break;
                case "LeaderMText": mLeaderMText = (vdMText)value; break;
                default:
                    {
                        DimLeaderOverWrite item;
                        // "Overwrite_" has 10 characters, so Substring(10) leaves the enum name.
                        // An unknown name returns false, meaning the field was not handled here.
                        if (!fieldname.StartsWith("Overwrite_") || !Enum.TryParse(fieldname.Substring(10), out item)) return false;
                        mOverwrites[item] = value;
                        break;
                    }
            }
            return true;
        }
    }
}
