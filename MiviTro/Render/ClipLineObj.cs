/*
 * Clips a line segment to an axis-aligned rectangle using Cohen–Sutherland outcodes, and exposes
 * the rectangle's bounds to COM through IClipLineObj. The instance methods clipLine and
 * TestLineClipping pass the stored bounds to the static clipLineD, which does all the clipping.
 * The integer wrapper clipLineI also goes through clipLineD. clipLineD writes the clipped
 * endpoints into the gPoint objects it is given and returns 0 when the segment lies fully inside,
 * 1 when it is rejected, and 2 when it was clipped. The outcode and loop flags, and the scratch
 * points used by the wrappers, are static fields shared by every instance and call.
 */
using System;
using System.Runtime.InteropServices;


using System.Windows.Forms;
using System.Drawing.Drawing2D;


using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Serialize;

using System.Xml.Serialization;



namespace MiviTro.Render
{
            /// <summary>
            /// COM-visible contract for the clip rectangle; it exposes only the four bounds, so COM
            /// clients can set the rectangle but cannot call the clipping methods.
            /// </summary>
            [GuidAttribute("A520DBC2-F73B-4094-9789-EA0A58BBC098")]
            [ComVisibleAttribute(true)]
            public interface IClipLineObj
            {
                
                double Xmax{get;set;}
                double Xmin{get;set;}
		double Ymax{get;set;}
		double Ymin{get;set;}



            }
            [ClassInterface (ClassInterfaceType.None)]
            [Guid("E8FD7B56-915B-4392-AE93-7D925CF9CC7A")]
	    [ComDefaultInterface (typeof (IClipLineObj))]
	    [ComVisibleAttribute(true)]
            public class ClipLineObj:BaseObject, IClipLineObj
            
            {
                
                    /// <summary>
                    /// Rectangle bounds; Contains and the outcode tests assume xmin &lt;= xmax and
                    /// ymin &lt;= ymax, and nothing here enforces or swaps them.
                    /// </summary>
                    double xmin;
                    double xmax;
                    double ymin;
                    double ymax;
                    /// <summary>
                    /// Working outcodes and loop flag for clipLineD, held in static fields rather
                    /// than locals, so every call on every instance reuses the same storage.
                    /// </summary>
                    static uint outcode1, outcode2;
                    static bool done;

