/*
 * Implements interactive drawing commands on vdCommandAction: importing PDF pages as blocks and
 * inserting them laid out in a row or column, exporting the visible content of the active layout
 * to a new file, replacing a polyface with a hatched polyface, drawing a line tangent to a circle,
 * and sweeping a section curve along a path into a polyface. Each command raises a start event
 * first and stops if that call returns true. It then takes each argument from the caller or, where
 * IsObjectUser reports it as user input, prompts for it. It ends with RaiseActionEnd and true, or
 * RaiseActionError and false. The static Ex helpers wrap a document in a new vdCommandAction and
 * call the matching command with null for every argument.
 */
using System;

using System.Collections.Generic;


using System.Drawing;

using MiviTro.Geometry;

using MiviTro.Generics;

using MiviTro.Professional.vdCollections;

using MiviTro.Professional.vdObjects;


using MiviTro.Professional.vdPrimaries;

using MiviTro.Professional.vdFigures;

using MiviTro.Actions;

using MiviTro.Professional.CommandActions;

using MiviTro.Professional.Actions;

using MiviTro.Professional.Utilities;

using MiviTro.Professional.Dialogs;

using MiviTro.Professional.Memory;

using MiviTro.Serialize;

using System.Drawing.Drawing2D;

using System.Windows.Forms;

using MiviTro.Professional.Components;


