/*
 * Compares two drawings and rebuilds the document the action started in as a colored overlay of
 * both. The flow has five stages: tag every compared figure with an XProperty status, copy each
 * drawing's tagged figures into a temporary document, and turn those copies into the blocks
 * "drawing1" and "drawing2" of the cleared starting document. Each figure is then colored by its
 * status and sub-colors are reset to ByBlock, and both blocks are inserted at the origin. Changed
 * areas are framed by rectangles, ordered by the private BoxComparer on a coarse grid and, on
 * request, visited one by one with the keyboard. The source drawings get their undo state and
 * progress meters back before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.Utilities;
using System.Collections;
using MiviTro.Generics;
using System.IO;
using MiviTro.Render;
/*Compare two vdDocument and display the results
 * 
 * This is the helper class that provide the capability of comparing two vdDocument object and display the results.
 * 
 * 
 * */
namespace MiviTro.Professional.ActionUtilities
{
    #region CompareDocuments
    internal static class CompareDocuments
    {
        #region comparedrawings
        /// <summary>
        /// Get a single comparison vdDocument
        /// </summary>
        /// <param name="doc">Document that the action was started</param>
        /// <param name="d1">First vdDocument</param>
        /// <param name="d2">Second vdDocument</param>
        /// <param name="navigate">If true, the user can navigate through the differences with the keyboard</param>
        /// <returns> return the number of difs</returns>
        public static int comparedrawings(vdDocument doc, vdDocument d1, vdDocument d2, bool navigate)
        {
            // Returns the count reported by d1.Compare(d2), or -1 when a source copy cannot be
            // made; the start tick is measured but not returned.
            int method_starttick = Environment.TickCount;

            IvdCompareResults result = d1.Compare(d2);
            int numdif = result.NumberofDiffs;
            // A negative count from Compare is passed back at once, before any meter, undo state
            // or document is touched.
            if (numdif < 0)
                return numdif;
      
            // InternalSetMeterProgress hands back the meter it replaces, so mt1 and mt2 let both
            // source drawings get their own meters back on every later exit path.
            ProgressMeter mt1 = d1.InternalSetMeterProgress(doc.MeterProgress);
            ProgressMeter mt2 = d2.InternalSetMeterProgress(doc.MeterProgress);


            // The XProperty writes below are recorded inside an undo group on each source drawing;
            // closing the group and calling Undo later takes the status tags off d1 and d2, while
            // the copies keep them for the coloring pass.
            d1.UndoHistory.PushEnable(true);
            d1.UndoHistory.StoreUndoGroup(true);
            d2.UndoHistory.PushEnable(true);
            d2.UndoHistory.StoreUndoGroup(true);
            // The total is the sum of all eight result lists, matching the single Progress call
            // made per item in the eight loops that follow.
            doc.MeterProgress.start("Adding compare info to entities", result.Drawing1Common.Count + result.Drawing1Exclusive.Count + result.Drawing1Modified.Count + result.Drawing1Incomparable.Count + result.Drawing2Common.Count + result.Drawing2Exclusive.Count + result.Drawing2Modified.Count + result.Drawing2Incomparable.Count);
            foreach (vdFigure item in result.Drawing1Common)
            {
                // Status is stored under the key "CompareStatus"; the coloring pass reads the same
                // key from the copied entities, so both places must use the same spelling.
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Same;
                doc.MeterProgress.Progress();
            }


            foreach (vdFigure item in result.Drawing1Exclusive)
            {
                // Figures only found in one drawing are tagged Empty, which the coloring pass
                // treats like Different when choosing rectangles.
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Empty;
                doc.MeterProgress.Progress();
            }

            foreach (vdFigure item in result.Drawing1Modified)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Different;
                doc.MeterProgress.Progress();
            }

