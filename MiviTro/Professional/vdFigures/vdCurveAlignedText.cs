/*
 * Draws a text string along a curve by splitting it at spaces into separate vdText words, each
 * placed and rotated to follow the curve. The reference curve is held in mReferenceObj, and this
 * object subscribes to that curve's after-modify event. When the curve changes, the handler calls
 * Update, which clears the cached word list, so the next Draw or BoundingBox rebuilds it through
 * getSubTexts. If there is no curve, or no words are produced, Draw falls back to plain vdText
 * drawing.
 */
using System;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using MiviTro.Generics;

namespace MiviTro.Professional.vdFigures
{
    internal class vdCurveAlignedText : vdText, IvdReferenceObj, MiviTro.Professional.vdCollections.ISupportResolveReferenceObjects
    {
		public vdCurveAlignedText(vdDocument doc) : base(doc) { }
		public vdCurveAlignedText(vdDocument doc, string textstring, gPoint insertionpoint, double height) : base(doc, textstring, insertionpoint, height) { }
		public vdCurveAlignedText(vdDocument doc, string textstring, gPoint insertionpoint, double height, VdConstHorJust horJustify, VdConstVerJust verJustify, vdTextstyle style) : base(doc, textstring, insertionpoint, height, horJustify, verJustify, style) { }
		public vdCurveAlignedText() : base() { }

		#region "IvdReferenceObj"
		private vdCurve mReferenceObj = null;
        /// <summary>
        /// Keeps the event subscription to at most one: Connect only subscribes at 0 and Disconnect
        /// only unsubscribes above 0, so repeated Connect calls, such as from SetDocument, do not
        /// attach the handler twice.
        /// </summary>
        private int connections = 0;

        public MiviTro.Professional.vdPrimaries.vdFigure ReferenceObj
        {
            get
            {
                return mReferenceObj;
            }
            set
            {
                // Unsubscribes from the old curve before storing the new one. A figure that is not
                // a vdCurve is stored as null, so the text then draws as plain text.
                if (mReferenceObj == value)
                    return;
                if (!RaiseOnBeforeModify("ReferenceObj", value))
                    return;
                AddHistory("ReferenceObj", value);
				this.Disconnect();
				AddHistory("ReferenceObj", value);
				mReferenceObj = value as vdCurve;
				this.Connect();
				RaiseOnAfterModify("ReferenceObj");
            }
        }
        [System.ComponentModel.Browsable(false)]
        public object param1
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
        private void Disconnect()
        {
            if (connections > 0 && mReferenceObj != null)
            {
				mReferenceObj.OnAfterModifyObjectEx -= new vdDocument.AfterModifyObjectEventHandler(mReferenceObj_OnAfterModifyObjectEx);
                connections--;
            }
        }
        private void Connect()
        {
            if (connections == 0 && mReferenceObj != null)
            {
				mReferenceObj.OnAfterModifyObjectEx += new vdDocument.AfterModifyObjectEventHandler(mReferenceObj_OnAfterModifyObjectEx);
                connections++;
            }
        }
        /// <summary>
        /// Invalidates both before and after Update so the old and the new layout areas are
        /// redrawn. A deleted curve is dropped through the setter, which also unsubscribes.
        /// </summary>
        void mReferenceObj_OnAfterModifyObjectEx(object sender, string propertyname)
        {
            this.Invalidate();
            this.Update();
            this.Invalidate();
            if (propertyname == "Deleted" && sender is vdFigure)
            {
                vdFigure fig = sender as vdFigure;
                if (fig.Deleted)
                {
                    this.ReferenceObj = null;
                }
            }
        }
        /// <summary>
        /// A referenced curve that is in the same selection returns false: the text is not
        /// transformed itself, because it follows the curve when the curve's change event rebuilds
        /// the words. Otherwise the text moves alone and, if asked, drops the link.
        /// </summary>
        public bool ShouldBeTransformed(vdSelection selset, bool Disconnect)
        {
            if (mReferenceObj == null)
                return true;
            if (selset.FindItem(mReferenceObj))
                return false;
            else
            {
                if (Disconnect)
                    ReferenceObj = null;
                return true;
            }
        }
        #endregion

