/*
 * Declares the contracts of the command layer. IvdCommandAction lists the drawing commands,
 * IUtility lists the interactive user-input calls, and an internal interface adds a matrix getter
 * to IBaseAction. Many integer-backed enums name fixed constants. Only declarations appear here:
 * the interfaces fix the signatures that implementing classes must supply, and the ComVisible and
 * Guid attributes also expose most of these types to COM callers. Most command arguments are typed
 * object, so values arrive boxed or as COM variants and each implementation decides how to read
 * them. Several enums give one value two names, and the Flags enums are meant to be combined with
 * bitwise OR.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.ActionUtilities
{
    /// <summary>
    /// The fixed Guid keeps this interface's COM identity stable. A ComVisible .NET interface is
    /// dual by default, so early-bound COM clients call its members by slot order. Inserting,
    /// removing or reordering members below therefore shifts those slots and breaks already
    /// compiled clients, even though the Guid stays the same.
    /// </summary>
    [ComVisible(true)]
    [Guid("5D78AC24-3D5B-40B7-8360-A8FAEC25CAE5")]
    public interface IvdCommandAction
    {
        int OpenLoops { get; }
        void Cancel();
        void Cancel1();
        /// <summary>
        /// Nearly every command takes object arguments, which removes the compile-time type check.
        /// The implementation must convert and validate each argument itself, and for most commands
        /// the bool result is the only value returned to the caller.
        /// </summary>
        bool Cmd3dFace(object VeretxArray);
        bool Cmd3DMesh(object Msize, object Nsize, object VertexList);
        bool CmdArc(object CenterPoint, object Radius, object StartAngle, object EndAngle);
        bool CmdArrayPolar(object SelSet, object CenterPoint, object NumOfItems, object FillAngle, object RotateObjects);
        bool CmdArrayRectangular(object SelSet, object NumberofRows, object NumberofColumns, object RowsDist, object ColumnsDist);
        /// <summary>
        /// This overload adds an int copyType. A call with five arguments binds to the line above,
        /// and a call with six binds here.
        /// </summary>
        bool CmdArrayRectangular(object SelSet, object NumberofRows, object NumberofColumns, object RowsDist, object ColumnsDist, int copyType);
        bool CmdBox3d(object InsertionPoint, object Length, object Width, object Height, object RotationAngle);
        bool CmdBreak(object entity, object FirstPoint, object SecondPoint);
        bool CmdCircle(object CenterPoint, object Radius);
        bool CmdCircleTanTanRad(object curve1, object curve2, object radius);
        bool CmdCircle3Tan(object curve1, object curve2, object curve3);
        bool CmdCircleDiameter(object CenterPoint, object Radius);
        bool CmdClipCopy(object SelectionSet);
        bool CmdClipCopy(object SelectionSet, object BasePoint);
        /// <summary>
        /// A call such as CmdClipCopy(sel, 5) binds to this int overload, because an exact int
        /// match beats boxing to object. To reach the object overload above, the caller must pass
        /// an object-typed value. COM has no overloading, so the exported type library lists each
        /// overload under its own decorated name.
        /// </summary>
        bool CmdClipCopy(object SelectionSet, int BasePoint);
        bool CmdClipCut(object SelectionSet);
        bool CmdClipCut(object SelectionSet, object BasePoint);
        bool CmdClipCut(object SelectionSet, int BasePoint);
        bool CmdClipPaste(object InsertionPoint);
        /// <summary>
        /// Unlike the Cmd members, this one returns an int and takes typed arguments for the drop
        /// effect, the image size and a flag. Only the selection and the base point stay object.
        /// </summary>
        int DoDragDrop(object SelSet, vdSelection.DragDropEffects DropEffect, object BasePoint, int ImageWidth, int ImageHeight, int Flag);
        bool CmdInsertBlockDialog();
        /// <summary>
        /// This overload shares its name with the parameterless dialog call. It fixes the block
        /// name as a string and the xref choice as a bool, while the insertion point, scales and
        /// rotation stay object.
        /// </summary>
        bool CmdInsertBlockDialog(string mblockname, bool isxref, object mInsertionpoint, object mscales, object mrotation);
        bool CmdPointStyleDlg();
        void EditAttrib(object EntityObject);
        void LayerControl();
        bool CmdDimStyleDialog();
        bool CmdPrintDialog(object WindowPoints, object Scale);
        bool CmdTextStyle(object StyleName, object FontFileName, object Height, object Width);
        bool CmdCone(object CenterPoint, object BaseRadius, object TopRadius, object Height, object NumSegments);
        bool CmdCopy(object SelSet, object FromPoint, object ToPoint);
        /// <summary>
        /// dim_Linear and dim_Rotated are both 0, so passing either name selects the same case
        /// here.
        /// </summary>
        bool CmdDim(VdConstDimType Type, object DefPoints, object Position, double Rotation);
        bool CmdEllipse(object CenterPoint, object Axis1Pos, object Axis2Len);
        bool CmdErase(object SelSet);
        bool CmdExplode(object SelSet);
        bool CmdExtend(object BoundEntities, object ObjectToExtend);
        bool CmdFillet(object EntityObject1, object EntityObject2);
        bool CmdImage(string FileName, object InsertionPoint);
        bool CmdInsert(object BlockName, object InsertionPoint, object ScaleX, object ScaleY, object angle);
        bool CmdLine(object ParamList);
        bool CmdMakeBlock(object BlockName, object InsertionPoint, object SelectionSet);
        bool CmdMirror(object SelSet, object MirrorLinePoint1, object MirrorLinePoint2, object keepSourceObjects);
        bool CmdMove(object SelSet, object FromPoint, object ToPoint);
        bool CmdOffset(object entity, object dist, object side);
        bool CmdPlineToMesh(object PlineEntity, object Thickness, object EdgeVisibility);
        bool CmdPoint(object point);
        bool CmdPolyLine(object ParamList);
        bool CmdRect(object Point1, object Point2);
        bool CmdRotate(object SelSet, object BasePoint, object Rotation);
        /// <summary>
        /// The two CmdRotate overloads differ only in argument count. Three arguments select the
        /// form above, and four select this form, which takes RefAngle.
        /// </summary>
        bool CmdRotate(object SelSet, object BasePoint, object RefAngle, object Rotation);
        bool CmdRotate3d(object RotAxis, object SelSet, object AxisPoints, object RotationAngle);
        bool CmdScale(object SelSet, object BasePoint, object ScaleFactor);
        bool CmdSelect(object SelectMode);
        bool CmdSphere(object Center, object Radius, object longitudinalsegs, object latitudinalsegs);
        bool CmdStretch(object SelSet, object PolygonPoints, object FromPoint, object ToPoint);
        bool CmdStretch(object SelSet, object WindowPoint1, object WindowPoint2, object FromPoint, object ToPoint);
        bool CmdText(object TextString, object InsertionPoint, object RotationAngle);
        bool CmdTrim(object BoundEntities, object ObjectToTrim);
        bool CmdWriteBlock(object SelSetOrBlockName, object OriginPoint, object FileName);
        bool CmdWriteBlock(object SelSetOrBlockName, object OriginPoint, object FileName, object Version);
        bool CmdXref(string CommandOption, string XrefName, object InsertionPoint, object Scales, object RotationAngle, short ToBack);
        void InitUserGetString(grTextStyle.VdConstCodePage codepage, string localeString, string acceptedString);
        bool LookAt(object cameraPosition, object targetPosition);
        bool LookAt(object cameraPosition, object targetPosition, object twistAngle);
        void Pan();
        void Redo();
        void RegenAll();
        bool UCS(object org, object px, object py);
        bool UCSWorld();
        bool Undo(string Option);
        bool View3D(object Arguments);
        void Zoom(object Type, object FirstCorner, object OtherCorner);
        bool CmdFilletRadius(object EntityObject1, object EntityObject2, object Radius);
        bool AddAttribute();
        void bHatch();
        /// <summary>
        /// Both measurements come back through out parameters. C# requires the implementation to
        /// assign both before it returns normally, so the caller receives values even when the bool
        /// is false.
        /// </summary>
        bool CmdArea(object type, object fig, out double area, out double length);
        /// <summary>
        /// cmdDistance is declared twice: this void form with no arguments, and a bool form further
        /// down that returns the distance through an out parameter.
        /// </summary>
        void cmdDistance();
        bool CmdLeader(object ParamVertexlist, object Text);
        bool CmdRay(object ParamList);
        bool CmdXLine(object ParamList);
        bool CmdMText(object TextString, object RotationAngle, object InsertionPoint);
        bool CmdSlice(object polyface, object origin, object direction, object CoverFaces);
        bool CmdImage(vdImage image, object InsertionPoint);
        bool CmdSketch(object Distance, System.Drawing.Color RubberLineColor);
        void CmdTextEdit(object Text, int maxlength);
        void CmdTextEdit(object Text);
        bool CmdDimAR(object DefPoints);
        bool CmdSpline(object ParamList, VdConstSplineFlag flag);
        bool CmdSpline(object ParamList);
        bool CmdScale(object SelSet, object BasePoint, object ScaleFactor, object ScaleZDirection);
        bool CmdCutPolyface(object polyface, object curve, object sideToKeep, object CoverFaces);
        bool CmdCutPolyface(object polyface, object curve, object sideToKeep, object CoverFaces, object KeepFacesVisibility, bool CoverFacesEdgesVisibility);
        bool CmdMultiLine(object ParamList);
        bool CmdDivide(object entity, object numSegments);
        bool CmdDivideToCurves(object entity, object numSegments);
        bool CmdCloud(object ArcDistance, object figure);
        bool CmdMText(object TextString, object RotationAngle, object InsertionPoint, object Height, int maxlinelength, int maxlegth);
        bool CmdText(object TextString, object InsertionPoint, object Height, object RotationAngle);
        bool CmdOffsetEx(object entity, object dist, object side, int CurveResolution, double Equality);
        bool CmdAddSectionClip(object Name, object Origin, object Direction);
        bool CmdChamfer(object selset, object Distance1, object Distance2, object DistanceForAngle, object Angle, object Method, object Trim, bool runonce);
        bool CmdThickness(object curve, object Thickness, object ConvertToPolyfaceWithCovers);
        bool CmdHidePolyfaceEdges(object Polyface, object Edges);
        bool CmdRemovePolyfaceFaces(object Polyface, object Faces, bool ClearUnusedVerticies);
        bool CmdSearchText();
        bool CmdTrim(object BoundEntities, object ObjectToTrim, bool EdgeTrim);
        bool CmdExtend(object BoundEntities, object ObjectToExtend, bool EdgeExtend);
        bool CmdArcAlignedText(object vdArc, string text);
        bool CmdDimArc(object DefPoints, object type, object Position);
        bool CmdDimLine(object DefPoints, object type, object Position);
        /// <summary>
        /// The three-argument overload below omits DeleteSourceObjs and MoveResultObj. C# overloads
        /// carry no defaults, so what those two choices become in the shorter form rests with the
        /// implementation.
        /// </summary>
        bool CmdCombinePolyfaces(object PolyfaceA, object PolyfaceB, BooleanOperation operation, bool DeleteSourceObjs, bool MoveResultObj);
        bool CmdCombinePolyfaces(object PolyfaceA, object PolyfaceB, BooleanOperation operation);
        /// <summary>
        /// Unlike the other Cmd members, this returns its main result as a double and gives a
        /// second result, the center, through an out parameter.
        /// </summary>
        double CmdVolume(object polyface, out gPoint center);
        bool STLout(object selection, object filename);
        bool CmdCopy(object SelSet, object FromPoint, object ToPoint, bool Multicopy);
        bool CmdJoin(object SelSet);
        bool CmdCurvePushPull(object Polyface, object Faces);
        void CmdMtextEdit(object Mtext, int maxlinelegth, int maxlength);
        void CmdEditTxT(object Text);
        bool CmdAlign(object SelSet, object Points, object Scale);
        bool CmdPDFImport(object Filename);
        bool cmdAttachAllPDFPages(object Filename, object InsertionPoint, object Distance, object isHorizontal, object FullView, object Pages);
        bool CmdExportLayoutToModel(object FileName, object Version);
        /// <summary>
        /// The bool overload of cmdDistance. The out distance must be assigned on every normal
        /// return, so read it only after checking the result.
        /// </summary>
        bool cmdDistance(bool showdialogresult, out double distance);
        bool cmdConvertToHatchedPolyface(object polyface);
        bool cmdTangentLineFromCircle(object FirstPoint);
        bool CmdObjectToMesh(object SelSet);
        bool CmdChangeOrder(object entity, object ToBack);
        bool CmdGenerate3dPathSection(object path, object section, object sectionbase, object CurveResolution);
        bool ExTrim(object Figure, object SidePoint);
        bool CmdDimContinuous(object isStacked, object DefPoints, object Position, object DimensionPoints, object RotationAngle);
        bool CmdBurst(object SelSet);
        /// <summary>
        /// These two finders return a Vertexes value instead of a bool.
        /// </summary>
        Vertexes Find_InBoundCurve(object SelSet, object Point);
        Vertexes Find_OutBoundCurve(object SelSet);
        /// <summary>
        /// Substracts Curves From Polyline, Curve, Polyface
        /// </summary>
        /// <param name="MainFigure">Main figure (Polyline,Curve, Polyface)</param>
        /// <param name="SubstractCurves">Curves that we cut from MainFigure</param>
        bool CmdSubstractCurvesFromPoly(object MainFigure, object SubstractCurves, bool MoveAfterOperation);
        bool CmdDivideToPoints(object entity, object numSegments);
        /// <summary>
        /// CmdCompare returns an int rather than a bool; the navigate flag is the only typed
        /// argument.
        /// </summary>
        int CmdCompare(object drawing1, object drawing2, bool navigate);
    }
}

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// This second COM-visible interface has its own Guid, and the same slot-order rule applies to
    /// it. It mixes two result styles. Methods returning object hand back a value the caller must
    /// type-test before use. Methods returning StatusCode deliver the value separately through out
    /// parameters.
    /// </summary>
    [ComVisible(true)]
    [Guid("62FD0C66-B90E-4976-9D55-AA1F4D201B84")]
    public interface IUtility
    {
        /// <summary>
        /// This variant of getUserPoint returns a StatusCode and gives the point through an out
        /// gPoint, instead of returning a bare object.
        /// </summary>
        StatusCode getUserPointDCS(out gPoint retpt);
        object getUserPoint();
        object getUserRefPoint(gPoint reference);
        object getUserAngle(gPoint reference);
        object getUserDist(gPoint reference);
        /// <summary>
        /// getUserEntityOneClick below is the longer form of this call. It adds a layer-lock method
        /// and a OneClick switch.
        /// </summary>
        StatusCode getUserEntity(out vdFigure retfig, out gPoint retpt);
        object getUserRect(gPoint reference);
        StatusCode getUserRectViewCS(gPoint reference, out Box retrect);
        /// <summary>
        /// This call returns gPoints directly, so no status comes back; the two bools shape the
        /// request.
        /// </summary>
        gPoints getUserPerigramViewCS(bool closesegments, bool iscrossing);
        vdSelection getUserSelection();
        StatusCode getUserDynamicRot();
        StatusCode getUserDynamicRotEx(bool continuous_orbit);
        void getUserPan();
        string getUserString();
        StatusCode getUserInt(out int retint);
        StatusCode getUserDouble(out double retvalue);
        /// <summary>
        /// The accepted strings arrive as a StringArray, while the default value is an untyped
        /// object.
        /// </summary>
        void SetAcceptedStringValuesEx(StringArray userStrings, object defaultValue);
        StatusCode getUserEntityOneClick(out vdFigure retfig, out gPoint retpt, vdDocument.LockLayerMethodEnum locklayerMethod, bool OneClick);
        void StartUserMagnifier(vdDocument document, int MagnifierZoom, int MagnifierSize, int ExtraCancelKeyCode);
        StatusCode getUserWalkThrough(double stepMoveMent);
        /// <summary>
        /// Two values come back through out parameters, a selection and the point list, alongside
        /// the StatusCode.
        /// </summary>
        StatusCode getUserStartLassoSelection(bool freezeSelectionEvents, gPoint reference, out vdSelection retset, out gPoints retpoints);
    }
}

namespace MiviTro.Professional.Actions
{
    /// <summary>
    /// A Flags enum with one named bit. A value of 0 means no option, and (value &amp;
    /// PlineAutoSnap) != 0 tests that single bit.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Flags]
    public enum PolarTrackActionFlags
    {
        None = 0,
        PlineAutoSnap = 1,
    }

    /// <summary>
    /// All is 7, which is Pan 1 | Zoom 2 | Rotate 4. Default holds the same 7, so the two names are
    /// one value. A switch can list only one of them as a case label, and Enum.ToString may print
    /// either name.
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum TouchGestureActions
    {
        None = 0,
        Pan = 1,
        Zoom = 2,
        Rotate = 4,
        All = 7,
        Default = 7,
    }
}

namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// This enum has no Flags attribute and its values run 0 to 8. ScaleXY (3) is its own case even
    /// though it equals 1 | 2 numerically. An unset field of this type reads as Translation.
    /// </summary>
    public enum ActionTransformParameter
    {
        Translation = 0,
        ScaleX = 1,
        ScaleY = 2,
        ScaleXY = 3,
        Rotation = 4,
        Mirror = 5,
        Rotation3d = 6,
        Direction = 7,
        RotationRef = 8,
    }

    /// <summary>
    /// FreeMovement and None are both 0. The other three are separate bits, so LockOnRegionPoints |
    /// AllowLockOutSideScreen gives 5.
    /// </summary>
    [Flags]
    public enum FollowMode
    {
        None = 0,
        FreeMovement = None,
        LockOnRegionPoints = 1,
        LockInsideRegionBounding = 2,
        AllowLockOutSideScreen = 4,
    }

    /// <summary>
    /// Internal, so visible only inside this assembly. It extends IBaseAction with a single matrix
    /// getter.
    /// </summary>
    internal interface IBaseActionMatrix : IBaseAction
    {
        Matrix GetMatrix();
    }
}

namespace MiviTro.Professional.Constants
{
    /// <summary>
    /// This enum is ComVisible but has no fixed Guid. Its 0 value is Horizontal, so an unset field
    /// reads as Horizontal.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    public enum FractionalTypeEnum
    {
        Horizontal = 0,
        Diagonal = 1,
        NotStacked = 2,
    }

    /// <summary>
    /// Prn_Default is 0 and is therefore the value of an unset field, even though it is listed
    /// after Prn_DCBitmap.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    public enum PrinterFlag
    {
        Prn_DCBitmap = 1,
        Prn_Default = 0,
    }

    [ComVisible(true)]
    [Guid("BAF0C498-9B7C-43bf-8C51-CE641E274703")]
    public enum SectionOffsetDrawTypeEnum
    {
        NoList = 0,
        HighLight = 1,
    }

    /// <summary>
    /// COUNTER_CLOCKWISE is 0, so default(VdConstAngDir) is counter-clockwise and only the value 1
    /// means clockwise.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("F1CE2E2D-8ADF-4e24-9D30-AF8409C70D81")]
    public enum VdConstAngDir
    {
        CLOCKWISE = 1,
        COUNTER_CLOCKWISE = 0,
    }

    /// <summary>
    /// ByLayer is 0 and ByBlock is 256, with the named colors at 1 to 7. Values 8 to 255 have no
    /// names. A cast can still store them, and Enum.IsDefined returns false for them.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D27BD35-B84C-4d61-B4DF-4CC50946AADB")]
    public enum VdConstColor
    {
        VdColorBlue = 5,
        VdColorByBlock = 256,
        VdColorByLayer = 0,
        VdColorCyan = 4,
        VdColorGreen = 3,
        VdColorMagenta = 6,
        VdColorRed = 1,
        VdColorWhite = 7,
        VdColorYellow = 2,
    }

    /// <summary>
    /// Length is 0, so an unset field of this type reads as Length.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("21D5C4EA-CC5C-49f6-898B-363795A1CED5")]
    public enum VdConstDimAngularType
    {
        Angle = 1,
        Length = 0,
    }

    /// <summary>
    /// DIMTEXT_ALIGN is 0 and is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("2FAA803F-73ED-4463-B074-D056AC8687AC")]
    public enum VdConstDimTextHorRot
    {
        DIMTEXT_ALIGN = 0,
        DIMTEXT_HORIZONTAL = 1,
    }

    /// <summary>
    /// These three values run 0 to 2, and KeepDimLineWithText is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    public enum VdConstDimTextMovement
    {
        KeepDimLineWithText = 0,
        MoveAddLeader = 1,
        MoveNoLeader = 2,
    }

    /// <summary>
    /// The values 0, 1, 4, 8 and 16 are distinct bits, but the enum has no Flags attribute.
    /// DIMTEXT_CENTER (0) is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("5C9CEA00-F3E8-4dfa-B2CE-455A77575A9D")]
    public enum VdConstDimTextVerJust
    {
        DIMTEXT_ABOVE = 1,
        DIMTEXT_CENTER = 0,
        DIMTEXT_BELOW = 4,
        DIMTEXT_ALIGN_LEFT = 8,
        DIMTEXT_ALIGN_RIGHT = 16,
    }

    /// <summary>
    /// The value 2 has no name. Listing order differs from numeric order, and dim_Rotated (0) is
    /// the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("4E2AF3D0-319C-4adf-B95B-7DED6E75C339")]
    public enum VdConstDimType
    {
        dim_Aligned = 1,
        dim_Angular = 5,
        dim_Diameter = 3,
        dim_Radial = 4,
        dim_Rotated = 0,
        /// <summary>A linear dimension is a rotated one.</summary>
        dim_Linear = dim_Rotated,
    }

    /// <summary>
    /// Every value from 0 to 12 has a name, though they are listed out of order. VdFillModeNone (0)
    /// is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("56C88459-7C8D-4475-96FC-C1FE0EBAD231")]
    public enum VdConstFill
    {
        VdFillModeHatchBlock = 11,
        VdFillModeImage = 8,
        VdFillModeNone = 0,
        VdFillModeSolid = 1,
        VdFillModeHatchBDiagonal = 2,
        VdFillModeHatchCross = 3,
        VdFillModeHatchDiagCross = 4,
        VdFillModeHatchFDiagonal = 5,
        VdFillModeHatchHorizontal = 6,
        VdFillModeHatchVertical = 7,
        VdFillModeSingleHatch = 9,
        VdFillModeDoubleHatch = 10,
        VdFillModePattern = 12,
    }

    /// <summary>
    /// Apart from FILTERFIG_NONE at 0, the values form a contiguous block from 200 to 206.
    /// </summary>
    [ComVisible(true)]
    [Guid("CB9BCDED-22E7-4270-B8A2-9638B7EDCD10")]
    public enum VdConstFilterFig
    {
        FILTERFIG_NONE = 0,
        FILTERFIG_SELECT = 200,
        FILTERFIG_TOOLTIP = 201,
        FILTERFIG_GETEPOINTNTITY = 202,
        FILTERFIG_POLYFACE_EDGE_SELECT = 203,
        FILTERFIG_POLYFACE_FACE_SELECT = 204,
        FILTERFIG_MOUSE_OVER = 205,
        FILTERFIG_OBJECT_SNAPS = 206,
    }

    /// <summary>
    /// TurnHeight is 0 and is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("4CB16BB5-A84B-4ea2-B3A5-39974FC29A64")]
    public enum VdConstHelixConstrain
    {
        TurnHeight = 0,
        Turns = 1,
        Height = 2,
    }

    /// <summary>
    /// CounterClockWise is 0 and is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("DB15B447-9E5C-48de-A220-079C12074135")]
    public enum VdConstHelixTwist
    {
        CounterClockWise = 0,
        ClockWise = 1,
    }

    /// <summary>
    /// The values 0, 2, 6, 103 and 105 are not contiguous. JUST_LEFT shares 0 with VdTextHorLeft,
    /// which is also the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("0C500861-F08E-42ef-8748-117CC42D3DA7")]
    public enum VdConstHorJust
    {
        VdTextHorAligned = 103,
        VdTextHorCenter = 6,
        VdTextHorFit = 105,
        VdTextHorLeft = 0,
        VdTextHorRight = 2,
        /// <summary>Other name of VdTextHorLeft.</summary>
        JUST_LEFT = VdTextHorLeft,
    }

    /// <summary>
    /// The composite members are OR-combinations of the single bits. For example,
    /// VdImageShowAllTransparent 9 = ShowAll 1 | Transparent 8, VdImageShowImage 17 = NoBorder 16 |
    /// ShowAll 1, VdImageShowImageTransparent 25 = 16 | 8 | 1, VdImageWithClip 5 = ApplyClip 4 | 1,
    /// VdImageWithClipAndTransparent 13 = 8 | 4 | 1, and VdImageWithClipNoBorder 21 = 16 | 4 | 1.
    /// VdImageShowRect is 0, meaning no bit is set.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("87619B75-3092-4436-B5F3-4ADDEA20E686")]
    [Flags]
    public enum VdConstImg
    {
        VdImageShowRect = 0,
        VdImageShowAll = 1,
        VdImageApplyClip = 4,
        VdImageTransparent = 8,
        VdImageNoBorder = 16,
        VdImageShowAllTransparent = 9,
        VdImageShowImage = 17,
        VdImageShowImageTransparent = 25,
        VdImageWithClip = 5,
        VdImageWithClipAndTransparent = 13,
        VdImageWithClipNoBorder = 21,
        /// <summary>Other names of VdImageShowAll and VdImageTransparent.</summary>
        IMG_Show = VdImageShowAll,
        /// <summary>
        /// IMG_TransparentColor holds the same value 8 as VdImageTransparent.
        /// </summary>
        IMG_TransparentColor = VdImageTransparent,
    }

    /// <summary>
    /// VdIntExtendBoth (3) equals ExtendThis 1 | ExtendArg 2 numerically, although the enum has no
    /// Flags attribute. VdIntNear shares 0 with VdIntOnBothOperands.
    /// </summary>
    [ComVisible(true)]
    [Guid("D5CB362C-88CD-40a2-B9E6-CA9EEAC470AE")]
    public enum VdConstInters
    {
        VdIntExtendArg = 2,
        VdIntExtendBoth = 3,
        VdIntExtendThis = 1,
        VdIntOnBothOperands = 0,
        /// <summary>Other name of VdIntOnBothOperands, as vdLine calls it.</summary>
        VdIntNear = VdIntOnBothOperands,
    }

    /// <summary>
    /// Each LW_ member's suffix equals its value; for example, LW_25 is 25. Three sentinels are
    /// negative. default(VdConstLineWeight) is LW_0, not LW_BYLAYER, so an unset field does not
    /// mean by-layer.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("110A971F-05FA-4746-A6EF-90191092A044")]
    public enum VdConstLineWeight
    {
        LW_0 = 0,
        LW_100 = 100,
        LW_106 = 106,
        LW_120 = 120,
        LW_13 = 13,
        LW_140 = 140,
        LW_15 = 15,
        LW_158 = 158,
        LW_18 = 18,
        LW_20 = 20,
        LW_200 = 200,
        LW_211 = 211,
        LW_25 = 25,
        LW_30 = 30,
        LW_35 = 35,
        LW_40 = 40,
        LW_5 = 5,
        LW_50 = 50,
        LW_53 = 53,
        LW_60 = 60,
        LW_70 = 70,
        LW_80 = 80,
        LW_9 = 9,
        LW_90 = 90,
        LW_BYBLOCK = -2,
        LW_BYLAYER = -1,
        LW_DOCUMENTDEFAULT = -3,
    }

    /// <summary>
    /// These are combinable bits. For example, IsClosed | SupressEndCaps gives 10. The value 1 has
    /// no name here.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("8032B087-067E-4215-8389-E5975AEAFBE3")]
    [Flags]
    public enum VdConstMultilineFlags
    {
        None = 0,
        IsClosed = 2,
        SupressStartCaps = 4,
        SupressEndCaps = 8,
    }

    /// <summary>
    /// Top is 0 and is the default; the values run 0 to 2.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("9EEC3903-D3B4-42e0-B5C9-220643CB6915")]
    public enum VdConstMultilineJustification
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
    }

    /// <summary>
    /// PlFlagOPEN (0) is the default. Closed, VdFlagClosed and PlFlagCLOSE are one value, 1, so a
    /// comparison against any of the three names gives the same result.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("CF0EDFF5-5D39-451a-B491-D69A986C5927")]
    public enum VdConstPlineFlag
    {
        PlFlagCLOSE = 1,
        PlFlagOPEN = 0,
        /// <summary>Other names of PlFlagCLOSE, as SimpleCAD and vdDXF call it.</summary>
        Closed = PlFlagCLOSE,
        VdFlagClosed = PlFlagCLOSE,
    }

    /// <summary>
    /// SPACEMOD_MODEL is 0, so an unset field reads as model space.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("3775CFA5-5D6F-4f88-9AB0-06DF8A25C097")]
    public enum VdConstSpaceMode
    {
        SPACEMOD_MODEL = 0,
        SPACEMOD_PAPER = 1,
    }

    /// <summary>
    /// The values 0, 1, 2 and 4 are distinct bits, but the enum has no Flags attribute.
    /// SFlagSTANDARD (0) is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("305114D2-B6EF-48a2-AB31-BD9A16C4A409")]
    public enum VdConstSplineFlag
    {
        SFlagCONTROLPOINTS = 2,
        SFlagFITTING = 1,
        SFlagQUADRATIC = 4,
        SFlagSTANDARD = 0,
    }

    /// <summary>
    /// BACKWARD_UPSIDEDOWN is 6, equal to BACKWARD 2 | UPSIDEDOWN 4. LEFTTORIGHT (0) is the
    /// default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("CFE76376-9CF4-4414-928E-180044777B62")]
    public enum VdConstTextstyleFlag
    {
        BACKWARD = 2,
        BACKWARD_UPSIDEDOWN = 6,
        LEFTTORIGHT = 0,
        UPSIDEDOWN = 4,
    }

    /// <summary>
    /// The values 0, 8, 24 and 100 are not contiguous. JUST_BOTTOM shares 8 with VdTextVerBottom,
    /// and VdTextVerTop (0) is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("B43A5BB5-2D90-4abb-B0D1-C8B50505AA63")]
    public enum VdConstVerJust
    {
        VdTextVerBaseLine = 24,
        VdTextVerBottom = 8,
        VdTextVerCen = 100,
        VdTextVerTop = 0,
        /// <summary>Other name of VdTextVerBottom.</summary>
        JUST_BOTTOM = VdTextVerBottom,
    }

    /// <summary>
    /// XD_NULL (0) is the default, and the other values start at 1000 with gaps between them.
    /// Casting a stored int yields a named member only for the listed numbers.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [Guid("798502A6-9E1C-4bd4-AA0A-AE8526887F62")]
    public enum VdConstXPropType
    {
        XD_NULL = 0,
        XD_STRING = 1000,
        XD_BINDATA = 1004,
        XD_OBJHANDLE = 1005,
        XD_POINT = 1010,
        XD_WORLDPOS = 1011,
        XD_WORLDDISP = 1012,
        XD_WORLDDIR = 1013,
        XD_REAL = 1040,
        XD_DIST = 1041,
        XD_SCALE = 1042,
        XD_INT = 1070,
        XD_LONG = 1071,
    }
}
