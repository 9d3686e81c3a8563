using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using MiviTro.Professional.PropertyList;
using MiviTro.DrawElements;
using System.ComponentModel;
using System.Drawing.Design;

namespace MiviTro.Professional.vdFigures
{ 
	/// <summary>
	/// a Virtual polyface mesh but including a hatch pattern.
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Professional.vdFigures.IvdPolyfaceHatched))]
	[Guid("767EE241-2096-4967-A3C5-D791C1A0F8C4")]
    public class vdPolyfaceHatched :  vdPolyface, IvdPolyfaceHatched
    {
        #region members variables
        vdHatchPattern mHatchPattern;
        double mhatchScale = 1.0;
        double mhatchAngle;
        gPoint mhatchOrigin;
        #endregion
        #region constructors
        /// <summary>
        /// Default Class Constructor class vdPolyfaceHatched.
        /// </summary>
        /// <param name="doc" type="vdDocument">Assign to this the owner document</param>
        public vdPolyfaceHatched(vdDocument doc)
            : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }
        /// <summary>
        /// Default Class Constructor class vdPolyfaceHatched.
        /// </summary>
        public vdPolyfaceHatched()
        {
        }
        #endregion
        #region  Properties
        /// <summary>
        /// Draw type of mesh.
        /// Always returns COMPLEX, so the object is drawn as a complex mesh.
        /// </summary>
        public override MeshType MeshDrawType 
        {
            get 
            { 
                // Always COMPLEX, whatever the base class would return.
                return MeshType.COMPLEX;
            }
        }
        /// <summary>
        /// Get/Set the hatch scale of the object.
        /// </summary>
        [TypeConverter(typeof(MiviTro.Geometry.DoubleLinearConverterDecimalDefault))]
        #region Globalization
        [MiviTro.Serialize.GlobalizedCategory("Misc")]
        [MiviTro.Serialize.GlobalizedDisplayName("HatchScale")]
        [MiviTro.Serialize.GlobalizedDescription("Get/Set the hatch scale of the object.")]
        #endregion
        public double HatchScale
        {
            get { return mhatchScale; }
            set
            {
                // The comparison goes through AreEqualScale, so a value that differs only within
                // the library's scale tolerance counts as unchanged. A change refused by
                // RaiseOnBeforeModify is also dropped before the history is recorded.
                if (MiviTro.Geometry.Globals.AreEqualScale(HatchScale, value))
                    return;

                if (!RaiseOnBeforeModify("HatchScale", value))
                    return;
                this.AddHistory("HatchScale", value);
                
                // The stored pattern already carries the current scale, so only the ratio is
                // applied; going from 2.0 to 3.0 scales it by 1.5. The division happens before
                // mhatchScale is overwritten, and a current scale of zero would make the ratio
                // infinite.
                if (mHatchPattern!=null)
                    mHatchPattern.Transform(0.0, value / mhatchScale);
                mhatchScale = value; 

                RaiseOnAfterModify("HatchScale");
            }

        }
        /// <summary>
        /// Get/Set the hatch angle of the object.
        /// </summary>
        #region rtl
        [EditorAttribute(typeof(MiviTro.Professional.PropertyList.getAngleUITypeEditor), typeof(UITypeEditor))]
        #endregion
        [TypeConverter(typeof(DoubleAngularConverter))]
        #region Globalization
        [MiviTro.Serialize.GlobalizedCategory("Misc")]
        [MiviTro.Serialize.GlobalizedDisplayName("HatchAngle")]
        [MiviTro.Serialize.GlobalizedDescription("Get/Set the hatch angle of the object.")]
        #endregion
        public double HatchAngle
        {
            get { return mhatchAngle; }
            set
            {
                // The comparison goes through AreEqualAngle, so a value within the library's angle
                // tolerance counts as unchanged.
                if (MiviTro.Geometry.Globals.AreEqualAngle(HatchAngle, value))
                    return;
                if (!RaiseOnBeforeModify("HatchAngle", value))
                    return;
                this.AddHistory("HatchAngle", value);
                if (mHatchPattern != null)
                    mHatchPattern.Transform(value - mhatchAngle, 1.0);
                mhatchAngle = value; 
                
                RaiseOnAfterModify("HatchAngle");
            }
        }
        /// <summary>
        /// Controls the starting location of hatch pattern generation.
        /// </summary>
        #region Globalization
        [MiviTro.Serialize.GlobalizedDisplayName("HatchOrigin")]
        [MiviTro.Serialize.GlobalizedDescription("Controls the starting location of hatch pattern generation.")]
        #endregion
        #region rtl
        [EditorAttribute(typeof(vdPickPointDialog), typeof(UITypeEditor))]
        #endregion
        [MiviTro.Serialize.GlobalizedCategory("Misc")]
        public gPoint HatchOrigin
        {
            get { return mhatchOrigin; }
            set
            {
                // Equal references, including both being null, and points with equal coordinates
                // are treated as no change.
                if (this.HatchOrigin == value || this.HatchOrigin!=null &&  this.HatchOrigin.AreEqual(value))
                    return;
                if (!RaiseOnBeforeModify("HatchOrigin", value))
                    return;
                this.AddHistory("HatchOrigin", value);
                // A clone is stored, so later edits to the caller's point do not move the origin.
                if (value != null)
                     mhatchOrigin = value.Clone() as MiviTro.Geometry.gPoint;
                else mhatchOrigin=value ;
                RaiseOnAfterModify("HatchOrigin");
            }
        }
        /// <summary>
        /// Get/Set the hatch pattern when fillmode is VdFillModePattern.
        /// </summary>
        #region Globalization
        [MiviTro.Serialize.GlobalizedCategory("Misc")]
        [MiviTro.Serialize.GlobalizedDisplayName("HatchPattern")]
        [MiviTro.Serialize.GlobalizedDescription("Get/Set the hatch pattern when fillmode is VdFillModePattern.")]
        #endregion
        [TypeConverter(typeof(HatchPatternTypeConverterNoExpand))]
        public vdHatchPattern HatchPattern
        {
            get { return mHatchPattern; }
            set
            {
                if (this.HatchPattern == value)
                    return;
                if (!RaiseOnBeforeModify("HatchPattern", value))
                    return;
                this.AddHistory("HatchPattern", value);

                // Binds of the outgoing pattern are refreshed before the field is replaced,
                // because afterwards no reference to it is left here.
                this.ClearHatchPatternBinds();
                if (value == null)
                    mHatchPattern = null;
                else
                {
                    // A clone is kept so that transforming it by this object's angle and scale
                    // leaves the caller's pattern untouched. The clone starts untransformed, so
                    // the full angle and scale are applied here, not a difference.
                    mHatchPattern = value.Clone(null) as vdHatchPattern;
                    mHatchPattern.Transform(this.mhatchAngle, this.mhatchScale);
                    mHatchPattern.SetUnRegisterDocument(this.Document);
                }
                RaiseOnAfterModify("HatchPattern");
            }
        }

        /// <summary>
        /// Does nothing when no pattern is set. Dispose and Update call this after their base
        /// calls.
        /// </summary>
        void ClearHatchPatternBinds()
        {
            if (mHatchPattern == null)
                return;
            mHatchPattern.mgrPattern.UpdateBinds(true);
        }

        [System.ComponentModel.Browsable(false)]
        public grPattern GrHatchPattern
        {
            get
            {
                if (mHatchPattern == null)
                    return null;
                return mHatchPattern.mgrPattern;
            }
        }
        #endregion
        #region Draw methods 


        /// <summary>
        /// a virtual method that is called to set the values, e.x. style attributes of the copy object to its properties. 
        /// </summary>
        /// <param name="_from" type="vdPrimary">a source vdPrimary to get its properties</param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdPolyfaceHatched pFrom = _from as vdPolyfaceHatched;
            if (pFrom == null)
                return;
            // The source pattern already carries the source's angle and scale, and the
            // HatchPattern setter turns and scales the clone by whatever values are stored at
            // that moment, so the fields are neutral while it runs and are copied afterwards.
            this.mhatchScale = 1.0;
            this.mhatchAngle = 0.0;
            // The origin is shared by reference here, unlike the HatchOrigin setter, which stores
            // a clone.
            this.mhatchOrigin = pFrom.mhatchOrigin;
            // Going through the property means the pattern is cloned and any earlier pattern's
            // binds are refreshed. If this object already holds that same pattern instance, the
            // equality check returns early and nothing is transformed.
            this.HatchPattern = pFrom.HatchPattern;
            this.mhatchScale = pFrom.mhatchScale;
            this.mhatchAngle = pFrom.mhatchAngle;
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Freeze any variable declarations came from vdPrimary.Clone(...) to free up any allocated memory locks
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.ClearHatchPatternBinds();
        }
        /// <summary>
        /// a method to update values.
        /// a virtual method that updates local variables after they are set, after a transformation.
        /// </summary>
        public override void Update()
        {
            base.Update();
            this.ClearHatchPatternBinds();
        }
        /// <summary>
        /// Serialize overload. The order of calling the Serialize method members should be read back in the 
        /// same order. And if start point is written first, should be read first.
        /// </summary>
        /// <param name="serializer">class Serializer</param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mHatchPattern, "HatchPattern");
			// Scale and angle are written only when they differ from their defaults of 1.0 and
			// 0.0. On reading, a missing field leaves the default from the field initializer.
			if (this.mhatchScale!=1.0)
				serializer.Serialize(mhatchScale, "HatchScale");
			if (this.mhatchAngle!=0.0)
                serializer.Serialize(mhatchAngle, "HatchAngle");
            // The origin is always written, even when it is null.
            serializer.Serialize(mhatchOrigin, "HatchOrigin");
        }
        /// <summary>
        /// Deserialize overload for reading back the data in the same order as written. If start point is  written first, should be read first too.Be sure to call the base method of DeSerialize to read other values, or read other values in comming releases too.
        /// </summary>
        /// <param name="deserializer">class DeSerializer</param>
        /// <param name="fieldname">the field name we are looking for</param>
        /// <param name="value">the value readed for this field name</param>
        /// <returns>true if value parsed else the result of the base method</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, Object value)
        {
            // Fields known to the base class are handled there first. Only fields it does not
            // claim are matched here.
            if (base.DeSerialize(deserializer, fieldname, value) == true)
                return true;

            if (fieldname == "HatchPattern")
                this.mHatchPattern = (vdHatchPattern)value; 
            else if (fieldname == "HatchScale")
                this.mhatchScale = (double)value;
            else if (fieldname == "HatchAngle")
                this.mhatchAngle = (double)value;
            else if (fieldname == "HatchOrigin")
                this.mhatchOrigin = (gPoint)value;
            else
                return false;
            return true;

        }
        /// <summary>
        /// Explode this object into basic vdFigures objects.
        /// </summary>
        /// <returns>a vdFigures.vdEntities collection of basic objects</returns>
        public override vdEntities Explode()
        {
            vdEntities entities = new vdEntities();
            entities.SetUnRegisterDocument(this.Document);
            // Undo recording is paused while the plain mesh is built, so copying properties into
            // it leaves no history entries. The later PopEnable must pair with this push.
            if (this.Document != null)
                this.Document.UndoHistory.PushEnable(false);
            vdPolyface vdPolyface = new vdPolyface();
            // Only the vdPolyface part of this object is copied, so the exploded mesh carries no
            // hatch settings.
            vdPolyface.MatchProperties(this, this.Document);
            entities.AddItem(vdPolyface);
            if (this.Document != null)
                this.Document.UndoHistory.PopEnable();
            return entities;
        }
        /// <summary>
        /// Transform this instance by a matrix defined in the local coordinate system to the worldcoordinate
        /// system of the database document. This instance will be added to the database document in the WCS.
        /// Example. 
        /// A line in the center and you need to tranform it to 45 degrees your matrix should be 
        /// matrix=Matrix.XLcs2WCS*Matrix.RotationZMat(Calc.ToRad(45));
        /// vdLine.Transform(matrix);
        /// </summary>
        /// <param name="mat">A transformation matrix</param>
        public override void Transformby(Matrix mat)
        {
            MatrixProperties mProp = mat.Properties;
            double scaleXY = mProp.GetScaleXY();
            double zAngle = mProp.Zangle;
            // The properties are used instead of the fields so that each change goes through the
            // modify events and history, and the pattern is turned and scaled by the difference. A
            // move alone has a zero angle and a scale of 1, so the pattern stays as it is.
            HatchAngle = HatchAngle + zAngle;
            HatchScale = HatchScale * scaleXY; 
            // The base transform runs after the hatch settings have been adjusted.
            base.Transformby(mat);
        }
        #endregion
    }
}
