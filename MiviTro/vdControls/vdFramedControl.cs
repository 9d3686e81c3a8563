using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Control;
using MiviTro.Professional.vdObjects;

namespace vdControls
{
	/// <summary>
	/// A ready-made drawing window: the scrollable drawing control, a command line under it, a property grid at the right
	/// and a status strip with the cursor coordinates and the Ortho, Osnap, Grid, Snap and Paper switches.
	/// </summary>
	[ToolboxItem(true)]
	public class vdFramedControl : UserControl
	{
		readonly vdScrollableControl.vdScrollableControl mScrollable = new vdScrollableControl.vdScrollableControl();
		readonly MiviTro.Professional.vdCommandLine.vdCommandLine mCommandLine = new MiviTro.Professional.vdCommandLine.vdCommandLine();
		readonly vdPropertyGrid mGrid = new vdPropertyGrid();
		readonly Splitter mGridSplitter = new Splitter();
		readonly StatusStrip mStatus = new StatusStrip();
		readonly ToolStripStatusLabel mCoords = new ToolStripStatusLabel();
		readonly ToolStripButton mOrtho, mOsnap, mGridButton, mSnap, mPaper;
		uint mHistoryLines = 3;
		bool mDisplayPolarCoord;
		OsnapMode mLastOsnap = OsnapMode.None;

		/// <summary>Lets the program write the cursor coordinates its own way (stype 0: x, y, z; 1: distance, angle from the reference point).</summary>
		public event ChangeCoordEventHandler ChangeCoord;

		public vdFramedControl()
		{
			mScrollable.Dock = DockStyle.Fill;
			mCommandLine.Dock = DockStyle.Bottom;
			mGrid.Dock = DockStyle.Right;
			mGrid.Width = 300;
			mGridSplitter.Dock = DockStyle.Right;
			mStatus.Dock = DockStyle.Bottom;
			mCoords.Spring = true;
			mCoords.TextAlign = ContentAlignment.MiddleLeft;
			mStatus.Items.Add(mCoords);
			mOrtho = AddSwitch("Ortho", vdFramed.Resources.ResourcesEx.Ortho);
			mOsnap = AddSwitch("Osnap", vdFramed.Resources.ResourcesEx.Osnap);
			mGridButton = AddSwitch("Grid", vdFramed.Resources.ResourcesEx.Grid);
			mSnap = AddSwitch("Snap", vdFramed.Resources.ResourcesEx.Snap);
			mPaper = AddSwitch("Paper", vdFramed.Resources.ResourcesEx.Paper);
			Controls.Add(mScrollable);
			Controls.Add(mGridSplitter);
			Controls.Add(mGrid);
			Controls.Add(mCommandLine);
			Controls.Add(mStatus);
			BaseControl.OnActionMouseMove += new vdDocument.ActionMouseMoveEventHandler(BaseControl_OnActionMouseMove);
			BaseControl.InitializeDocument += new InitializeDocumentEventHandler(BaseControl_InitializeDocument);
			BaseControl.vdKeyPress += new MiviTro.Professional.Control.KeyPressEventHandler(BaseControl_vdKeyPress);
			BaseControl.AfterNewDocument += delegate { UpdateSwitches(); };
			BaseControl.AfterOpenDocument += delegate { UpdateSwitches(); };
		}

		ToolStripButton AddSwitch(string name, Image image)
		{
			ToolStripButton b = new ToolStripButton(name, image);
			b.CheckOnClick = true;
			b.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image;
			b.ToolTipText = name;
			b.Click += new EventHandler(switch_Click);
			mStatus.Items.Add(b);
			return b;
		}

		/// <summary>The control that shows the document.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdBaseControl BaseControl { get { return mScrollable.BaseControl; } }

		/// <summary>The drawing control with its scroll bars and rulers.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdScrollableControl.vdScrollableControl ScrollableControl { get { return mScrollable; } }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MiviTro.Professional.vdCommandLine.vdCommandLine CommandLine { get { return mCommandLine; } }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdPropertyGrid vdGrid { get { return mGrid; } }

		/// <summary>Shows the cursor as distance and angle from the reference point while a point is asked for.</summary>
		[DefaultValue(false)]
		public bool DisplayPolarCoord { get { return mDisplayPolarCoord; } set { mDisplayPolarCoord = value; } }

