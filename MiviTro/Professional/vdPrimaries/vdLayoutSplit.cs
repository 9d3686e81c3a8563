/*
 * Splits a layout's drawing area into up to four fixed viewports and keeps their sizes, visibility
 * and active state in step with a chosen split style. The four viewports are created once and held
 * in a locked collection that also serves as the layout's Entities. Changes of style, document or
 * owner run PrepareRenderStartDraw, which resets the render to a unit-high view centred on the
 * origin; ModifyViewports then recomputes each viewport's rectangle from SplitStyle and
 * SplitWindowSize. A double-click toggles maximizing a viewport, a click switches the active
 * viewport, Tab cycles it, and a press on the movable border starts a nested SplitAction whose
 * mouse-up turns the drop position into a new SplitWindowSize. While that action runs, a counter
 * makes the layout report paper space and no active viewport.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// The <see cref="MiviTro.Professional.vdPrimaries.vdLayoutSplit">vdLayoutSplit</see> class
    /// holds information for a single layout that split the draw window to many viewports.
    /// </summary>
    /// 
    /// <remarks>
    /// All viewports of the vdLayoutSplit are stored in 
    /// the <see cref="MiviTro.Professional.vdPrimaries.vdLayoutSplit.Entities">Entities</see> property.
    /// Only the 'ActiveViewPort' viewport accepts jobs.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("135F49DB-1D7A-43e4-889E-664315ACDCF4")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IvdLayoutSplit))]
    public class vdLayoutSplit : vdLayout, IvdLayoutSplit
    {
        /// <summary>
        /// Number of SplitAction instances now running. MouseDown increments it just before adding
        /// one and SplitAction.End decrements it; IsSplitAction is true while it is above zero.
        /// </summary>
        internal int mNumSplitActions = 0;
        /// <summary>
        /// Border width in pixels. ModifyViewports, outline drawing and border hit-testing read
        /// this field directly rather than the clamped SplitBorderWidth getter.
        /// </summary>
        private int mSplitWidth = 2;
        /// <summary>
        /// Fraction of the view width or height given to viewport 0 in the styles that use it. The
        /// default of 0.5 gives an even split.
        /// </summary>
        private double mSplitWindowSize = 0.5;
        private vdLayoutSplit.SplitStyleEnum mSplitStyle = vdLayoutSplit.SplitStyleEnum.Four_Equal;
        /// <summary>
        /// After InitializeFields this holds exactly MaxVports viewports. It is both the Entities
        /// collection and the storage behind the indexer.
        /// </summary>
        private vdEntities mViewPorts = new vdEntities();
        /// <summary>
        /// Fixed viewport count. Styles with fewer panes hide the surplus viewports instead of
        /// removing them, so indexes 0 to 3 always exist.
        /// </summary>
        private const int MaxVports = 4;
        #region init
        /// <summary>
        /// The default constractor
        /// </summary>
        public vdLayoutSplit()
        {
            // Builds the four viewports before any document is attached, so the chained
            // constructors below can index them at once.
            InitializeFields();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="vdLayoutSplit"/> class.
        /// </summary>
        /// <param name="doc">The Document.</param>
        public vdLayoutSplit(vdDocument doc)
            : this()
        {
            // Passes the document to the base class before the name, views and style are applied
            // by the longer constructors.
            SetUnRegisterDocument(doc);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="vdLayoutSplit"/> class.
        /// </summary>
        /// <param name="doc">The Document.</param>
        /// <param name="name">The name of layout.</param>
        public vdLayoutSplit(vdDocument doc, string name)
            : this(doc)
        {
            Name = name;
            // A single model view is copied into every viewport, so all panes start out looking at
            // the same part of the model.
            var mdlView = new vdView(doc.Model, "NoName");
            for (int i = 0; i < mViewPorts.Count; i++)
                this[i].SetFromView(mdlView);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="vdLayoutSplit"/> class.
        /// </summary>
        /// <param name="doc">The Document.</param>
        /// <param name="name">The name of layout.</param>
        /// <param name="vportsStyle">Defines the default view port style</param>
        public vdLayoutSplit(vdDocument doc, string name, SplitStyleEnum vportsStyle)
            : this(doc, name)
        {
            // Applied last, through the property setter, so it records history and raises modify
            // events. A style equal to the current Four_Equal returns early and changes nothing.
            SplitStyle = vportsStyle;
        }

        /// <summary>
        /// Initializes the fields.
        /// </summary>
        private void InitializeFields()
        {
            // Keeps an already complete set of four viewports, which matters when DeSerialize
            // calls this again. Any other count is discarded and rebuilt from new viewports.
            if (mViewPorts.Count == MaxVports)
                return;
            mViewPorts.RemoveAll();
            for (int i = 0; i < MaxVports; i++)
            {
                vdViewport vport = new vdFigures.vdViewport();
                mViewPorts.AddItem(vport);
            }
            // The collection takes this layout as owner and is locked only after all four items
            // have been added.
            mViewPorts.InternalSetOwner(this);
            mViewPorts.Lock = true;
            // Positions the new viewports at once. Document may still be null here;
            // ModifyViewports checks for that before touching undo and event stacks.
            PrepareRenderStartDraw();
        }

        /// <summary>
        /// Modifies the viewport properties according to <see cref="MiviTro.Professional.vdPrimaries.vdLayoutSplit.SplitStyle">SplitStyle</see> .
        /// </summary>
        internal void ModifyViewports()
        {
            // Undo recording, modify events and layer locking are suspended around the many
            // property writes below. The matching pops at the end must stay in reverse order of
            // these pushes.
            if (Document != null)
            {
                Document.UndoHistory.PushEnable(false);
                Document.FreezeModifyEvents.Push(true);
                Document.LockLayerMethodStack.Push(vdDocument.LockLayerMethodEnum.EnableAll);
            }
            // The render view is normalised to height ViewSize centred on the origin, so width is
            // aspect ratio times height. With aspect 1.6 and ViewSize 1.0, width is 1.6 and the
            // panes tile x from -0.8 to 0.8 and y from -0.5 to 0.5.
            double width = Render.AspectRatio * Render.ViewSize;
            // Falls back to an even split when SplitWindowSize reads 0; the getter already clamps
            // it to the range 0 to 0.9.
            double totalsize = 0.5;
            if (SplitWindowSize > 0.0)
                totalsize = SplitWindowSize;
            //set the visibility 
            this[0].visibility = vdFigure.VisibilityEnum.Visible;//1
            this[1].visibility = vdFigure.VisibilityEnum.Visible;//2
            this[2].visibility = vdFigure.VisibilityEnum.Visible;//3
            this[3].visibility = vdFigure.VisibilityEnum.Visible;//4

            switch (SplitStyle)
            {
                case SplitStyleEnum.Single:
                    {
                        // Single: viewport 0 fills the whole view and the rest are hidden.
                        this[0].Center = new gPoint(0.0, 0.0); this[0].Width = width; this[0].Height = Render.ViewSize; //1
                        this[1].visibility = vdFigure.VisibilityEnum.Invisible;//2
                        this[2].visibility = vdFigure.VisibilityEnum.Invisible;//3
                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Two_Vertical:
                    {
                        // Two_Vertical puts viewport 0 on the left. With width 1.6 and totalsize
                        // 0.25, viewport 0 is 0.4 wide centred at x -0.6, and viewport 1 is 1.2
                        // wide centred at -0.6+0.2+0.6 = 0.2, so the panes meet at x -0.4.
                        this[0].Width = totalsize * width; this[0].Height = Render.ViewSize; this[0].Center = new gPoint(-width / 2.0 + this[0].Width / 2.0, 0.0); //1
                        this[1].Width = width - this[0].Width; this[1].Height = Render.ViewSize; this[1].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, 0.0);//2

                        this[2].visibility = vdFigure.VisibilityEnum.Invisible;//3
                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Two_Horizontal:
                    {
                        // Two_Horizontal puts viewport 0 on top. With totalsize 0.5 it is 0.5 high
                        // centred at y 0.25, and viewport 1 takes the remaining 0.5 centred at y
                        // -0.25.
                        this[0].Width = width; this[0].Height = totalsize * Render.ViewSize; this[0].Center = new gPoint(0.0, Render.ViewSize / 2.0 - this[0].Height / 2.0);//1
                        this[1].Width = width; this[1].Height = Render.ViewSize - this[0].Height; this[1].Center = new gPoint(0.0, this[0].Center.y - this[0].Height / 2.0 - this[1].Height / 2.0);//2

                        this[2].visibility = vdFigure.VisibilityEnum.Invisible;//3
                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Right:
                    {
                        // Three_Right puts viewport 0 against the right edge at full height.
                        // Viewports 1 and 2 share the left column as upper and lower halves
                        // centred at y 0.25 and -0.25.
                        this[0].Width = totalsize * width; this[0].Height = Render.ViewSize; this[0].Center = new gPoint(width / 2.0 - this[0].Width / 2.0, 0.0);//1
                        this[1].Width = width - this[0].Width; this[1].Height = Render.ViewSize / 2; this[1].Center = new gPoint(this[0].Center.x - this[0].Width / 2.0 - this[1].Width / 2.0, Render.ViewSize / 4.0);//2
                        this[2].Width = width - this[0].Width; this[2].Height = Render.ViewSize / 2; this[2].Center = new gPoint(this[0].Center.x - this[0].Width / 2.0 - this[1].Width / 2.0, -Render.ViewSize / 4.0);//3

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Left:
                    {
                        // Three_Left mirrors Three_Right: viewport 0 on the left, with viewports 1
                        // and 2 stacked in the right column.
                        this[0].Width = totalsize * width; this[0].Height = Render.ViewSize; this[0].Center = new gPoint(-width / 2.0 + this[0].Width / 2.0, 0.0);//1
                        this[1].Width = width - this[0].Width; this[1].Height = Render.ViewSize / 2; this[1].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, Render.ViewSize / 4.0);//2
                        this[2].Width = width - this[0].Width; this[2].Height = Render.ViewSize / 2; this[2].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, -Render.ViewSize / 4.0);//3

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Above:
                    {
                        // Three_Above spans viewport 0 across the top. The strip below is split
                        // into left and right halves centred at x -width/4 and width/4.
                        this[0].Width = width; this[0].Height = totalsize * Render.ViewSize; this[0].Center = new gPoint(0.0, Render.ViewSize / 2.0 - this[0].Height / 2.0);//1
                        this[1].Width = width / 2; this[1].Height = Render.ViewSize - this[0].Height; this[1].Center = new gPoint(-width / 4, this[0].Center.y - this[0].Height / 2.0 - this[1].Height / 2.0);//2
                        this[2].Width = width / 2; this[2].Height = Render.ViewSize - this[0].Height; this[2].Center = new gPoint(width / 4, this[0].Center.y - this[0].Height / 2.0 - this[1].Height / 2.0);//3

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Below:
                    {
                        // Three_Below spans viewport 0 across the bottom, with viewports 1 and 2
                        // side by side in the strip above it.
                        this[0].Width = width; this[0].Height = totalsize * Render.ViewSize; this[0].Center = new gPoint(0.0, -Render.ViewSize / 2.0 + this[0].Height / 2.0);//1
                        this[1].Width = width / 2; this[1].Height = Render.ViewSize - this[0].Height; this[1].Center = new gPoint(-width / 4, this[0].Center.y + this[0].Height / 2.0 + this[1].Height / 2.0);//2
                        this[2].Width = width / 2; this[2].Height = Render.ViewSize - this[0].Height; this[2].Center = new gPoint(width / 4, this[0].Center.y + this[0].Height / 2.0 + this[1].Height / 2.0);//3

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Vertical:
                    {
                        // Three_Vertical ignores SplitWindowSize and makes three equal columns
                        // centred at -width/3, 0 and width/3.
                        this[0].Center = new gPoint(-width / 3.0, 0.0); this[0].Width = width / 3; this[0].Height = Render.ViewSize;
                        this[1].Center = new gPoint(0.0, 0.0); this[1].Width = width / 3; this[1].Height = Render.ViewSize;
                        this[2].Center = new gPoint(width / 3.0, 0.0); this[2].Width = width / 3; this[2].Height = Render.ViewSize;

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Three_Horizontal:
                    {
                        // Three_Horizontal ignores SplitWindowSize and makes three equal rows
                        // centred at y 1/3, 0 and -1/3 of the view height.
                        this[0].Center = new gPoint(0.0, Render.ViewSize / 3.0); this[0].Width = width; this[0].Height = Render.ViewSize / 3;
                        this[1].Center = new gPoint(0.0, 0.0); this[1].Width = width; this[1].Height = Render.ViewSize / 3;
                        this[2].Center = new gPoint(0.0, -Render.ViewSize / 3.0); this[2].Width = width; this[2].Height = Render.ViewSize / 3;

                        this[3].visibility = vdFigure.VisibilityEnum.Invisible;//4
                        break;
                    }
                case SplitStyleEnum.Four_Equal:
                    {
                        // Four_Equal ignores SplitWindowSize and makes quadrants in the order
                        // top-left, top-right, bottom-left, bottom-right.
                        this[0].Center = new gPoint(-width / 4.0, Render.ViewSize / 4.0); this[0].Width = width / 2; this[0].Height = Render.ViewSize / 2;//1
                        this[1].Center = new gPoint(width / 4.0, Render.ViewSize / 4.0); this[1].Width = width / 2; this[1].Height = Render.ViewSize / 2; //2
                        this[2].Center = new gPoint(-width / 4.0, -Render.ViewSize / 4.0); this[2].Width = width / 2; this[2].Height = Render.ViewSize / 2;//3
                        this[3].Center = new gPoint(width / 4.0, -Render.ViewSize / 4.0); this[3].Width = width / 2; this[3].Height = Render.ViewSize / 2;//4

                        break;
                    }
                case SplitStyleEnum.Four_Right:
                    {
                        // Four_Right puts viewport 0 on the right at full height. The other three
                        // fill the left column as rows one third high, centred at y ViewSize/3, 0
                        // and -ViewSize/3.
                        this[0].Width = totalsize * width; this[0].Height = Render.ViewSize; this[0].Center = new gPoint(width / 2.0 - this[0].Width / 2.0, 0.0);//1
                        this[1].Width = width - this[0].Width; this[1].Height = Render.ViewSize / 3; this[1].Center = new gPoint(this[0].Center.x - this[0].Width / 2.0 - this[1].Width / 2.0, Render.ViewSize / 3.0);//2
                        this[2].Width = width - this[0].Width; this[2].Height = Render.ViewSize / 3; this[2].Center = new gPoint(this[0].Center.x - this[0].Width / 2.0 - this[1].Width / 2.0, 0.0);//3
                        this[3].Width = width - this[0].Width; this[3].Height = Render.ViewSize / 3; this[3].Center = new gPoint(this[0].Center.x - this[0].Width / 2.0 - this[1].Width / 2.0, -Render.ViewSize / 3.0);//4

                        break;
                    }
                case SplitStyleEnum.Four_Left:
                    {
                        // Four_Left mirrors Four_Right, with the three stacked rows in the right
                        // column.
                        this[0].Width = totalsize * width; this[0].Height = Render.ViewSize; this[0].Center = new gPoint(-width / 2.0 + this[0].Width / 2.0, 0.0);//1
                        this[1].Width = width - this[0].Width; this[1].Height = Render.ViewSize / 3; this[1].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, Render.ViewSize / 3.0);//2
                        this[2].Width = width - this[0].Width; this[2].Height = Render.ViewSize / 3; this[2].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, 0.0);//3
                        this[3].Width = width - this[0].Width; this[3].Height = Render.ViewSize / 3; this[3].Center = new gPoint(this[0].Center.x + this[0].Width / 2.0 + this[1].Width / 2.0, -Render.ViewSize / 3.0);//4

                        break;
                    }
            }//eof switch

            //offset from the pixels
            if (SplitStyle != vdLayoutSplit.SplitStyleEnum.Single)
            {
                // Shrinks every viewport by twice the border width in pixels, converted to world
                // units, while the centres stay fixed. This leaves a gap between panes for the
                // outlines. With mSplitWidth 2 and pixel size 0.002, each width and height loses
                // 0.008. Single is skipped so the lone pane fills the view.
                for (int i = 0; i < mViewPorts.Count; i++)
                {
                    this[i].Width -= Render.PixelSize * (mSplitWidth * 2);
                    this[i].Height -= Render.PixelSize * (mSplitWidth * 2);
                }
            }

            // A maximized viewport overrides the style: it fills the whole view and every other
            // viewport is hidden. GetMaximized only looks at visible viewports, so a maximized
            // flag on a pane hidden by the current style has no effect.
            vdViewport maxvport = GetMaximized();
            if (maxvport != null)
            {
                maxvport.Center = new gPoint(0.0, 0.0); maxvport.Height = Render.ViewSize; maxvport.Width = width;
                for (int i = 0; i < mViewPorts.Count; i++)
                {
                    if (this[i] == maxvport)
                        continue;
                    this[i].visibility = vdFigure.VisibilityEnum.Invisible;
                }
            }
            // Restores the document stacks pushed at the start, in reverse order.
            if (Document != null)
            {
                Document.LockLayerMethodStack.Pop();
                Document.FreezeModifyEvents.Pop();
                Document.UndoHistory.PopEnable();
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the number of view ports.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public int NumViewPorts
        {
            // Counts the panes the current style shows, ignoring any maximized viewport. Style
            // values not listed here give 0.
            get
            {
                switch (SplitStyle)
                {
                    case vdLayoutSplit.SplitStyleEnum.Single:
                        return 1;
                    case vdLayoutSplit.SplitStyleEnum.Two_Vertical:
                    case vdLayoutSplit.SplitStyleEnum.Two_Horizontal:
                        return 2;
                    case vdLayoutSplit.SplitStyleEnum.Three_Right:
                    case vdLayoutSplit.SplitStyleEnum.Three_Left:
                    case vdLayoutSplit.SplitStyleEnum.Three_Above:
                    case vdLayoutSplit.SplitStyleEnum.Three_Below:
                    case vdLayoutSplit.SplitStyleEnum.Three_Vertical:
                    case vdLayoutSplit.SplitStyleEnum.Three_Horizontal:
                        return 3;
                    case vdLayoutSplit.SplitStyleEnum.Four_Equal:
                    case vdLayoutSplit.SplitStyleEnum.Four_Right:
                    case vdLayoutSplit.SplitStyleEnum.Four_Left:
                        return 4;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the index of the active ViewPort among the viewports of the layout. 
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public int ActiveViewPortId
        {
            // Position of the effective active viewport within the collection. It falls back to 0
            // when there is no match, for example during a split drag, when ActiveViewPort returns
            // null.
            get
            {
                vdViewport aviewport = ActiveViewPort;
                for (int i = 0; i < mViewPorts.Count; i++)
                    if (mViewPorts[i] == aviewport) return i;
                return 0;
            }
            // Wraps any index into the range 0 to NumViewPorts-1 so Tab cycling loops. With three
            // panes, -1 becomes 2 and 3 becomes 0. The wrap relies on NumViewPorts being above
            // zero, which holds for style values 0 through 11.
            set
            {
                int i = value;
                while (i < 0)
                    i += NumViewPorts;
                ActiveViewPort = this[i % NumViewPorts];
            }
        }

        /// <summary>
        /// Gets or sets the std viewport style of the layout. use the NumViewPorts to get the number of viewports of this style.
        /// </summary>
        /// <value></value>
        [NeedRedraw]
        [GlobalizedCategory("Split")]
        [GlobalizedDisplayName("SplitStyle")]
        [GlobalizedDescription("Get/Set the standard viewport style of the layout.")]
        public SplitStyleEnum SplitStyle
        {
            get { return mSplitStyle; }
            // Setting the current value does nothing, and RaiseOnBeforeModify can veto the change.
            // History is recorded before the field changes, and PrepareRenderStartDraw recomputes
            // the viewport geometry immediately.
            set
            {
                if (SplitStyle.Equals(value)) return;
                if (!RaiseOnBeforeModify("SplitStyle", value)) return;
                AddHistory("SplitStyle", value);
                mSplitStyle = value;
                PrepareRenderStartDraw();
                RaiseOnAfterModify("SplitStyle");
            }
        }

        /// <summary>
        /// The size of the basic viewport 'this(0)' relative to the screen size.
        /// </summary>
        /// <value></value>
        [NeedRedraw]
        [GlobalizedCategory("Split")]
        [GlobalizedDisplayName("SplitWindowSize")]
        [GlobalizedDescription("Get/Set the size of the basic viewport 'this(0)' relative to the screen size.")]
        public double SplitWindowSize
        {
            // The getter clamps to 0..0.9 without changing the stored value, so storing 1.5 reads
            // back as 0.9. Unlike SplitStyle, the setter does not recompute geometry; the new size
            // takes effect the next time PrepareRenderStartDraw runs.
            get { return Math.Min(0.9, Math.Max(0, mSplitWindowSize)); }
            set
            {
                if (SplitWindowSize.Equals(value)) return;
                if (!RaiseOnBeforeModify("SplitWindowSize", value)) return;
                AddHistory("SplitWindowSize", value);
                mSplitWindowSize = value;
                RaiseOnAfterModify("SplitWindowSize");
            }
        }

        /// <summary>
        /// Gets the vdViewports specify by the index.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        public vdViewport this[int index]
        {
            // The range check uses MaxVports, not NumViewPorts, so viewports hidden by the current
            // style can still be reached.
            get
            {
                if (index < 0 || index >= MaxVports)
                    throw new ArgumentOutOfRangeException("vdArray:(index < 0 || index >= " + MaxVports.ToString() + ")");
                return (mViewPorts[index] as vdViewport);
            }
        }

        /// <summary>
        /// Gets or sets the width size of the viewport borders in pixels. 
        /// </summary>
        /// <value></value>
        [NeedRedraw]
        [GlobalizedCategory("Split")]
        [GlobalizedDisplayName("SplitBorderWidth")]
        [GlobalizedDescription("Get/Set the width size of the viewport borders in pixels.")]
        public int SplitBorderWidth
        {
            // Reads are clamped to 0..2 pixels, while the setter stores the raw value.
            get { return Math.Min(2, Math.Max(0, mSplitWidth)); }
            set
            {
                if (SplitBorderWidth.Equals(value)) return;
                if (!RaiseOnBeforeModify("SplitBorderWidth", value)) return;
                AddHistory("SplitBorderWidth", value);
                mSplitWidth = value;
                RaiseOnAfterModify("SplitBorderWidth");
            }
        }

        /// <summary>
        /// Sets the Owner
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            // With a null owner the viewport collection is unlocked and detached. Otherwise its
            // owner becomes this layout rather than the owner passed in.
            base.InternalSetOwner(owner);
            vdBaseObject own = (owner == null) ? null : this;
            if (own == null) mViewPorts.Lock = false;
            mViewPorts.InternalSetOwner(own);
        }

        /// <summary>
        /// Returns false without touching the viewports when the base refuses the document.
        /// Otherwise each viewport gets the document, its defaults and the document's standard
        /// layer, and then the geometry is recomputed.
        /// </summary>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            mViewPorts.SetDocument(document, isDocumentUnregister);
            foreach (vdViewport ent in mViewPorts)
            {
                ent.setDocumentDefaults();
                ent.Layer = this.Document.Layers.Standard;
            }
            this.PrepareRenderStartDraw();
            return true;
        }

        /// <summary>
        /// the entities that are in the layout
        /// </summary>
        [GlobalizedCategory("Collections")]
        [GlobalizedDisplayName("Entities")]
        [GlobalizedDescription("Get the collection of vdFigures drawn in this layout.")]
        [ScriptSerialize]
        public override vdEntities Entities
        {
            // The four viewports are the only entities this layout exposes.
            get { return mViewPorts; }
        }

        /// <summary>
        /// Gets or sets the drawing space mode (pspace or mspace)
        /// </summary>
        /// <remarks>
        /// * SPACEMOD_MODEL  0 <br></br>
        /// * SPACEMOD_PAPER  1
        /// </remarks>
        [Browsable(false)]
        public override VdConstSpaceMode SpaceMode
        {
            // Reports paper space only while a split drag is running, and model space otherwise.
            // The setter ignores the requested value and forces model space, except during a drag,
            // when it does nothing.
            get
            {
                if (IsSplitAction)
                    return VdConstSpaceMode.SPACEMOD_PAPER;
                return VdConstSpaceMode.SPACEMOD_MODEL;
            }
            set
            {
                if (IsSplitAction) return;
                base.SpaceMode = VdConstSpaceMode.SPACEMOD_MODEL;
            }
        }

        /// <summary>
        /// Returns the first visible viewport with ViewMaximized set, in index order, or null when
        /// there is none.
        /// </summary>
        private vdViewport GetMaximized()
        {
            foreach (vdViewport vport in mViewPorts)
            {
                if (vport.visibility == vdFigure.VisibilityEnum.Visible && vport.ViewMaximized)
                    return vport;
            }
            return null;
        }

        /// <summary>
        /// Defines the ViewPort currently active
        /// </summary>
        /// <value></value>
        public override vdViewport ActiveViewPort
        {
            // Returns null during a split drag. Otherwise, when the base has no active viewport or
            // it is hidden, it falls back to the maximized viewport, then to viewport 0.
            get
            {
                if (IsSplitAction)
                    return null;
                vdViewport avp = base.ActiveViewPort;
                if (avp == null || !avp.IsVisible())
                {
                    vdViewport maxvp = GetMaximized();
                    if (maxvp != null)
                        avp = maxvp;
                    else
                        avp = this[0];
                }
                return avp;
            }
            // A null value selects viewport 0. Outlines are redrawn only when the document is
            // registered and the effective active viewport actually changed, so the highlight
            // follows the selection.
            set
            {
                if (IsSplitAction) return;
                vdViewport prev = ActiveViewPort, actvp = value;
                if (actvp == null) actvp = this[0];
                base.ActiveViewPort = actvp;
                if (IsDocumentRegister && prev != ActiveViewPort)
                    DrawViewPortsOutLines(null, true);
            }
        }

        /// <summary>
        /// GridMode (On/Off)
        /// </summary>
        [Browsable(false)]
        public override bool GridMode { get { return false; } }

        /// <summary>
        /// Split layouts have no grid, so the grid measure, grid drawing and printer paper below
        /// are all disabled.
        /// </summary>
        [Browsable(false)]
        public override GridMeasured GridMeasure { get { return null; } }

        internal override void DrawGrid(vdRender render, bool IsBeforeDraw)
        {//nothing
        }

        internal override bool CanDrawPrinterPaper(vdRender render)
        {
            return false;
        }

        #endregion
        /// <summary>
        /// Section offset entities are not drawn in this layout.
        /// </summary>
        internal override void DrawSectionOffsetEntities(vdEntities entities, vdRender render, vdSectionClips sections,
                                                        bool FireMeterProgress, ref vdRender.DrawStatus ret)
        {
        }

        /// <summary>
        /// Order matters here: the base runs first, then the standard render properties set
        /// ViewSize and the centre that ModifyViewports reads to size the panes.
        /// </summary>
        internal override void PrepareRenderStartDraw()
        {
            base.PrepareRenderStartDraw();
            SetStandardLayoutRenderProperties();
            ModifyViewports();
        }

        /// <summary>
        /// Resets the render to hidden-line mode, an identity matrix and a unit-high view centred
        /// at the origin. The drawing extents span -aspect/2..aspect/2 by -0.5..0.5, the same area
        /// the viewports tile.
        /// </summary>
        private void SetStandardLayoutRenderProperties()
        {
            Render.RenderMode = vdRender.Mode.Hiddenline;
            Render.ViewCenter = new gPoint();
            Render.ViewSize = 1.0;
            Render.CurrentMatrix = new Matrix();
            Render.ShowUCSAxis = true;
            double Hf = Render.AspectRatio * Render.ViewSize;
            Render.DrawingExtents = new Box(new gPoint(-Hf * 0.5, -Render.ViewSize * 0.5), new gPoint(Hf * 0.5, Render.ViewSize * 0.5));
        }

        /// <summary>
        /// Draws the ViewPorts area outlines
        /// </summary>
        /// <param name="render"></param>
        /// <param name="HighLightActive">Also draws the outline of the active viewport in the highlight color.</param>
        public void DrawViewPortsOutLines(vdRender render, bool HighLightActive = true)
        {
            // Without a render argument it uses the layout's own render, recomputing geometry
            // first, but only when that render has a graphics context; otherwise nothing is drawn.
            if (Document.DisableRedraw) return;
            if (render == null && this.Render.GraphicsContext != null)
            {
                PrepareRenderStartDraw();
                render = Render;
            }
            if (render == null) return;
            // When the render was not already drawing, this method draws into the memory bitmap
            // itself and later ends and copies it to the control. If the caller had already
            // started drawing, the caller keeps control of that cycle.
            bool started = render.Started;
            if (started == false)
            {
                render.graphics = render.GraphicsContext.MemoryGraphics;
                render.MemoryBitmap = render.GraphicsContext.MemoryBitmap;
                render.StartDraw(true);
            }
            if (render.Started)
            {
                // Single style has no borders to outline.
                if (SplitStyle != vdLayoutSplit.SplitStyleEnum.Single)
                {
                    // Outlines use a pen mSplitWidth+2 pixels wide, slightly wider than the gap
                    // ModifyViewports leaves between panes.
                    render.PushPenstyle(new vdGdiPenStyle(render.GlobalProperties.SplitColor, 255, true, render.PixelSize * (mSplitWidth + 2)));
                    for (int i = 0; i < mViewPorts.Count; i++)
                    {
                        // The loop stops at the first maximized viewport, so neither it nor any
                        // later viewport gets a border.
                        if (this[i].ViewMaximized) break;
                        if (this[i].IsVisible())
                            render.DrawBoundBox(this, this[i].ClipBoundaryPoints.GetBox());
                    }
                    render.PopPenstyle();
                    // The active viewport's outline is drawn again on top in the highlight colour,
                    // unless that viewport is maximized.
                    if (HighLightActive)
                        if (ActiveViewPort != null && !ActiveViewPort.ViewMaximized)
                        {
                            render.PushPenstyle(new vdGdiPenStyle(render.GlobalProperties.SplitHighLightColor, 255, true, render.PixelSize * (mSplitWidth + 2)));
                            render.DrawBoundBox(this, ActiveViewPort.ClipBoundaryPoints.GetBox());
                            render.PopPenstyle();
                        }
                }

                // Only the call that started the drawing ends it, presents the bitmap and clears
                // the temporary graphics references.
                if (started == false)
                {
                    render.EndDraw();
                    render.Refresh(render.GraphicsContext.ControlGraphics, 0, 0);
                    render.graphics = null;
                    render.MemoryBitmap = null;
                }
            }
        }

        /// <summary>
        /// Viewport outlines, with the active one highlighted, are drawn where the base layout
        /// would draw its overall axis.
        /// </summary>
        internal override void DrawOverAllAxis(vdRender render)
        {
            DrawViewPortsOutLines(render, true);
        }

        /// <summary>
        /// Match vdLayout properties
        /// </summary>
        /// <param name="_from">vdLayoutSplit to copy properties</param>
        /// <param name="thisdocument">this vdocument</param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying from itself is a no-op. After the base copy, a split-layout source has its
            // viewports matched by index and its active index carried over. Style and window size
            // come last, so the style setter recomputes geometry.
            if (this.Equals(_from)) return;
            base.MatchProperties(_from, thisdocument);
            vdLayoutSplit from = _from as vdLayoutSplit;
            if (from == null) return;
            // q advances in step with i, so the active viewport becomes the one at the source's
            // active index.
            int avpid = from.ActiveViewPortId, q = 0;
            for (int i = 0; i < mViewPorts.Count; i++)
            {
                this[i].MatchProperties(from[i], thisdocument);
                if (avpid == q)
                    ActiveViewPort = this[i];
                q++;
            }
            SplitStyle = from.SplitStyle;
            SplitWindowSize = from.SplitWindowSize;
        }

        /// <summary>
        /// Serializes Layout information.
        /// </summary>
        /// <param name="serializer">a class that serializes</param>
        public override void Serialize(Serializer serializer)
        {
            // Window size and style are written before the viewports, and DeSerialize accepts the
            // three fields under these names.
            base.Serialize(serializer);
            serializer.Serialize(this.SplitWindowSize, "SplitWindowSize");
            serializer.Serialize(this.SplitStyle, "SplitStyle");
            serializer.Serialize(mViewPorts, "mViewPorts");
        }

        /// <summary>
        /// DeSerializes object information.
        /// </summary>
        /// <param name="deserializer">DeSerializer class</param>
        /// <param name="fieldname">Custom field name that want to de-serialize</param>
        /// <param name="value">The value of the field</param>
        /// <returns>true on success</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Returns true for a field handled here or by the base, and false for unknown names.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "SplitWindowSize") this.SplitWindowSize = (double)value;
            else if (fieldname == "SplitStyle") this.SplitStyle = (vdLayoutSplit.SplitStyleEnum)value;
            else if (fieldname == "mViewPorts")
            {
                // The loaded collection replaces the current one and is locked. InitializeFields
                // keeps it when it holds four items; otherwise it is replaced by four new
                // viewports.
                mViewPorts = (vdEntities)value;
                if (mViewPorts != null) mViewPorts.Lock = true;
                InitializeFields();
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Convert this layout to single view.
        /// </summary>
        /// <returns>single view layout</returns>
        public vdLayout ConvertToSingleLayout()
        {
            // Undo is disabled for the whole conversion. Geometry is recomputed first so the
            // clones carry current sizes, and only visible viewports are copied, which after a
            // maximize means just that one.
            if (Document != null) Document.UndoHistory.PushEnable(false);
            PrepareRenderStartDraw();
            vdLayout lay = new vdLayout();
            lay.MatchPropertiesWithoutEntities(this, this.Document);
            for (int i = 0; i < mViewPorts.Count; i++)
                if (this[i].visibility != vdFigure.VisibilityEnum.Invisible)
                    lay.Entities.AddItem(this[i].Clone(Document) as vdFigure);
            // The new single layout is set to print its extents, scaled to fit.
            lay.Printer.PrintExtents();
            lay.Printer.PrintScaleToFit();

            // When owned by a layouts collection, the new layout takes this one's position and
            // this layout is removed. Otherwise the new layout is returned unattached.
            vdLayouts layouts = this.Owner as vdLayouts;
            if (layouts != null)
            {
                int ind = layouts.GetObjectRealPosition(this);
                layouts.InsertAt(ind, lay);
                layouts.RemoveItem(this);
            }
            if (Document != null) Document.UndoHistory.PopEnable();
            return lay;
        }

        /// <summary>
        /// Tab (key value 9) focuses the control and steps the active viewport, backwards for
        /// Shift+Tab. Only Shift alone counts as a modifier here, and the setter handles the
        /// wrap-around. Any other key goes to the base.
        /// </summary>
        public override void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 9)
            {//tab
                if (this.Render.GraphicsContext != null && this.Render.GraphicsContext.control != null)
                    this.Render.GraphicsContext.control.Focus();
                if (e.Modifiers == System.Windows.Forms.Keys.Shift)
                    ActiveViewPortId--;
                else
                    ActiveViewPortId++;
            }
            else
                base.KeyDown(sender, e);
        }

        private bool IsSplitAction { get { return mNumSplitActions > 0; } }

        /// <summary>
        /// Acts only while the startup action is current. A left or right double-click inside a
        /// viewport cancels the action, activates that viewport and toggles its maximize state;
        /// anything else is passed to the action.
        /// </summary>
        public override void MouseDoubleClick(object sender, MouseEventArgs e)
        {
            BaseAction actv = GetActionForWindowMessage(sender, MessageType.MouseDoubleClick, e);
            if (actv == null) return;
            if (!actv.IsStartUpAction) return;
            vdViewport vp = null;
            if (e.Button == System.Windows.Forms.MouseButtons.Left || e.Button == System.Windows.Forms.MouseButtons.Right)
                vp = GetViewportFromPoint(new Point(e.X, e.Y));
            if (vp != null)
            {
                actv.Hide();
                CancelAction(false);
                ActiveViewPort = vp;
                vp.ViewMaximized = !vp.ViewMaximized;
                Invalidate();
            }
            else
                actv.MouseDoubleClick(e);
        }

        /// <summary>
        /// Fires when the mouse is down.
        /// </summary>
        public override void MouseDown(object sender, MouseEventArgs e)
        {
            // A multi-click only cancels the current action, leaving the double-click to
            // MouseDoubleClick.
            if (e.Clicks > 1)
            {
                CancelAction(false);
                return;
            }
            BaseAction actv = GetActionForWindowMessage(sender, MessageType.MouseDown, e);
            if (actv == null) return;
            // A running split drag receives the press directly.
            if (actv is SplitAction)
            {
                actv.MouseDown(e);
                return;
            }
            if (actv.IsStartUpAction)
            {//on startup only
                // On the startup action, a press on the movable border starts a split drag unless
                // one is already running. The counter is raised before the action is added, so
                // IsSplitAction is already true when the action starts.
                vdLayoutSplit.SplitActionType stp = GetSplitActionTypeByPos(e);
                if (stp != SplitActionType.None && !IsSplitAction)
                {
                    // When more than one action is active, the current one is cancelled before the
                    // split drag begins.
                    if (this.OverAllActiveActions.Count > 1) actv.CancelAction(actv);
                    mNumSplitActions++;
                    ActionAdd(new SplitAction(this, stp));
                    return;
                }
                //check is the viewport changd...
                vdViewport vp = GetViewportFromPoint(new Point(e.X, e.Y));
                // A press in a different viewport only switches the active viewport, refreshes and
                // calls PreMouseDownAction, skipping the base MouseDown.
                if (ActiveViewPort != vp)
                {
                    ActiveViewPort = vp;
                    Refresh();
                    PreMouseDownAction(sender, null, e);
                    return;
                }
                base.MouseDown(sender, e);
            }
            else
                base.MouseDown(sender, e);
        }

        /// <summary>
        /// Shows the split cursor matching the border under the mouse, or the default cursor
        /// elsewhere.
        /// </summary>
        private void UpdateCursor(System.Windows.Forms.MouseEventArgs e)
        {
            switch (GetSplitActionTypeByPos(e))
            {
                case vdLayoutSplit.SplitActionType.None:
                    ShowCursor(null);
                    return;
                case vdLayoutSplit.SplitActionType.VSplit:
                    ShowCursor(SplitAction.VSplit);
                    return;
                case vdLayoutSplit.SplitActionType.HSplit:
                    ShowCursor(SplitAction.HSplit);
                    return;
                default:
                    ShowCursor(null);
                    return;
            }
        }

        public override void MouseEnter(object sender, System.EventArgs e)
        {
            base.MouseEnter(sender, e);
        }

        public override void MouseLeave(object sender, System.EventArgs e)
        {
            base.MouseLeave(sender, e);
        }

        internal override void action_OnMouseLeave(MiviTro.Actions.BaseAction.BaseActionMouseEventArgs args)
        {
            base.action_OnMouseLeave(args);
        }

        /// <summary>
        /// Fires when the mouse is moves.
        /// </summary>
        public override void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // After the base handles the move, the cursor is updated only while the startup action
            // is current and not focused.
            base.MouseMove(sender, e);
            BaseAction actv = GetActionForWindowMessage(sender, MessageType.MouseMove, e);
            if (actv == null) return;
            if (actv.IsFocused) return;
            if (actv.IsStartUpAction)
            {
                UpdateCursor(e);
            }
        }

        /// <summary>
        /// Only the border between viewport 0 and the others can be dragged. The hot zone is
        /// mSplitWidth+2 pixels just outside viewport 0's pixel rectangle, on the side facing the
        /// other panes. For Two_Vertical with rc.Right 400 and width 2, x from 400 to 404 gives
        /// VSplit. Styles not listed return None.
        /// </summary>
        private vdLayoutSplit.SplitActionType GetSplitActionTypeByPos(System.Windows.Forms.MouseEventArgs e)
        {
            vdLayoutSplit.SplitActionType ret = vdLayoutSplit.SplitActionType.None;
            // Viewport 0's clip box is converted to screen pixels, where y grows downward. This is
            // why Two_Horizontal, with viewport 0 on top, checks just below rc.Bottom.
            Rectangle rc = this[0].ClipBoundaryPoints.GetBox().GetTransformRectangle(Render.World2Pixelmatrix);
            switch (SplitStyle)
            {
                case vdLayoutSplit.SplitStyleEnum.Two_Vertical:
                    {

                        if (e.X >= rc.Right && e.X <= rc.Right + mSplitWidth + 2)
                            ret = vdLayoutSplit.SplitActionType.VSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Two_Horizontal:
                    {
                        if (e.Y >= rc.Bottom && e.Y <= rc.Bottom + mSplitWidth + 2)
                            ret = vdLayoutSplit.SplitActionType.HSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Three_Right:
                    {
                        if (e.X <= rc.Left && e.X >= rc.Left - (mSplitWidth + 2))
                            ret = vdLayoutSplit.SplitActionType.VSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Three_Left:
                    {
                        if (e.X >= rc.Right && e.X <= rc.Right + mSplitWidth + 2)
                            ret = vdLayoutSplit.SplitActionType.VSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Three_Above:
                    {
                        if (e.Y >= rc.Bottom && e.Y <= rc.Bottom + mSplitWidth + 2)
                            ret = vdLayoutSplit.SplitActionType.HSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Three_Below:
                    {
                        if (e.Y <= rc.Top && e.Y >= rc.Top - (mSplitWidth + 2))
                            ret = vdLayoutSplit.SplitActionType.HSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Four_Right:
                    {
                        if (e.X <= rc.Left && e.X >= rc.Left - (mSplitWidth + 2))
                            ret = vdLayoutSplit.SplitActionType.VSplit;
                        break;
                    }
                case vdLayoutSplit.SplitStyleEnum.Four_Left:
                    {
                        if (e.X >= rc.Right && e.X <= rc.Right + mSplitWidth + 2)
                            ret = vdLayoutSplit.SplitActionType.VSplit;
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Drag action for the movable border: it draws a guide line while the mouse moves and, on
        /// release, writes a new SplitWindowSize.
        /// </summary>
        internal class SplitAction : BaseAction
        {
            internal SplitActionType mSplitActionType;
            private vdLayoutSplit mlayout;
            /// <summary>
            /// Shared cursor instances, used both by this action and by the layout's hover cursor.
            /// </summary>
            internal static System.Windows.Forms.Cursor VSplit = System.Windows.Forms.Cursors.VSplit;
            internal static System.Windows.Forms.Cursor HSplit = System.Windows.Forms.Cursors.HSplit;

            /// <summary>
            /// Shows the cursor that matches the border being dragged.
            /// </summary>
            public SplitAction(vdLayoutSplit layout, SplitActionType sType)
            {
                this.mSplitActionType = sType;
                this.mlayout = layout;
                switch (this.mSplitActionType)
                {
                    case vdLayoutSplit.SplitActionType.VSplit:
                        this.ShowCursor(vdLayoutSplit.SplitAction.VSplit);
                        break;
                    case vdLayoutSplit.SplitActionType.HSplit:
                        this.ShowCursor(vdLayoutSplit.SplitAction.HSplit);
                        break;
                }
            }
            public override void Start()
            {
                base.Start();

            }
            /// <summary>
            /// Lowers the layout's counter and resets the type, so PureDraw draws nothing
            /// afterwards. This must run once per SplitAction to keep the counter balanced.
            /// </summary>
            protected override void End()
            {
                base.End();
                mlayout.mNumSplitActions--;
                mSplitActionType = SplitActionType.None;
            }

            public override bool SendKeyEvents
            {
                get
                {
                    return false;
                }
            }
            /// <summary>
            /// Escape cancels the drag without reaching MouseUp, so SplitWindowSize is left
            /// unchanged.
            /// </summary>
            public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                base.KeyDown(e);
                if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
                {
                    this.CancelAction(this);
                    return;
                }
            }
            /// <summary>
            /// Converts the world-space release point into a fraction of the view. X runs from
            /// -aspect/2 to aspect/2, so x/aspect+0.5 gives the left share; with aspect 1.6 and x
            /// -0.4 that is 0.25. Y runs from 0.5 at the top to -0.5, so -y+0.5 gives the top
            /// share; y 0.1 gives 0.4. Right-side styles take 1 minus the left share, and
            /// Three_Below uses y+0.5.
            /// </summary>
            public override void MouseUp(System.Windows.Forms.MouseEventArgs e)
            {
                base.MouseUp(e);
                this.FinishAction(this);
                // Styles without a draggable border finish without changing anything.
                switch (mlayout.mSplitStyle)
                {
                    default:
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Two_Vertical:
                        mlayout.SplitWindowSize = MouseLocation.x / this.Render.AspectRatio + 0.5;
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Two_Horizontal:
                        mlayout.SplitWindowSize = -MouseLocation.y + 0.5;
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Three_Right:
                        mlayout.SplitWindowSize = 1.0 - (MouseLocation.x / this.Render.AspectRatio + 0.5);
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Three_Left:
                        mlayout.SplitWindowSize = MouseLocation.x / this.Render.AspectRatio + 0.5;
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Three_Above:
                        mlayout.SplitWindowSize = -MouseLocation.y + 0.5;
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Three_Below:
                        mlayout.SplitWindowSize = MouseLocation.y + 0.5;
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Four_Right:
                        mlayout.SplitWindowSize = 1.0 - (MouseLocation.x / this.Render.AspectRatio + 0.5);
                        mlayout.Invalidate();
                        return;
                    case vdLayoutSplit.SplitStyleEnum.Four_Left:
                        mlayout.SplitWindowSize = MouseLocation.x / this.Render.AspectRatio + 0.5;
                        mlayout.Invalidate();
                        return;
                }
            }

            /// <summary>
            /// Draws a half-transparent guide line (alpha 128) across the whole view at the mouse
            /// position: vertical from y 0.5 to -0.5, or horizontal from -aspect/2 to aspect/2.
            /// </summary>
            protected override void PureDraw()
            {
                this.Render.PushPenstyle(new vdGdiPenStyle(this.Render.GlobalProperties.SplitColor, 128, true, this.Render.PixelSize * (mlayout.mSplitWidth + 2)));
                switch (this.mSplitActionType)
                {
                    case vdLayoutSplit.SplitActionType.VSplit:
                        this.Render.DrawLine(this, new gPoint(MouseLocation.x, 0.5), new gPoint(MouseLocation.x, -0.5));
                        break;
                    case vdLayoutSplit.SplitActionType.HSplit:
                        this.Render.DrawLine(this, new gPoint(-0.5 * this.Render.AspectRatio, MouseLocation.y), new gPoint(0.5 * this.Render.AspectRatio, MouseLocation.y));
                        break;
                    case vdLayoutSplit.SplitActionType.None:
                        break;
                }
                this.Render.PopPenstyle();
            }
        }

        /// <summary>
        /// Tells which kind of border is under the mouse or being dragged.
        /// </summary>
        internal enum SplitActionType
        {
            None,
            VSplit,
            HSplit
        }

        /// <summary>
        /// ModifyViewports, NumViewPorts and GetSplitActionTypeByPos switch on values 0 through 11.
        /// </summary>
        [ComVisible(true)]
        public enum SplitStyleEnum
        {
            Single = 0,
            Two_Vertical = 1,
            Two_Horizontal = 2,
            Three_Right = 3,
            Three_Left = 4,
            Three_Above = 5,
            Three_Below = 6,
            Three_Vertical = 7,
            Three_Horizontal = 8,
            Four_Equal = 9,
            Four_Right = 10,
            Four_Left = 11,
            // the names of the "mv" command of SimpleCAD; they keep the four viewports as they are
            Top3Left2Right3rd = 12,
            LeftLeftRightRight = 13,
            TopRightBottom3Left3 = 14,
            LeftRightToall = 15,
            TopRightBottom3 = 16,
            TopRightToall = 17,
            Top3Left2 = 18,
            Top3Right2 = 19,
            TopAllLeftRight = 20,
            TopLeftToall = 21,
            TopLeftBottom3 = 22,
            Top3Left3 = 23
        }
    }
}