                    public double Xmin
                    {
                        get{return xmin;} 
                        set{xmin=value;}
                    }
                    public double Xmax
                    {
                        get{return xmax;} 
                        set{xmax=value;}
                    }
                    public double Ymin
                    {
                        get{return ymin;} 
                        set{ymin=value;}
                    }
                    public double Ymax
                    {
                        get{return ymax;} 
                        set{ymax=value;}
                    }
                    /// <summary>
                    /// Builds a Box from the lower-left and upper-right corners of the clip
                    /// rectangle.
                    /// </summary>
                    public Box ToBox()
                    {
                            Box box=new Box();
                            box.AddPoint(new gPoint(xmin, ymin));
                            box.AddPoint(new gPoint(xmax, ymax));
                            return box;
                    }
                    /// <summary>
                    /// Bounds are inclusive: a point lying exactly on an edge, such as (xmax,
                    /// ymin), counts as contained.
                    /// </summary>
                    public bool Contains(gPoint pt)
                    {
                            if (pt.x>xmax) return false;
                            if (pt.x<xmin) return false;
                            if (pt.y>ymax) return false;
                            if (pt.y<ymin) return false;
                            return true;
                    }
                    /// <summary>
                    /// Clips into the shared static p1out/p2out points and returns only the result
                    /// code (0 inside, 1 rejected, 2 clipped); the clipped coordinates stay in
                    /// those static fields until the next such call.
                    /// </summary>
                    internal int TestLineClipping(gPoint p1, gPoint p2)
                    {
                            return clipLineD(xmin, ymin, xmax, ymax, p1,p2, ref p1out, ref p2out);
                    }
                    public ClipLineObj()
                    {
                        
                    }
                    /// <summary>
                    /// Note the argument order xmin, xmax, ymin, ymax, which differs from the xmin,
                    /// ymin, xmax, ymax order taken by clipLineD and clipLineI.
                    /// </summary>
                    public ClipLineObj(double xmin , double xmax , double ymin , double ymax)
                    {
                        this.xmin=xmin;
                        this.xmax=xmax;
                        this.ymin=ymin;
                        this.ymax=ymax;
                    }
                    /// <summary>
                    /// Takes the rectangle from the box's Min and Max corners, mapped into the
                    /// xmin, xmax, ymin, ymax constructor order.
                    /// </summary>
                    public ClipLineObj(Box box):this(box.Min.x, box.Max.x, box.Min.y, box.Max.y ){
                            
                    }
                    /// <summary>
                    /// Scratch points reused by clipLineI so that it can call the gPoint-based
                    /// clipLineD without allocating on each call.
                    /// </summary>
                    static gPoint _p1in=new gPoint(); 
                    static gPoint _p2in=new gPoint();
                    static gPoint _p1out=new gPoint(); 
                    static gPoint _p2out=new gPoint();
                    /// <summary>
                    /// Allocates fresh output points, so the caller's p1 and p2 are never modified.
                    /// For example, with bounds 0..10 in both axes, p1=(5,5) and p2=(15,5) return
                    /// 2, with p2out=(10,5).
                    /// </summary>
                    public int clipLine(gPoint p1, gPoint p2, out gPoint p1out, out gPoint p2out)
                    {
                        p1out = new gPoint(p1);
                        p2out = new gPoint(p2);
                        return clipLineD(xmin,ymin,xmax,ymax, p1, p2, ref p1out,ref p2out);

                    }
                    /// <summary>
                    /// Integer front end for clipLineD: copies the inputs into the static scratch
                    /// points, clips in double precision, and writes the result back through
                    /// x1..y2.
                    /// </summary>
                    internal static int clipLineI(int _xmin, int _ymin, int _xmax, int _ymax, int _x1, int _y1, int _x2, int _y2, ref int x1, ref int y1, ref int x2, ref int y2)
                    {
                            _p1in.x=_x1;_p1in.y=_y1;
                            _p2in.x=_x2;_p2in.y=_y2;
                            _p1out.x=x1;_p1out.y=y1;
                            _p2out.x=x2;_p2out.y=y2;
                            int res=clipLineD(_xmin, _ymin, _xmax, _ymax, _p1in, _p2in, ref _p1out, ref _p2out);
                            // The (int) cast truncates toward zero, so a clipped coordinate of 3.7
                            // becomes 3 and -3.7 becomes -3.
                            x1=(int)_p1out.x;y1=(int)_p1out.y;
                            x2=(int)_p2out.x;y2=(int)_p2out.y;
                            return res; 
                    }
                    /// <summary>
                    /// Shared output points used by TestLineClipping; clipLineD mutates them in
                    /// place on each such call.
                    /// </summary>
                    static gPoint p1out = new gPoint();
                    static gPoint p2out = new gPoint();
                    /// <summary>
                    /// Mutates p1out and p2out in place. The result stays 0 if the segment is never
                    /// clipped. It becomes 2 once an endpoint is moved, and 1 if the segment is
                    /// trivially rejected, even when that happens after an earlier clip.
                    /// </summary>
                    internal static int clipLineD(double _xmin, double _ymin, double _xmax, double _ymax, gPoint p1, gPoint p2, ref gPoint p1out,ref gPoint p2out)
                    {
                            //TEST FOR TRIVIAL ACCEPTANCE OR REJECTION
                            p1out.x=p1.x;p1out.y=p1.y;
                            p2out.x=p2.x;p2out.y=p2.y;
                            

                            // Each pass recomputes both outcodes from the current, possibly
                            // already clipped, endpoints, and moves one outside endpoint onto one
                            // boundary, until trivial acceptance or rejection ends the loop.
                            int res=0;
                            done=false;
                            do
                            {
                                    
                                    // Bits: 0x01 is left of xmin, 0x02 is right of xmax, 0x04 is
                                    // below ymin, and 0x08 is above ymax. The x and y tests are
                                    // independent, so a corner region sets two bits.
                                    outcode1=outcode2=0;
                                    if (p1out.x < _xmin)  outcode1 |=0x01;//LEFT
                                    else if (p1out.x> _xmax) outcode1 |=0x02; //RIGHT
                                    if (p1out.y < _ymin) outcode1 |=0x04;    // BOTTOM
                                    else if (p1out.y > _ymax) outcode1 |=0x08;// TOP

                                     if (p2out.x < _xmin)  outcode2 |=0x01;
                                    else if (p2out.x> _xmax) outcode2 |=0x02;
                                    if (p2out.y < _ymin) outcode2 |=0x04;
                                    else if (p2out.y > _ymax) outcode2 |=0x08;

                                    // A shared bit means both ends are beyond the same edge, so
                                    // nothing is visible. For example, with bounds 0..10, the
                                    // points (-5,-5) (code 0x05) and (-1,20) (code 0x09) share
                                    // 0x01, giving result 1.
                                    if ((outcode1 & outcode2) >0 )
                                    {done=true;res=1;}

                                    else if ((outcode1 | outcode2) ==0)
                                    done=true;

                                     else
                                    {
                                        // at least one endpoint is outside the clip rectangle; 
                                         //pick it.
                                        res=2;
                                        // When p1 is inside, p2 must be outside and is the point
                                        // moved. Otherwise p1 is moved first, and p2 is handled on
                                        // a later pass. The edges are tried in the order top,
                                        // bottom, right, left.
                                        if (outcode1 == 0) 
                                        {
                                            if ((outcode2 & 0x08) > 0) {	// top
                                                // The divisor cannot be zero here: p1 is inside, so
                                                // p1.y <= ymax < p2.y. This slides p2 along the line
                                                // to y = ymax by linear interpolation.
                                                p2out.x+= (_ymax -p2out.y) * ((p1out.x -p2out.x) / (p1out.y - p2out.y));
                                                p2out.y = _ymax; 
                                                
                                            }
                                            else if ((outcode2 & 0x04)>0) {				// bottom
                                                p2out.x+= (_ymin - p2out.y) * ((p1out.x -p2out.x) / (p1out.y - p2out.y));
                                                p2out.y= _ymin; 
                                                
                                            }
                                            else if ((outcode2 & 0x02) > 0) {				// right
                                                // This is reached only when p2 has no top or bottom
                                                // bit. With bounds 0..10, p1=(5,5) and p2=(15,5), y
                                                // gains (10-15)*(0/-10)=0, and p2 becomes (10,5).
                                                p2out.y+= (_xmax- p2out.x) * ((p1out.y -p2out.y) / (p1out.x - p2out.x));
                                                p2out.x= _xmax; 
                                                
                                            }
                                            else if ((outcode2 & 0x01) > 0){				// left
                                                p2out.y+= (_xmin - p2out.x) * ((p1out.y -p2out.y) / (p1out.x - p2out.x));
                                                p2out.x=_xmin ; 
                                                
                                           }
                                           
                                        }
                                        else 
                                        {
                                             // Because a shared top bit would already have been
                                             // rejected, p2.y <= ymax < p1.y here, so the
                                             // difference in y is nonzero. The same reasoning
                                             // holds for each of the other edges below.
                                             if ((outcode1 & 0x08) > 0) {	// top
                                                p1out.x+= (_ymax - p1out.y) * ((p2out.x -p1out.x) / (p2out.y - p1out.y));
                                                p1out.y=_ymax; 
                                                
                                            }
                                            else if ((outcode1 & 0x04) >0) {				// bottom
                                                p1out.x+= (_ymin - p1out.y) * ((p2out.x -p1out.x) / (p2out.y - p1out.y));
                                                p1out.y=_ymin; 
                                                
                                            }
                                            else if ((outcode1 & 0x02) > 0) {				// right
                                                p1out.y+= (_xmax - p1out.x) * ((p2out.y -p1out.y) / (p2out.x - p1out.x));
                                                p1out.x=_xmax; 
                                                
                                            }
                                            else if ((outcode1 & 0x01) > 0){				// left
                                                p1out.y+= (_xmin - p1out.x) * ((p2out.y -p1out.y) / (p2out.x - p1out.x));
                                                p1out.x=_xmin ; 
                                                
                                            }

                                            
                                        
                                        }
                                        

                                    }



                                    
                            }while (!done);
                            // The clipped endpoints are returned only through the mutated p1out
                            // and p2out objects; the return value carries just the outcome code.
                            return res;

                            
                            
                    }
                    
            }
}