		/// <summary>Lines of history the command line shows.</summary>
		public uint HistoryLines
		{
			get { return mHistoryLines; }
			set
			{
				mHistoryLines = value;
				mCommandLine.HistoryLines = (int)value;
			}
		}

		/// <summary>Width of the property grid in pixels; 0 hides it.</summary>
		public uint PropertyGridWidth
		{
			get { return mGrid.Visible ? (uint)mGrid.Width : 0; }
			set
			{
				mGrid.Visible = mGridSplitter.Visible = value > 0;
				if (value > 0) mGrid.Width = (int)value;
			}
		}

		void BaseControl_InitializeDocument(vdDocument document)
		{
			mCommandLine.SelectDocument(document);
			mGrid.SelectedObject = document;
			document.OnAfterModifyObject += new vdDocument.AfterModifyObjectEventHandler(document_OnAfterModifyObject);
			UpdateSwitches();
		}

		/// <summary>A key typed over the drawing goes to the command line while the running action takes keys.</summary>
		void BaseControl_vdKeyPress(KeyPressEventArgs e, ref bool cancel)
		{
			vdDocument doc = BaseControl.ActiveDocument;
			BaseAction action = doc == null || doc.ActiveLayOut == null ? null : doc.ActiveLayOut.OverAllActiveAction;
			if (action != null && action.SendKeyEvents && mCommandLine.Visible) mCommandLine.SendKeyPress(e);
		}

		/// <summary>The switches follow the document's flags however they change (a command, the grid).</summary>
		void document_OnAfterModifyObject(object sender, string propertyname)
		{
			if (propertyname == "OrthoMode" || propertyname == "osnapMode" || propertyname == "GridMode" || propertyname == "SnapMode") UpdateSwitches();
		}

		void UpdateSwitches()
		{
			vdDocument doc = BaseControl.ActiveDocument;
			if (doc == null) return;
			mOrtho.Checked = doc.OrthoMode;
			mOsnap.Checked = doc.OsnapMode != OsnapMode.None;
			mGridButton.Checked = doc.GridMode;
			mSnap.Checked = doc.SnapMode;
			mPaper.Checked = doc.ActiveLayOut != doc.Model;
		}

		void switch_Click(object sender, EventArgs e)
		{
			vdDocument doc = BaseControl.ActiveDocument;
			if (doc == null) return;
			if (sender == mOrtho) doc.OrthoMode = mOrtho.Checked;
			else if (sender == mGridButton) doc.GridMode = mGridButton.Checked;
			else if (sender == mSnap) doc.SnapMode = mSnap.Checked;
			else if (sender == mOsnap)
			{
				if (!mOsnap.Checked) { mLastOsnap = doc.OsnapMode; doc.OsnapMode = OsnapMode.None; }
				else doc.OsnapMode = mLastOsnap != OsnapMode.None ? mLastOsnap : OsnapMode.END | OsnapMode.MID | OsnapMode.CEN | OsnapMode.INS;
			}
			else if (sender == mPaper)
			{
				if (!mPaper.Checked) doc.ActiveLayOut = doc.Model;
				else if (doc.LayOuts.Count > 0) doc.ActiveLayOut = doc.LayOuts[0];
				UpdateSwitches();
			}
			doc.Redraw(true);
			BaseControl.Focus();
		}

		void BaseControl_OnActionMouseMove(object sender, BaseAction action)
		{
			vdDocument doc = BaseControl.ActiveDocument;
			if (action == null) return;
			gPoint pt = action.OsnapOrthoMouseLocation;
			if (pt == null) return;
			// the cursor and the reference point are shown in the user coordinate system, where points are typed
			pt = doc.World2UserMatrix.Transform(pt);
			short stype = 0;
			double x = pt.x, y = pt.y, z = pt.z;
			gPoint rf = action.ReferencePoint;
			if (mDisplayPolarCoord && rf != null)
			{
				rf = doc.World2UserMatrix.Transform(rf);
				stype = 1;
				x = rf.Distance3D(pt);
				y = rf.GetAngle(pt) * 180.0 / Math.PI;
				z = 0.0;
			}
			string text = stype == 0
				? x.ToString("0.0000") + ", " + y.ToString("0.0000") + ", " + z.ToString("0.0000")
				: x.ToString("0.0000") + " < " + y.ToString("0.0000");
			if (ChangeCoord != null) ChangeCoord(stype, x, y, z, ref text);
			mCoords.Text = text;
		}
	}
}
