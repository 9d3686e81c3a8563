using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using System.ComponentModel;
using System.Drawing.Design;

namespace MiviTro.Geometry
{
    /// <summary>
    /// This enumeration contains a list of Object Snap (OSNAP) modes. Because these values are not mutually exclusive, use them cumulatively.
    /// </summary>
    [ComVisible(true)]
    [Flags()]
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    public enum OsnapMode
    {
        /// <summary>
        /// Indicates no Object Snap.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Snaps to the endpoint of a line, solid, noncurved polyline segment, or the closest corner of a 3D face.
        /// </summary>
        END = 1 << 0,
        /// <summary>
        /// Snaps to the midpoint of a line, solid, or noncurved polyline segment.
        /// </summary>
        MID = 1 << 1,

        /// <summary>
        /// Snaps to the center of a circle, arc, ellipse, or elliptical arc object (CEN coming from central point).
        /// </summary>
        CEN = 1 << 2,
        /// <summary>
        /// Snaps to an object's insertion point (INS coming from word INSert a text, an attribute, a shape, a block reference, or a symbol).
        /// </summary>
        INS = 1 << 3,
        /// <summary>
        /// Snaps to a point on an object making a perpendicular with the last point of the object you are currently creating (PER from word PERpeNDiculaR).
        /// </summary>
        PER = 1 << 4,
        /// <summary>
        /// Snaps to the closest point on an object (NEA coming from word NEArest).
        /// </summary>
        NEA = 1 << 5,
        /// <summary>
        /// Snaps to the intersection of two objects.
        /// </summary>
        INTERS = 1 << 6,
        /// <summary>
        /// Snaps to a node object.
        /// </summary>
        NODE = 1 << 7,
        /// <summary>
        /// Snaps to the quadrant point of an arc, circle, ellipse, or elliptical arc object (quadrant points are at 0 degrees, 90 degrees, 180 degrees, and 270 degrees)(QUA from word QUAdrant).
        /// </summary>
        QUA = 1 << 8,
        /// <summary>
        /// Sets a running object snap to the tangent point on an arc, circle, ellipse, elliptical arc or curve.
        /// </summary>
        TANG = 1 << 9,
        /// <summary>
        /// Snaps to the apparent intersection of two objects.
        /// </summary>
        APPARENTINT = 1 << 10,
        /// <summary>
        /// Snaps to the apparent location on the extension of existing entities based on the closest pick point. 
        /// </summary>
        EXTENSION = 1 << 11,
        /// <summary>
        /// Snaps indicating the shortest path from current point to a 3D location on an entity.
        /// </summary>
        NEA_3D = 1 << 12,
        /// <summary>
        /// Disables object snap and object snap tracking at the next point to be entered. 
        /// </summary>
        DISABLE = 1 << 13,
        /// <summary>
        /// Snaps to centering snap. Allways snaps to the coordinate system center (0,0,0).
        /// </summary>
        GEOCENTER = 1 << 14,

        /// <summary>
        /// Grid,Point,Rectangle and Polyline tracking helps you make a prolongation ok previously selected points  without drawing lines.
        /// Snaps according to the direction in which the 'TraceSnaps' property determines assorted vertical or horizontal positions of the tracking vectors.
        /// </summary>
        TRACK = 1 << 15,

        /// <summary>
        /// Turns on all osnaps. 
        /// </summary>
        ALL = END | MID | CEN | INS | PER | NEA | INTERS | NODE | QUA | TANG | APPARENTINT | EXTENSION | NEA_3D | GEOCENTER,
        /// <summary>
        /// Combines all tracking snaps
        /// </summary>
        TRACKS = END | MID | CEN | INS | PER | INTERS | NODE | QUA | TANG | GEOCENTER,

        // Names the actions and the drawing model (MiviTro.Professional, MiviTro.Actions) use for the same snaps.
        None = NONE, NoOsnap = NONE, End = END, EndPoint = END, Endpoint = END, MidPoint = MID, Midpoint = MID,
        Center = CEN, Centre = CEN, Insert = INS, Insertion = INS, Perpendicular = PER, Perpedicular = PER,
        Nearest = NEA, NearestTo = NEA, NearestOnPath = NEA_3D, OSnapNearest = NEA, Intersection = INTERS, IntersectionOSnap = INTERS,
        Node = NODE, Quadrant = QUA, QuadrantOSnap = QUA, Tangent = TANG, ApparentIntersection = APPARENTINT,
        Extension = EXTENSION, NONE_OVERRIDE = DISABLE,
        endPerpTangent = END | PER | TANG,
        /// <summary>Picks the entity nearest to the eye among those under the cursor.</summary>
        NearDepthSelection = 1 << 16,
        /// <summary>Snaps parallel to a line the cursor paused on.</summary>
        Parallel = 1 << 17, ParallelLines = Parallel,
        /// <summary>Snaps that the application adds.</summary>
        Custom = 1 << 18,
        /// <summary>A point on the lines the object snap tracking follows (OsnapTrackingList makes it Custom, with its track data).</summary>
        OSnapExtension = Custom, Tracking = Custom,
        /// <summary>A one-point snap mode typed for the next point only.</summary>
        TempOsnap = 1 << 19,
        /// <summary>Snaps only on the points of point figures.</summary>
        OnPointOsnapMode = NODE,
        /// <summary>Snaps on the top face of thick figures.</summary>
        Top = 1 << 21,
    }

    /// <summary>
    /// This enumeration contains a list of tracking modes.
    /// </summary>
    [ComVisible(true)]
    [Flags()]
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    public enum OsnapTrackFlag
    {
        /// <summary>
        /// Tracking points are not supported.
        /// </summary>
        OFF = 0,
        /// <summary>
        /// Tracking points are permitted, according to the string input in the 'TraceSnaps' parameter.
        /// </summary>
        ON = 1 << 0,
        /// <summary>
        /// The tracking points of the object snaps (the same as ON).
        /// </summary>
        TraceOsnaps = ON
    }
}
