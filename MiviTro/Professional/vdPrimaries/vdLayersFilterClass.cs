/*
 * Holds a set of layer criteria as strings and uses them in two ways: IsLayerAcceptable tests a
 * vdLayer against every criterion, and ToDXFstring writes them out as one AND-joined expression.
 * An empty string means no constraint for that property, and the state criteria take "true" or
 * "false" in any letter case. The Name setter compiles the wildcard pattern into a regex in
 * mFixedName and sets the reverse flag, which name matching later reads. Those two fields
 * therefore match Name only after the setter has run. Serialize and DeSerialize move only the raw
 * strings.
 */
using System;
using System.Collections.Generic;
using MiviTro.Geometry;
using System.Text.RegularExpressions;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    ///<summary>
    ///MiviTro.Professional.vdPrimaries.vdLayersFilterClass class the vdLayersFilterClass class represents the .Net class and the IvdLayersFilterClass the COM equivelent interface.
    ///</summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Professional.vdPrimaries.IvdLayersFilterClass))]
    [Guid("F09AB623-B783-454a-9BB3-F8CE98ED8BB0")]
    public class vdLayersFilterClass : IvdLayersFilterClass, IVDSerialise
    {
        string mFrozen = "";
        string mLock = "";
        string mOn = "";
        string mPlot = "";
        string mName = "";
        /// <summary>
        /// Regex form of mName built by FixSearchstr, or "*" when the name is blank.
        /// </summary>
        string mFixedName = "";
        string mPenColor = "";
        string mLineType = "";
        string mLineWeight = "";
        /// <summary>
        /// Set by FixSearchstr when the pattern starts with "~", and read by IsFilterAcceptable to
        /// negate the match result.
        /// </summary>
        bool reverse = false;

        #region Constructor

        public vdLayersFilterClass()
        {
        }

        #endregion
        /// <summary>
        /// Builds clauses in a fixed order (name, on, frozen, lock, plot, color, linetype,
        /// lineweight) and puts " AND " before every clause after the first. For example, Name "A*"
        /// with Lock "True" gives NAME=="A*" AND LOCKED=="True". The raw Name text is written, not
        /// its regex form, and the result is "" when every criterion is empty.
        /// </summary>
        internal string ToDXFstring()
        {
            string str = "";
            if (Name != "")
                str += "NAME==\"" + Name + "\"";
            if (On != "")
            {
                if (str != "")
                    str += " AND ";
                // The On state is written inverted as an OFF clause, so On "false" yields
                // OFF=="True".
                if (string.Compare(On, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "OFF==\"True\"";
                else if (string.Compare(On, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "OFF==\"False\"";
            }
            if (Frozen != "")
            {
                if (str != "")
                    str += " AND ";
                if (string.Compare(Frozen, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "FROZEN==\"False\"";
                else if (string.Compare(Frozen, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "FROZEN==\"True\"";
            }
            if (Lock != "")
            {
                if (str != "")
                    str += " AND ";
                if (string.Compare(Lock, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "LOCKED==\"False\"";
                else if (string.Compare(Lock, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "LOCKED==\"True\"";
            }
            if (Plot != "")
            {
                if (str != "")
                    str += " AND ";
                if (string.Compare(Plot, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "PLOTTABLE==\"False\"";
                else if (string.Compare(Plot, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "PLOTTABLE==\"True\"";
            }
            if (PenColor != "")
            {
                if (str != "")
                    str += " AND ";
                // A numeric pen color is written one higher, so "5" becomes COLOR=="6"; any text
                // that does not parse as an integer is written unchanged.
                int colorIndex = 0;
                bool res = int.TryParse(PenColor, out colorIndex);
                if (res)
                    str += "COLOR==\"" + (++colorIndex).ToString() + "\"";
                else
                    str += "COLOR==\"" + PenColor.ToString() + "\"";
            }
            if (LineType != "")
            {
                if (str != "")
                    str += " AND ";
                string lineTypeStr = LineType.ToString();
                // "Solid" in any letter case is written as Continuous; every other linetype name
                // passes through as given.
                if (string.Compare(lineTypeStr, "Solid", StringComparison.InvariantCultureIgnoreCase) == 0)
                    lineTypeStr = "Continuous";
                str += "LINETYPE==\"" + lineTypeStr + "\"";
            }
            if (LineWeight != "")
            {
                if (str != "")
                    str += " AND ";
                // The three special weights are recognised by enum member name, ignoring case, and
                // map to fixed negative values.
                if (string.Compare(LineWeight, Professional.Constants.VdConstLineWeight.LW_DOCUMENTDEFAULT.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "LINEWEIGHT==\"-0.03\"";
                else if (string.Compare(LineWeight, Professional.Constants.VdConstLineWeight.LW_BYBLOCK.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "LINEWEIGHT==\"-0.02\"";
                else if (string.Compare(LineWeight, Professional.Constants.VdConstLineWeight.LW_BYLAYER.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                    str += "LINEWEIGHT==\"-0.01\"";
                else
                {
                    double lnWeightDbl = 0.0;
                    // Drops the first three characters, the "LW_" prefix the setter adds, and
                    // divides by 100: "LW_25" gives 25, then 0.25, written as "0.25". Text that
                    // fails to parse gets the same value used for LW_DOCUMENTDEFAULT.
                    string tmpStr = LineWeight.Substring(3, LineWeight.Length - 3);
                    bool res = double.TryParse(tmpStr, out lnWeightDbl);
                    if (res)
                    {
                        lnWeightDbl /= 100;
                        str += "LINEWEIGHT==\"" + lnWeightDbl.ToString("0.00") + "\"";
                    }
                    else
                        str += "LINEWEIGHT==\"-0.03\"";
                }
            }

            return str;
        }

        ///<summary>
        ///Gets or sets the Filter for the Layer Name (this is the only property for Dynamic layer(.dll) filter functionality.) .
        ///Layer Name supports wild letter and numeric spessifications similar to AutoCAD Script,see below:
        ///NOTE : Multiple filter items can be divided with ";"
        ///NOTE : Filter Clear will be '*'
        ///# Used to represent a digit 0 through 9.
        ///! Used to represent any single digit.
        ///@ Used to represent any single alphabet character. 
        ///. Used to represent any special character.
        ///~ Used to reverse the filter context.
        ///? Used to represent a single wildcard character.
        ///' Used to specify that trailing wildcard characters are treated literally.
        ///* Used to represent a wildcard pattern(string of characters).
        ///</summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("Name"),
        GlobalizedDescription("Get/Set the name to find while processing the filter.")]
        public string Name
        {
            get { return mName; }
            // Copies the string and rebuilds mFixedName and reverse. A null value clears mName but
            // leaves the compiled pattern and reverse as they were.
            set
            {
                if (value == null) { this.mName = null; return; }
                this.mName = new string(value.ToCharArray());
                mFixedName = FixSearchstr(mName);
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer State to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("Frozen"),
        GlobalizedDescription("Get/Set the frozen value to find.")]
        public string Frozen
        {
            get { return mFrozen; }
            set
            {
                mFrozen = value;
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer State to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("On"),
        GlobalizedDescription("Get/Set the On value to find.")]
        public string On
        {
            get { return mOn; }
            set
            {
                mOn = value;
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer State to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("Lock"),
        GlobalizedDescription("Get/Set the frozen value to find.")]
        public string Lock
        {
            get { return mLock; }
            set
            {
                mLock = value;
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer State to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("Plot"),
        GlobalizedDescription("Get/Set the Plot value to find.")]
        public string Plot
        {
            get { return mPlot; }
            set
            {
                mPlot = value;
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer LineWeight to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("LineWeight"),
        GlobalizedDescription("Get/Set the line weight of the layer to find.")]
        public string LineWeight
        {
            get { return mLineWeight; }
            set
            {
                // The value must not be null, since StartsWith would throw. A value without the
                // prefix, checked ignoring case, gets it added, so "25" becomes "LW_25"; "" stays
                // "", no constraint.
                mLineWeight = value;
                if (mLineWeight != "" && !mLineWeight.StartsWith("LW_", StringComparison.InvariantCultureIgnoreCase))
                    mLineWeight = "LW_" + mLineWeight;
            }
        }
        /// <summary>
        /// Gets or sets which vdLayer Linetype to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("LineType"),
        GlobalizedDescription("Get/Set the Linetype of the Layers to find.")]
        public string LineType
        {
            get { return mLineType; }
            set
            {
                mLineType = value;
            }
        }

        /// <summary>
        /// Gets or sets which vdLayer Pencolor to search vdLayers
        /// </summary>
        [GlobalizedCategory("Misc"),
        GlobalizedDisplayName("PenColor"),
        GlobalizedDescription("Get/Set the pencolor of the layers to find.")]
        public string PenColor
        {
            get { return mPenColor; }
            set
            {
                mPenColor = value;
            }
        }


        /// <summary>
        /// Turns the wildcard syntax into an anchored regex. Blank input, or the localized "Search"
        /// text, gives "*", which IsFilterAcceptable treats as match-all. The order of replacements
        /// matters: "." is translated before "*" and "?" add their own dots, so those dots stay
        /// regex wildcards. For example, "~A#*" sets reverse and becomes ^\s*A[0-9].*\s*$.
        /// </summary>
        private string FixSearchstr(string search)
        {
            // Reset on every call, so assigning a new name without "~" clears an earlier negation.
            reverse = false;
            search = search.Trim();
            if (search == GlobalizedDictionary.Dictionary["Search"])
                return "*";//*
            if (search == "")
                return "*";//*

            if (search.StartsWith("~"))
            {
                reverse = true;
                // Only leading tildes mark negation; a tilde later in the text becomes a ^ anchor
                // below.
                search = search.TrimStart(new char[] { '~' });
            }
            if (search.Contains("#"))
                search = search.Replace("#", "[0-9]");
            if (search.Contains("@"))
                search = search.Replace("@", "\\D");
            if (search.Contains("."))
                search = search.Replace(".", "\\W");
            if (search.Contains("*"))
                search = search.Replace("*", ".*");
            if (search.Contains("?"))
                search = search.Replace("?", ".");
            if (search.Contains("~"))
                search = search.Replace("~", "^");
            if (search.Contains("'"))
                search = search.Replace("'", "\\\\\\");
            // Anchors the pattern to the whole name while allowing surrounding whitespace, so
            // "A.*" matches "Abc" but not "xAbc".
            search = "^\\s*" + search + "\\s*$";
            return search;
        }

        /// <summary>
        /// The "*" and empty shortcuts accept any name before the regex runs, and the reverse flag
        /// from the last Name assignment inverts every other result.
        /// </summary>
        private bool IsFilterAcceptable(string layerName, string filter)
        {
            if (filter == "*") return true;//*
            if (filter == "") return true;//*

            bool res = false;
            try
            {
                // The match ignores case and culture, and Singleline lets a .* from a wildcard
                // also span newline characters in a name.
                res = Regex.IsMatch(layerName, filter,
                                     RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            }
            catch
            {
                // A pattern that Regex rejects with an exception falls back to a plain,
                // case-sensitive prefix test on the pattern text.
                res = layerName.StartsWith(filter);
            }
            if (reverse) return !res;
            return res;
        }

        /// <summary>
        /// Compares the layer's pen color text with PenColor, ignoring case. A numeric string is
        /// compared as text here, not incremented as in ToDXFstring.
        /// </summary>
        private bool isPencolorAcceptable(vdLayer layer)
        {
            if (this.PenColor == "") return true;
            if (string.Compare(layer.PenColor.ToString(), PenColor, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            return false;
        }
        private bool isLinetypeAcceptable(vdLayer layer)
        {
            if (this.LineType == "") return true;
            if (string.Compare(layer.LineType.ToString(), LineType, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            return false;
        }
        /// <summary>
        /// LineWeight holds the "LW_" form from its setter, so the text of the layer's value must
        /// carry the same prefix to match.
        /// </summary>
        private bool isLineWeightAcceptable(vdLayer layer)
        {
            if (this.LineWeight == "") return true;
            if (string.Compare(layer.LineWeight.ToString(), LineWeight, StringComparison.InvariantCultureIgnoreCase) == 0) return true;
            return false;
        }
        /// <summary>
        /// The four state checks share one rule: empty passes, "true" or "false" in any case must
        /// equal the layer flag, and any other text rejects every layer.
        /// </summary>
        private bool isLockAcceptable(vdLayer layer)
        {
            if (this.Lock == "") return true;
            if (string.Compare(Lock, "true", StringComparison.InvariantCultureIgnoreCase) == 0 && layer.Lock) return true;
            if (string.Compare(Lock, "false", StringComparison.InvariantCultureIgnoreCase) == 0 && !layer.Lock) return true;
            return false;
        }
        private bool isOnAcceptable(vdLayer layer)
        {
            if (this.On == "") return true;
            if (string.Compare(On, "true", StringComparison.InvariantCultureIgnoreCase) == 0 && layer.On) return true;
            if (string.Compare(On, "false", StringComparison.InvariantCultureIgnoreCase) == 0 && !layer.On) return true;
            return false;
        }
        private bool isFrozenAcceptable(vdLayer layer)
        {
            if (this.Frozen == "") return true;
            if (string.Compare(Frozen, "true", StringComparison.InvariantCultureIgnoreCase) == 0 && layer.Frozen) return true;
            if (string.Compare(Frozen, "false", StringComparison.InvariantCultureIgnoreCase) == 0 && !layer.Frozen) return true;
            return false;
        }
        private bool isPlotAcceptable(vdLayer layer)
        {
            if (this.Plot == "") return true;
            if (string.Compare(Plot, "true", StringComparison.InvariantCultureIgnoreCase) == 0 && layer.Plot) return true;
            if (string.Compare(Plot, "false", StringComparison.InvariantCultureIgnoreCase) == 0 && !layer.Plot) return true;
            return false;
        }
        /// <summary>
        /// Tests against the compiled pattern rather than the raw Name, so the Name setter must
        /// have run for the current value.
        /// </summary>
        private bool isNameAcceptable(vdLayer layer)
        {
            if (Name == "") return true;
            if (IsFilterAcceptable(layer.Name, mFixedName)) return true;
            return false;
        }

        /// <summary>
        /// Evaluate if a filter is acceptable on a layer
        /// </summary>
        /// <param name="layer">The layer to check if is filter is acceptable</param>
        /// <returns>True if acceptable else false</returns>
        public bool IsLayerAcceptable(vdLayer layer)
        {
            // Every criterion must pass, and && stops at the first failure, so a rejected name
            // skips all the other checks.
            if (isNameAcceptable(layer) &&
                isFrozenAcceptable(layer) &&
                isOnAcceptable(layer) &&
                isPlotAcceptable(layer) &&
                isLinetypeAcceptable(layer) &&
                isLineWeightAcceptable(layer) &&
                isLockAcceptable(layer) &&
                isPencolorAcceptable(layer))
                return true;

            return false;
        }
        /// <summary>
        /// True only when all eight criteria are empty strings; a null Name is not "" and so counts
        /// as set.
        /// </summary>
        public bool IsFilterEmpty()
        {
            if (Frozen == "" &&
                LineType == "" &&
                LineWeight == "" &&
                Lock == "" &&
                Plot == "" &&
                Name == "" &&
                On == "" &&
                PenColor == "")
                return true;
            return false;
        }
        #region IVDSerialise Members

        /// <summary>
        /// Writes only the eight raw strings; mFixedName and reverse are derived and are not
        /// stored.
        /// </summary>
        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(mName, "Name");
            serializer.Serialize(mPenColor, "PenColor");
            serializer.Serialize(mLineType, "LineType");
            serializer.Serialize(mLineWeight, "LineWeight");
            serializer.Serialize(mFrozen, "Frozen");
            serializer.Serialize(mLock, "Lock");
            serializer.Serialize(mOn, "On");
            serializer.Serialize(mPlot, "Plot");
        }

        /// <summary>
        /// Assigns fields directly, bypassing the setters, so Name does not rebuild mFixedName or
        /// reverse and LineWeight gets no "LW_" prefix. Returns false for any other field name.
        /// </summary>
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "Name")
                mName = (string)value;
            else if (fieldname == "PenColor")
                mPenColor = (string)value;
            else if (fieldname == "LineType")
                mLineType = (string)value;
            else if (fieldname == "LineWeight")
                mLineWeight = (string)value;
            else if (fieldname == "Frozen")
                mFrozen = (string)value;
            else if (fieldname == "Lock")
                mLock = (string)value;
            else if (fieldname == "On")
                mOn = (string)value;
            else if (fieldname == "Plot")
                mPlot = (string)value;
            else
                return false;

            return true;
        }

        #endregion
    }
}