namespace MiviTro.Professional.ActionUtilities
{	
	public sealed partial class vdCommandAction : MiviTro.Serialize.BaseObject , IvdCommandAction 	{
        #region PDF Imports
        /// <summary>
        /// Imports every page of a PDF into temporary blocks through a scratch document, then loops
        /// on a prompt where keywords change the gap, alignment, view mode and page range until a
        /// point is picked. The chosen page blocks are added to the document, and either the single
        /// page or a composite block of all chosen pages is inserted at that point. The result is
        /// true whenever an insertion point was obtained.
        /// </summary>
        public bool cmdAttachAllPDFPages(object Filename, object InsertionPoint,object Distance, object isHorizontal, object FullView, object Pages)
        {
            if (Document == null)
                return false;
            // A true return from RaiseActionStart cancels the command before any dialog is shown.
            if (Document != null && Document.RaiseActionStart("cmdAttachAllPDFPages"))
                return false;

            bool res = false;
            string fname = "";

            // For user input, an open dialog filtered to PDF files is shown. A result that is not
            // a string makes fname null, which File.Exists rejects, so the error path at the end
            // of the method runs.
            if (IsObjectUser(Filename))
            {
                vdOpenSaveDialog dlg = new vdOpenSaveDialog(Document);

                object file = dlg.GetOpenFileName(Document.ActionControl, 0, "", 0, "PDF Files(*.pdf)|*.pdf||");
                fname = file as string;

            }
            else
                fname = (string)Filename;

            if (fname != "" && System.IO.File.Exists(fname))
            {
                // A count below one raises the error event and returns at once, before any scratch
                // document or block is created.
                int nPages = frmPDFImport.GetPDFPages(Document, fname);

                if (nPages < 1)
                {
                    if (Document != null)
                        Document.RaiseActionError("cmdAttachAllPDFPages");
                    return false;
                }

                // The scratch document receives the caller's PDF import properties and progress
                // meter, so every page is loaded with the same settings and reported on the same
                // meter. It is disposed after the insertion.
                vdDocumentComponent doc2 = new vdDocumentComponent();
                doc2.Document.FileProperties.PDFImportProperties = Document.FileProperties.PDFImportProperties;

                doc2.Document.InternalSetMeterProgress(Document.MeterProgress);

                int ret = 0;
                string blkName = "";
                // Holds one block per page that opened successfully. Its contents are moved into
                // Document.Blocks only when an insertion happens, and the collection is emptied
                // afterwards in every case.
                vdBlocks blocks = new vdBlocks();
                blocks.SetUnRegisterDocument(Document);
                for (int i = 0; i < nPages; i++)
                {

                    // Only a return of 0 adds a block, so pages that fail to open are skipped. In
                    // that case blocks.Count can be smaller than nPages. For page index 2 of
                    // "plan.pdf" the block name is "plan_", then the localized word for Page, then
                    // "_3".
                    ret = frmPDFImport.openpdf(doc2.Document, fname, i);
                    if (ret == 0)
                    {
                        blkName = vdGlobals.GetFileNameWithoutExtension(fname) + "_" + GlobalizedDictionary.Dictionary["Page"] + "_" + (i + 1).ToString();
                        blocks.AddFromDocument(blkName, doc2.Document, true);
                    }
                }

                double gap = 0.0;
                // Each optional argument is used only when it has the exact expected type.
                // Otherwise the defaults apply: a gap of 0, horizontal layout, partial view and
                // all pages. A Pages value of "user" in any case keeps "All".
                if (Distance is double)
                    gap = (double)Distance;
                bool isHor = true;
                if (isHorizontal is bool)
                    isHor = (bool)isHorizontal;



                string strHor = "";
                bool bFull = false;
                if (FullView != null && FullView is bool)
                    bFull = (bool)FullView;

                string strFull = "";

                string pgs = "All";
                if (Pages != null && Pages is string)
                    if (((string)Pages).ToLower() != "user")
                        pgs = (string)Pages;

                int startPage = 1;
                // The range is held as 1-based page numbers over the imported blocks, and it
                // starts as the whole collection.
                int endPage = blocks.Count;

                // Labels and the range are rebuilt on every pass, so a keyword answer shows up in
                // the next prompt. The loop is left through a break: when a point or a null answer
                // arrives, or at once when the caller passed a gPoint.
                while (true)
                {
                    strHor = isHor ? GlobalizedDictionary.Dictionary["horizontal"] : GlobalizedDictionary.Dictionary["vertical"];

                    strFull = bFull ? GlobalizedDictionary.Dictionary["full"] : GlobalizedDictionary.Dictionary["partial"];

                    // "all" in any case resets to the full range. "2-5" gives start 2 and end 5,
                    // and the end is clamped to blocks.Count while a start below 1 is raised to 1.
                    // A parse failure keeps the earlier values, although a start that parsed
                    // before the failing end is kept. Text that is not "all" and has no single
                    // dash leaves the range unchanged.
                    if (pgs.ToLower() == "all")
                    {
                        startPage = 1;
                        endPage = blocks.Count;
                        pgs = "All";
                    }
                    else if (pgs.Contains("-"))
                    {
                        string[] t = pgs.Split('-');
                        if (t.Length == 2)
                        {
                            try
                            {
                                startPage = int.Parse(t[0]);
                                if (startPage < 1)
                                    startPage = 1;
                                endPage = int.Parse(t[1]);
                                if (endPage > blocks.Count)
                                    endPage = blocks.Count;
                            }
                            catch { }

                        }
                    }


                    if (IsObjectUser(InsertionPoint))
                    {
                        // With only one page, spacing, alignment and page range are meaningless,
                        // so the prompt offers only the View keyword.
                        if (nPages > 1)
                        {
                            Prompt(GlobalizedDictionary.Dictionary["Specify Insertion Point or"] + " [" + GlobalizedDictionary.Dictionary["Distance"] + " (" + gap.ToString("0.00") + ")," + GlobalizedDictionary.Dictionary["Aligment"] +
                                " (" + strHor + ")," + GlobalizedDictionary.Dictionary["View"] + " (" + strFull + ")," + GlobalizedDictionary.Dictionary["Pages"] + " (" + pgs + ")]:");
                            // Each entry lists a keyword and its short forms. The branches below
                            // compare the answer with the first part of the entry.
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "Distance;D;d", "Aligment;A;a", "View;V;v", "Pages;P;p" }, null);
                        }
                        else
                        {
                            Prompt(GlobalizedDictionary.Dictionary["Specify Insertion Point or"] + " [" + GlobalizedDictionary.Dictionary["View"] + " (" + strFull + "),]:");
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "View;V;v" }, null);

                        }

                        // The ActionCmdAttachPDFPages action previews the pages with the current
                        // settings while the point is picked. The answer is null on cancel, a
                        // gPoint on a pick, or a keyword string.
                        object answer = Document.ActionUtility.getUserActionEntity(new ActionCmdAttachPDFPages(null, this.Document.ActiveLayOut, fname, blocks, gap, isHor, bFull, pgs));

