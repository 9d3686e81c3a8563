/*
 * Converts between latitude/longitude, projected easting/northing and drawing (world) coordinates,
 * and reads NMEA position sentences from a serial GPS receiver. GPS_MAP parses projection text
 * into an ELLIPSOID and picks either the transverse Mercator series in WGS84_Conversion or the
 * Mercator formulas in Spherical_Conversion. When it is given two GPS positions and the two world
 * points they match, it builds a translate-rotate-scale matrix from world to easting/northing, and
 * the inverse of that matrix. GEO_MAP_DICT loads named projection texts from a text file into the
 * static GeoMapDictionary, and GeoMapDictionaryConverter offers those maps to property editors by
 * name. Receiver collects serial text on DataReceived and parses it on each forms timer tick,
 * updating one shared position plus speed, heading and time, and raising OnPositionChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;

using System.IO.Ports;
using MiviTro.Serialize;
using MiviTro.Generics;
using Activator = MiviTro.Serialize.Activator;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Global file containing basic structures and classes for GPS interfacing and conversion.
    /// </summary>
    public static class GPS
    {
        /// <summary>
        /// A global GEO_MAP_DICT object
        /// </summary>
        static public GEO_MAP_DICT GeoMapDictionary = new GEO_MAP_DICT();
        /// <summary>
        /// Describing the ellipsoid properties
        /// </summary>
        private class ELLIPSOID:IFromString
        {
            /// <summary>
            /// Semi-minor axis b = a·(1 − 1/flat), with flat read as inverse flattening. For the
            /// WGS_84 defaults, 6378137·(1 − 1/298.257223563) ≈ 6356752.314. A zero flat means a
            /// sphere, so the semi-major axis is returned unchanged and the division by zero is
            /// avoided.
            /// </summary>
            internal double axis_b
            {
                get
                {
                    if (Globals.AreEqual(flat, 0.0))
                        return axis;
                    return axis * (1 - (1.0 / flat));
                }
            }
            /// <summary>
            /// Returns b²/a², not the eccentricity itself; the conversions take 1 − eccent as the
            /// squared eccentricity e². For WGS_84 this is about 0.9933056, giving e² ≈ 0.0066944.
            /// A zero flat returns exactly 1, and IsSpherical relies on that.
            /// </summary>
            internal double eccent
            {
                get
                {
                    if (Globals.AreEqual(flat, 0.0))
                        return 1;
                    return Math.Pow(axis_b, 2) / Math.Pow(axis, 2);
                }
            }
            /// <summary>
            /// The exact comparison with 1 is met through the zero-flat branch of eccent; a typical
            /// positive flat such as 298.257 gives a ratio below 1. GPS_MAP.Init uses this test to
            /// choose the Mercator pair over the transverse Mercator pair.
            /// </summary>
            internal bool IsSpherical
            {
                get
                {
                    return (eccent == 1);
                }
            }
            /// <summary>
            /// Reads WKT-style projection text, starting from fixed defaults. It takes the
            /// semi-major axis and inverse flattening from the first SPHEROID[...] and five named
            /// PARAMETER values. Null becomes an empty string, so several inputs all yield axis
            /// 6378137 with flat 0, which IsSpherical reports as a sphere: null, empty, no
            /// SPHEROID, no bracket after it, or fewer than three entries. PARAMETER entries are
            /// read only after a SPHEROID has been parsed.
            /// </summary>
            internal static ELLIPSOID FromStringEX(string str)
            {
                if (str == null)
                    str = "";
                //http://www.remotesensing.org/geotiff/proj_list/
                //http://www.remotesensing.org/geotiff/proj_list/transverse_mercator.html

                double _axis = 6378137;
                // Flat defaults to 0 here, unlike the WGS_84 field default, so text that yields no
                // SPHEROID selects the spherical conversions in GPS_MAP.Init.
                double _flat = 0;
                double _ScaleFactorK0 = 1;
                double _LatitudeOrigin = 0;
                double _FalseEastingAtOrigin = 0;
                double _FalseNorthingAtOrigin = 0;
                // Central_Meridian lands here; the conversions later snap it to the centre of its
                // 6° zone.
                double _zcm = 0;
                //SPHEROID["WGS_84",6378137,298.2572235630005]
                int start = str.IndexOf("SPHEROID");
                // The bracket search starts at SPHEROID, and the first closing bracket after it
                // ends the entry list. So for SPHEROID["WGS_84",6378137,298.257223563] the
                // substring holds three comma-separated words.
                if (start >= 0)
                {
                    start = str.IndexOf("[", start);
                    if (start >= 0)
                    {
                        int end = str.IndexOf("]", start);
                        if (end >= 0)
                        {
                            string substr = str.Substring(start + 1, end - start - 1);
                            string[] words = substr.Split(',');
                            // The SPHEROID's first three entries (name, axis, inverse flattening)
                            // are read; a nested AUTHORITY after them adds entries that are skipped.
                            if (words != null && words.Length >= 3)
                            {
                                // words[0], the quoted name, is not used. words[1] and words[2]
                                // must parse as numbers under Activator.GetNumberFormat, otherwise
                                // double.Parse throws out of this method.
                                _axis = double.Parse(words[1], Activator.GetNumberFormat());
                                _flat = double.Parse(words[2], Activator.GetNumberFormat());
                                //get the PROJCS
                                vdArray<string[]> parameters = new vdArray<string[]>();
                                // The parameter scan restarts at the beginning of the whole
                                // string, whatever position SPHEROID was found at.
                                start = 0;
                                while (start >= 0)
                                {
                                    // Each pass moves start to the bracket of the current
                                    // PARAMETER, so the next IndexOf finds the following
                                    // occurrence. The loop ends as soon as any of the three
                                    // searches fails.
                                    start = str.IndexOf("PARAMETER", start);
                                    if (start < 0) break;
                                    start = str.IndexOf("[", start);
                                    if (start < 0) break;
                                    end = str.IndexOf("]", start);
                                    if (end < 0) break;
                                    substr = str.Substring(start + 1, end - start - 1);
                                    // Quotes are removed, so PARAMETER["False_Easting",500000]
                                    // yields the two words False_Easting and 500000.
                                    substr = substr.Replace("\"", "");
                                    words = substr.Split(',');
                                    // Entries that do not split into exactly two words are dropped
                                    // rather than parsed.
                                    if (words != null && words.Length == 2)
                                        parameters.AddItem(words);

                                }
                                foreach (string[] w in parameters)
                                {
                                    // Names are trimmed and matched case-insensitively, so
                                    // central_meridian and Central_Meridian both set _zcm.
                                    // Unmatched names are ignored, and when a name repeats, the
                                    // later value overwrites the earlier one because the list
                                    // keeps text order.
                                    string type = w[0].Trim();
                                    if (string.Compare(type, "False_Easting", true) == 0)
                                        _FalseEastingAtOrigin = double.Parse(w[1], Activator.GetNumberFormat());
                                    else if (string.Compare(type, "False_Northing", true) == 0)
                                        _FalseNorthingAtOrigin = double.Parse(w[1], Activator.GetNumberFormat());
                                    else if (string.Compare(type, "Scale_Factor", true) == 0)
                                        _ScaleFactorK0 = double.Parse(w[1], Activator.GetNumberFormat());
                                    else if (string.Compare(type, "Latitude_Of_Origin", true) == 0)
                                        _LatitudeOrigin = double.Parse(w[1], Activator.GetNumberFormat());
                                    else if (string.Compare(type, "Central_Meridian", true) == 0)
                                        _zcm = double.Parse(w[1], Activator.GetNumberFormat());

                                }
                            }
                        }
                    }
                }
                // Always returns a new instance, so a caller can write its zcm without touching
                // WGS_84.
                return new ELLIPSOID(_axis, _flat, _ScaleFactorK0, _LatitudeOrigin, _FalseEastingAtOrigin, _FalseNorthingAtOrigin, _zcm);
            }
            /// <summary>
            /// Shared instance built from the field initialisers: WGS 84 axis and inverse
            /// flattening, zcm 0. GPS_MAP holds it only until Init replaces it with a parsed
            /// instance.
            /// </summary>
            internal static ELLIPSOID WGS_84 = new ELLIPSOID();

            /// <summary>
            /// Central meridian in degrees. The conversions use it only to pick a 6° zone and that
            /// zone's centre. GPS_MatrixMap_WorldDUToNorthingEasting overwrites it with the mean
            /// longitude of the two reference positions. It is not part of ToString or FromString.
            /// </summary>
            internal double zcm = 0;
            internal ELLIPSOID()
            {
            }
            /// <summary>
            /// Fills the fields from the comma-separated form that ToString writes, not from
            /// projection text; FromStringEX handles projection text.
            /// </summary>
            internal ELLIPSOID(string from)
            {
                FromString(from);
            }
            //http://www.gdal.org/gdalsrsinfo.html
            internal double axis = 6378137;//semimajor axis
            /// <summary>
            /// Inverse flattening (1/f), not f, since axis_b divides by it.
            /// </summary>
            internal double flat = 298.257223563;
                /// <summary>
                /// Set from the Scale_Factor parameter and carried through ToString and FromString.
                /// </summary>
                internal double ScaleFactorK0 = 1;
            //AngularUnit, PrimeMeridian. That is, the Scale_Factor must be set to 1.0, and the Latitude_Of_Origin must be set to 0.0

            internal double LatitudeOrigin = 0;// 0 degrees
            /// <summary>
            /// The forward transverse Mercator conversion adds the false easting and northing to
            /// its projected result, and the inverse conversion subtracts them first.
            /// </summary>
            internal double FalseEastingAtOrigin = 0;
            internal double FalseNorthingAtOrigin = 0;

            /// <summary>
            /// Stores the values as given, with no range checks, so a zero or negative flat is
            /// accepted as is.
            /// </summary>
            public ELLIPSOID(double _axis, double _flat, double _ScaleFactorK0,
                        double _LatitudeOrigin, double _FalseEastingAtOrigin, double _FalseNorthingAtOrigin, double _zcm)
            {
                axis = _axis;
                zcm = _zcm;
                flat = _flat;
                ScaleFactorK0 = _ScaleFactorK0;
                LatitudeOrigin = _LatitudeOrigin;
                FalseEastingAtOrigin = _FalseEastingAtOrigin;
                FalseNorthingAtOrigin = _FalseNorthingAtOrigin;
            }

            /// <summary>
            /// Writes six comma-separated numbers: axis, flat, scale factor, latitude origin, false
            /// easting, false northing. zcm is left out, so a round trip through FromString keeps
            /// the receiving instance's zcm.
            /// </summary>
            private string ToString(string format)
            {
                return Serializer.DoubleToString(axis, format) + "," + Serializer.DoubleToString(flat, format)
                    + "," + Serializer.DoubleToString(ScaleFactorK0, format) + "," + Serializer.DoubleToString(LatitudeOrigin, format)
                    + "," + Serializer.DoubleToString(FalseEastingAtOrigin, format) + "," + Serializer.DoubleToString(FalseNorthingAtOrigin, format);
            }

            #region IToString Members

            /// <summary>
            /// Reads the fields in the same order ToString writes them. Missing trailing fields
            /// keep their current values, so "6378137,0" changes only axis and flat. Null returns
            /// with no change. A non-numeric field throws from double.Parse after the earlier
            /// fields were already assigned.
            /// </summary>
            public void FromString(string str)
            {
                if (str == null) return;
                string[] ss = str.Split(',');
                if (ss.Length > 0) axis = double.Parse(ss[0], Activator.GetNumberFormat());
                if (ss.Length > 1) flat = double.Parse(ss[1], Activator.GetNumberFormat());
                if (ss.Length > 2) ScaleFactorK0 = double.Parse(ss[2], Activator.GetNumberFormat());
                if (ss.Length > 3) LatitudeOrigin = double.Parse(ss[3], Activator.GetNumberFormat());
                if (ss.Length > 4) FalseEastingAtOrigin = double.Parse(ss[4], Activator.GetNumberFormat());
                if (ss.Length > 5) FalseNorthingAtOrigin = double.Parse(ss[5], Activator.GetNumberFormat());
            }

            /// <summary>
            /// Uses ten decimals, enough to keep all the digits of the default inverse flattening.
            /// </summary>
            public override string ToString()
            {
                return ToString("0.0000000000");
            }

            /// <summary>
            /// The serializer argument is ignored; the output is the same as ToString().
            /// </summary>
            public string ToString(Serializer serializer)
            {
                return ToString();
            }

            #endregion
        }

        /// <summary>
        /// A gPoint reused as a projected position, with x holding easting and y holding northing,
        /// so gPoint matrix transforms apply to it directly.
        /// </summary>
        private class GPS_UTM_POSITION : gPoint
        {
            /// <summary>
            /// Copies only x and y from pt; z is not carried over.
            /// </summary>
            public GPS_UTM_POSITION(gPoint pt)
                : this(pt.x, pt.y) 
            {
            }

            public GPS_UTM_POSITION(double easting, double northing)
            {
                this.x = easting;
                this.y = northing;
            }

            public double Easting
            {
                get { return this.x; }
            }

            public double Northing
            {
                get { return this.y; }
            }

        }
        /// <summary>
        /// Describes a GPS position in terms of latitude and longitude.
        /// </summary>
        [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.None)]
        [ComDefaultInterface(typeof(IGPS_POSITION))]
        [Guid("3A59CC0B-B670-44ef-92E6-E090B379FC7E")]
        public class GPS_POSITION : IGPS_POSITION,IFromString
        {
            /// <summary>
            /// Creates a new GPS_POSITION object
            /// </summary>
            public GPS_POSITION()
            {
            }
            /// <summary>
            /// Creates a new GPS_POSITION object
            /// </summary>
            /// <param name="latitude">The latitude of the object in degrees</param>
            /// <param name="longitude">The longitude of the object in degrees</param>
            public GPS_POSITION(double latitude, double longitude)
            {

                this._lat = latitude;
                this._lon = longitude;
            }
            /// <summary>
            /// Creates a new GPS_POSITION object
            /// </summary>
            /// <param name="from">The string to initialize the object</param>
            public GPS_POSITION(string from)
            {
                FromString(from);
            }
            /// <summary>
            /// Copy constructor used by GPS_MAP.Init so the map keeps its own reference positions;
            /// later changes to the caller's objects do not reach the map.
            /// </summary>
            internal GPS_POSITION(GPS_POSITION from)
            {
                this._lat = from.Latitude;
                this._lon = from.Longitude;
            }
            /// <summary>
            /// Returns or sets the latitude of the GPS position in degrees.
            /// </summary>
            public double Latitude
            {
                get { return _lat; }
                set { _lat = value; }
            }
            /// <summary>
            /// Returns or sets the longitude of the GPS position in degrees.
            /// </summary>
            public double Longitude
            {
                get { return _lon; }
                set { _lon = value; }
            }

            /// <summary>
            /// Writes latitude then longitude, the order FromString reads.
            /// </summary>
            private string ToString(string format)
            {
                return Serializer.DoubleToString(Latitude, format) + "," + Serializer.DoubleToString(Longitude, format);
            }
            /// <summary>
            /// The string representation of the object
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Eight decimals of a degree, about a millimetre on the ground. GPS_MAP's string
                // form, and therefore Clone, keep reference positions at this precision.
                return this.ToString("0.00000000");
            }

            #region IToString Members
            /// <summary>
            /// Initializes the object with the specified string
            /// </summary>
            /// <param name="str">The string to initialize the object</param>
            public void FromString(string str)
            {
                // Expects "latitude,longitude" in degrees, for example "31.22282,121.30644". Null,
                // or a missing longitude, leaves the existing values. An unparsable field throws
                // from double.Parse.
                if (str == null) return;
                string[] ss = str.Split(',');
                if (ss.Length > 0) _lat = double.Parse(ss[0], Activator.GetNumberFormat());
                if (ss.Length > 1) _lon = double.Parse(ss[1], Activator.GetNumberFormat());
            }

            /// <summary>
            /// The serializer is not used.
            /// </summary>
            public string ToString(Serializer serializer)
            {
                return ToString();
            }

            #endregion
            /// <summary>
            /// Both default to 0, so a parameterless position is latitude 0, longitude 0.
            /// </summary>
            private double _lat = 0;
            private double _lon = 0;
        }
        /// <summary>
        /// A dictionary containing all available GPS_MAPS
        /// </summary>
        public class GEO_MAP_DICT
        {
            /// <summary>
            /// Stays null when the dictionary file is absent, so GeoMapProjections can then return
            /// null.
            /// </summary>
            private GPS.GPS_MAP[] gps_maps = null;
            internal GEO_MAP_DICT()
            {
                string rootpath=Activator.GetInstallationPath()+"CSDicts";
                // Sets CS_MAP_DIR for the current process to the same folder before reading;
                // nothing in this class reads it back.
                Environment.SetEnvironmentVariable("CS_MAP_DIR", Activator.GetInstallationPath() + "CSDicts");

                // Each line of GEOPROJCS.txt is read as name#projection text.
                string csfile = rootpath + "\\GEOPROJCS.txt";
                if (System.IO.File.Exists(csfile))
                {
                    // Lines are read until ReadLine returns null at end of file.
                    System.IO.TextReader tr = new System.IO.StreamReader(csfile);
                    string line = tr.ReadLine();
                    while (line != null)
                    {
                        // Empty pieces are dropped, so leading or doubled # signs do not shift the
                        // fields. Lines with fewer than two pieces are skipped, and pieces after
                        // the second are ignored. For name#PROJCS[...], name becomes the key and
                        // the PROJCS text is parsed into a GPS_MAP.
                        string[] words = line.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 1)
                        {
                            string name = words[0];
                            string proj = words[1];
                            // Keys compare case-insensitively, so the first line for a name wins
                            // and later lines with the same name, in any case, are ignored.
                            if (!mdictionary.ContainsKey(name))
                                mdictionary.Add(name,new GPS_MAP(proj));
                         }
                        line = tr.ReadLine();

                    }
                    // The array is filled in the dictionary's enumeration order, and Dictionary
                    // does not promise that this matches file order.
                    gps_maps = new GPS_MAP[mdictionary.Values.Count];
                    mdictionary.Values.CopyTo(gps_maps,0);
             
                }
            }
            /// <summary>
            /// Returns an array with all available GPS_MAPs
            /// </summary>
            public GPS.GPS_MAP[] GeoMapProjections
            {
                get
                {
                    // Returns the same array on every call, so callers share it; it is null when
                    // no file was loaded.
                    return gps_maps;
                }
            }
            /// <summary>
            /// Makes keys compare without regard to case. Equals uses an ignore-case compare and
            /// GetHashCode hashes the lower-cased text, so "WGS84" and "wgs84" hash alike and
            /// match.
            /// </summary>
            internal class vdStringEqualityComparer : System.Collections.Generic.IEqualityComparer<string>
            {
                #region IEqualityComparer<string> Members
                public bool Equals(string x, string y)
                {
                    return string.Compare(x, y, true) == 0;
                }
                public int GetHashCode(string obj)
                {
                    string str = ((string)obj);
                    return str.ToLower().GetHashCode();
                }
                #endregion
            }
            /// <summary>
            /// Keyed by the text before the first # on each line of the dictionary file.
            /// </summary>
            private System.Collections.Generic.Dictionary<string, GPS.GPS_MAP> mdictionary = new Dictionary<string, GPS_MAP>(new vdStringEqualityComparer());
            /// <summary>
            /// Returns the specified GPS_MAP from the dictionary. If no item with the specified index exists then null is returned.
            /// </summary>
            /// <param name="name">The name of the GPS_MAP to retrieve</param>
            /// <returns></returns>
            public GPS.GPS_MAP this[string name]
            {
                get
                {
                    // Unknown names return null instead of throwing; a null name makes ContainsKey
                    // throw ArgumentNullException.
                    if (!mdictionary.ContainsKey(name)) return null;
                    return mdictionary[name];
                }
            }
        }






        /// <summary>
        /// Lets a property editor offer the loaded GPS_MAP objects as a list of standard values and
        /// turn typed text back into the GPS_MAP stored under that name.
        /// </summary>
        private class GeoMapDictionaryConverter : vdBaseObjectExpandableObjectConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Without a context no conversion is offered, not even from string.
                if (context == null) return false;
                if (sourceType == typeof(string)) return true;
                return base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // Strings are looked up by name in the global dictionary, and an unknown name
                // yields null rather than an error.
                if (value is string)
                {
                    try
                    {
                        GPS_MAP g = null;
                        string color = (string)value;
                        g = GPS.GeoMapDictionary[color];
                        return g;
                    }
                    catch
                    {
                        // Any exception raised during the lookup is replaced by
                        // NotSupportedException naming the input text.
                        throw new NotSupportedException("Can not convert '" + (string)value + "' to GPS_MAP type");
                    }
                }

                return base.ConvertFrom(context, culture, value);
            }


            /// <summary>
            /// Offers the dictionary's map array as the standard values; when no dictionary file
            /// was found that array is null.
            /// </summary>
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(GPS.GeoMapDictionary.GeoMapProjections);
            }
        }




        /// <summary>
        /// Describes a GPS_MAP object used to convert GPS data to world coordinates and vise-versa
        /// </summary>
        [TypeConverter(typeof(GPS.GeoMapDictionaryConverter) )]
        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.None)]
        [ComDefaultInterface(typeof(IGPS_MAP))]
        [Guid("82F5985C-B108-44ac-847A-EB3FF3483109")]
        public class GPS_MAP : IGPS_MAP, IFromString
        {
            /// <summary>
            /// Projection text as passed to Init, kept for ProjectionString and the serialized
            /// form.
            /// </summary>
            private string ellString = null;
            /// <summary>
            /// Reference pair: mg1 and mg2 are GPS positions, and mp1 and mp2 are the world points
            /// they match. Init sets all four or none, and UpdateMatrixes builds a real transform
            /// only when all four exist.
            /// </summary>
            private GPS_POSITION mg1 = null;
            private GPS_POSITION mg2 = null;
            private gPoint mp1 = null;
            private gPoint mp2 = null;

            /// <summary>
            /// Initializes a GPS_MAP object
            /// </summary>
            /// <param name="ProjectedCoordinateSystemName">The name of the Project Coordinate System to use</param>
            /// <param name="GeographicCoordinateSystemName"></param>
            /// <param name="DatumName"></param>
            /// <param name="SpheroidName"></param>
            /// <param name="SemimajorAxis"></param>
            /// <param name="InverseFlattening"></param>
            /// <param name="False_Easting"></param>
            /// <param name="False_Northing"></param>
            /// <param name="Central_Meridian"></param>
            public void Init(
                    string ProjectedCoordinateSystemName,
                    string GeographicCoordinateSystemName,
                    string DatumName,
                    string SpheroidName,

                    double SemimajorAxis,
                    double InverseFlattening,
                    double False_Easting,
                    double False_Northing,
                    double Central_Meridian)
            {
                // Numeric parameters go into the projection text as decimals with up to 15 places
                // and trailing zeros suppressed.
                LUnits lu = new LUnits(LUnits.LUnitType.lu_Decimal, 15, LUnits.LZeroSuppression.DecimalTrailing);
                // Scale factor and latitude of origin are fixed at 1 and 0; the other five values
                // come from the caller.
                double ScaleFactor = 1.0;
                double Latitude_Of_Origin = 0.0;
                // The built text has the shape FromStringEX reads: a SPHEROID with name, axis and
                // inverse flattening, then five PARAMETER entries. This local ellString is only
                // passed on; the field of the same name is set by the Init call below.
                string ellString = string.Format(
@"PROJCS[""{0}"",GEOGCS[""{1}"",DATUM[""{2}"",SPHEROID[""{3}"", {4}, {5}]],PARAMETER[""Scale_Factor"",{6}],PARAMETER[""False_Easting"",{7}],PARAMETER[""False_Northing"",{8}],PARAMETER[""Latitude_Of_Origin"",{9}],PARAMETER[""Central_Meridian"",{10}]]",
ProjectedCoordinateSystemName, GeographicCoordinateSystemName, DatumName, SpheroidName, 
lu.FormatLength(SemimajorAxis), lu.FormatLength(InverseFlattening), lu.FormatLength(ScaleFactor),
lu.FormatLength(False_Easting), lu.FormatLength(False_Northing), lu.FormatLength(Latitude_Of_Origin),lu.FormatLength( Central_Meridian));

                // No reference points are passed, so this overload also clears any earlier ones
                // and world2NE ends as a default new Matrix().
                Init(ellString, null, null, null, null);

            }




            /// <summary>
            /// Replaced by a fresh parsed instance on every Init; its zcm is written when the
            /// matrices are built.
            /// </summary>
            GPS.ELLIPSOID ell = ELLIPSOID.WGS_84;

            /// <summary>
            /// world2NE maps world points to easting/northing, and NE2world is its inversion;
            /// UpdateMatrixes rebuilds both together.
            /// </summary>
            Matrix world2NE = new Matrix();
            Matrix NE2world = new Matrix();

            private delegate GPS_POSITION NorthingEastingToLatitudeLongitudeDelegate(GPS.ELLIPSOID ellipsoid, GPS.GPS_UTM_POSITION pos);
            /// <summary>
            /// The conversion pair is held as delegates so that GPS_AtPoint and PointAt_GPS need no
            /// branching; Init chooses the WGS84 or spherical pair from the parsed ellipsoid.
            /// </summary>
            private NorthingEastingToLatitudeLongitudeDelegate NorthingEastingToLatitudeLongitudeFunc =
                GPS.WGS84_Conversion.NorthingEastingToLatitudeLongitude;

            private delegate GPS.GPS_UTM_POSITION LatitudeLongitudeToNorthingEastingDelegate(GPS.ELLIPSOID ellipsoid, GPS.GPS_POSITION pos);
            private LatitudeLongitudeToNorthingEastingDelegate LatitudeLongitudeToNorthingEastingFunc =
                GPS.WGS84_Conversion.LatitudeLongitudeToNorthingEasting;


            /// <summary>
            /// Creates a new GPS_MAP object
            /// </summary>
            public GPS_MAP()
            {
                // Null projection text parses to flat 0, so a default map uses the spherical
                // conversions with axis 6378137 and has no reference points.
                Init(null, null, null, null, null);
            }
            /// <summary>
            /// Creates a new GPS_MAP object
            /// </summary>
            /// <param name="ellipsoid">The ellipsoid parameters</param>
            public GPS_MAP(string ellipsoid)
            {
                Init(ellipsoid, null, null, null, null);
            }
            /// <summary>
            /// Creates a new GPS_MAP object
            /// </summary>
            /// <param name="ellipsoid">The ellipsoid parameters</param>
            /// <param name="g1">The first grip gps coordinate</param>
            /// <param name="g2">The second grip gps coordinate.</param>
            /// <param name="p1">The first grip world coordinate.</param>
            /// <param name="p2">The second grip world coordinate.</param>
            public GPS_MAP(string ellipsoid, GPS.GPS_POSITION g1, GPS.GPS_POSITION g2, gPoint p1, gPoint p2)
            {
                Init(ellipsoid, g1, g2, p1, p2);
            }
            /// <summary>
            /// Initializes the object with the specified parameters.
            /// </summary>
            /// <param name="ellipsoid">The ellipsoid parameters</param>
            /// <param name="g1">The first grip gps coordinate</param>
            /// <param name="g2">The second grip gps coordinate.</param>
            /// <param name="p1">The first grip world coordinate.</param>
            /// <param name="p2">The second grip world coordinate.</param>
            public void Init(string ellipsoid, GPS.GPS_POSITION g1, GPS.GPS_POSITION g2, gPoint p1, gPoint p2)
            {
                // All state is cleared first so that a call with partial arguments cannot leave
                // reference points from an earlier Init.
                mg1 = null;
                mg2 = null;
                mp1 = null;
                mp2 = null;

                ell = ELLIPSOID.WGS_84;


                world2NE = new Matrix();
                NE2world = new Matrix();

                // Reference points are kept only when all four are given; if any is null, none is
                // stored and the matrices stay default.
                if (g1 != null && g2 != null && p1 != null && p2 != null)
                {
                    mg1 = new GPS_POSITION(g1);
                    mg2 = new GPS_POSITION(g2);
                    mp1 = new gPoint(p1);
                    mp2 = new gPoint(p2);
                }
                // The projection is parsed after the reference points are copied. The matrices are
                // built after the conversion pair is chosen, so they use the pair of this
                // ellipsoid, and zcm belongs to the newly parsed ellipsoid.
                this.ellString = ellipsoid;
                ell = ELLIPSOID.FromStringEX(ellString);


                // The choice follows the parsed text: a SPHEROID with non-zero inverse flattening
                // selects the transverse Mercator series, and missing or zero flattening selects
                // Mercator on a sphere.
                if (!ell.IsSpherical)
                {
                    NorthingEastingToLatitudeLongitudeFunc = WGS84_Conversion.NorthingEastingToLatitudeLongitude;
                    LatitudeLongitudeToNorthingEastingFunc = WGS84_Conversion.LatitudeLongitudeToNorthingEasting;
                }
                else // Use spherical 
                {
                    NorthingEastingToLatitudeLongitudeFunc = Spherical_Conversion.NorthingEastingToLatitudeLongitude;
                    LatitudeLongitudeToNorthingEastingFunc = Spherical_Conversion.LatitudeLongitudeToNorthingEasting;
                }
                UpdateMatrixes();

            }


            /// <summary>
            /// Returns a clone of the current object
            /// </summary>
            public GPS_MAP Clone()
            {

                // Copies through the string form: projection text, reference positions at eight
                // decimals and world points at ten. ToString() is not used because it shortens the
                // text to the PROJCS name.
                GPS_MAP gm = new GPS_MAP();
                gm.FromString(this.ToString("0.0000000000"));
                return gm;
            }
            /// <summary>
            /// Returns the north east to world coordinates transformation matrix.
            /// </summary>
            [ScriptSerialize]
            [Browsable(false)]
            public Matrix NorthEastToWorld
            {
                get
                {
                    // Returns the field itself; Init and UpdateMatrixes assign new matrices, so a
                    // reference taken earlier keeps pointing at the old one.
                    return NE2world;
                }
            }
            /// <summary>
            /// Returns the projection string used for this gps map.
            /// </summary>
            public string ProjectionString
            {
                get
                {
                    // Null for a map made with the parameterless constructor or reset by
                    // FromString(null).
                    return ellString;
                }
            }
            /// <summary>
            /// Returns the gps location of the specified world point
            /// </summary>
            /// <param name="pt"></param>
            /// <returns></returns>
            public GPS_POSITION GPS_AtPoint(gPoint pt)
            {
                // Runs a world point through world2NE to get easting/northing, then through the
                // chosen inverse conversion to latitude/longitude. With the transverse Mercator
                // pair, the longitude is built around the zone centre taken from ell.zcm.
                if (ell == null)
                    return null;
                if (world2NE == null)
                    return null;

                GPS_UTM_POSITION utm = new GPS_UTM_POSITION(world2NE.projectTransform(pt));
                return NorthingEastingToLatitudeLongitudeFunc(ell, utm);
            }
            /// <summary>
            /// Returns the world point coresponding to the gps position.
            /// </summary>
            /// <param name="gps"></param>
            /// <returns></returns>
            public gPoint PointAt_GPS(GPS_POSITION gps)
            {
                if (ell == null)
                    return null;
                if (NE2world == null)
                    return null;
                // Runs the forward conversion first, then NE2world; the projected point's z is
                // given as 0 for the transform.
                GPS_UTM_POSITION utm1 = LatitudeLongitudeToNorthingEastingFunc(ell, gps);
                gPoint pt = NE2world.projectTransform(utm1.x, utm1.y, 0.0);
                return pt;
            }
            /// <summary>
            /// Returns the angle and distance (in degrees and meters) of the two gps positions
            /// </summary>
            /// <param name="gps1"></param>
            /// <param name="gps2"></param>
            /// <returns></returns>
            public Vector GetPolar(GPS_POSITION gps1, GPS_POSITION gps2)
            {
                // Both values come from spherical formulas using the semi-major axis, even when
                // the ellipsoid pair is in use. Distance is in the axis unit, which is metres for
                // 6378137.
                double angle = GPS.Spherical_Conversion.GetAngle(ell, gps1, gps2);
                double distance = GPS.Spherical_Conversion.Distance(ell, gps1, gps2);
                // GetAngle returns π/2 minus the initial bearing, so subtracting π/2 and taking 2π
                // minus the result recovers the bearing, clockwise from north, up to multiples of
                // 2π that FixAngle wraps.
                angle -= 1.5707963267948;
                angle = Globals.FixAngle(6.2831853071796 - angle);
                angle = Globals.RadiansToDegrees(angle);
                // Packs the distance as the first component and the bearing in degrees as the
                // second; the third is 0.
                return new Vector(distance, angle, 0);
            }
            /// <summary>
            /// Creates a matrix converting world to gps and vice versa
            /// </summary>
            public Matrix CreateMatrixTransformation(gPoint p1, gPoint p2, GPS_POSITION gp1, GPS_POSITION gp2)
            {
                // Builds the world-to-easting/northing matrix for the given pair and multiplies it
                // with this map's NE2world. The helper writes the mean longitude of gp1 and gp2
                // into this map's ell.zcm, which later conversions through this map then read.
                return GPS_MatrixMap_WorldDUToNorthingEasting(ell, gp1, gp2, p1, p2) * NE2world;
            }
            private Matrix GPS_MatrixMap_WorldDUToNorthingEasting(GPS.ELLIPSOID ellipsoid, GPS_POSITION gp0, GPS_POSITION gp1, gPoint p0, gPoint p1)
            {
                // Any missing input returns a default new Matrix() and leaves zcm untouched.
                if (ellipsoid == null || gp0 == null || gp1 == null ||
                    p0 == null || p1 == null) return new Matrix();
                // The mean longitude of the two positions picks the 6° zone the conversions use.
                // For example, 23.5° and 24.1° give 23.8°, which falls in zone 34, centred on 21°.
                ellipsoid.zcm = (gp0.Longitude + gp1.Longitude) / 2;
                GPS_UTM_POSITION np0 = LatitudeLongitudeToNorthingEastingFunc(ellipsoid, gp0);
                GPS_UTM_POSITION np1 = LatitudeLongitudeToNorthingEastingFunc(ellipsoid, gp1);
                // Scale is the projected distance over the world distance between the pairs. World
                // points 10 units apart whose positions project 1000 m apart give 100. Coincident
                // world points make the divisor 0, so the scale becomes infinite or NaN.
                double scale = new gPoint(np0.x, np0.y).Distance2D(new gPoint(np1.x, np1.y)) / new gPoint(p0.x, p0.y).Distance2D(new gPoint(p1.x, p1.y));
                // Rotation is the difference between the direction of p0→p1 in world space and the
                // direction of np0→np1 in projected space.
                double angle1 = p0.GetAngle(p1);
                double angle2 = np0.GetAngle(np1);

                // In call order: move p0 to the origin, rotate about z by angle2 − angle1, scale x
                // and y by scale, then move to np0.
                Matrix m = new Matrix();
                m.TranslateMatrix(-p0.x, -p0.y, 0);
                m.RotateZMatrix(angle2 - angle1);
                m.ScaleMatrix(scale, scale, 1);
                m.TranslateMatrix(np0.x, np0.y, 0);
                return m;
            }
            private void UpdateMatrixes()
            {
                // With no reference points this yields a default matrix, and NE2world becomes its
                // inversion.
                this.world2NE = GPS_MatrixMap_WorldDUToNorthingEasting(ell, mg1, mg2, mp1, mp2);
                NE2world = world2NE.GetInvertion();
            }
            #region IToString Members
            /// <summary>
            /// Initializes the object with the specified string
            /// </summary>
            /// <param name="str">The string to initialize the object</param>
            public void FromString(string str)
            {
                // Init with nulls runs first, so null input still resets the map to the default
                // spherical state.
                Init(null, null, null, null, null);
                if (str == null) return;
                string ell = "";
                GPS_POSITION g1 = null;
                GPS_POSITION g2 = null;
                gPoint p1 = null;
                gPoint p2 = null;

                // Fields are projection|lat,lon|lat,lon|point|point, as written by
                // ToString(format). Missing trailing fields stay null, and Init then keeps no
                // reference points unless all four are present.
                string[] ss = str.Split('|');
                if (ss.Length > 0) ell = ss[0];
                if (ss.Length > 1) g1 = new GPS_POSITION(ss[1]);
                if (ss.Length > 2) g2 = new GPS_POSITION(ss[2]);
                // World points are read with gPoint's own FromString.
                if (ss.Length > 3) { p1 = new gPoint(); p1.FromString(ss[3]); }
                if (ss.Length > 4) { p2 = new gPoint(); p2.FromString(ss[4]); }

                Init(ell, g1, g2, p1, p2);
            }

            private string ToString(string format)
            {
                //PROJCS["NAD27 / UTM zone 15N",GEOGCS["NAD27",DATUM["North_American_Datum_1927",SPHEROID["Clarke 1866",6378206.4,294.978698213898,AUTHORITY["EPSG","7008"]],AUTHORITY["EPSG","6267"]],PRIMEM["Greenwich",0,AUTHORITY["EPSG","8901"]],UNIT["degree",0.01745329251994328,AUTHORITY["EPSG","9122"]],AUTHORITY["EPSG","4267"]],UNIT["metre",1,AUTHORITY["EPSG","9001"]],PROJECTION["Transverse_Mercator"],PARAMETER["latitude_of_origin",0],PARAMETER["central_meridian",-93],PARAMETER["scale_factor",0.9996],PARAMETER["false_easting",500000],PARAMETER["false_northing",0],AUTHORITY["EPSG","26715"],AXIS["Easting",EAST],AXIS["Northing",NORTH]]
                //old format PROJCS["NAD27 / UTM zone 15N",GEOGCS["NAD27",SPHEROID["Clarke 1866",6378206.4,294.9786982]],UNIT["Meter",1],PROJECTION["Transverse_Mercator"],PARAMETER["latitude_of_origin",0],PARAMETER["central_meridian",-93],PARAMETER["scale_factor",0.9996],PARAMETER["false_easting",500000],PARAMETER["false_northing",0]]
                string str = "";
                // Without reference points only the projection text is written, and a null
                // projection gives an empty string.
                if (this.ellString != null) str = this.ellString;
                // GPS positions use their fixed eight-decimal ToString; only the world points take
                // the format argument.
                if (mg1 != null && mg2 != null && mp1 != null && mp2 != null)
                    str += "|" + mg1.ToString() + "|" + mg2.ToString() + "|" + mp1.ToString(format) + "|" + mp2.ToString(format);
                return str;
            }
            /// <summary>
            /// The string representation of the object
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                string str = this.ToString("0.0000000000");
                // For text starting with PROJCS, the display form is only the system name:
                // PROJCS["NAD27 / UTM zone 15N",GEOGCS[... gives NAD27 / UTM zone 15N. A name
                // containing a comma is cut at that comma. Any other text is returned in full.
                if (str.Length >= 10 && string.Compare(str.Substring(0, 6), "PROJCS") == 0)
                {
                    int idx = str.IndexOf(',', 0);
                    string str2 = str.Substring(7, idx - 7);
                    str2 = str2.Replace("\"", "");
                    return str2;
                }

                return str;
            }
            public string ToString(Serializer serializer)
            {
                // Serialization keeps the full form, unlike ToString().
                return ToString("0.0000000000");
            }

            #endregion
        }

        /// <summary>
        /// Transverse Mercator series on an ellipsoid, between latitude/longitude in degrees and
        /// easting/northing. The central meridian is the centre of the 6° zone containing
        /// ellipsoid.zcm.
        /// </summary>
        private static class WGS84_Conversion
        {





            /// <summary>
            /// Degree/radian helpers used only by these formulas.
            /// </summary>
            static double toRadians(double grad)
            {
                return grad * Math.PI / 180;
            }
            static double toDegrees(double rad)
            {
                return rad / Math.PI * 180;
            }


            /// <summary>
            /// Converts a latitude/longitude position to easting and northing values.
            /// </summary>
            /// <param name="pos"></param>
            /// <returns></returns>
            internal static GPS_UTM_POSITION LatitudeLongitudeToNorthingEasting(GPS.ELLIPSOID ellipsoid, GPS_POSITION pos)
            {

                int lngIdxFromZcm = 0;

                double flaeng_br = pos.Longitude;
                double br_rad_in = toRadians(pos.Latitude);
                double flaeng_lg_rad = toRadians(flaeng_br);

                double WGS_84_A_RADIUS = ellipsoid.axis;
                // Zone number from zcm: (int)((zcm + 180) / 6) + 1, so a zcm of −93 gives 15.
                lngIdxFromZcm = (int)((ellipsoid.zcm + 180) / 6) + 1;
                // Zone centre in degrees: (zone − 1)·6 − 180 + 3, so zone 15 gives −93. The input
                // longitude does not choose the zone.
                int mittel_meri_grad = (lngIdxFromZcm - 1) * 6 - 180 + 3;
                double mittel_meri_rad = toRadians(mittel_meri_grad);


                // e² = 1 − b²/a², about 0.0066944 for WGS 84 and zero for a sphere.
                double eccentric_square = 1 - ellipsoid.eccent;

                double a = WGS_84_A_RADIUS;
                // e′² = e²/(1 − e²), about 0.0067395 for WGS 84.
                double a_quer = eccentric_square / (1 - eccentric_square);


                // Radius of curvature in the prime vertical at the latitude; it equals a at the
                // equator.
                double n = a / Math.Sqrt(1 - eccentric_square *
                        Math.Sin(br_rad_in) * Math.Sin(br_rad_in));
                // t is tan²φ, which is 0 at the equator.
                double t = Math.Tan(br_rad_in) * Math.Tan(br_rad_in);
                // c is e′²·cos²φ, which equals e′² at the equator.
                double c = a_quer * Math.Cos(br_rad_in) * Math.Cos(br_rad_in);

                // Longitude difference from the zone centre in radians, scaled by cos φ.
                double Ar = Math.Cos(br_rad_in) *
                            (flaeng_lg_rad - mittel_meri_rad);

                // Meridian arc length from the equator to φ, as a series in e²; it is 0 at the
                // equator.
                double Cr = WGS_84_A_RADIUS * ((1 - eccentric_square / 4 - 3 * eccentric_square * eccentric_square / 64 - 5 * eccentric_square * eccentric_square * eccentric_square / 256) * br_rad_in -
                        (3 * eccentric_square / 8 + 3 * eccentric_square * eccentric_square / 32 + 45 * eccentric_square * eccentric_square * eccentric_square / 1024) * Math.Sin(2 * br_rad_in) +
                        (15 * eccentric_square * eccentric_square / 256 + 45 * eccentric_square * eccentric_square * eccentric_square / 1024) * Math.Sin(4 * br_rad_in) -
                        (35 * eccentric_square * eccentric_square * eccentric_square / 3072) * Math.Sin(6 * br_rad_in));

                // Easting series in powers of Ar, scaled by the fixed factor 0.9996; a point on
                // the zone's centre meridian has Ar 0, so east is 0 before the false easting is
                // added.
                double east = 0.9996 * n * (Ar + (1 - t + c) * Ar * Ar * Ar / 6 +
                              (5 - 18 * t + t * t + 72 * c - 58 * a_quer) * Ar * Ar * Ar * Ar * Ar / 120);
                east += ellipsoid.FalseEastingAtOrigin;
                // Northing is the scaled arc length plus a series in Ar. At latitude 0 on the
                // centre meridian both Cr and Ar are 0, so the result is exactly the false easting
                // and false northing.
                double north = 0.9996 * (Cr + n * Math.Tan(br_rad_in) *
                              (Ar * Ar / 2 +
                                (5 - t + 9 * c + 4 * c * c) * Ar * Ar * Ar * Ar / 24 +
                                (61 - 58 * t + t * t + 600 * c - 330 * a_quer) * Ar * Ar * Ar * Ar * Ar * Ar / 720));
                north += ellipsoid.FalseNorthingAtOrigin;
                return new GPS_UTM_POSITION(east, north);

            }
            /// <summary>
            /// Inverse of the forward series: recovers the footprint latitude from the northing,
            /// then corrects it and the longitude by powers of the scaled easting offset. It uses
            /// the same zone-centre rule on zcm, so both directions must see the same zcm for a
            /// round trip to return the starting point.
            /// </summary>
            internal static GPS_POSITION NorthingEastingToLatitudeLongitude(GPS.ELLIPSOID ellipsoid, GPS_UTM_POSITION pos)
            {

                double eccentric_square = 1 - ellipsoid.eccent;

                double lngedw3 = pos.Easting;
                double lathedw3 = pos.Northing;
                double a = ellipsoid.axis;
                int lngIdxFromZcm = (int)((ellipsoid.zcm + 180) / 6) + 1;
                // e₁ = (1 − √(1 − e²)) / (1 + √(1 − e²)), used in the footprint latitude series.
                double j = (1 - Math.Sqrt(1 - eccentric_square)) / (1 + Math.Sqrt(1 - eccentric_square));
                // The false easting and northing are removed before the series, matching their
                // addition in the forward direction.
                double x = lngedw3 - ellipsoid.FalseEastingAtOrigin;
                double y = lathedw3;
                y -= ellipsoid.FalseNorthingAtOrigin;

                int mittel_meri_grad = (lngIdxFromZcm - 1) * 6 - 180 + 3;
                double n_qua = eccentric_square / (1 - eccentric_square);
                // Undoes the 0.9996 scale to get the meridian arc length.
                double A_lat_hp = y / 0.9996;
                // Rectifying latitude mu from the arc length; the divisor is the leading
                // coefficient of the forward arc series.
                double mu = A_lat_hp / (a * (1 - eccentric_square / 4 - 3 * eccentric_square * eccentric_square / 64 - 5 * eccentric_square * eccentric_square * eccentric_square / 256));
                // Footprint latitude in radians: the latitude whose meridian arc length equals the
                // unscaled northing.
                double BfP = mu + (3 * j / 2 - 27 * j * j * j / 32) * Math.Sin(2 * mu) + (21 * j * j / 16 - 55 * j * j * j * j / 32) * Math.Sin(4 * mu) + (151 * j * j * j / 96) * Math.Sin(6 * mu);

                double br_grd_in = toDegrees(BfP);
                // nd and rd are the prime-vertical and meridian radii of curvature at the
                // footprint latitude.
                double nd = a / Math.Sqrt(1 - eccentric_square * Math.Sin(BfP) * Math.Sin(BfP));
                double t = Math.Tan(BfP) * Math.Tan(BfP);
                double c_qua = n_qua * Math.Cos(BfP) * Math.Cos(BfP);
                double rd = a * (1 - eccentric_square) / Math.Pow(1 - eccentric_square * Math.Sin(BfP) * Math.Sin(BfP), 1.5);
                // Easting offset divided by the scaled prime-vertical radius; the remaining series
                // are in powers of this D1.
                double D1 = x / (nd * 0.9996);

                // Latitude correction from the footprint latitude, converted to degrees below;
                // with zero easting offset D1 is 0, so the latitude equals the footprint latitude.
                double flaeng_br = BfP - (nd * Math.Tan(BfP)) / rd * ((D1 * D1) / 2 - (5 + 3 * t + 10 * c_qua - 4 * c_qua * c_qua - 9 * n_qua) * D1 * D1 * D1 * D1 / 24 +
                             (61 + 90 * t + 298 * c_qua + 45 * t * t - 252 * n_qua - 3 * c_qua * c_qua) * D1 * D1 * D1 * D1 * D1 * D1 / 720);



                flaeng_br = toDegrees(flaeng_br);

                // Longitude offset from the centre meridian in radians, divided by the cosine of
                // the footprint latitude.
                double D2 = (D1 - (1 + 2 * t + c_qua) * D1 * D1 * D1 / 6 + (5 - 2 * c_qua + 28 * t - 3 * c_qua * c_qua + 8 * n_qua + 24 * t * t) * D1 * D1 * D1 * D1 * D1 / 120) / Math.Cos(BfP);

                // Adds the offset to the zone centre, so an easting equal to the false easting
                // returns the centre longitude.
                double flaeng_lg = mittel_meri_grad + toDegrees(D2);


                // Latitude first, longitude second, as the GPS_POSITION constructor expects.
                return new GPS_POSITION(flaeng_br, flaeng_lg);


            }
        }

        /// <summary>
        /// Mercator on a sphere of radius ellipsoid.axis, plus great-circle distance, bearing and
        /// destination formulas on the same sphere. Only axis is read from the ellipsoid.
        /// </summary>
        private static class Spherical_Conversion
        {
            /// <summary>
            /// Both projected coordinates are clamped to ±MAXEXTENT.
            /// </summary>
            private const double MAXEXTENT = 20037508.342789244;
            internal static GPS.GPS_UTM_POSITION LatitudeLongitudeToNorthingEasting(GPS.ELLIPSOID ellipsoid, GPS.GPS_POSITION pos)
            {
                // x is arc length along the equator: longitude 90° gives 6378137·π/2 ≈ 10018754 m.
                double X = ellipsoid.axis * Globals.DegreesToRadians(pos.Longitude);
                // y = a·ln(tan(π/4 + φ/2)): 0 at the equator and unbounded toward the poles, so
                // the clamp below keeps it finite.
                double Y = ellipsoid.axis * Math.Log(Math.Tan(Math.PI / 4.0 + (0.5 * Globals.DegreesToRadians(pos.Latitude))));
                // Clamping keeps y finite at ±90°, where the logarithm has no finite value.
                X = Math.Min(MAXEXTENT, Math.Max(-MAXEXTENT, X));
                Y = Math.Min(MAXEXTENT, Math.Max(-MAXEXTENT, Y));
                return new GPS_UTM_POSITION(X, Y);
            }
            internal static GPS_POSITION NorthingEastingToLatitudeLongitude(GPS.ELLIPSOID ellipsoid, GPS_UTM_POSITION pos)
            {
                // The inverse neither clamps nor applies a false easting or northing, so an
                // easting of 10018754 on axis 6378137 gives longitude 90°.
                double lon = Globals.RadiansToDegrees(pos.Easting / ellipsoid.axis);
                // Latitude from northing: π/2 − 2·atan(e^(−y/a)), which gives 0 for y = 0.
                double lat = Globals.RadiansToDegrees(Math.PI / 2 - (2 * Math.Atan(Math.Exp(-pos.Northing / ellipsoid.axis))));
                return new GPS_POSITION(lat, lon);
            }
            //http://www.codeproject.com/Tips/633724/Distance-between-Two-Global-Points-using-Latitude
            internal static double Distance(GPS.ELLIPSOID ellipsoid, GPS.GPS_POSITION pos1, GPS.GPS_POSITION pos2)
            {
                // Haversine distance on a sphere whose radius is the semi-major axis; one degree
                // of longitude along the equator gives about 111319 m for axis 6378137.
                double lat1 = Globals.DegreesToRadians(pos1.Latitude);
                double lon1 = Globals.DegreesToRadians(pos1.Longitude);
                double lat2 = Globals.DegreesToRadians(pos2.Latitude);
                double lon2 = Globals.DegreesToRadians(pos2.Longitude);

                double dLat = lat2 - lat1;
                double dLon = lon2 - lon1;

                // a is the haversine of the central angle between the two points.
                double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

                // Central angle in radians, taken as twice atan2 of √a and √(1 − a).
                double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

                // Arc length is the central angle times the axis, in the axis unit.
                double d = ellipsoid.axis * c;

                return d;
            }
            //http://www.codeproject.com/Tips/392065/Calculate-Direction-using-Latitude-and-Longitude-i
            internal static double GetAngle(GPS.ELLIPSOID ellipsoid, GPS.GPS_POSITION pos1, GPS.GPS_POSITION pos2)
            {
                // Returns an angle in radians equal to π/2 minus the initial great-circle bearing,
                // up to FixAngle's wrapping; GPS_MAP.GetPolar turns it back into the bearing.
                double lat1 = Globals.DegreesToRadians(pos1.Latitude);
                double lat2 = Globals.DegreesToRadians(pos2.Latitude);
                double dLon = Globals.DegreesToRadians(pos2.Longitude - pos1.Longitude);

                // East component of the direction toward pos2.
                double y = Math.Sin(dLon) * Math.Cos(lat2); ;
                double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
                // Initial bearing from pos1 toward pos2, clockwise from north; due east along the
                // equator gives π/2.
                double z = Math.Atan2(y, x);
                // Turns the bearing into an angle counted counterclockwise from east; the 2π
                // subtraction is then wrapped by FixAngle.
                z = 1.5707963267948 - z;
                z -= 6.2831853071796;
                z = Globals.FixAngle(z);
                return z;
            }
            /// <summary>
            /// Destination point from a start position, a bearing in degrees clockwise from north,
            /// and a distance in the axis unit, on the sphere of radius axis.
            /// </summary>
            internal static GPS_POSITION Polar(GPS.ELLIPSOID ellipsoid, GPS.GPS_POSITION pos, double bearing, double distance)
            {
                // R is the angular distance in radians; 111319 m on axis 6378137 is about 0.01745
                // rad, one degree.
                double R = distance / ellipsoid.axis;
                double brng = Globals.DegreesToRadians(bearing);
                double lat1 = Globals.DegreesToRadians(pos.Latitude);
                double lon1 = Globals.DegreesToRadians(pos.Longitude);

                // Destination latitude by the spherical law of cosines along the bearing.
                double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(R) + Math.Cos(lat1) * Math.Sin(R) * Math.Cos(brng));
                double y = Math.Cos(R) - Math.Sin(lat1) * Math.Sin(lat2);

                double x = Math.Sin(brng) * Math.Sin(R) * Math.Cos(lat1);
                // Longitude change from atan2 of the east term and the remaining north term. The
                // result is wrapped into −180..180: 190° becomes (190 + 540) mod 360 − 180 =
                // −170°.
                double lon2 = lon1 + Math.Atan2(x, y);
                // normalize to −180..+180
                return new GPS_POSITION(Globals.RadiansToDegrees(lat2), (Globals.RadiansToDegrees(lon2) + 540) % 360 - 180);
            }
        }

        #region COM VISIBLE INTERFACES
        /// <summary>
        /// GPS_MAP definition that is visible from other programming languages
        /// </summary>
        [ComVisible(true)]
        [Guid("189629B4-38BD-4664-9C00-6467FAA70A19")]
        public interface IGPS_MAP
        {
            /// <summary>
            /// Returns the projection string used for this gps map.
            /// </summary>
            string ProjectionString { get; }
            /// <summary>
            /// Returns the gps location of the specified world point
            /// </summary>
            /// <param name="pt"></param>
            /// <returns></returns>
            GPS_POSITION GPS_AtPoint(gPoint pt);
            /// <summary>
            /// Returns the world point coresponding to the gps position.
            /// </summary>
            /// <param name="gps"></param>
            /// <returns></returns>
            gPoint PointAt_GPS(GPS_POSITION gps);
            /// <summary>
            /// Returns a clone of the current object
            /// </summary>
            GPS_MAP Clone();

            /// <summary>
            /// Returns the angle and distance (in degrees and meters) of the two gps positions
            /// </summary>
            /// <param name="gps1"></param>
            /// <param name="gps2"></param>
            /// <returns></returns>
            Vector GetPolar(GPS_POSITION gps1, GPS_POSITION gps2);
            /// <summary>
            /// Initializes the object with the specified parameters.
            /// </summary>
            /// <param name="ellipsoid">The ellipsoid parameters</param>
            /// <param name="g1">The first grip gps coordinate</param>
            /// <param name="g2">The second grip gps coordinate.</param>
            /// <param name="p1">The first grip world coordinate.</param>
            /// <param name="p2">The second grip world coordinate.</param>
            void Init(string ellipsoid, GPS.GPS_POSITION g1, GPS.GPS_POSITION g2, gPoint p1, gPoint p2);
            /// <summary>
            /// Initializes a GPS_MAP object
            /// </summary>
            /// <param name="ProjectedCoordinateSystemName">The name of the Project Coordinate System to use</param>
            /// <param name="GeographicCoordinateSystemName"></param>
            /// <param name="DatumName"></param>
            /// <param name="SpheroidName"></param>
            /// <param name="SemimajorAxis"></param>
            /// <param name="InverseFlattening"></param>
            /// <param name="False_Easting"></param>
            /// <param name="False_Northing"></param>
            /// <param name="Central_Meridian"></param>
            void Init(
                    string ProjectedCoordinateSystemName,
                    string GeographicCoordinateSystemName,
                    string DatumName,
                    string SpheroidName,

                    double SemimajorAxis,
                    double InverseFlattening,
                    double False_Easting,
                    double False_Northing,
                    double Central_Meridian);
        }
        /// <summary>
        /// GPS_POSITION definition that is visible from other programming languages
        /// </summary>
        [ComVisible(true)]
        [Guid("67479E65-D564-47ff-9145-3008DF4C72C9")]
        public interface IGPS_POSITION
        {
            /// <summary>
            /// Returns or sets the latitude of the GPS position in degrees.
            /// </summary>
            double Latitude { get; set;}
            /// <summary>
            /// Returns or sets the longitude of the GPS position in degrees.
            /// </summary>
            double Longitude { get; set;}
        }
        #endregion

        #region GPS_RECEIVER
        /// <summary>
        /// A class that reads GPS data from the GPS receiver
        /// </summary>
        public class Receiver:IDisposable
        {
            /// <summary>
            /// Describes the data that are available using the Receiver class
            /// </summary>
            [Flags]
            public enum GPS_VALIDFIELDS
            {
                /// <summary>
                /// None of the data is valid
                /// </summary>
                GPS_VALID_NONE = 0,
                /// <summary>
                /// UTCTime is valid
                /// </summary>
                GPS_VALID_UTC_TIME = 1,
                /// <summary>
                /// Position is valid
                /// </summary>
                GPS_VALID_POSITION = 2 | 4,
                /// <summary>
                /// Speed is valid
                /// </summary>
                GPS_VALID_SPEED = 8,
                /// <summary>
                /// Heading is valid
                /// </summary>
                GPS_VALID_HEADING = 16,
            }
            /// <summary>
            /// Flags for the values parsed since the last reset. Parsing only adds bits, and reset
            /// clears them all at once.
            /// </summary>
            GPS_VALIDFIELDS mValidFields = GPS_VALIDFIELDS.GPS_VALID_NONE;
            /// <summary>
            /// Defines whether the GPS data is valid or not
            /// </summary>
            public GPS_VALIDFIELDS ValidFields
            {
                get
                {
                    return mValidFields;
                }
            }
            /// <summary>
            /// Tracks only whether any checksum-valid sentence has arrived; IsDataReceived reads
            /// it.
            /// </summary>
            private enum GPS_DATAFLAG
            {
                GPS_DATA_FLAGS_HARDWARE_ON = 0,
                GPS_DATA_FLAGS_HARDWARE_OFF = 1
            }

            /// <summary>
            /// Port settings are applied in Start, and the same SerialPort object is reused across
            /// Start/Stop cycles.
            /// </summary>
            private SerialPort comport = new SerialPort();
            /// <summary>
            /// Text received but not yet parsed. The DataReceived handler appends to it, and each
            /// timer tick consumes complete sentences and keeps any partial tail for the next tick.
            /// </summary>
            private string instring = "";
            /// <summary>
            /// A Windows Forms timer raises Tick through the message loop of the thread that
            /// created it, so parsing and OnPositionChanged run there rather than on the serial
            /// port's event thread.
            /// </summary>
            private System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();

            /// <summary>
            /// Defines the position changed event
            /// </summary>
            /// <param name="sender"></param>
            public delegate void PositionChangedDelegate(Receiver sender);
            /// <summary>
            /// A position changed event
            /// </summary>
            public event PositionChangedDelegate OnPositionChanged;

            /// <summary>
            /// Off until a sentence passes its checksum; reset turns it off again.
            /// </summary>
            GPS_DATAFLAG Flags = GPS_DATAFLAG.GPS_DATA_FLAGS_HARDWARE_OFF;
            DateTime mUTCTime = DateTime.MinValue;
            /// <summary>
            /// A single instance updated in place. Position returns this same object, so a held
            /// reference sees later positions and the zeros written by reset.
            /// </summary>
            GPS.GPS_POSITION mposition = new GPS.GPS_POSITION();
            double mSpeed = 0;
            double mHeading = 0;

            /// <summary>
            /// Starts reading data from the specified com port.
            /// </summary>
            /// <param name="portname">The name of the com port to read.(i.e. COM4)</param>
            /// <param name="timeinterval">The interval the com port should be read.</param>
            public void Start(string portname, int timeinterval)
            {
                // A second Start while the port is open is ignored, so the first port name and
                // interval stay in effect.
                if (IsOpen) return;
                // Non-positive intervals fall back to 100 ms.
                if (timeinterval <= 0) timeinterval = 100;

                try
                {
                    // Fixed at 4800 baud, 8 data bits, no parity and one stop bit.
                    comport.PortName = portname;
                    comport.BaudRate = 4800;
                    comport.Parity = Parity.None;
                    comport.DataBits = 8;
                    comport.StopBits = StopBits.One;

                    // The timer starts before the port opens. A tick with an empty buffer fails
                    // the checksum test on an empty string and changes nothing.
                    mTimer.Interval = timeinterval;
                    mTimer.Tick += new EventHandler(mTimer_Tick);
                    mTimer.Enabled = true;
                    instring = "";

                    // DataReceived appends every readable character to instring; parsing happens
                    // only on timer ticks.
                    comport.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(HandleGPSstring);
                    comport.Open();
                }
                catch
                {
                    // On any exception Stop is called, and Stop acts only when the port reports
                    // open.
                    Stop();
                }
            }

            /// <summary>
            /// Stops reading the com port.
            /// </summary>
            public void Stop()
            {
                // Does nothing while the port is closed, including after a Start whose open
                // failed.
                if (!IsOpen) return;
                mTimer.Enabled = false;
                mTimer.Tick-=new EventHandler(mTimer_Tick);
                // Removing a new delegate instance detaches the handler Start attached, because
                // delegates compare equal by target and method.
                comport.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(HandleGPSstring);
                try
                {
                    comport.Close();
                }
                catch { }
                // Unparsed text is discarded and all values reset, so a later Start begins from an
                // empty state.
                instring = "";
                reset();
            }
            /// <summary>
            /// Resets all GPS data.
            /// </summary>
            public void reset()
            {
                // Clears the valid flags, the hardware flag, time, speed and heading, and zeroes
                // the shared position in place without raising OnPositionChanged.
                mValidFields=GPS_VALIDFIELDS.GPS_VALID_NONE;
                Flags = GPS_DATAFLAG.GPS_DATA_FLAGS_HARDWARE_OFF;
                mUTCTime = DateTime.MinValue;
                mposition.Latitude = mposition.Longitude = 0;
                mSpeed = 0;
                mHeading = 0;
            }
            private void HandleGPSstring(object sender, EventArgs e)
            {
                // SerialPort raises DataReceived on its own thread; ReadExisting takes whatever
                // characters are buffered, which may end mid-sentence.
                instring += comport.ReadExisting();
            }
            /// <summary>
            /// Defines whether the com port is open or not.
            /// </summary>
            public bool IsOpen
            {
                get
                {
                    // Reflects the SerialPort state, so it is false before Start, after Stop and
                    // after a failed open.
                    return comport.IsOpen;
                }
            }
            /// <summary>
            /// Defines whether valid data have been received from the GPS receiver
            /// </summary>
            public bool IsDataReceived
            {
                get
                {
                    // True from the first checksum-valid sentence of any type until reset or Stop.
                    return Flags == GPS_DATAFLAG.GPS_DATA_FLAGS_HARDWARE_ON;
                }
            }

            private void mTimer_Tick(object sender, EventArgs e)
            {
                // The append handler is detached during the parse and reattached afterwards; bytes
                // that arrive in between remain in the port for a later ReadExisting call.
                comport.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(HandleGPSstring);
                // Passed by ref so the unparsed tail is written back into instring.
                ParseComPortString(ref instring);
                comport.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(HandleGPSstring);
            }

            /// <summary>
            /// The UTC time acquired through the GPS receiver
            /// </summary>
            public DateTime UTCTime
            {
                get
                {
                    return mUTCTime;
                }
            }
            /// <summary>
            /// The position acquired through the GPS receiver
            /// </summary>
            public GPS.GPS_POSITION Position
            {
                get
                {
                    return mposition;
                }
            }
            /// <summary>
            /// The speed acquired through the GPS receiver
            /// </summary>
            public double Speed
            {
                get
                {
                    return mSpeed;
                }
            }
            /// <summary>
            /// The heading acquired through the GPS receiver
            /// </summary>
            public double Heading
            {
                get
                {
                    return mHeading;
                }
            }

            /// <summary>
            /// Takes text shaped dd°mm.mmmm"H, as built by the sentence parsers, where H is the
            /// hemisphere letter. Returns decimal degrees, latitude first: 31°13.36918"N gives 31 +
            /// 13.36918/60 = 31.222820. A missing ° or " makes Substring throw.
            /// </summary>
            private double[] ParseLatitudeLongitude(string Latitude, string Longitude)
            {

                double NewLat = 0;
                double NewLon = 0;

                //176000.00;8305.3187;N;07434.8594;W
                NewLat = Convert.ToDouble(Latitude.Substring(0, Latitude.IndexOf("°")), Activator.GetNumberFormat());
                NewLon = Convert.ToDouble(Longitude.Substring(0, Longitude.IndexOf("°")), Activator.GetNumberFormat());

                // After the ° sign, the rest holds the minutes and the hemisphere letter.
                Latitude = Latitude.Substring(Latitude.IndexOf("°") + 1);
                Longitude = Longitude.Substring(Longitude.IndexOf("°") + 1);

                // Minutes are divided by 60 and added to the whole degrees.
                NewLat += (Convert.ToDouble(Latitude.Substring(0, Latitude.IndexOf("\"")), Activator.GetNumberFormat()) / 60);
                NewLon += (Convert.ToDouble(Longitude.Substring(0, Longitude.IndexOf("\"")), Activator.GetNumberFormat()) / 60);

                Latitude = Latitude.Substring(Latitude.IndexOf("\"") + 1);
                Longitude = Longitude.Substring(Longitude.IndexOf("\"") + 1);

                // Only an exact S or W negates; any other remaining text leaves the value
                // positive.
                if (Latitude == "S") NewLat = 0 - NewLat;
                if (Longitude == "W") NewLon = 0 - NewLon;
                return new double[] { NewLat, NewLon };

            }

            /// <summary>
            /// Should not be called explicitly, handles received nmea strings.
            /// </summary>
            /// <param name="str"></param>
            public void ParseComPortString(ref string str)
            {
                //cleanup the beginning of the string
                int idx = str.IndexOf('$');
                // Drops any text before the first $; when there is no $, the text is kept as is.
                if (idx >= 0)
                    str = str.Substring(idx);

                // CR and LF both split, so a CRLF ending leaves an empty piece, which is skipped.
                string[] sentences=str.Split(new char[] { '\r', '\n' });

                if (sentences.Length > 0)
                {
                    // Every piece except the last ended with a line break and is parsed; pieces
                    // that fail are dropped.
                    for (int i = 0; i < sentences.Length - 1; i++)
                    {
                        string sentence = sentences[i];
                        if (sentence != "")
                            Parse(sentence);
                    }
                    // The last piece may be incomplete. It stays in the buffer unless it already
                    // passes the checksum and is parsed, in which case the buffer is emptied. For
                    // "$GPRMC,...*77\r\n$GPGG" the RMC sentence is parsed, the empty piece is
                    // skipped and "$GPGG" is kept for the next tick.
                    str = sentences[sentences.Length - 1];
                    if (Parse(str))
                    {
                        str = "";
                    }
                        
                    
                }
            }

            bool Parse(string sentence)
            {
                // Sentences that fail the checksum are dropped without changing any state.
                if (!IsValid(sentence)) return false;

                // Set for any checksum-valid sentence, including types that are not parsed.
                Flags = GPS_DATAFLAG.GPS_DATA_FLAGS_HARDWARE_ON;
                string[] Words = GetWords(sentence);

                if (Words.Length == 0) return false;
                // Only $GPRMC and $GPGGA are read. Other identifiers still return true, and the
                // parsers' own return values are discarded.
                switch (Words[0])
                {
                    case "$GPRMC":
                        ParseGPRMC(Words);
                        break;
                    case "$GPGGA":
                        ParseGPGGA(Words);
                        break;
                }
                return true;
            }

            /// <summary>
            /// Cuts at the first * so the checksum is not part of the last word, then splits on
            /// commas. It is called only after IsValid has passed.
            /// </summary>
            private string[] GetWords(string sentence)
            {
                //Get rid of the *checksum
                sentence = sentence.Substring(0, sentence.IndexOf("*"));

                return sentence.Split(',');
            }
            /// <summary>
            /// Reads time, status, position, speed and heading from a recommended-minimum sentence,
            /// and needs at least 11 words. From the sample in the comments,
            /// 3113.36918,N,12118.38671,E becomes latitude 31.222820 and longitude 121.306445.
            /// </summary>
            private bool ParseGPRMC(string[] Words)
            {
                double[] pos = null;
                //$GPRMC,060236.00,A,3113.36918,N,12118.38671,E,0.359,,170323,,,A*77
                //$GPRMC Word,0 - the type of message	
                //UTC Time,   1 - the UTC hours, minutes, seconds 
                //Status,     2 - the status A=OK, V=navigation receiver warning
                //Latitude,   3 - the latitude ddmm.mmmm
                //N,          4 - N/S
                //Longitude,  5 - longitude dddmm.mmmm
                //W,          6 - E/W
                //Speed,      7 - speed in knots
                //Track,      8 - Track made good in degrees True
                //Date,       9 - Date 
                //Magnetic,   10 - Magnetic variation in degress
                //,            - E
                //,11          - w
                //* Checksum 12 

                if (Words.Length < 11) return false;
                // hhmmss.ss: hours, minutes and seconds come from fixed positions, and anything
                // after the seventh character is taken as milliseconds; 060236.00 gives 06:02:36
                // and 0 ms.
                if (Words[1] != "")
                {
                    int UTCHours = Convert.ToInt32(Words[1].Substring(0, 2));
                    int UTCMinutes = Convert.ToInt32(Words[1].Substring(2, 2));
                    int UTCSeconds = Convert.ToInt32(Words[1].Substring(4, 2));
                    int UTCmS = 0;

                    if (Words[1].Length > 7)
                        UTCmS = Convert.ToInt32(Words[1].Substring(7));

                    //breaks past midnight :-(		
                    DateTime date = DateTime.Now.ToUniversalTime();
                    // The date comes from the local clock converted to UTC, combined with the time
                    // of day from the sentence.
                    DateTime newDate = new DateTime(date.Year,date.Month,date.Day,UTCHours, UTCMinutes, UTCSeconds, UTCmS);
                    mUTCTime = newDate;

                    mValidFields |= GPS_VALIDFIELDS.GPS_VALID_UTC_TIME;
                }
                // Status V returns after the time is stored but before position, speed and heading
                // are read; A and any other value continue.
                if (Words[2] != "")
                {
                    string Status = Words[2];
                    if (Status == "A")
                        ;
                    else if (Status == "V")
                        return false;
                }

                // The non-short-circuit & evaluates all four tests; position is read only when
                // latitude, its hemisphere, longitude and its hemisphere are all present.
                if (Words[3] != "" & Words[4] != "" & Words[5] != "" & Words[6] != "")
                {
                   
                    // Latitude has two degree digits and longitude three, and the rest is minutes;
                    // 3113.36918 with N becomes 31°13.36918"N.
                    string Lat = Words[3].Substring(0, 2) + "°";
                    Lat += Words[3].Substring(2) + "\"";
                    Lat += Words[4];

                    string Lon = Words[5].Substring(0, 3) + "°";
                    Lon += Words[5].Substring(3) + "\"";
                    Lon += Words[6];

                    pos = ParseLatitudeLongitude(Lat,Lon);

                }

                if (Words[7] != "")
                {
                    // Speed is stored as sent, in knots per the field list, with no unit
                    // conversion.
                    mSpeed = double.Parse(Words[7], Activator.GetNumberFormat());
                    mValidFields |=GPS_VALIDFIELDS.GPS_VALID_SPEED;
                }
                if (Words[8] != "")
                {
                    // Track made good in degrees, stored as the heading.
                    double course = double.Parse(Words[8], Activator.GetNumberFormat());
                    mHeading = course;
                    mValidFields |= GPS_VALIDFIELDS.GPS_VALID_HEADING;
                }
                // The position flag is set whenever a position is parsed. The stored position and
                // the event change only when a coordinate is not equal by Globals.AreEqual.
                if (pos != null)
                {
                    //check position 
                    mValidFields |= GPS_VALIDFIELDS.GPS_VALID_POSITION;

                    if (!Globals.AreEqual(pos[0], mposition.Latitude) ||
                        !Globals.AreEqual(pos[1], mposition.Longitude))
                    {
                        mposition.Latitude = pos[0];
                        mposition.Longitude = pos[1];
                        if (OnPositionChanged != null)
                            OnPositionChanged(this);
                    }


                }
                return true;
            }

            /// <summary>
            /// Reads time and, when the quality checks pass, position from a fix-data sentence, and
            /// needs at least 12 words. Speed and heading are not in this sentence, so they keep
            /// their values.
            /// </summary>
            private bool ParseGPGGA(string[] Words)
            {
                //$GPGGA,232600.00,2710.7178,N,03256.3603,E,1,07,1.0,3.0,M,-17.0,M,,*45:
                //$GPGGA Word,0 - the type of message	
                //UTC Time,   1 - the UTC hours, minutes, seconds 
                //Latitude,   2 - the latitude ddmm.mmmm
                //N,          3 - N/S
                //Longitude,  4 - longitude dddmm.mmmm
                //E,          5 - E/W
                //GPS,        6 - GPS quality indicator (0=Invalid, 1=GPS fix, 2=Diff. GPS fix)
                //Satellites, 7 - Number of satellites in use, 0-12
                //HDOP,       8 - horizontal dilation of precision 
                //              (~1;PositionAccuracy..2=Medium, 3=Fair, 4=Poor, 
                //                                 5=Very Poor, 6=Unknown)
                //Altitude,   9 - Altitude (relative to mean sea level)
                //m,          10 - units (m)
                //Undulation, 11 - altitude of geoid (mean sea level) above WGS-84 ellipsoid
                //m,          12 - units (m)
                //blank,      13 - one blank field for time in seconds since last DGPS 

                if (Words.Length < 12) return false;
                // Both stay 0 when their fields are empty, which rejects the position below.
                int GPSQuality = 0;
                int Satellites = 0;

                if (Words[1] != "")
                {

                    int UTCHours = Convert.ToInt32(Words[1].Substring(0, 2));
                    int UTCMinutes = Convert.ToInt32(Words[1].Substring(2, 2));
                    int UTCSeconds = Convert.ToInt32(Words[1].Substring(4, 2));
                    int UTCmS = 0;

                    if (Words[1].Length > 7)
                        UTCmS = Convert.ToInt32(Words[1].Substring(7));
                    //breaks past midnight :-(
                    DateTime date = DateTime.Now.ToUniversalTime();
                    DateTime newDate = new DateTime(date.Year, date.Month, date.Day, UTCHours, UTCMinutes, UTCSeconds, UTCmS);
                    mUTCTime = newDate;

                    mValidFields |= GPS_VALIDFIELDS.GPS_VALID_UTC_TIME;
                }
                double[] pos = null;
                // Same degree-and-minute layout as ParseGPRMC, but one word earlier because there
                // is no status field. From the sample, 2710.7178,N gives 27.178630 and
                // 03256.3603,E gives 32.939338.
                if (Words[2] != "" & Words[3] != "" & Words[4] != "" & Words[5] != "")
                {
                   
                    string Lat = Words[2].Substring(0, 2) + "°";
                    Lat += Words[2].Substring(2) + "\"";
                    Lat += Words[3];

                    string Lon = Words[4].Substring(0, 3) + "°";
                    Lon += Words[4].Substring(3) + "\"";
                    Lon += Words[5];

                    pos = ParseLatitudeLongitude(Lat, Lon);
                    
                }

                // A non-numeric quality or satellite count makes Int32.Parse throw.
                if (Words[6] != "")
                    GPSQuality = Int32.Parse(Words[6]);
                if (Words[7] != "")
                    Satellites = Int32.Parse(Words[7]);
                
                // Position is accepted only with quality above 0 and at least 3 satellites, so the
                // sample's 1 and 07 pass. Otherwise the parsed coordinates are discarded, while
                // the time already read stays.
                if (pos != null && GPSQuality > 0 && Satellites >= 3)
                {
                    //check position 
                    mValidFields |= GPS_VALIDFIELDS.GPS_VALID_POSITION;
                    if (!Globals.AreEqual(pos[0], mposition.Latitude) ||
                        !Globals.AreEqual(pos[1], mposition.Longitude))
                    {
                        mposition.Latitude = pos[0];
                        mposition.Longitude = pos[1];
                        if (OnPositionChanged != null)
                            OnPositionChanged(this);
                      
                    }
                }

                return true;
            }
            /// <summary>
            /// Compares everything after the first * with the computed two-digit uppercase hex
            /// checksum. Lowercase hex digits, or trailing text after the checksum, fail the test;
            /// without a *, the whole sentence is compared.
            /// </summary>
            private static bool IsValid(string sentence)
            {
                return sentence.Substring(sentence.IndexOf("*") + 1) == GetChecksum(sentence);
            }
            /// <summary>
            /// XOR of every character before the first *, skipping $ signs wherever they appear.
            /// </summary>
            private static string GetChecksum(string sentence)
            {
                int checksum = 0;

                foreach (char c in sentence)
                {
                    // Stop processing before the asterisk
                    if (c == '*')
                        break;
                    switch (c)
                    {
                        case '$':
                            // Ignore the dollar sign
                            break;
                        // Starting from 0, the first-value branch gives the same result as the XOR
                        // branch, since x XOR 0 = x; when the running value returns to 0, the next
                        // character takes that branch again with the same result.
                        default:
                            // Is this the first value for the checksum?
                            if (checksum == 0)
                            {
                                // Yes. Set the checksum to the value	
                                checksum = Convert.ToByte(c);
                            }
                            else
                            {
                                // No. XOR the checksum with this character's value	
                                checksum = checksum ^ Convert.ToByte(c);
                            }
                            break;
                    }
                }

                // Return the checksum formatted as a two-character hexadecimal
                return checksum.ToString("X2");
            }
            /// <summary>
            /// String representation of the object.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Reports Closed whenever the port is not open.
                if (!IsOpen)
                    return "Closed";
                string str="\n";
                // Each value is listed only when its valid bit is set, and the time is shown
                // converted to local time.
                if ((this.ValidFields & GPS_VALIDFIELDS.GPS_VALID_POSITION) != 0)
                    str += "POSITION: " + Position.ToString() + "\n";
                if ((this.ValidFields & GPS_VALIDFIELDS.GPS_VALID_HEADING) != 0)
                    str += "HEADING : " + Serializer.DoubleToString(Heading, "0.0000") + "\n";
                if ((this.ValidFields & GPS_VALIDFIELDS.GPS_VALID_SPEED) != 0)
                    str += "SPEED : " + Serializer.DoubleToString(Speed, "0.00") + "\n";
                if ((this.ValidFields & GPS_VALIDFIELDS.GPS_VALID_UTC_TIME) != 0)
                    str += "TIME : " + UTCTime.ToLocalTime().ToString() + "\n";

                return str;
            }
            #region IDisposable Members
            /// <summary>
            /// Dispose object
            /// </summary>
            public void Dispose()
            {
                // Disposing only stops reading; the same object can be started again.
                Stop();
            }

            #endregion
        }
        #endregion
    }
}