            foreach (vdFigure item in result.Drawing1Incomparable)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Incomparable;
                doc.MeterProgress.Progress();
            }
            foreach (vdFigure item in result.Drawing2Common)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Same;
                doc.MeterProgress.Progress();
            }


            foreach (vdFigure item in result.Drawing2Exclusive)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Empty;
                doc.MeterProgress.Progress();
            }

            foreach (vdFigure item in result.Drawing2Modified)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Different;
                doc.MeterProgress.Progress();
            }

            foreach (vdFigure item in result.Drawing2Incomparable)
            {
                item.XProperties["CompareStatus"] = ObjectCompareStatus.CompareStatusFlags.Incomparable;
                doc.MeterProgress.Progress();
            }
            doc.MeterProgress.stop();
            // Each selection gathers every figure named in the result for one drawing, with no
            // checks and with groups ignored, so that CreateFromSelection copies exactly the
            // compared figures.
            vdSelection Drawing1Selection = new vdSelection();
            Drawing1Selection.IgnoreGroups = true;
            Drawing1Selection.SetUnRegisterDocument(d1);
            Drawing1Selection.AddRange(result.Drawing1Common, vdSelection.AddItemCheck.Nochecking);
            Drawing1Selection.AddRange(result.Drawing1Exclusive, vdSelection.AddItemCheck.Nochecking);
            Drawing1Selection.AddRange(result.Drawing1Modified, vdSelection.AddItemCheck.Nochecking);
            Drawing1Selection.AddRange(result.Drawing1Incomparable, vdSelection.AddItemCheck.Nochecking);

            vdSelection Drawing2Selection = new vdSelection();
            Drawing2Selection.IgnoreGroups = true;
            Drawing2Selection.SetUnRegisterDocument(d2);
            Drawing2Selection.AddRange(result.Drawing2Common, vdSelection.AddItemCheck.Nochecking);
            Drawing2Selection.AddRange(result.Drawing2Exclusive, vdSelection.AddItemCheck.Nochecking);
            Drawing2Selection.AddRange(result.Drawing2Modified, vdSelection.AddItemCheck.Nochecking);
            Drawing2Selection.AddRange(result.Drawing2Incomparable, vdSelection.AddItemCheck.Nochecking);
            vdDocument d1InCompared = null;
            vdDocument d2InCompared = null;
            try
            {
                // A throwing copy is swallowed and leaves the variable null, which the check below
                // turns into the -1 return.
                d1InCompared = d1.CreateFromSelection(Drawing1Selection);
            }
            catch { }
            try
            {
                d2InCompared = d2.CreateFromSelection(Drawing2Selection);
            }
            catch { }
            // Either copy failing ends the call with -1 before doc.New, so the current drawing is
            // left untouched; the meters set on d1 and d2 are restored and the open undo groups
            // are closed and undone on this path.
            if (d1InCompared == null || d2InCompared == null)
            {
                d2.UndoHistory.StoreUndoGroup(false);
                d2.UndoHistory.Undo();
                d2.UndoHistory.PopEnable();
                d1.UndoHistory.StoreUndoGroup(false);
                d1.UndoHistory.Undo();
                d1.UndoHistory.PopEnable();
                d1.InternalSetMeterProgress(mt1);
                d2.InternalSetMeterProgress(mt2);
                return -1;
            }
            // The temporary documents report progress through doc's meter while their content is
            // merged; mt3 and mt4 restore their own meters before disposal.
            ProgressMeter mt3 = d1InCompared.InternalSetMeterProgress(doc.MeterProgress);
            ProgressMeter mt4 = d2InCompared.InternalSetMeterProgress(doc.MeterProgress);

            // doc is cleared here and reused as the comparison drawing, which is why both copies
            // must exist before this call; undo is then disabled and modify events frozen until
            // the matching pops at the end.
            doc.New();
            doc.UndoHistory.PushEnable(false);

            doc.FreezeModifyEvents.Push(true);
            // Path.GetFileName drops the folders, so sources named a.dwg and b.dwg give the title
            // "Compare a.dwg with b.dwg".
            doc.FileName = string.Format("Compare {0} with {1}", Path.GetFileName(d1.FileName), Path.GetFileName(d2.FileName));
            vdBlock block1InCompared = null;
            vdBlock block2InCompared = null;
            try
            {
                // A failing merge leaves the block null; the comparison is then skipped, the
                // drawing stays without inserts and the method still returns numdif.
                block1InCompared = doc.Blocks.AddFromDocument("drawing1", d1InCompared, vdDocument.MergeTablesFlags.CreateNew);
            }
            catch
            { }
            try
            {
                block2InCompared = doc.Blocks.AddFromDocument("drawing2", d2InCompared, vdDocument.MergeTablesFlags.CreateNew);
            }
            catch { }
            doc.Prompt("\r\nDisposing..");


            d1InCompared.InternalSetMeterProgress(mt3);
            d2InCompared.InternalSetMeterProgress(mt4);

            // The temporary copies are only disposed after both merges, since AddFromDocument
            // reads from them.
            d1InCompared.Dispose();
            d2InCompared.Dispose();
            
            // Same close-and-undo sequence as the early exit, d2 before d1, removing the status
            // tags from the source drawings.
            d2.UndoHistory.StoreUndoGroup(false);
            d2.UndoHistory.Undo();
            d2.UndoHistory.PopEnable();
            d1.UndoHistory.StoreUndoGroup(false);
            d1.UndoHistory.Undo();
            d1.UndoHistory.PopEnable();

            //restore default values
            d1.InternalSetMeterProgress(mt1);
            d2.InternalSetMeterProgress(mt2);


            doc.Prompt(null);
            if (block1InCompared != null && block2InCompared != null)
            {
                doc.GlobalRenderProperties.Wire2dUseFontOutLines = vdRenderGlobalProperties.Wire2dUseFontOutLinesFlag.AlwaysUse;
                SortedList handleTable = doc.GetSortedHandleTable();

                // One step per entity of each block, per handle in the table and per block; the
                // multiline style loop adds no steps.
                doc.MeterProgress.start("Coloring entities", block1InCompared.Entities.Count + block2InCompared.Entities.Count + handleTable.Count + doc.Blocks.Count);

                // Collects regions of Empty and Different figures from both blocks; each list
                // entry later becomes one framing rectangle and one navigation stop.
                vdArray<Box> erase_privious_box = new vdArray<Box>();


                foreach (vdFigure fig in block1InCompared.Entities)
                {
                    doc.MeterProgress.Progress();
                    if (fig.XProperties["CompareStatus"] != null)
                    {
                        ObjectCompareStatus.CompareStatusFlags status = (ObjectCompareStatus.CompareStatusFlags)fig.XProperties["CompareStatus"];
                        switch (status)
                        {
                            case ObjectCompareStatus.CompareStatusFlags.Empty:
                                // In drawing1 both Empty and Different use
                                // NoMatchingObjectsColor1, and Different also gets the fade effect
                                // from the settings; drawing2 uses NoMatchingObjectsColor2 the
                                // same way.
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.NoMatchingObjectsColor1);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Same:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.SameObjectsColor);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Incomparable:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.IncomparableObjectsColor);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Different:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.NoMatchingObjectsColor1);
                                fig.FadeEffect = doc.FileProperties.CompareDocumentSettings.DifferentObjectsFadeEffect;
                                break;
                        }
                        // Same and Incomparable figures are colored but add no region, so only
                        // Empty and Different figures are framed.
                        if (status == ObjectCompareStatus.CompareStatusFlags.Same || status == ObjectCompareStatus.CompareStatusFlags.Incomparable)
                            continue;

                        Box b = new Box(fig.BoundingBox);
                        bool needAdd = false;
                        // The new bounding box is merged with AddBox into the first stored box it
                        // overlaps in 2D, otherwise it starts a new entry; for example (0,0)-(2,2)
                        // and (1,1)-(3,3) become one box (0,0)-(3,3).
                        for (int erase_index = 0; erase_index < erase_privious_box.Count; erase_index++)
                        {
                            Box next_box = erase_privious_box[erase_index];
                            if (next_box.IntersectsWith2D(b))
                            {
                                next_box.AddBox(b);
                                needAdd = true;
                                break;
                            }
                        }
                        if (!needAdd)
                            erase_privious_box.AddItem(b);
                    }
                }

                // Same pass as for drawing1, but into the same box list, so a change in drawing2
                // that overlaps one in drawing1 shares its rectangle.
                foreach (vdFigure fig in block2InCompared.Entities)
                {
                    doc.MeterProgress.Progress();
                    if (fig.XProperties["CompareStatus"] != null)
                    {
                        ObjectCompareStatus.CompareStatusFlags status = (ObjectCompareStatus.CompareStatusFlags)fig.XProperties["CompareStatus"];
                        switch (status)
                        {
                            case ObjectCompareStatus.CompareStatusFlags.Empty:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.NoMatchingObjectsColor2);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Same:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.SameObjectsColor);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Incomparable:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.IncomparableObjectsColor);
                                break;
                            case ObjectCompareStatus.CompareStatusFlags.Different:
                                fig.PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.NoMatchingObjectsColor2);
                                fig.FadeEffect = doc.FileProperties.CompareDocumentSettings.DifferentObjectsFadeEffect;
                                break;
                        }
                        if (status == ObjectCompareStatus.CompareStatusFlags.Same || status == ObjectCompareStatus.CompareStatusFlags.Incomparable)
                            continue;

                        Box b = new Box(fig.BoundingBox);
                        bool needAdd = false;
                        for (int erase_index = 0; erase_index < erase_privious_box.Count; erase_index++)
                        {
                            Box next_box = erase_privious_box[erase_index];
                            if (next_box.IntersectsWith2D(b))
                            {
                                next_box.AddBox(b);
                                needAdd = true;
                                break;
                            }
                        }
                        if (!needAdd)
                            erase_privious_box.AddItem(b);
                    }
                }

                // Every figure in the document gets its inner colors (hatch fills, attributes,
                // dimension parts, leader lines, polyface face colors, colors written into MText)
                // set to ByBlock, so they follow the container's color and not their own stored
                // colors.
                foreach (DictionaryEntry item in handleTable)
                {
                    doc.MeterProgress.Progress();
                    //replace the entities that have Compare info with the didfferent entity color in a new color
                    vdFigure fig = item.Value as vdFigure;
                    if (fig != null)
                    {
                        if (fig is IvdHatchFigure && ((IvdHatchFigure)fig).HatchProperties != null)
                        {
                            ((IvdHatchFigure)fig).HatchProperties.FillColor = new vdColor(vdColor.ColorType.ByBlock);
                            ((IvdHatchFigure)fig).HatchProperties.FillBkColor = new vdColor(vdColor.ColorType.ByBlock);
                            ((IvdHatchFigure)fig).HatchProperties.gradientColor2 = new vdColor(vdColor.ColorType.ByBlock);
                        }
                        else if (fig is vdInsert)
                        {
                            vdInsert insert = fig as vdInsert;
                            foreach (vdFigure attrib in insert.Attributes)
                            {
                                attrib.PenColor = new vdColor(vdColor.ColorType.ByBlock);
                            }
                        }
                        else if (fig is vdDimension)
                        {
                            vdDimension dim = fig as vdDimension;

                            dim.DimLineColor = new vdColor(vdColor.ColorType.ByBlock);
                            dim.ExtLineColor = new vdColor(vdColor.ColorType.ByBlock);
                            dim.TextColor = new vdColor(vdColor.ColorType.ByBlock);
                        }
                        else if (fig is vdLeader)
                            ((vdLeader)fig).LineColor = new vdColor(vdColor.ColorType.ByBlock);
                        else if (fig is vdPolyface)
                        {
                            vdPolyface face = fig as vdPolyface;


                            // FaceList holds five entries per face with the color fifth, so
                            // indices 4, 9, 14 and so on are the colors; -1 is written to each.
                            for (int ii = 4; ii < face.FaceList.Count; ii = ii + 5)
                            {
                                face.FaceList[ii] = -1;//clear all colors
                            }

                            // The edited list is passed back through the FaceList setter after the
                            // in-place changes.
                            face.FaceList = face.FaceList;

                            face.GradientColors = new ElevatedGradientColors();
                        }
                        else if (fig is vdMText)
                        {
                            vdMText text = fig as vdMText;
                            // The text string goes through vdMText.FIxColorDigits with true before
                            // the figure is updated.
                            text.TextString = vdMText.FIxColorDigits(text.TextString, true);
                        }
                        fig.Update();
                    }
                }
                // Multiline style elements are shared by every multiline using the style, so their
                // colors are set to ByBlock at the style level.
                foreach (vdMultilineStyle item in doc.MultilineStyles)
                {
                    foreach (vdMultilineStyleElement el in item.Elements)
                    {
                        el.ElementColor = new vdColor(vdColor.ColorType.ByBlock);
                    }
                }

                foreach (vdBlock block in doc.Blocks)
                {
                    doc.MeterProgress.Progress();
                    //replace the entities that have Compare info with the didfferent entity color in a new color
                    //this will affect hatches,hyperlinks,and other...entities
                    if (!block.IsXref)
                    {
                        // Entities of other non-xref blocks, such as blocks nested in the compared
                        // figures, are set to ByBlock pen color, so nested content shows in the
                        // color of the insert that holds it; the two compare blocks keep the
                        // status colors set above.
                        if (block != block1InCompared && block != block2InCompared)
                        {
                            foreach (vdFigure fig in block.Entities)
                            {
                                fig.PenColor = new vdColor(vdColor.ColorType.ByBlock);
                            }
                        }
                    }
                }
                doc.MeterProgress.stop();

                // Both blocks are inserted at the origin with no rotation and scale 1, so the two
                // drawings lie over each other in their own coordinates.
                doc.Model.Entities.AddItem(new vdInsert(doc, block1InCompared, new gPoint(0, 0), 0, 1, 1, 1));
                doc.Model.Entities.AddItem(new vdInsert(doc, block2InCompared, new gPoint(0, 0), 0, 1, 1, 1));

                method_starttick = Environment.TickCount - method_starttick;

                //step 1 render the newly create vdDocument
                doc.Prompt("\r\nRender drawing..");

                doc.ZoomExtents();

                doc.Prompt(null);

                doc.Prompt(string.Format("\r\nCompare results:" + result.ToString() ));

                doc.Prompt(null);
                // end step 1


                Box ext = doc.Model.Entities.GetBoundingBox(true,false);
                erase_privious_box.Sort(new BoxComparer(ext));

                foreach (Box box in erase_privious_box)
                {
                    // One rectangle per collected region, drawn in RectangleColor at the box's
                    // minimum corner with its width and height.
                    doc.Model.Entities.AddItem(new vdRect(
                        doc, box.Min, box.Width, box.Height, 0) { PenColor = new vdColor(doc.FileProperties.CompareDocumentSettings.RectangleColor) });
                }
                doc.Redraw(true);
                doc.IsModified = true;


            // step 2: If navigate are true, navigate to erased objects.
            int navigationIndex = 0;
            // Navigation only runs when requested and when at least one region exists, so an empty
            // list can never be indexed.
            if(navigate  && erase_privious_box.Count > 0)
            {
                doc.Prompt("Press Arrow keys to navigate or Esc to exit");

                // Loops until Escape or Return, or until the document is disposed; any other key
                // leaves the index as it is and zooms to the current region again.
                while(true)
                {
                    if(doc.IsDisposed)
                        break;

                    Keys k = doc.ActionUtility.getUserKeyValue();

                    // Up, Right and Space move forward and Down and Left move back, so the first
                    // forward key shows region 1, not region 0.
                    if(k == Keys.Up || k == Keys.Right || k == Keys.Space )
                    {
                        navigationIndex++;
                    }
                    else if(k == Keys.Down || k == Keys.Left )
                    {
                        navigationIndex--;
                    }
                    else if(k == Keys.Escape || k == Keys.Return )
                    {
                        break;
                    }

                    // The index wraps at both ends: with 3 regions, moving forward from 2 goes to
                    // 0 and moving back from 0 goes to 2.
                    if(navigationIndex < 0)
                        navigationIndex = (erase_privious_box.Count - 1);
                    else if(navigationIndex >= erase_privious_box.Count)
                        navigationIndex = 0;

                        // A copy is used so the stored world box is not changed; it is moved into
                        // view coordinates, grown with AddWidth by its larger side and then used
                        // as the zoom window.
                        Box actBox = new Box(erase_privious_box[ navigationIndex ]);
                        actBox.TransformBy(doc.World2ViewMatrix);
                        actBox.AddWidth(Math.Max(actBox.Height,actBox.Width));

                        doc.ZoomWindow(actBox.Min,actBox.Max);
                        doc.Redraw(false);
                    }



                doc.Prompt(null);
                // end step 2
                }

            }



            // These pops match the FreezeModifyEvents and undo pushes made right after doc.New.
            doc.FreezeModifyEvents.Pop();
            doc.UndoHistory.PopEnable();
            doc.IsModified = true;
            // The value is the difference count from Compare, not the number of rectangles or
            // regions.
            return numdif;
        }
        #endregion
        #region BoxComparer
        /// <summary>
        /// A IComparer which sort the boxes  
        /// </summary>
        private class BoxComparer : IComparer<Box>
        {
            /// <summary>
            /// Width and height of one grid cell, each a fifth of the extents given to the
            /// constructor.
            /// </summary>
            double columnsize;
            double rowsize;
            /// <summary>
            /// Number of grid cells per axis; it is also the row stride in BoxPos.
            /// </summary>
            double div = 5;
            Box ext = new Box();
            /// <summary>
            /// Initializes a new instance of the BoxComparer class
            /// </summary>
            /// <param name="overall">The overall  Box</param>
            public BoxComparer(Box overall)
            {
                ext = new Box(overall);
                columnsize = ext.Width / div;
                rowsize = ext.Height / div;
            }
            /// <summary>
            /// Get the Box position
            /// </summary>
            /// <param name="box">The Box</param>
            /// <returns>return the position</returns>
            int BoxPos(Box box)
            {
                gPoint midpt = box.MidPoint;
                // Cell indices come from rounding, not flooring, so a midpoint on the upper edge
                // of the extents gives index 5.
                int columnidx = (int)Math.Round((midpt.x - ext.Min.x) / columnsize);
                int rowidx = (int)Math.Round((midpt.y - ext.Min.y) / rowsize);
                // Example: extents (0,0)-(100,50) give 20 by 10 cells; a midpoint at (45,22) gives
                // column 2 and row 2, so position 2*5+2 = 12; lower rows sort first.
                return rowidx * (int)div + columnidx;
            }
            /// <summary>
            /// Compares two boxes and returns a value indicating whether one is 
            /// less than, equal to, or greater than the other. 
            /// </summary>
            /// <param name="x">A Box</param>
            /// <param name="y">Another Box</param>
            /// <returns>the relative order of the two boxes</returns>
            public int Compare(Box x, Box y)
            {
                int bix = BoxPos(x);
                int biy = BoxPos(y);

                if (bix == biy) //tie breaker
                    return (int)(x.MidPoint.x - y.MidPoint.x);
                return bix - biy;
            }
        }
        #endregion
        }
    #endregion
    }
