/*
 * Collects the outcome of a document comparison as eight selections, four per drawing (common,
 * exclusive, modified, incomparable), plus a difference count. The interface exposes them
 * read-only through explicit members, while the public fields stay writable for code in the same
 * assembly that fills them. Each selection is created with IgnoreGroups set to true.
 */
using System;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdObjects
{
    internal class vdCompareResults: IvdCompareResults
    {
        public vdSelection mDrawing1Common = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing1Exclusive = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing1Modified = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing1Incomparable = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing2Common = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing2Exclusive = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing2Modified = new vdSelection() { IgnoreGroups = true };
        public vdSelection mDrawing2Incomparable = new vdSelection() { IgnoreGroups = true };
        /// <summary>
        /// Starts at -1, which ToString prints as "Differences: -1" until a count is assigned.
        /// </summary>
        public int mNumberofDiffs = -1;

	    #region IvdCompareResults Members
	    vdSelection IvdCompareResults.Drawing1Common
	    {
		    get { return mDrawing1Common; }
	    }

	    vdSelection IvdCompareResults.Drawing1Exclusive
	    {
		    get { return mDrawing1Exclusive; }
	    }

	    vdSelection IvdCompareResults.Drawing1Modified
	    {
		    get { return mDrawing1Modified; }
	    }

        vdSelection IvdCompareResults.Drawing1Incomparable
        {
            get { return mDrawing1Incomparable; }
        }


        vdSelection IvdCompareResults.Drawing2Common
	    {
		    get { return mDrawing2Common; }
	    }

	    vdSelection IvdCompareResults.Drawing2Exclusive
	    {
		    get { return mDrawing2Exclusive; }
	    }

	    vdSelection IvdCompareResults.Drawing2Modified
	    {
		    get { return mDrawing2Modified; }
	    }

        vdSelection IvdCompareResults.Drawing2Incomparable
        {
            get { return mDrawing2Incomparable; }
        }

	    int IvdCompareResults.NumberofDiffs
	    {
		    get { return mNumberofDiffs; }
	    }

	    #endregion

        public override string ToString()
        {
            string rVal = string.Format("Differences: {0}", mNumberofDiffs);

            // The incomparable counts are appended only when either drawing has at least one; for
            // example, with 5 differences, 3 and 0 give "Differences: 5, Incomparables(drawing 1 /
            // drawing 2)=[3 / 0]".
            if (this.mDrawing1Incomparable.Count > 0 ||
                this.mDrawing2Incomparable.Count > 0)
            {
                rVal += string.Format(", Incomparables(drawing 1 / drawing 2)=[{0} / {1}]", this.mDrawing1Incomparable.Count, this.mDrawing2Incomparable.Count);
            }


            return rVal;
        }
    }
}
