using System;
using System.Drawing;
using System.Drawing.Imaging;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Generics;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using GpcWrapper = MiviTro.Geometry.GpcWrapper;
namespace MiviTro.Render
{
  /// <summary>
  /// A special render that calculates the bounding box of a figure.
  /// </summary>
  [ComVisible(false)]
  public class BoundingBoxRender : vdRender
  {

      private bool started;
      private gPoints  mpts = new gPoints();
      private double mpixelSize = 1.0;
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="fig">Figure to calculate bounding box.</param>
      internal BoundingBoxRender(MiviTro.Professional.vdPrimaries.vdFigure fig) {
          mpixelSize = 1.0;
          // A figure whose owner's owner is a layout takes that layout render's pixel size.
          // Otherwise the active document's pixel size is used, and when there is neither, the
          // size stays 1.0.
          if (fig.Owner != null && fig.Owner.Owner != null && fig.Owner.Owner is MiviTro.Professional.vdPrimaries.vdLayout) {
              mpixelSize = ((MiviTro.Professional.vdPrimaries.vdLayout)fig.Owner.Owner).Render.PixelSize;
              return;
          }
          if (fig.Document != null) {
              mpixelSize = fig.Document.ActivePureDrawEntities.PixelSize;
          }
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="pixelsize">The pixel size used by this render.</param>
      public BoundingBoxRender(double  pixelsize) {
          mpixelSize = pixelsize;
      }

      /// <summary>
      /// Gets the current pixel size.
      /// </summary>
      public override double PixelSize {
          get { return mpixelSize; }
      }
      /// <summary>
      /// Gets the bounding box of the points collected by drawing.
      /// </summary>
      public Box BoundigBox {
          // The box is recomputed from the point list on every read.
          get { return mpts.GetBox(); }
      }
      /// <summary>
      /// After drawing points are stored in this collection.
      /// </summary>
      public gPoints Points {
          get { return mpts; }
      }
      /// <summary>
      /// Gets the started deferine if startdraw is called.
      /// </summary>
      public override bool Started {
          get { return started; }
      }
      /// <summary>
      /// Starts drawing points
      /// </summary>
      /// <param name="updateproperties">Defines if the extra colors and vectors will be calculated or not.</param>
      public override void StartDraw(bool updateproperties){
          // Each start clears the points from the previous run and resets the matrix. Without
          // this, extents from an earlier figure would merge into the new box.
          started = true;
          CurrentMatrix.IdentityMatrix();
          this.mpts.RemoveAll();
      }

      /// <summary>
      /// Ends drawing.
      /// </summary>
      public override void EndDraw(){
          // Calling EndDraw without a matching StartDraw does nothing. The collected points are
          // kept after the end, so they can still be read.
          if (this.Started == false) return;
          started = false;
      }

      /// <summary>
      /// Gets the DisplayMode applied to this render.
      /// </summary>
      public override DisplayMode Display {
          get { return DisplayMode.BoundingBox; }
      }

      /// <summary>
      /// Sets a clipping path.
      /// </summary>
      /// <param name="toView">Matrix that transforms the clip perigram to drawing space.</param>
      /// <param name="perigram">Clip perigram.</param>
      /// <param name="oper">Clipping operation.</param>
      public override void PushClipPerigram(Matrix toView,gPoints perigram, GpcWrapper.ClippingOperation oper){
      }
      /// <summary>
      /// Removes the last clipping path that defined.
      /// </summary>
      public override void PopClipPerigram()
      {
      }
      /// <summary>
      /// Checks if the current clipping boundary intersects the specified box.
      /// </summary>
      /// <param name="bound">Checking bounding box.</param>
      /// <returns>true if interception.</returns>
      public override bool  IsBoundaryClip(Box  bound)
      {
          // Clipping is never applied here, so every boundary counts as visible and all geometry
          // adds its points.
          return true;
      }
      /// <summary>
      /// Every collected point passes through CurrentMatrix, so Points and BoundigBox hold
      /// transformed coordinates rather than the figure's own ones.
      /// </summary>
      private void AddPoint(MiviTro.Geometry.gPoint pt) {
          this.mpts.Add(this.CurrentMatrix.Transform(pt));
      }
      private void AddPoints(gPoints pts) {
          foreach (gPoint pt in pts)
            AddPoint(pt);
      }
      /// <summary>
      /// Draws a line.
      /// </summary>
      /// <param name="sender">The entity that asks for drawing.</param>
      /// <param name="sp">Start point of the line.</param>
      /// <param name="ep">End point of the line in UCS coordinates.</param>
      public override void DrawLine(System.Object sender,gPoint sp,gPoint ep)
      {
          AddPoint(sp);
          AddPoint(ep);
      }

      /// <summary>
      /// Draws a 2D polyline.
      /// </summary>
      /// <param name="sender">The entity that calls this method.</param>
      /// <param name="points">The points list of the line.</param>
      public override void DrawPLine(System.Object sender,gPoints points)
      {
          this.AddPoints(points);
      }
      /// <summary>
      /// Draws a 2D polyline that handles bulges, tapers and thickness.
      /// </summary>
      /// <param name="sender">The entity that asks this method.</param>
      /// <param name="points">Points in polyline (only vertices where bulge >= 0)</param>
      /// <param name="thickness">Thickness of the polyline.</param>
      /// <param name="plineFlag">PolylineFlag, if closed or not.</param>
      public override void DrawPLine(object sender, gPoints points, double thickness, PolylineFlag plineFlag)
      {
         
          this.DrawPLine(sender, points);
          // A zero thickness adds no second outline, so the points are not stored twice.
          if (Globals.AreEqual(thickness, 0.0, Globals.DefaultLinearEquality)) return;

          // A thick polyline is measured as two copies of its outline. The first copy sits at the
          // base and the second is lifted by thickness along Z through a pushed matrix, so the box
          // covers the full extrusion height.
          Matrix newMat = new Matrix();
          newMat.TranslateMatrix(0, 0, thickness);
          this.PushMatrix (newMat);
          this.DrawPLine(sender, points);
          // The matrix pop must match the push above, or every later point would keep the Z
          // offset.
          this.PopMatrix();
      }
      /// <summary>
      /// Draws a solid polygon (rectangle,triangle are also polygons).
      /// </summary>
      /// <param name="sender">The object that calls this method.</param>
      /// <param name="inpoints">The list that has the points.</param>
      /// <param name="ptype">Polygon type</param>
      public override void DrawSolidPolygon(System.Object sender, gPoints inpoints, PolygonType ptype)
      {
          this.DrawPLine(sender, inpoints);
      }
    
      /// <summary>
      /// Draws a polyface.
      /// </summary>
      /// <param name="sender">The entity that asks for drawing.</param>
      /// <param name="FaceList">The face list collection </param>
      /// <param name="VertexList">Point list of the polyface</param>
      public override DrawStatus DrawPolyface(System.Object sender,MiviTro.Geometry.Int32Array FaceList,gPoints VertexList)
      {
          // If FaceList.Count is not a multiple of five, the last partial group still reads i+1 to
          // i+3 and indexes past the end of the list.
          for(int i=0;i<FaceList.Count;i+=5)
          {
              // Each face takes five entries and only the first four are read as vertex indices.
              // The indices are 1-based and may be negative, so the absolute value minus one gives
              // the slot in VertexList. For example, the entries -3, 1, 2, 4 read vertices 2, 0, 1
              // and 3.
              this.AddPoint(VertexList[Math.Abs(FaceList[i]) - 1]);
              this.AddPoint(VertexList[Math.Abs(FaceList[i + 1]) - 1]);
              this.AddPoint(VertexList[Math.Abs(FaceList[i + 2]) - 1]);
              this.AddPoint(VertexList[Math.Abs(FaceList[i + 3]) - 1]);
          }
          return DrawStatus.OK;
      }
      /// <summary>
      /// Draws a 4-edged face.
      /// </summary>
      /// <param name="sender">The object that asks for drawing.</param>
      /// <param name="p1">First point.</param>
      /// <param name="p2">Second point.</param>
      /// <param name="p3">Third point.</param>
      /// <param name="p4">Fourth point.</param>
      /// <param name="visible1">First edge visibility.</param>
      /// <param name="visible2">Second edge visibility.</param>
      /// <param name="visible3">Third edge visibility.</param>
      /// <param name="visible4">Fourth edge visibility.</param>
      public override void DrawFace4(System.Object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, 
          bool visible1,bool visible2,bool visible3,bool visible4)
      {
          this.AddPoint (p1);
          this.AddPoint(p2);
          this.AddPoint(p3);
          this.AddPoint(p4);
      }
    
      /// <summary>
      /// Draws an image.
      /// </summary>
      /// <param name="sender">The object that asks for raster drawing.</param>
      /// <param name="cImage">Image that binded.</param>
      /// <param name="cWidth">Width of the image.</param>
      /// <param name="cHeight">Height of the image.</param>
    
      public override void DrawImage(System.Object sender, ImageBind cImage, double cWidth, double cHeight)
      {
          // An image is measured as the rectangle from the origin to (cWidth, cHeight) in the
          // current matrix space. Its pixel content is ignored.
          this.DrawSolidBoundBox(sender, new Box(new gPoint(0, 0), new gPoint(cWidth, cHeight)));
      }
      /// <summary>
      /// Draws an image.
      /// </summary>
      /// <param name="sender">The entity that asks for drawing.</param>
      /// <param name="cImage">Image that binded.</param>
      /// <param name="angle">Axis aligned angle.</param>
      /// <param name="scale">Scaling of image.</param>
      /// <param name="inpoints">Points that define image boundaries.</param>
      public override void DrawImagePolygon(System.Object sender,ImageBind cImage,double angle,Vector scale,gPoints inpoints)
      {
          this.DrawPLine (sender, inpoints);
      }
      /// <summary>
      /// Draws a text. 
      /// </summary>
      /// <param name="sender">The entity that asks this method.</param>
      /// <param name="style">The text stype that defines the text.</param>
      /// <param name="extra">Extra text parameters like oblique, underline etc.</param>
      /// <param name="str"> The text that draws.</param>
      /// <param name="textBox">The box of the text, or null to calculate it from the style.</param>
      public override void DrawString(System.Object sender, grTextStyle style, grTextStyleExtra extra, string  str, Box textBox)
      {
          // Text that is empty or all whitespace adds no points. A null str throws here.
          if (str.Trim().Length == 0) return;
          // The explicit extra takes priority, and the style's own extra is used only when none is
          // passed.
          grTextStyleExtra oldex = (extra == null) ? style.Extra : extra;
          // The box is a copy, so the ExpandBy below does not change the caller's textBox or the
          // box returned by the style.
          Box cBox = new Box((textBox != null) ? textBox : style.GetBaseTextBox(str, oldex));
          // A nonzero style thickness grows the text box by that amount before its corners are
          // collected.
          if (!Globals.AreEqual(style.Thickness, 0.0, Globals.DefaultLinearEquality)) cBox.ExpandBy(style.Thickness);
          this.DrawBoundBox(this, cBox);
      }

      /// <summary>
      /// Draw an infinity line or ray
      /// </summary>
      /// <param name="sender">Scene</param>
      /// <param name="basept">Base point of line</param>
      /// <param name="direction">Direction</param>
      /// <param name="isRay">Defines if the line is ray based or infinity</param>
      public override void DrawInfinityLine(System.Object sender, gPoint basept, Vector direction, bool isRay)
      {
      }
      
      
  }
}
