using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using System.Windows.Forms;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Actions;
using MiviTro.Professional.Actions;
using System.Runtime.InteropServices;
using MiviTro.Render;
using MiviTro.Professional.Serialize;


namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// ActionDimension 
    /// The class implements an interactive dimension command.
    /// Choose the type of dimension to apply and then specify the points to create the dimension.
    /// <para/>
    /// The command first asks the selection of the dimension type. 
    /// The first two selections of the dimension worlds coordinates points (defpoint1 and defpoint2) 
    /// and the third point which defines the dimension's base line. <para/>
    /// <b>NOTE: All groups and member functions of this class are included in the MiviTro.Professional.CommandActions.dll.</b>
    /// </summary>
    [Guid("64E8D77C-4F37-4a1c-8F69-A828763FFF64")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [ComVisible(true)]
    public class ActionDimension : ActionEntity
    {
        vdDimension dim;

        bool isAutoRotated;

        /// <summary>
        /// Create an instance of a dimension by specifing <see cref="MiviTro.Professional.Constants.VdConstDimType"/>, defpoint1,defpoint2, defpoint3, rotation
        /// </summary>
        /// <param name="type">VdConstDimType</param>
        /// <param name="p1">Defpoint1</param>
        /// <param name="p2">DefPoint2</param>
        /// <param name="p3">DefPoint3</param>
        /// <param name="rotation">Rotation in radians</param>
        /// <param name="layout">Current active layout where this datum is been drawn</param>        
        public ActionDimension(VdConstDimType type, gPoint p1, gPoint p2, gPoint p3, double rotation,vdLayout layout,bool isAutoRot)
            : base(p1,layout)
        {
            this.dim = new MiviTro.Professional.vdFigures.vdDimension();
            this.isAutoRotated = isAutoRot;
            this.dim.SetUnRegisterDocument(layout.Document);
            this.dim.setDocumentDefaults();
            this.dim.dimType = type;
            this.dim.DefPoint1 = p1;
            this.dim.DefPoint2 = p2;
            if (p3!=null)
            {
                this.dim.DefPoint3 = p3;
            }
            // For angular dimensions the points shift: p2 becomes DefPoint3 and p3 becomes
            // DefPoint4, replacing the DefPoint3 set above. DefPoint2 keeps p2.
            if (this.dim.dimType == VdConstDimType.dim_Angular)
            {
                this.dim.DefPoint1 = p1;
                this.dim.DefPoint3 = p2;
                this.dim.DefPoint4 = p3;
                // Here rotation is not an angle. Exactly 1.0 selects the Length angular type.
                if (rotation == 1.0)
                    this.dim.AngularType = VdConstDimAngularType.Length;
            }
            this.dim.LinePosition = new gPoint(layout.CurrentCursorPosInWCS());
            // Without auto-rotation the caller's rotation is applied unchanged, in radians.
            if (!isAutoRotated)
                dim.Rotation = rotation;
            else
            {
                Box bbox=new Box();
                bbox.AddPoint(dim.DefPoint1);
                bbox.AddPoint(dim.DefPoint2);
                // The y test runs after the x test, so when both match the dimension ends
                // horizontal (0) rather than vertical (π/2, 1.5707963267948). When neither
                // matches, the rotation passed by the caller is kept.
                if((dim.LinePosition.x<bbox.UpperLeft.x) || (dim.LinePosition.x>bbox.LowerRight.x))
                {
                    rotation=1.5707963267948;                    
                }
                if ((dim.LinePosition.y < bbox.LowerRight.y) || (dim.LinePosition.y > bbox.UpperLeft.y))
                {
                    rotation= 0;
                }
                dim.Rotation = rotation;
                // Auto-rotation always produces a rotated dimension, whatever type the caller
                // passed.
                dim.dimType = VdConstDimType.dim_Rotated;
            }
            this.FixPointLocation = FixPointLocationEnum.Middle;
        }

        /// <see cref="MiviTro.Actions.BaseAction.HideRubberLine"/>
        public override bool HideRubberLine
        {
            get
            {
                return false;
            }
        }

        /// <see cref="MiviTro.Professional.Actions.ActionEntity.Entity"/> 
        public override vdFigure Entity
        {
            get
            {
                return this.dim;
            }
        }

        /// <see cref="MiviTro.Professional.Actions.ActionEntity.OnMyPositionChanged"/> 
        protected override void OnMyPositionChanged(gPoint newPosition)
        {
            // Every cursor move sets the dimension line position, whether or not the rotation
            // follows.
            this.dim.LinePosition = newPosition;
            if (isAutoRotated)
            {
                // This starts at 0, so a cursor matching neither test gives a horizontal
                // dimension. The constructor keeps the caller's value in that case instead.
                double rotation=0;
                Box bbox = new Box();
                bbox.AddPoint(dim.DefPoint1);
                bbox.AddPoint(dim.DefPoint2);
                // This runs the same tests as the constructor. The y test wins when both match.
                if ((dim.LinePosition.x < bbox.UpperLeft.x) || (dim.LinePosition.x > bbox.LowerRight.x))
                {
                    rotation = 1.5707963267948;
                }
                if ((dim.LinePosition.y < bbox.LowerRight.y) || (dim.LinePosition.y > bbox.UpperLeft.y))
                {
                    rotation = 0;
                }
                dim.Rotation = rotation;
            }
        }
        /// <see cref="MiviTro.Professional.Actions.ActionEntity.PureDraw"/> 
        protected override void PureDraw()
        {
            // The dashed, alpha-blended guide between the two picked points is drawn only while
            // auto-rotating. It is drawn before the base draw, so the dimension paints over it.
            if (isAutoRotated)
            {
                ((vdRender)Render).PushPenstyle(new vdGdiPenStyle(((vdRender)Render).Palette.Forground, Layout.Document.LineTypes.DPIDash.GetgrLineType(), 1.0) { AlphaBlending = 92 });
                ((vdRender)Render).DrawLine(this, this.dim.DefPoint1, dim.DefPoint2);
                ((vdRender)Render).PopPenstyle();
            }
            base.PureDraw();
        }
        /// <see cref="MiviTro.Professional.Actions.ActionEntity.needUpdate"/> 
        public override bool needUpdate
        {
            get
            {
                // Always true, so the preview refreshes on every cursor move.
                return true;                
            }
        }
        /// <summary>
        /// Implements dimension command line parsing
        /// </summary>
        /// <param name="value">a string that represents a string value, ie a name of a layer, or a dimension Style</param>        
        /// <param name="user2world">Matrix user2World coordinates map</param>
        /// <param name="lunits">linear unit format</param>
        /// <param name="aunits">angular unit format</param>
        /// <returns>Returns true if succeeded otherwise false.</returns>
        public override bool Parse(string value,Matrix user2world,LUnits lunits,AUnits aunits)
        {
            Object objectValue;
            bool isRecognze = base.ParseAcceptedValues(value,out objectValue);
            if (objectValue is string)
            {
                string rValue = objectValue as string;
                // Keywords are matched without regard to case.
                switch (rValue.ToLower())
                {
                    case "aligned":
                        dim.dimType = VdConstDimType.dim_Rotated;
                        // Aligned takes the angle from DefPoint1 to DefPoint2, so the dimension
                        // line runs parallel to the picked points.
                        dim.Rotation = dim.DefPoint1.GetAngle(dim.DefPoint2);
                        isAutoRotated = false;
                        return true;
                    case "horizontal":
                        dim.Rotation = 0;
                        dim.dimType = VdConstDimType.dim_Rotated;
                        isAutoRotated = false;
                        return true;
                    case "vertical":
                        dim.Rotation = 1.5707963267948;
                        isAutoRotated = false;
                        dim.dimType = VdConstDimType.dim_Rotated;
                        return true;
                    case "autorotated":
                        isAutoRotated = true;
                        dim.dimType = VdConstDimType.dim_Rotated;
                        // Redraws at once so the guide line appears. The rotation is recomputed on
                        // the next position change.
                        Draw();
                        return true;
                }
            }
            // Input that is not one of the keywords above goes to the base parser.
            return base.Parse(value, user2world, lunits, aunits);
        }
    }
}