		#region "Render"
		/// <summary>
		/// Computes the box lazily by drawing into a BoundingBoxRender, so it covers the placed
		/// words and not the unaligned string. The emptiness check is repeated inside the lock so
		/// that two threads do not both compute it.
		/// </summary>
		public override Box BoundingBox
		{
			get
			{
				if (mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
				{
					lock (this)
					{
						if (mBoundBox.IsEmpty)
						{
							BoundingBoxRender brender = new BoundingBoxRender(this);
							brender.StartDraw(true);
							if (brender.Started)
							{
								this.Draw(brender);
								brender.EndDraw();
							}
							mBoundBox.CopyFrom(brender.BoundigBox);
							mBoundBox.AlignToView = AlignToView || AlignToViewSize != 0;
						}
						return mBoundBox;
					}
				}
				else
					return mBoundBox;
			}
		} 
		#endregion

        #region "implementation"
		/// <summary>
		/// Re-subscribes once the base accepts the document. Connect does nothing if already
		/// connected.
		/// </summary>
		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister))
                return false;
            Connect();
            return true;
        }
		/// <summary>
		/// Falls back to whichever curve end is nearer when no closest point is found. On a tie the
		/// end point wins, because the comparison is strict.
		/// </summary>
		static gPoint nearest(vdCurve curve, gPoint lpt)
		{
			gPoint cpt = curve.getClosestPointTo(lpt);
			if (cpt == null)
			{
				gPoint startpt = curve.getStartPoint();
				gPoint endpt = curve.getEndPoint();
				if (lpt.Distance3D(startpt) < lpt.Distance3D(endpt))
					cpt = startpt;
				else
					cpt = endpt;
			}
			return cpt;
		}
		/// <summary>
		/// Clearing mtexts forces getSubTexts to rebuild the words on next use.
		/// </summary>
		public override void Update()
		{
			base.Update();
			mtexts = null;
		}
		public override void MatchProperties(vdObjects.vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            // Only a source of the same type carries a curve link to copy.
            vdCurveAlignedText txt = _from as vdCurveAlignedText;
            if (txt == null)
                return;
            this.ReferenceObj = txt.ReferenceObj;
        }
		public override void Dispose()
		{
			
			base.Dispose();
			// Keeps the subscription while an Owner is still set.
			if (this.Owner != null)
				return;
			this.Disconnect();
		}
		vdArray<vdText> mtexts;
        /// <summary>
        /// Builds one vdText per word. lstart is the index of the last consumed space, starting at
        /// -1. Each word includes its trailing space: for "ab cd" the first pass takes
        /// Substring(0,3)="ab " and the second Substring(3,2)="cd", after which lstart=4 ends the
        /// loop.
        /// </summary>
        private vdArray<vdText> getSubTexts()
        {
            if (mReferenceObj == null)
                return null;
            if (this.mtexts != null)
                return this.mtexts;
			double length = mReferenceObj.Length();
			// Scale factor from text units to drawing units, used with the width factor to turn
			// TextBox.Width into a length along the curve.
			double fhg = this.Height / Style.GrTextStyle.Ascent;
			double widthfactor = Style.WidthFactor;

			mtexts = new vdArray<vdText>();
			string dispString = GetDisplayString();
            gPoint lpt = nearest(mReferenceObj, this.InsertionPoint);
			double lparam = mReferenceObj.getParamAtPoint(lpt);
            int lstart = -1;
			do
			{
				int indofspace = dispString.IndexOf(' ', lstart+1);
                if (indofspace == -1)
                    indofspace = dispString.Length - 1;

                string ts = dispString.Substring(lstart + 1, indofspace - lstart);
				
				vdText text1 = new vdText(this.Document);
				text1.MatchProperties(this, Document);
				text1.Draw3DFlag = MiviTro.Render.Draw3DFlagEnum.PF_3DRESERVED;
				text1.TextString = ts;
                text1.WidthFactor = widthfactor;

				// Left/bottom justification puts the insertion point at the word's bottom-left
				// corner, which the placement below relies on.
				text1.HorJustify = VdConstHorJust.VdTextHorLeft;
				text1.VerJustify = VdConstVerJust.VdTextVerBottom;
				text1.Update();

				double textlength = text1.TextBox.Width * fhg * widthfactor;
				// Points where a circle of radius equal to the word length, centred at the current
				// start, meets the curve are candidate ends for this word.
				vdCircle circle1 = new vdCircle(Document, lpt, textlength);
				gPoints pts = new gPoints();
				bool t1 = mReferenceObj.IntersectWith(circle1, VdConstInters.VdIntOnBothOperands, pts);


                // With no intersection the curve is too short for the word, so the whole remaining
                // string is put into this last word, which ends at the curve end.
                if (pts.Count == 0)
                {
                    pts.Add(mReferenceObj.getEndPoint());
                    indofspace = dispString.Length - 1;
                    ts = dispString.Substring(lstart + 1, indofspace - lstart);
                    text1.TextString = ts;
                    text1.Update();
                }


				vdArray<double> parameters = new vdArray<double>();
				// Stops at the first parameter past the current start. After sorting, the last
				// value is that forward end, or the largest backward one if none lies ahead.
				foreach (gPoint lpt1 in pts)
				{
					double lparam1 = mReferenceObj.getParamAtPoint(lpt1);
					parameters.AddItem(lparam1);
					if (lparam1 > lparam)
						break;
				}
				parameters.Sort();
				double lparamend = parameters.last();
				// When every intersection lies behind the start, the end is set to the curve
				// length and the rest of the string goes into this word.
				if (lparamend < lparam)
				{
					lparamend = length;
					indofspace = dispString.Length - 1;
					ts = dispString.Substring(lstart + 1, indofspace - lstart);
					text1.TextString = ts;
					text1.Update();
				}
				textlength = text1.TextBox.Width * fhg * widthfactor;

				// Takes the curve's sample points in world coordinates, trimmed to this word's
				// parameter span and starting exactly at the current point.
				gPoints points = mReferenceObj.GetSamplePoints(0, 0) .Clone () as gPoints;
                mReferenceObj.ECSMatrix.Transform(points);
                points.Trim(lparam, lparamend);
                points.InsertAt(0, lpt.Clone() as gPoint);
                points.RemoveEqualPoints();
                
				double ang = points[0].GetAngle(points.Last());
                Matrix m1 = new Matrix();
                // Local frame with its origin at the start and its x axis along the chord to the
                // last point. After the transform the chord lies on x and y measures how far the
                // curve bulges from it.
                m1.SetFrom(points[0], new Vector(ang), new Vector(ang + Math.PI * 0.5));
                m1.Transform(points);

				// Uses the highest sampled point as the baseline, so the word sits above the curve
				// between its ends.
				gPoint mptbase = points[0];
				for (int i = 0; i < points.Count; i++)
				{
					if (i == 0 || points[i].y > mptbase.y)
						mptbase = points[i];
				}

				text1.Rotation = 0;
				double offset = 0;
				// Shifts the word along the chord when the previous word's direction, seen in this
				// frame, is angled by ang1 in (0, π). For example, ang1=π/6 gives an offset of
				// 0.5·Height, which keeps the words from overlapping on bends.
				if (mtexts.Count > 0)
				{
					Vector vv = new Vector(mtexts.last().Rotation);
                    m1.TransformVector(vv, true);
                    double ang1 = Globals.FixAngle(vv.Angle2DDirection() * -1);
                    if (ang1 < Math.PI)
                        offset = Math.Sin(ang1) * this.Height;
				}
                text1.InsertionPoint = new gPoint(offset, mptbase.y);
                
				// The next word starts one word length to the right of this one in the local
				// frame. It is mapped back to world, snapped onto the curve and turned into a
				// parameter.
				lpt = text1.InsertionPoint.Polar(0, textlength);

				Matrix m = m1.GetInvertion();
				// The inverse frame moves the word into world space, so its zero rotation becomes
				// the chord direction.
				text1.Transformby(m);
				mtexts.AddItem(text1);

				lpt = m.Transform(lpt);

				lstart = indofspace;
				lpt = nearest(mReferenceObj, lpt);
				lparam = mReferenceObj.getParamAtPoint(lpt);
			} while (lstart < dispString.Length - 1);
			return mtexts;
		}
        public override vdRender.DrawStatus Draw(vdRender render)
        {
			lock (this)
			{
				vdArray<vdText> texts = getSubTexts();
				if (texts == null || texts.Count == 0)
				{
					return base.Draw(render);
				}
				// A true ListStart returns the render's status without drawing the words again.
				if (ListStart(render))
					return render.StatusDraw;

				vdRender.DrawStatus stat = PrepareBeforeDraw(render);
				if (stat == vdRender.DrawStatus.StillDraw)
				{
					foreach (vdFigure fig in texts)
					{
						stat = fig.Draw(render);
						// Stops at the first interrupted word and returns that status.
						if (stat == vdRender.DrawStatus.Interrupted)
							break;
					}
				}
				AfterDraw(render);
				if (ListEnd(render))
					stat = render.StatusDraw;
				return stat;
			}
		} 
		#endregion

		#region ISupportResolveReferenceObjects Members

		void ISupportResolveReferenceObjects.ResolveReferences(vdFigure sourcefigure, ResolveReferenceObjects referenceObjects)
		{
			IvdReferenceObj fig = sourcefigure as IvdReferenceObj;
			// Points the copy at the counterpart of the source's curve that referenceObjects
			// registers, not at the source's own curve.
			this.ReferenceObj = referenceObjects.AddReference(fig.ReferenceObj);
		}

		void ISupportResolveReferenceObjects.OnAddToSameSelection(MiviTro.Professional.vdCollections.vdSelection selset) { }

		#endregion
		#region "Serialization"

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			// Stored under "ReferenceObj", which DeSerialize matches to restore the link through
			// the setter, which also subscribes.
			serializer.Serialize((object)mReferenceObj, "ReferenceObj");
		}
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			else if (fieldname == "ReferenceObj")
				ReferenceObj = (vdFigure)value;
			else
				return false;
			return true;
		} 
		#endregion

		/// <summary>
		/// Interactive sample: the user picks a curve and types a text, with a default string if
		/// none is given. The aligned text is created at the pick point, added to the model, and
		/// everything is regenerated.
		/// </summary>
		public static void test(vdDocument doc)
		{
			doc.Prompt("Select a curve");
			vdFigure fig;
			gPoint inspt;
			doc.ActionUtility.getUserEntity(out fig, out inspt);
			doc.Prompt(null);
			vdCurve curv = fig as vdCurve;
			// A pick that is not a curve ends the sample without creating anything.
			if (curv == null)
				return;
			doc.Prompt("Type a text");
			string str = doc.ActionUtility.getUserString();
			doc.Prompt(null);
			if (str == null)
				str = "Sample Test of vdCurveAlignedText";
			doc.ActiveTextStyle.Height = 0.2;
			vdCurveAlignedText text1 = new vdCurveAlignedText(doc);
			text1.Height = 0;
			text1.InsertionPoint = inspt;
			text1.TextString = str;
			text1.ReferenceObj = fig;
			doc.Model.Entities.AddItem(text1);
			doc.CommandAction.RegenAll();
		}
    }
}
