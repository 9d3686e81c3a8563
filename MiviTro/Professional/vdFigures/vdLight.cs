/*
 * Represents a document light of three kinds (directional, positional or spot) with colour, a byte
 * intensity, spot angle and fall-off, and flags for enabling, 2D visibility and shadows. Renaming
 * checks the owning vdLights collection for a clash and updates its name lookup before the new
 * name is stored. The Set…Light helpers switch the kind and store new point and vector objects
 * built from the arguments. Draw shows an X marker only for non-directional lights with
 * VisibleIn2d set. Serialization writes colour, intensity and kind as ints and converts them back
 * on read.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A named light of the document (positional, directional or spot) used by the shaded renders.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdLight))]
    [Guid("3A5C7E90-B1D3-4F5A-8C6E-7D9F0A1B2C3E")]
    public class vdLight : vdFigure, IvdLight, IRenderingLight
    {
        /// <summary>Predefined light intensities (the value is the IntensityValue).</summary>
        public enum LightIntensity
        {
            /// <summary>
            /// IntensityValue accepts any byte, so Intensity can return an unnamed value such as
            /// 100 cast to this enum.
            /// </summary>
            Low = 64,
            Medium = 128,
            High = 192,
            Full = 255,
        }

        string mName = "";
        Color mColor = Color.White;
        gPoint mPosition;
        Vector mDirection;
        Vector mSpotDirection;
        bool mEnable = true;
        byte mIntensityValue = (byte)LightIntensity.Full;
        LightType mTypeOfLight = LightType.Directional;
        double mSpotAngle = 45.0 * Globals.CTDR;
        double mSpotFallOff;
        bool mVisibleIn2d;
        bool mApplyShadow;

        public vdLight() { }

        public vdLight(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public string Name
        {
            get { return mName; }
            set
            {
                // An unchanged name returns early, so no events or history are produced.
                if (mName == value) return;
                if (!RaiseOnBeforeModify("Name", value)) return;
                // The veto check runs before the clash check, so a vetoed rename never throws.
                vdCollections.vdLights col = Owner as vdCollections.vdLights;
                if (col != null)
                {
                    vdLight found = col.FindName(value);
                    if (found != null && !object.ReferenceEquals(found, this))
                        throw new Exceptions.CannotRenameException(value);
                    // The collection is told the old and new names before mName changes; a light
                    // with no vdLights owner skips this check.
                    col.DictRename(this, mName, value);
                }
                AddHistory("Name", value);
                mName = value;
                RaiseOnAfterModify("Name");
            }
        }

        /// <summary>
        /// These setters assign directly, with no modify events or history; only Position also
        /// calls Invalidate.
        /// </summary>
        public Color color { get { return mColor; } set { mColor = value; } }
        public gPoint Position { get { if (mPosition == null) mPosition = new gPoint(); return mPosition; } set { mPosition = value; Invalidate(); } }
        /// <summary>
        /// A directional light with no direction set gets (0,0,-1) on first read.
        /// </summary>
        public Vector Direction { get { if (mDirection == null) mDirection = new Vector(0, 0, -1); return mDirection; } set { mDirection = value; } }
        /// <summary>
        /// Until a spot direction is set, this returns the light's Direction.
        /// </summary>
        public Vector SpotDirection { get { return mSpotDirection ?? Direction; } set { mSpotDirection = value; } }
        public bool Enable { get { return mEnable; } set { mEnable = value; } }
        /// <summary>True for a light that lights the whole scene (a directional light).</summary>
        public bool GlobalLight { get { return mTypeOfLight == LightType.Directional; } }
        public byte IntensityValue { get { return mIntensityValue; } set { mIntensityValue = value; } }
        public LightIntensity Intensity { get { return (LightIntensity)mIntensityValue; } set { mIntensityValue = (byte)value; } }
        public LightType TypeOfLight { get { return mTypeOfLight; } set { mTypeOfLight = value; } }
        public double SpotAngle { get { return mSpotAngle; } set { mSpotAngle = value; } }
        public double SpotFallOff { get { return mSpotFallOff; } set { mSpotFallOff = value; } }
        public bool VisibleIn2d { get { return mVisibleIn2d; } set { mVisibleIn2d = value; } }
        public bool ApplyShadow { get { return mApplyShadow; } set { mApplyShadow = value; } }

        /// <summary>
        /// Only kind, direction, intensity and colour change; any stored position is kept.
        /// </summary>
        public void SetDirectionalLight(Vector direction, LightIntensity intensity, Color _color)
        {
            mTypeOfLight = LightType.Directional;
            mDirection = new Vector(direction);
            Intensity = intensity;
            mColor = _color;
        }

        public void SetPositionlLight(gPoint position, LightIntensity intensity, Color _color)
        {
            mTypeOfLight = LightType.Positional;
            mPosition = new gPoint(position);
            Intensity = intensity;
            mColor = _color;
        }

        public void SetSpotLight(gPoint position, Vector direction, double spotAngle, LightIntensity intensity, Color _color)
        {
            mTypeOfLight = LightType.Spot;
            mPosition = new gPoint(position);
            mDirection = new Vector(direction);
            mSpotAngle = spotAngle;
            Intensity = intensity;
            mColor = _color;
        }

        public override Box BoundingBox
        {
            get
            {
                // The box is filled once, from Position, and only for non-directional lights; a
                // directional light's box stays empty.
                if (mBoundBox.IsEmpty && mTypeOfLight != LightType.Directional) mBoundBox.AddPoint(Position);
                return mBoundBox;
            }
        }

        /// <summary>Draws a small marker at the position when VisibleIn2d is set.</summary>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // Hidden or directional lights draw nothing and skip AfterDraw, returning Break when
            // render is null.
            if (!mVisibleIn2d || mTypeOfLight == LightType.Directional) return render == null ? vdRender.DrawStatus.Break : render.StatusDraw;
            vdRender.DrawStatus ret = base.Draw(render);
            if (ret == vdRender.DrawStatus.Successed)
            {
                // d is five pixels in drawing units, so the two diagonals form an X ten pixels
                // across in the x/y plane at the light's z.
                double d = render.PixelSize * 5.0;
                gPoint p = Position;
                render.DrawLine(this, new gPoint(p.x - d, p.y - d, p.z), new gPoint(p.x + d, p.y + d, p.z));
                render.DrawLine(this, new gPoint(p.x - d, p.y + d, p.z), new gPoint(p.x + d, p.y - d, p.z));
                ret = render.StatusDraw;
            }
            AfterDraw(render);
            return ret;
        }

        public override void Transformby(Matrix mat)
        {
            // Position is replaced by the transformed point, while the direction vector is
            // transformed in place and not normalized.
            if (mPosition != null) mPosition = mat.Transform(mPosition);
            if (mDirection != null) { mat.TransformVector(mDirection); }
            base.Transformby(mat);
        }

        public override string ToString()
        {
            return mName;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdLight from = _from as vdLight;
            if (from == null) return;
            // Fields are copied directly, so the Name setter's uniqueness check is not applied.
            mName = from.mName;
            mColor = from.mColor;
            // Point and vectors are copied into new objects so the two lights do not share them.
            mPosition = from.mPosition == null ? null : new gPoint(from.mPosition);
            mDirection = from.mDirection == null ? null : new Vector(from.mDirection);
            mSpotDirection = from.mSpotDirection == null ? null : new Vector(from.mSpotDirection);
            mEnable = from.mEnable;
            mIntensityValue = from.mIntensityValue;
            mTypeOfLight = from.mTypeOfLight;
            mSpotAngle = from.mSpotAngle;
            mSpotFallOff = from.mSpotFallOff;
            mVisibleIn2d = from.mVisibleIn2d;
            mApplyShadow = from.mApplyShadow;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mName, "Name");
            serializer.Serialize(mColor.ToArgb(), "color");
            // Position and Direction are written through their getters, so unset fields are
            // written as the lazily created defaults.
            serializer.Serialize(Position, "Position");
            serializer.Serialize(Direction, "Direction");
            serializer.Serialize(mEnable, "Enable");
            serializer.Serialize((int)mIntensityValue, "IntensityValue");
            serializer.Serialize((int)mTypeOfLight, "TypeOfLight");
            serializer.Serialize(mSpotAngle, "SpotAngle");
            serializer.Serialize(mSpotFallOff, "SpotFallOff");
            serializer.Serialize(mVisibleIn2d, "VisibleIn2d");
            serializer.Serialize(mApplyShadow, "ApplyShadow");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Name": mName = (string)value; return true;
                case "color": mColor = Color.FromArgb((int)value); return true;
                case "Position": mPosition = (gPoint)value; return true;
                case "Direction": mDirection = (Vector)value; return true;
                case "Enable": mEnable = (bool)value; return true;
                // The value was written as an int, so it is unboxed as int before narrowing;
                // unboxing straight to byte would throw.
                case "IntensityValue": mIntensityValue = (byte)(int)value; return true;
                case "TypeOfLight": mTypeOfLight = (LightType)(int)value; return true;
                case "SpotAngle": mSpotAngle = (double)value; return true;
                case "SpotFallOff": mSpotFallOff = (double)value; return true;
                case "VisibleIn2d": mVisibleIn2d = (bool)value; return true;
                case "ApplyShadow": mApplyShadow = (bool)value; return true;
            }
            return false;
        }
    }
}
