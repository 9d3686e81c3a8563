/*
 * Lays a range of page blocks out in a new block and previews it at the cursor. CreateEntity picks
 * the page range from mPages and places the pages one after another, with mDistance between
 * neighbours, horizontally or vertically. Each page is an insert of its block, or, when mFullView
 * is false, a rectangle the size of the page's contents. The combined block is wrapped in an
 * insert at the origin with unit scale, and each mouse move sets that insert's insertion point.
 * Escape cancels.
 */
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;


namespace MiviTro.Professional.CommandActions
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("F1F03851-04E0-44B8-9D0F-689BF9EA282E")]
    internal class ActionCmdAttachPDFPages : ActionEntity
    {
        vdBlocks blks;
        vdBlock MainBlock;

        /// <summary>
        /// Stores all the layout options before building the preview, because CreateEntity reads
        /// every one of them.
        /// </summary>
        public ActionCmdAttachPDFPages(gPoint reference1, vdLayout layout, string fname, vdBlocks Blocks, double Distance, bool IsHorizontal, bool FullView, string Pages)
            : base(reference1, layout)
        {
            if (layout == null || layout.Document == null)
                FinishAction(this);
            this.ValueTypeProp = BaseAction.valueType._3DPOINT;
            mIsHorizontal = IsHorizontal;
            mDistance = Distance;
            mFullView = FullView;
            mPDFFilename = fname;
            mPages = Pages;
            blks = Blocks;
            CreateEntity();
        }

        void CreateEntity()
        {
            // The new block's name is the PDF file name without extension plus "_All".
            MainBlock = new vdBlock(Layout.Document, vdGlobals.GetFileNameWithoutExtension( mPDFFilename) + "_All");
            int count = 0;
            Box lastBB = null;
            gPoint lastPoint = null;
            int i0 = 0;
            int i1 = 0;
            // "All" in any letter case, or text without a dash, selects every block; "a-b" selects
            // the 1-based pages a to b.
            if (mPages.ToLower() == "all")
            {
                i0 = 0;
                i1 = blks.Count - 1;
            }
            else if (!mPages.Contains("-"))
            {
                i0 = 0;
                i1 = blks.Count - 1;
            }
            else
            {
                // Example: "2-4" gives i0 = 1 and i1 = 3. An i0 below zero is raised to 0, and an
                // i1 past the end is lowered to the last index. Any parse failure selects every
                // block.
                string[] s = mPages.Split(new char[] { '-' });
                if (s.Length != 2)
                {
                    i0 = 0;
                    i1 = blks.Count - 1;
                }
                try
                {
                    i0 = int.Parse(s[0]) - 1;
                    if (i0 < 0)
                        i0 = 0;
                    i1 = int.Parse(s[1]) - 1;
                    if (i1 >= blks.Count)
                        i1 = blks.Count - 1;
                }
                catch
                {
                    i0 = 0;
                    i1 = blks.Count - 1;
                }
            }

            for (int j = i0; j <= i1; j++)
            {
                vdBlock bl = blks[j];
                if (mFullView)
                {
                    vdInsert InsContainer = new vdInsert(Layout.Document);
                    InsContainer.Block = bl;
                    // Each page after the first is placed from the previous page's insertion point
                    // and bounding box. Horizontally it moves right by width plus mDistance;
                    // vertically it moves down by height plus mDistance. Example: a previous page
                    // at x=0 with width 10 and a distance of 1 puts the next page at x=11.
                    if (count > 0)
                    {
                        if (mIsHorizontal)
                            InsContainer.InsertionPoint = new gPoint(lastPoint.x + lastBB.Width + mDistance, lastPoint.y, lastPoint.z);
                        else
                            InsContainer.InsertionPoint = new gPoint(lastPoint.x, lastPoint.y - lastBB.Height - mDistance, lastPoint.z);
                    }
                    else
                        InsContainer.InsertionPoint = new gPoint();
                    MainBlock.Entities.AddItem(InsContainer);
                    lastBB = new Box(InsContainer.BoundingBox);
                    lastPoint = new gPoint(InsContainer.InsertionPoint);
                }
                else
                {
                    // Without full view, the page is drawn as an unrotated rectangle with the
                    // width and height of the block's entity bounding box.
                    vdRect InsContainer = new vdRect(Layout.Document);
                    if (count > 0)
                    {
                        if (mIsHorizontal)
                            InsContainer.InsertionPoint = new gPoint(lastPoint.x + lastBB.Width + mDistance, lastPoint.y, lastPoint.z);
                        else
                            InsContainer.InsertionPoint = new gPoint(lastPoint.x, lastPoint.y - lastBB.Height - mDistance, lastPoint.z);
                    }
                    else
                        InsContainer.InsertionPoint = new gPoint();
                    InsContainer.Rotation = 0;
                    Box gbb = bl.Entities.GetBoundingBox(true, false);
                    InsContainer.Width = gbb.Width;
                    InsContainer.Height = gbb.Height;
                    MainBlock.Entities.AddItem(InsContainer);
                    lastBB = new Box(InsContainer.BoundingBox);
                    lastPoint = new gPoint(InsContainer.InsertionPoint);
                }
                count++;
            }
            // Preview insert of the combined block at the origin, with rotation 0 and scale 1;
            // Entity returns it.
            mValue = new vdInsert(Layout.Document, MainBlock, new gPoint(), 0, 1, 1, 1);
        }
        /// <summary>
        /// These defaults are replaced by the constructor arguments.
        /// </summary>
        string mPDFFilename = "";
        double mDistance = 1;
        bool mIsHorizontal;
        bool mFullView;
        string mPages = "All";
        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }
        public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyValue == 27)//27==ESCAPE KEY
                CancelAction(this);
        }
        private vdInsert mValue;
        public override vdFigure Entity
        {
            get
            {
                return mValue;
            }
        }
        /// <summary>
        /// Moves the preview so the combined block follows the cursor; nothing happens if the
        /// preview was never built.
        /// </summary>
        protected override void OnMyPositionChanged(gPoint newPosition)
        {
            if (mValue == null)
                return;
            mValue.InsertionPoint = newPosition;
        }
    }
}
