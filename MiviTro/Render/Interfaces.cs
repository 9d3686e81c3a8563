using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Runtime.InteropServices ;
using MiviTro.Generics ;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.DrawElements;

using MiviTro.Professional.Actions;

namespace MiviTro.Render
{
    /// <summary>
    /// Declaration order differs from bit order: ExcludeFrom3DList is 1, DrawWire 2 and
    /// ExcludeFromList 4, so DrawWire|ExcludeFrom3DList is 3. Default is 0, so HasFlag(Default) is
    /// always true; test the other bits individually.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter)),
    Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor)),
    ComVisible(true),
    Flags]
    public enum Draw3DFlagEnum
    {
        Default = 0,
        ExcludeFromList = 4,
        DrawWire = 2,
        ExcludeFrom3DList = 1,
        PF_3DRESERVED = 8,
        /// <summary>Other names of Default: the figure draws in 2D and in the 3D render modes.</summary>
        Both = Default,
        Render3D = Default,
        /// <summary>The names the actions and the infinity line use.</summary>
        Always = Default,
        AlwaysShoWire = DrawWire,
        Draw3DIfActive = ExcludeFrom3DList,
    }

    /// <summary>
    /// Each member is a single high bit, so they combine freely; for example,
    /// IGNORE_LIGHTING|PENCAPSSQUARE is 0x810000. None is 0, so HasFlag(None) is always true.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter)),
    Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor)),
    ComVisible(true),
    Flags]
    public enum FLAG_ELEMENT_EX
    {
        None = 0,
        IGNORE_LIGHTING = 0x10000,
        HIDE_OFF = 0x400000,
        PENCAPSSQUARE = 0x800000,
    }

    /// <summary>
    /// Colors are keyed by elevation, a double. Count and Elevations describe the stored keys.
    /// </summary>
    [ComVisible(true),
    Guid("D413221E-4206-4663-A825-E9CA7BB0BAA6" )]
    public interface IElevatedGradientColors
    {
        int Count { get;}
        DoubleArray Elevations { get;}

        Color this[double ElevationKey] {get;}

        /// <summary>
        /// Unlike the indexer, GetAt takes the color to return when no entry exists for the
        /// elevation.
        /// </summary>
        Color GetAt(double Elevation,Color defaultValue);

        void SetAt(double Elevation,Color colorValue);

        void Clear();

        bool IsIndexed{get;set;}
        bool IgnoreForWireEdges{get;set;}
    }

    /// <summary>
    /// provides an interface for the ImageBindCollection class.
    /// </summary>
    [ComVisible(true),
    Guid("0A9F0292-8358-40f6-B950-7ACD25C01425" )]
    public interface IBindMappedImage: Serialize.IvdDeleted
    {
        /// <summary>
        /// Returns the ImageBind.
        /// </summary>
        ImageBind ImageBind { get; }

        /// <summary>
        /// Returns the matrix of the current mapped image.
        /// </summary>
        Matrix MaterialMatrix { get;}

        /// <summary>
        /// Returns the source recangle of the current mapped image.
        /// </summary>
        vdRectangle SourceRectangle { get;}

        /// <summary>
        /// Returns the aspect ratio of the current mapped image.
        /// </summary>
        double Aspect { get;}

        IntPtr GetBindPtr (vdRender render) ;


        Bitmap GetBitmap();

        bool clipbound(IBoundingBox iBound) ;

        /// <summary>
        /// This property is used internally. 
        /// </summary>
        bool Visible{get;}

        /// <summary>
        /// This property is used internally. 
        /// </summary>
        double RenderingOffset{get;}
    }

    /// <summary>
	/// provides an interface in order to get the boundings
    /// </summary>
	/// <remarks>
	/// This interface is implemented from routings like circles and arcs, which need curves to be approximated to a number of integral points, and also from the Test class.
	/// Moreover it is implemented from classes like the vdFont, vdFiguresCollection, vdDocument and vdView and it is used for getting the boundings for those experimental purposes.
	/// </remarks>
	[ComVisible(true),
	Guid("2B7F41AA-707F-45B6-95BD-7C2AF3327761" )]
    public interface IBoundingBox: IObjectToWorldMatrix
	{
		/// <summary>
		/// Returns the approximated bounding box of the current object.
		/// </summary>
		Box BoundingBox { get;}
	}

    /// <summary>
    /// Exposes the functionality and data members of a document object.
    /// </summary>
    public interface IDocumentProperties
    {
        /// <summary>
        /// Gets or sets a value indiciating the keys of keyboard to be pressed to go to UCS preview.
        /// </summary>
        System.Windows.Forms.Keys SelectionPreviewDownKey{get;set;}
        /// <summary>
        /// Gets or sets a value indiciating the keys of keyboard to be pressed to go to WCS preview.
        /// </summary>
        System.Windows.Forms.Keys SelectionPreviewUpKey{get;set;}

        /// <summary>
        /// The action is typed as object, so any action type can be passed. Which types give a
        /// meaningful mode is decided by the implementer.
        /// </summary>
        OsnapMode ActionOsnapMode(object action);
        /// <summary>
        /// Determines if ToolTips indicating information about the spesific entity or vertices will be displayed on preview of entity.
        /// </summary>
        bool                             EnableToolTips{get;set;}
        /// <summary>
        /// Determines if when clicking an Entity that contains a VisUrl , the Web site pointed by the VisUrl is automatically Lanched.
        /// </summary>
        bool                             EnableUrls{get;set;}
        
        /// <summary>
        /// Determines the PolarTrackAngle gaps or tracking .
        /// </summary>
        /// <remarks>
        /// enables or disables the tracking point indicator 
        /// during preview. They are displayed as a cross sign around the current point 
        /// preview that will be used to insert the point to the activeFigure if 'enter' 
        /// is pressed or mouse button is clicked . <br></br>
        ///Optionally can that cross can follow the angle of the current UCS 
        ///(see also doc.UCSAlignmentTracking )
        /// <br></br>When PolarTrack is on,it overrides orhtoMode for Track munitions only
        /// </remarks>
        bool PolarTrack{get;}
        /// <summary>
        /// Gets or sets the polar track snap angle.
        /// </summary>
        double PolarTrackAngle {get;}
        /// <summary>
        /// If OrthoMode sets to true, the direction of preview track (usually starting from the previous point to current point) 
        /// will be set into permited angles.  
        /// </summary>
        bool OrthoMode{get;}
        /// <summary>
        /// Gets the display properties for the tooltip.
        /// </summary>
        ToolTipDisplayProps PolarTrackDispProps{get;}
        /// <summary>						
        /// Gets the LUnits for this document..
        /// </summary>
        LUnits lunits{get;}
        /// <summary>
        /// Gets the angular units of this document.
        /// </summary>
        AUnits aunits{get;}

        /// <summary>
        /// tooltipText and cancel are ref, so the implementer can rewrite the text or set cancel.
        /// Callers must read both back after the call.
        /// </summary>
        void RaisePolaTrackToolTip(gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel);
        /// <summary>
        /// Gets the Osnap track falgs for this document.
        /// </summary>
        OsnapTrackFlag OsnapTrack{get;}
    }
    
    /// <summary>
    /// Read-write access to a Draw3DFlagEnum value. IRenderListItem exposes a Draw3DFlag of the
    /// same type for reading only.
    /// </summary>
    [ComVisible(true),
    Guid("EDE2892A-AD0F-4910-AF43-AB1E2A19C8E3")]
    public interface IDraw3DFlag
    {
        Draw3DFlagEnum Draw3DFlag { get;set;}

    }

    /// <summary>
    /// Unlike IDrawable.Draw, no vdRender is passed in. The result is still a vdRender.DrawStatus.
    /// </summary>
    public interface IDrawScene
    {
        vdRender.DrawStatus Draw();
    }

    public interface IHasDocument
    {
        IDocumentProperties DocProperties { get;}
    }

    [ComVisible(true),
    Guid("8CCCBC00-C30C-4f17-B388-43E01307D86C")]
    public interface IImageBind
    {
        Color Transparency { get;set;}
        int Width { get;}
        int Height { get;}
        bool IsValid();
        void SelectImage(string filename);
        void Save(string pathname, RasterImageType RasterFormat);
        int FrameCount { get;}
        int ActiveFrame { get;set;}
        ImageBind.ImageInterpolationMode InterpolationMode { get;set;}
    }

    /// <summary>
    /// Provides an interface for a line type solid object.
    /// </summary>
    [ComVisible(true),
    Guid("20A34440-B04E-4248-8177-6CBC46C2B913")]
    public interface ILineType
    {
        /// <summary>
        /// Segments has a setter, so the whole collection can be replaced, not only edited.
        /// </summary>
        LineTypeSegments Segments {get;set;}
    
        LineType.LineTypeDrawMethod DrawMethod {get;set;}

        /// <summary>
        /// If is true the LT scaling is multiplied by the output device scale
        /// </summary>
        bool IsDPIScale {get;set;}
    }

    /// <summary>
    /// Provides an interface
    /// </summary>
    [ComVisible(true),
    Guid("AA15743C-9158-446c-B4E1-652B0DD05C7C" )]
    public interface ILineTypeSegment
    {
        LineTypeSegment.LineTypeElementType Flag{get;set;}
        double DashLen{get;set;}
        double ShapeOffsetX {get;set;}
        double ShapeOffsetY {get;set;}
        double ShapeScale {get;set;}
        double ShapeRotation {get;set;}
        ushort Shapenumber{get;set;}
        string ShapeText {get;set;}
        grTextStyle ShapeStyle {get;set;}
        string ShapeStyleName{get;}
        void FromString (string str);
        /// <summary>
        /// The new keyword re-declares object.ToString as a member of this interface, so it appears
        /// in the COM interface next to FromString.
        /// </summary>
        new string ToString ();
    }

	[ComVisible(true),
	Guid("38FF6B42-BCE1-4c72-8DE0-6DCB74AC57B6" )]
	public interface ILineTypeSegments
	{
        /// <summary>
        /// As with IgrPatternLines, items must be concrete LineTypeSegment instances.
        /// </summary>
        void AddItem(LineTypeSegment value);
        void AddRange(LineTypeSegments c);
        void ChangeOrder(LineTypeSegment Object,bool ToBack);
        int Count{get;}
        void InsertAt(int index, LineTypeSegment Object);
        double OverAllLength {get;}
        void RemoveAll();
        void RemoveAt(int index);
        bool RemoveItem(LineTypeSegment Object);
        void Reverse();
        LineTypeSegment this[int index]{get;set;}
        void UpdateLength();
	}

    [ComVisible(true),
    Guid("48B3CAE1-9502-4e1a-87F6-FB74864A421D")]
    public interface IPolyface: IPolyfaceDraw, IRenderListItem, ISupportdMappedImages, ISupportSmoothAngle, ISupportGradientColors, ISectionClipCoverFacesColor
    {
        PolyFaceSelectingMode SelectingMode{get;set;}
        Int32Array FaceList { get; set;}
        gPoints VertexList { get; set; }
        /// <summary>
        /// All three arrays are ref, so the implementer may replace them. Callers should use the
        /// variables after the call rather than array references taken before it.
        /// </summary>
        void GetNormals(vdRender render,ref Vector[] VertexNormals, ref Vector[] FaceNormals, ref Int32Array OrientedFaceList);
        DoubleArray TexCoords { get; set; }
        vdRender.DrawStatus DrawMeshes(vdRender render);
        bool CanDrawMeshes(vdRender render);
        gPoint MeshOffset { get; }
        IElevatedColors Colors { get; }
        void MatchColor(IPolyface with);
        PolyFaceFlags Flag { get; set; }

        vdGdiPenStyle GetPenStyleAtIndex(int index,vdRender render);
    }
    public interface IRenderList
    {
        SupportListFlag SupportLists { get;}
        IntPtr GenList();
        void NewList(IRenderListItem listItem);
        void EndList(IRenderListItem listItem);
        int DrawList(IRenderListItem listItem);
        void DrawBindMappedImageList(IRenderListItem sender,ISupportdMappedImages polyface);
        int CurentListDepth { get;}
        bool IsSelectingMode{get;}
        void ListDeleted(IRenderListItem fig);
        /// <summary>
        /// Native context handle exposed as an IntPtr. ISectionClips.CreateSectionCoverFacesList
        /// takes a context of the same type, described there as the OpenGL rendering context.
        /// </summary>
        System.IntPtr vdContext { get; }
    }

    /// <summary>
    /// Declares its own Draw with the same signature as IDrawable.Draw but does not inherit
    /// IDrawable. An object used through both must implement both interfaces.
    /// </summary>
    [ComVisible(true),
    Guid("DFF22CA8-7438-4823-9E83-A6F4AB3A2B7B")]
    public interface IRenderListItem
    {
        IntPtr DrawingList { get;}
        /// <summary>
        /// Read-only here; IDraw3DFlag is the interface with a setter.
        /// </summary>
        Draw3DFlagEnum Draw3DFlag { get;}
        bool IsVisible();
        vdRender.DrawStatus Draw(vdRender render);
        bool SupportOpenGLPrimitives(IvdOpenGLRender openglrender);
        void OnDrawOpenGLPrimitives(IvdOpenGLRender openglrender);
        uint PixelIDFlag { get;}
    }

    [ComVisible(true),
    Guid("651AADBE-92F0-42d3-A9FE-00421864F145")]
    public interface IRenderingLight
    {
        string Name{get;set;}

        /// <summary>
        /// LightType values start at 1000 (Positional 1000, Directional 1001, Spot 1002). A
        /// LightType that was never set holds 0, which matches none of them.
        /// </summary>
        LightType TypeOfLight {get;set;}

        bool Enable { get;set;}

        bool GlobalLight {get;}

        bool VisibleIn2d {get;set;}

        gPoint Position { get;set;}

        Vector Direction { get;set;}

        Color color  { get;set;}

        double SpotAngle  { get;set;}

        /// <summary>
        /// A byte, so intensity is limited to 0 through 255.
        /// </summary>
        byte IntensityValue  { get;set;}

        double SpotFallOff  { get;set;}

        bool ApplyShadow  { get;set;}
        
    }

    [ComVisible(true),
    Guid("88F8B67B-CAE1-4440-9C7A-EC9988A8B82A")]
    public interface ISectionClipCoverFacesColor
    {
        Color SectionClipCoverFacesColor{get;set;}
    }

    [ComVisible(true),
    Guid("8ED8DBF6-D6EB-4590-8563-1356124643CD")]
    public interface ISupportGradientColors
    {
        ElevatedGradientColors GradientColors { get;}
    }

    [ComVisible(true),
    Guid("BD87850A-5184-44f5-B559-E0250DB47961")]
    public interface ISupportSmoothAngle
    {
        double SmoothAngle{get;set;}
    }

    /// <summary>
    /// Provides an interface for mapped images
    /// </summary>
    [ComVisible(true),
    Guid("F221CFF6-2712-4be1-9156-55FCFE11AB9F" )]
    public interface ISupportdMappedImages
    {
        /// <summary>
        /// Returns a reference to the bound image
        /// </summary>
        IBindMappedImage[] GetMappedImages();

        /// <summary>
        /// Returns the number of the image collection
        /// </summary>
        int GetNumMappedImages();

        /// <summary>
        /// Returns the image at the specified zero based index
        /// </summary>
        IBindMappedImage GetMappedImageAt(int index);
    }

    /// <summary>
    /// Provides an interface for object entities with support for shade op.
    /// </summary>

    [ComVisible(true),
    Guid("31074871-0725-4114-BEF7-EACDC2ADC2FA" )]
    public interface ISupportedHatchPattern
	{
		/// <summary>
		/// Returns the data the make up a hatch pattern 
		/// </summary>
        grPattern GrHatchPattern { get;}
		
		/// <summary>
        /// Returns te point of origin to place a hatch on the current face
		/// </summary>
		gPoint HatchOrigin { get;}
	}
    public interface IUseOwnGLContext
    {
        bool IsOwnGlContext { get;}
    }

    /// <summary>
    /// This interface is used from the printer object and the vpport fugure in order to get properties for the scaling and also boundiong.
    /// </summary>
    public interface IgrPrinterProperties
    {
        double PrintScaleValue { get;}
        bool IsModelLayout { get;}
        bool IsViewPort { get;}
        bool ContainsViewPorts { get;}
        Box GetExtents();
    }

    [ComVisible(true),
    Guid("63D04FBD-9D51-4d98-9AC1-6878C83905C9")]
    public interface IgrTextStyle
	{
        double Ascent {get;}
        double Descent {get;}
        grTextStyle.VdConstCodePage BigShxDrawingCodePage{get;}
        float EmHeight {get;}
        grTextStyleExtra Extra {get;set;}
        double FamilyAscent {get;}
        double FamilyDescent {get;}
        string FontFile {get;set;}
        Box GetBaseTextBox(string str,grTextStyleExtra extra);
        bool IsClear();
        bool IsSHX{get;}
        double LineSpacing {get;}
        string SHXBigFontFile{get;set;}
        double SpaceToNextChar {get;}
        double SpaceWidth {get;}
        double Thickness { get;set;}
        double TopLeftOffsetX {get;}
        double TopLeftOffsetY {get;}
        void Update ();
	}

    [ComVisible(true),
    Guid("37EAFE4B-CE71-4b65-BFF6-149CFC31F5E5")]
    public interface IgrTextStyleExtra
    {
        bool Bold { get;set;}
        void CopyFrom(grTextStyleExtra from);
        bool IsItalic { get;set;}
        bool IsOverLine { get;set;}
        bool IsStrikeOut { get;set;}
        bool IsUnderLine { get;set;}
        double ObliquingAngle { get;set;}
        grTextStyleExtra.TextLineFlags TextLine {get;set;}
        /// <summary>
        /// As in ILineTypeSegment, the new keyword makes ToString a member of this COM-visible
        /// interface.
        /// </summary>
        new string ToString();
    }

    /// <summary>
    /// This interface is used for the layoutmanager object in order to get some properties of the layout objects.
    /// </summary>
    public interface Ilayout
    {

        /// <summary>
        /// Used for changing the current values of the provided vport.
        /// </summary>
        void ModiFyActiveViewport(Iviewport vport);
        /// <summary>
        /// Used in order to get all ' visible' viewports prioritized.
        /// </summary>
        vdArray<Iviewport> GetVisibleViewports();
        /// <summary>
        /// Indicates whether this <see cref="MiviTro.Professional.vdFigures.layout"/> is in model space or in paper space.
        /// </summary>
        bool IsModelLayout { get;}
    }

    [ComVisible(true),
    Guid("1606D100-7C3F-412C-BE20-77A31C96D7AF")]
    public interface IopenglControl
    {
        bool IsLock ();

        bool LockOpenGLContect() ;

        void UnLockOpenGLContect() ;
        IntPtr HDC { get;}

        bool ShadowSupported { get;}
        Size MaxRenderingSize { get;}
    }

    [ComVisible(true),
    Guid("3A03FD2F-5DE0-4b0b-A55F-CFD3CED47742" )]
    public interface IvdGdiPenStyle
    {
        /// <summary>
        /// A byte, so alpha is limited to 0 through 255.
        /// </summary>
        byte AlphaBlending { get; set;}
		Color color { get;set;}
		LineType LineType { get;set;}
		double LineTypeScale { get;set;}
		double PrintingExtraWidth { get;}
        Matrix MaterialMatrix { get;set;}

        void CopyFrom(vdGdiPenStyle obj);

        /// <summary>
        /// This overload takes a vdGdiPenStyle and does not override object.Equals. A call whose
        /// argument is typed as object binds to object.Equals instead.
        /// </summary>
        bool Equals(vdGdiPenStyle o);
        float GetPixelWidth(vdRender render);
        void SetLwWidth(double width,DoubleArray printerscale);
        void SetStdWidth(double width);
        vdGdiPenStyle.GradientType gradientTypeProp { get; set; }

        Color gradientColor2 { get; set; }

        double gradientAngle { get; set; }

        double Transmit{get;set;}

         double Ambient { get; set;}
         double Diffuse { get; set;}
         double Specular { get; set;}
         double Roughness { get; set;}
         double Reflection { get; set;}    
         double Refraction { get; set;}
         double Metallic { get; set;}

         vdGdiPenStyle.ByblockTypeEnum ByBlockProperties { get;set; }
    }
}