                        Prompt(null);

                        if (answer == null)
                        {
                            // A cancel clears the insertion point. Nothing is inserted and the
                            // method returns false, but it still raises the end event rather than
                            // the error event.
                            InsertionPoint = null;
                            break;
                        }
                        if (answer is gPoint)
                        {
                            InsertionPoint = answer;
                            break;
                        }

                        string keyword = answer as string;
                        if (keyword != null && string.Compare(keyword, "Distance") == 0)
                        {
                            Prompt(GlobalizedDictionary.Dictionary["Distance"] + " (" + gap.ToString("0.00") + "):");
                            // The current gap is passed as the default, so the user can keep it by
                            // accepting it.
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { }, (object)gap);
                            object dist = Document.ActionUtility.getUserDist(null);
                            Prompt(null);

                            if (dist is double)
                                gap = (double)dist;
                        }
                        else if (keyword != null && string.Compare(keyword, "Aligment") == 0)
                        {
                            Prompt(GlobalizedDictionary.Dictionary["Aligment"] + " (" + strHor + ") " + GlobalizedDictionary.Dictionary["Horizontal or Vertical:"]);
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "Horizontal;H;h", "Vertical;V;v" }, isHor ? GlobalizedDictionary.Dictionary["Horizontal"] : GlobalizedDictionary.Dictionary["Vertical"]);
                            object over = Document.ActionUtility.getUserString();
                            Prompt(null);
                            if (over is string)
                            {
                                // Any answer other than exactly "Horizontal" or "Vertical" leaves
                                // the alignment unchanged; the same holds for Full and Partial
                                // below.
                                if ((string)over == "Horizontal")
                                    isHor = true;
                                else if ((string)over == "Vertical")
                                    isHor = false;
                            }
                        }
                        else if (keyword != null && string.Compare(keyword, "View") == 0)
                        {
                            Prompt(GlobalizedDictionary.Dictionary["View"] + " (" + strFull + ") " + GlobalizedDictionary.Dictionary["Full or Partial:"]);
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "Full;F;f", "Partial;P;p" }, bFull ? GlobalizedDictionary.Dictionary["Full"] : GlobalizedDictionary.Dictionary["Partial"]);
                            object over = Document.ActionUtility.getUserString();
                            Prompt(null);
                            if (over is string)
                            {
                                if ((string)over == "Full")
                                    bFull = true;
                                else if ((string)over == "Partial")
                                    bFull = false;
                            }
                        }
                        else if (keyword != null && string.Compare(keyword, "Pages") == 0)
                        {
                            Prompt(GlobalizedDictionary.Dictionary["Pages"] + " (" + pgs + ") " + GlobalizedDictionary.Dictionary["All or (start page)-(end page):"]);
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "All;A;a" }, pgs);
                            object over = Document.ActionUtility.getUserString();
                            Prompt(null);
                            // The answer is stored unparsed. It is interpreted at the top of the
                            // next pass, so an invalid range simply keeps the previous one.
                            if (over is string)
                                pgs = (string)over;
                        }

                    }
                    else if (InsertionPoint is gPoint)
                        break;
                }

                bool draw = false;
                gPoint insPoint = null;

                // The method works on its own copy of the picked or passed point.
                gPoint pnt = InsertionPoint as gPoint;
                if (pnt != null)
                {
                    draw = true;
                    insPoint = new gPoint(pnt);
                }
                else
                    draw = false;

                if (draw && insPoint != null)
                {
                    res = true;
                    // The count of pages to insert. For example, 10 pages with the range 3-5 give
                    // min(10, 3) = 3. A start past the end gives 0 or less, so nothing is added
                    // even though res is already true.
                    int num = System.Math.Min(nPages, endPage - startPage + 1);
                    if (num > 0)
                    {
                        // The undo group brackets both the block additions and the insert, so one
                        // undo removes the whole attachment.
                        Document.UndoHistory.StoreUndoGroup(true, "cmdAttachAllPDFPages");

                        // Indexes address the temporary collection, so page numbers map to
                        // positions start-1 through end-1 in the order the blocks were imported.
                        for (int i = startPage - 1; i <= endPage - 1; i++)
                        {
                            vdBlock block = blocks[i];
                            Document.Blocks.AddItem(block);


                        }
                        if (num == 1)
                        {

                            vdInsert insert = new vdInsert(Document);
                            // Last is the block added just above, because only one page is in the
                            // range.
                            insert.Block = Document.Blocks.Last;
                            insert.InsertionPoint.CopyFrom(insPoint);

                            Document.ActiveLayOut.Entities.AddItem(insert);
                            Document.ActionDrawFigure(insert);

                        }
                        else
                        {

                            // The composite block is named after the file with "_All" and holds
                            // one insert per chosen page. It is added to the document only after
                            // the page blocks it references.
                            vdBlock block = new vdBlock(Document, vdGlobals.GetFileNameWithoutExtension(fname) + "_All");
                            int index = 0;

                            Box lastBox = null;
                            gPoint lastPoint = null;
                            for (int i = startPage - 1; i <= endPage - 1; i++)
                            {
                                vdBlock b = blocks[i];

                                vdInsert ins = new vdInsert(Document);
                                ins.Block = b;
                                // Each page after the first is placed beside the previous one by
                                // its bounding-box width plus the gap, or below it by its height
                                // plus the gap. For example, a first page at the origin with width
                                // 210 and a gap of 10 puts the second page at x = 220.
                                if (index > 0)
                                {
                                    if (isHor)
                                        ins.InsertionPoint = new gPoint(lastPoint.x + lastBox.Width + gap, lastPoint.y, lastPoint.z);
                                    else
                                        ins.InsertionPoint = new gPoint(lastPoint.x, lastPoint.y - lastBox.Height - gap, lastPoint.z);
                                }
                                else
                                    ins.InsertionPoint = new gPoint(); 


                                block.Entities.AddItem(ins);
                                // The box and point are copied, so the next iteration measures
                                // from the values of this insert.
                                lastBox = new Box(ins.BoundingBox);
                                lastPoint = new gPoint(ins.InsertionPoint);
                                index++;
                            }

                            Document.Blocks.AddItem(block);
                            vdInsert inst = new vdInsert(Document);
                            inst.Block = block;
                            inst.InsertionPoint.CopyFrom(insPoint);
                            Document.ActiveLayOut.Entities.AddItem(inst);
                            Document.ActionDrawFigure(inst);
                        }

                        Document.UndoHistory.StoreUndoGroup(false, "cmdAttachAllPDFPages");

                    }
                }
                else
                    res = false;

                // Cleanup runs whether or not a point was picked. Blocks already moved into
                // Document.Blocks stay there, and the scratch document is disposed.
                blocks.RemoveAll();
                blocks = null;
                doc2.Dispose();


                if (Document != null)
                    Document.RaiseActionEnd("cmdAttachAllPDFPages");
                return res;

            }

            // Reached only when the file name is empty or the file does not exist.
            if (Document != null)
                Document.RaiseActionError("cmdAttachAllPDFPages");
            return false;
        }
		#endregion 

		#region Export Layout to Model

		/// <summary>
		/// Copies all visible entities from active layout to model. Viewport is exploded and all entities are copied.
		/// </summary>
		/// <param name="FileName">Destination file name</param>
		/// <param name="Version">Saving version</param>
		public bool CmdExportLayoutToModel(object FileName , object Version)
		{
			// When the active layout is the model, the method returns false without raising any
			// action event.
			vdLayout lay = this.Document.ActiveLayOut ;
			if (this.Document.Model == lay)
				return false ; 

			if (this.Document != null && this.Document.RaiseActionStart("CmdExportLayoutToModel"))
				return false ;

			
			// The undo group opens before any prompt. It is closed on the cancel path, or after
			// the selection is built and before saving.
			this.Document.UndoHistory.StoreUndoGroup(true ,"EXPORTLAYOUTTOMODEL");

			string fileName = "";
			string selVersion ; 
			// The document's version is the default. A non-empty string replaces it, and an empty
			// string keeps it. When the save dialog is shown, its out parameter overwrites the
			// choice with the version picked there.
			selVersion = this.Document.Version ; 

			if (IsObjectUser(Version))
				selVersion = this.Document.Version ;
			else 
				if (Version is string || Version == null)
					if ((string)Version != "")
						selVersion = (string)Version ;

			bool canceled = false;
			if (IsObjectUser(FileName))
			{
				fileName = this.Document.GetSaveFileNameDlg("",out selVersion);
				// A null file name from the dialog means cancel, which leads to the error event at
				// the end of the method.
				canceled = fileName == null;
				if (canceled)
					this.Document.UndoHistory.StoreUndoGroup(false ,"EXPORTLAYOUTTOMODEL");
			}
			else 
				fileName = (string)FileName ;

			if (!canceled)
			{
				// Collects every visible layout entity. A viewport is replaced by the entities its
				// Explode returns, so content seen through it is exported as plain entities.
				vdSelection selection = new vdSelection();

				selection.SetUnRegisterDocument(this.Document);
				foreach (vdFigure fig in lay.Entities)
				{
					if (fig.IsVisible())
					{
						vdViewport vp = fig as vdViewport;
						if (vp != null)
						{
							vdEntities vpEnts = vp.Explode();
							foreach (vdFigure ents in vpEnts)
							{
								selection.AddItem(ents,false,vdSelection.AddItemCheck.Nochecking);
							}
						}
						else
							selection.AddItem(fig,false,vdSelection.AddItemCheck.Nochecking);

					}
				}

				this.Document.UndoHistory.StoreUndoGroup(false ,"EXPORTLAYOUTTOMODEL");

				// The selection becomes a standalone document based at the origin. Its model takes
				// the layout's printer settings and a view built from the layout, so the export is
				// framed like the layout.
				vdDocument newDoc = selection.ToDocument(new gPoint());

				newDoc.Model.Printer.CopyFrom(lay.Printer);
				newDoc.Model.SetFromView(new vdView(lay,"tmp"));
				
				// The progress handlers are attached only for the duration of SaveAs and detached
				// right after it, so that save reports progress through this command's handlers.
				newDoc.OnProgress +=new ProgressEventHandler(doc_OnProgress);
				newDoc.OnProgressStart +=new ProgressStartEventHandler(doc_OnProgressStart);
				newDoc.OnProgressStop +=new ProgressStopEventHandler(doc_OnProgressStop);

				bool ret  = newDoc.SaveAs(fileName,null,selVersion);

				newDoc.OnProgress -=new ProgressEventHandler(doc_OnProgress);
				newDoc.OnProgressStart -=new ProgressStartEventHandler(doc_OnProgressStart);
				newDoc.OnProgressStop -=new ProgressStopEventHandler(doc_OnProgressStop);

				// A failed save falls through to the error event and returns false.
				if (ret)
				{
					if (this.Document != null)
						this.Document.RaiseActionEnd("CmdExportLayoutToModel");
					return true;
				}
			}
			
			if (this.Document != null)
				this.Document.RaiseActionError("CmdExportLayoutToModel");
			return false;
			       
		}       
		#endregion 

		#region cmdConvertToHatchedPolyface
        public static void cmdConvertToHatchedPolyfaceEx(vdDocument doc)
        {
            // Runs the conversion with a null argument, which the command treats as a request to
            // prompt for the polyface.
            vdCommandAction act = new vdCommandAction(doc);
            act.cmdConvertToHatchedPolyface(null);
        }
		/// <summary>
		/// This is a sample method for creating new actions. It converts a regular Polyface to a PolyfaceHatched (a PolyfaceHatched uses
		/// hatching for displaying while a Polyface uses solid fill).
		/// </summary>
		/// <param name="polyface">Either the Polyface object or null. If null then the user is prompted to select a polyface</param>
		public bool cmdConvertToHatchedPolyface(object polyface)
		{
			if (Document != null && Document.RaiseActionStart("cmdVolume"))
                return false;
			vdFigures.vdPolyface poly = null ; 
			//if the user didnt provide the figure then prompt the user to select one.
			if (IsObjectUser(polyface))
			{
				vdPrimaries.vdFigure figure = null ; 
				gPoint  m_pointStart = null;
				this.Document.Prompt("Select Polyface:");
				StatusCode code = this.Document.ActionUtility.getUserEntity(out figure,out m_pointStart ) ;
				this.Document.Prompt(null);
				// Any status other than Calculate returns false at once without an error event. A
				// picked figure that is not a polyface becomes null and reaches the error path.
				if (code != StatusCode.Calculate)
					return false ;
				poly = figure as vdPolyface;
			}
			else 
				poly = polyface as vdPolyface;
			if (poly != null)
			{
                // Only a polyface owned by an entities collection is converted, because the
                // replacement is added to that same collection.
                MiviTro.Professional.vdCollections.vdEntities ents = poly.Owner as MiviTro.Professional.vdCollections.vdEntities;
                if (ents != null)
                {
                    MiviTro.Professional.vdFigures.vdPolyfaceHatched pfh = new MiviTro.Professional.vdFigures.vdPolyfaceHatched(poly.Document);
                    //the pfh has to have the same properties as the poly
                    pfh.MatchProperties(poly, poly.Document);

                    // The hatch pattern and scale come from the document's active hatch
                    // properties. They are set after MatchProperties, so they take precedence over
                    // anything that call copied.
                    pfh.HatchPattern = poly.Document.ActiveHatchProperties.HatchPattern;
                    pfh.HatchScale = poly.Document.ActiveHatchProperties.HatchScale;


                    ents.AddItem(pfh);
                    //in case we are executed with the UI then the poly to disapear and render the pfh
                    if (Document != null)
                        this.Document.ActionDrawFigure(pfh);
                    //in case we are executed on a console then just delete the original poly.
                    poly.Invalidate();
                    // The original stays in its collection but is invalidated and flagged Deleted,
                    // so only the new hatched polyface remains in use.
                    poly.Deleted = true;

                    //raise the end event
                    if (Document != null)
                        Document.RaiseActionEnd("cmdConvertToHatchedPolyface");

                    return true;
                }
			}
			
			//we come here if we finished with an error 
			if(Document!=null)
                Document.RaiseActionError("cmdConvertToHatchedPolyface");
			return false ;		
		}
		#endregion 

		#region cmdTangentLineFromCircle
		public static  void cmdTangentLineFromCircleEx(vdDocument doc)
        {
            new vdCommandAction(doc).cmdTangentLineFromCircle(null);
        }
		/// <summary>
		/// Finds the circle and the starting point, then runs ActionTangentLineToCircle to take the
		/// second point interactively, adding the resulting line to the action layout. For user
		/// input, the picked entity and its pick point are used.
		/// </summary>
		public bool cmdTangentLineFromCircle(object FirstPoint)
		{
			if (this.Document != null && Document.RaiseActionStart("cmdTangentLineFromCircle"))
				return false;

		
			gPoint pnt = null ;
			vdFigures.vdCircle circle = null ; 

			if (IsObjectUser(FirstPoint))
			{
				vdPrimaries.vdFigure figure = null ; 
				gPoint  m_pointStart = null;
				this.Document.Prompt("Select First Point on a circle:");
				StatusCode code = this.Document.ActionUtility.getUserEntity(out figure,out m_pointStart );

				this.Document.Prompt(null);
				if (code == StatusCode.Calculate)
				{
					circle = figure  as MiviTro.Professional.vdFigures.vdCircle;
					pnt = new gPoint(m_pointStart);
				}

			}
			else 
				if (FirstPoint is gPoint)
			{
				pnt = FirstPoint as gPoint ;

				// A given point is converted to integer pixel coordinates and used to pick
				// entities within PickSize around that spot. When several circles are hit, the
				// last one in the returned collection wins.
				MiviTro.Geometry.gPoint p  = this.Document.World2PixelMatrix.Transform(pnt);
				MiviTro.Professional.vdCollections.vdEntities figs = this.Document.Select3d(new System.Drawing.Point((int)p.x ,(int)p.y)
					,this.Document.GlobalRenderProperties.PickSize);

				if (figs != null)
				{
					foreach (vdPrimaries.vdFigure fig in figs)
					{
						if (fig is vdFigures.vdCircle)
							circle = fig as vdFigures.vdCircle ; 
					}
				}

			}

			if (circle != null && pnt != null)
			{
				ActionTangentLineToCircle action = new ActionTangentLineToCircle(circle , pnt , this.Document.ActiveLayOut) ;

				this.Document.ActionAdd(action);

				this.Prompt("Second Point:");
				// ActionWaitToFinish blocks until the action completes. Calculate means the second
				// point was accepted, and any other status ends with the error event.
				StatusCode state = this.Document.ActionWaitToFinish(action,true);
				this.Prompt(null);

				if (state == StatusCode.Calculate)
				{
					MiviTro.Professional.vdFigures.vdLine line = action.Entity as vdFigures.vdLine ;
					if (line != null)
					{
						// The line from the action is transformed by User2WorldMatrix into world
						// coordinates before it is added. The command reports success even when
						// the action produced no line.
						line.Transformby(this.Document.User2WorldMatrix) ;
						this.Document.ActionLayout.Entities.AddItem(line);
						this.Document.ActionDrawFigure(line);
					}
					if (this.Document != null)
						Document.RaiseActionEnd("cmdTangentLineFromCircle");

					return true;

				}
			}

			if (this.Document != null)
				Document.RaiseActionError("cmdTangentLineFromCircle");
			return false; 
		}
		#endregion

		#region CmdGenerate3dPathSection
		public static  void cmdGenerate3dPathSectionEx(vdDocument doc)
        {
            new vdCommandAction(doc).CmdGenerate3dPathSection(null, null, null, null);
        }

        /// <summary>
        /// Creates a polyface by sweeping a section curve along an extrusion path curve and adds it to the model.
        /// When the path is a polyline, its start and end tangents are used as the section normals.
        /// </summary> 
        /// <param name="section">The section of the 3d path. Can be any vdCurve but since its projected shape image
        /// is the profile of the resulting 3d extrusion it has to be a closed object [loop].This object
        /// has to be on the correct position in 3d space and its a user input , we do not apply any matrix on it.
        /// Can also be a vdPolyHatch where its filled polygons are taken in account.
        ///  
        /// </param>
        /// <param name="extrusionpath">The path to extrude the section.It can be open or closed.
        /// It is taken as user input and no matrix is applied
        /// on it</param>
        /// <param name="sectionbase">The base point of the section,its the point that will touch the 3d path.
        /// This point can be placed at the section curve directly.This point is
        /// taken as a user input and no matrix is applied on.</param>
        /// <param name="CurveResolution">Increase this number if we have very tiny sharp ends on the outcome. It
        /// specifies how many sample points are taken on the path and section curves; values below 4 are raised to 4.</param> 
        public bool CmdGenerate3dPathSection(object extrusionpath, 
                                             object section, 
                                             object sectionbase, 
                                             object CurveResolution) 
		{
			// The body runs when there is no document or when the start event does not cancel. Any
			// step that fails to yield a usable input falls through to the error event below.
			if ((this.Document == null) || (this.Document.RaiseActionStart("CmdGenerate3dPathSection") == false))
			{
				vdPrimaries.vdFigure userfigure = null ; 
				vdPrimaries.vdFigure sectionfigure = null ; 
				MiviTro.Actions.StatusCode userCode = MiviTro.Actions.StatusCode.Error ; 
				gPoint userPoint = new gPoint();
                

                // The status of the path pick is not checked. Only whether the resulting figure is
                // a vdCurve decides whether the command continues.
                if (IsObjectUser(extrusionpath))
				{
					
					this.Document.Prompt("Select Path curve:");
					userCode = this.Document.ActionUtility.getUserEntity(out userfigure,out userPoint ) ;
					this.Document.Prompt(null);
				}
				else
					userfigure = extrusionpath as vdPrimaries.vdFigure ;

				//We could also have a vdLine , its not needed
				if (userfigure is vdFigures.vdCurve )
				{

					//Collect the section	
					if (IsObjectUser(section))
					{
						this.Document.Prompt("Select Section 2d curve:");
						userCode = this.Document.ActionUtility.getUserEntity(out sectionfigure,out userPoint ) ;
						this.Document.Prompt(null);
					}
					else
						sectionfigure = section as vdPrimaries.vdFigure;

					if (sectionfigure != null)
					{
						// The section may be any curve, or a polyhatch whose filled polygons
						// become the profile loops.
						if ((sectionfigure is vdFigures.vdCurve) || (sectionfigure is vdFigures.vdPolyhatch ) )
						{
							if (IsObjectUser(sectionbase))
							{
								this.Document.Prompt("Section Base point:");
								userCode = this.Document.ActionUtility.getUserPoint(out userPoint) ;
								this.Document.Prompt(null);
								// A cancelled base-point prompt nulls the point, which sends the
								// command to the error path.
								if (userCode != MiviTro.Actions.StatusCode.Calculate)
									userPoint = null;
							}
							else
								userPoint = sectionbase as gPoint;

					        if (userPoint != null)
                            {
                            
                            

                                if (IsObjectUser(CurveResolution))
                                {
                                    // crvres is shown as the default. A cancelled or non-positive
                                    // entry keeps it, so the resolution carries over from the
                                    // previous run.
                                    Document.Prompt(string.Format("{0}<{1}>", GlobalizedDictionary.Dictionary["Curve Resolution:"], crvres));

                                    int userqual = 0;
                                    userCode = Document.ActionUtility.getUserInt(out userqual);

                                    Document.Prompt(null);

                                    if (userCode != MiviTro.Actions.StatusCode.Calculate || userqual <= 0)
                                        userqual = crvres;
                                 
                                    CurveResolution = userqual;
                                }

                                // The resolution is parsed with the serializer's number format and
                                // stored back into crvres, with a floor of 4. For example, 12
                                // stays 12, 2 becomes 4, and text that fails to parse yields 0,
                                // which then becomes 4.
                                int.TryParse(CurveResolution.ToString(), System.Globalization.NumberStyles.Any, MiviTro.Serialize.Activator.GetNumberFormat()
                                    , out crvres);
                                if (crvres < 4)
                                    crvres = 4;
								vdPrimaries.vdFigure newpolyface = new vdPolyface(this.Document);					 
								vdFigures.vdCurve extCurve = (vdFigures.vdCurve)userfigure;
                                // Path samples are taken at the chosen resolution and transformed
                                // by the curve's ECSMatrix before the sweep.
                                var samp = extCurve.GetSamplePoints(crvres, 0.0);
                                extCurve.ECSMatrix.Transform(samp);

								MiviTro.Generics.vdArray<gPoints> crssectionpts = new vdArray<MiviTro.Geometry.gPoints>() ; 

                                Vector normalsec = null, normalcur = null ; 

                                // Only a polyline supplies start and end tangents as section
                                // normals. Any other path passes null for both.
                                if (userfigure is vdFigures.vdPolyline)
                                {
                                    normalsec = ((vdFigures.vdPolyline)userfigure).StartTangent;
                                    normalcur = ((vdFigures.vdPolyline)userfigure).EndTangent;
                                
                                }


                                    if (sectionfigure is vdFigures.vdPolyhatch)
                                    {
                                        // A polyhatch contributes each filled polygon as a
                                        // separate loop. A curve contributes one loop of sample
                                        // points transformed by its ECSMatrix.
                                        crssectionpts = ((vdFigures.vdPolyhatch)sectionfigure).HatchProperties.GetFilledPolygons(crvres, 0.0);
                                    }
                                    else
                                    {
                                        var sec = ((vdFigures.vdCurve)sectionfigure).GetSamplePoints(crvres, 0.0);
                                        ((vdFigures.vdCurve)sectionfigure).ECSMatrix.Transform(sec);

                                        crssectionpts.AddItem(sec);
                                    }

								// The swept polyface is added to the model's entities, not the
								// active layout. If generation returns false, nothing is added and
								// the error event is raised.
								if (((vdPolyface)newpolyface).Generate3dPathSection(samp, crssectionpts, userPoint,0.0,1.0, normalsec, normalcur, true, false))
                                {
                                    Document.Model.Entities.AddItem(newpolyface);
                                    newpolyface.Invalidate();
                                    if (this.Document != null)
                                        this.Document.RaiseActionEnd("CmdGenerate3dPathSection");
                                    return true;
                                }
                            }
                        }
                    }
                }
			}
			if (this.Document != null)
				this.Document.RaiseActionError("CmdGenerate3dPathSection");
			return false ; 
        }

		#endregion CmdGenerate3dPathSection

        #region ExTrim
        public static void ExTrimEx(vdDocument doc)
        {
            // Passes null for both arguments.
            new vdCommandAction(doc).ExTrim(null, null);
        }
		#endregion 
	}
}
