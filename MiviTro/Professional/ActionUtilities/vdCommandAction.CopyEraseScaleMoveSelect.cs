#region Name Spaces

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.CommandActions;
#endregion

namespace MiviTro.Professional.ActionUtilities
{
   /// <summary>
   /// This command class is supposed to have all the main basic drawing actions that can be executed by the user.
   /// </summary>
   public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
   {
      #region Copy Command

      /// <summary>
      /// Executes the command copy. 
      /// </summary>
      /// <param name="SelSet">The object to be copied.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure for copy , vdSelection , specifies that all selected items will be copied.</param>
      /// <param name="FromPoint">The base point of the copy command .This could be a gPoint or Null. Null value specify that the command will getUserPoint. gPoint , specify
      /// the base point of the copy command.</param>
      /// <param name="ToPoint">The destination point of the copy command.This could be a gPoint , gPoints or Null. Null value specify that the command will getActionFigure. gPoint , specify
      /// the destination point of the copy command or if the copy command is in multiple mode this is the next copy point. gPoints specify the destination points for multiple copies. </param>
      /// <param name="Multicopy">specifies if the command is going to work in multiple copy mode.</param>
      /// <returns>true if the command accomplishes at least once.Otherwise false.</returns>
      public bool CmdCopy(Object SelSet, Object FromPoint, Object ToPoint, bool Multicopy)
      {
         // A true result from RaiseActionStart cancels the command before anything is selected, so
         // no error event is raised for it.
         if (Document != null)
           if (Document.RaiseActionStart("CmdCopy")) return false;
         
         // CmdSelect fills the selection named "FENBEREL_PREVIOUS_SELSET", and the line below works
         // on that same named selection, so every later step acts on what CmdSelect chose.
         if (!CmdSelect(SelSet))
         {
            if (Document != null) Document.RaiseActionError("CmdCopy");
            return false;
         }

         vdFigure newFigure;
         gPoint BasePointUser = null, BasePointWorld = null ;
         vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
         if (IsObjectUser(FromPoint))
         {
            //step get base point
            Prompt("From Point:");
            if (Document.ActionUtility.getUserPoint(out BasePointUser) != StatusCode.Done)
            {
               Prompt(null);
               goto UserAborted;
            }
            Prompt(null);
         }
         else
            if ((BasePointUser = FromPoint as gPoint) == null) goto UserAborted;

         bool continueMulti = true;
         gPoints PointsUser = new gPoints();

         while (continueMulti)
         {
            // A new map is made for each pass, so every placed copy gets its own set of copied
            // groups instead of joining the groups made by the previous copy.
            Dictionary<string, string> NewGroupNames = new Dictionary<string, string>();
            // Reset on each pass so a point from the previous pass is never placed again when this
            // pass yields none.
            BasePointWorld = null;
            //step get to point
            if (IsObjectUser(ToPoint))
            {
               Prompt("To Point:");
               ActionGetTranfromSelection cTrp = new ActionGetTranfromSelection(BasePointUser, Document.ActiveLayOut, selSet, ActionTransformParameter.Translation);
               Document.ActionAdd(cTrp);
               StatusCode status = Document.ActionWaitToFinish(cTrp, true);
               Prompt(null);
               // In single mode a cancel aborts the command. In multiple mode it only ends the
               // loop: BasePointWorld stays null and PointsUser stays empty, so this last pass
               // places nothing and the method still returns true.
               if (status != StatusCode.Done && !Multicopy)
                  goto UserAborted;

               if (status != StatusCode.Done && Multicopy)
               {
                  continueMulti = false;
               }
               else if (cTrp.Value is gPoint)
               {
                  // The value is copied into a new gPoint before the loop keeps it.
                  BasePointWorld = new gPoint((gPoint)cTrp.Value);
                  if (!Multicopy)
                     continueMulti = false;
               }
               else goto UserAborted;
            }
            else
            {
               // A caller-given destination runs exactly one pass, even when Multicopy is true.
               continueMulti = false;
               BasePointWorld = ToPoint as gPoint;
               if (BasePointWorld == null)
               {
                  // A gPoints value replaces the empty list, and each of its points becomes one
                  // copy placed from the same base point.
                  if ((PointsUser = ToPoint as gPoints) == null)
                     goto UserAborted;
               }
            }

            gPoints PointsWorld = new gPoints();
            if (BasePointWorld != null)
               PointsWorld.Add(BasePointWorld);

            // PointsUser is only non-empty when the caller passed gPoints, so interactive passes
            // add only the picked point.
            if (PointsUser.Count > 0)
               PointsWorld.AddRange(PointsUser);

            Box bx = new Box();
            foreach (gPoint p in PointsWorld)
            {
               NewGroupNames = new Dictionary<string, string>();
               // The displacement is measured in world coordinates between the destination and the
               // base point. For example, base (1,2,0) and destination (4,6,0) give a translation
               // of (3,4,0).
               BasePointWorld = Document.User2WorldMatrix.Transform(p);
               gPoint BasePointWorld1 = Document.User2WorldMatrix.Transform(BasePointUser);
               double x = BasePointWorld.x - BasePointWorld1.x;
               double y = BasePointWorld.y - BasePointWorld1.y;
               double z = BasePointWorld.z - BasePointWorld1.z;
               Matrix transform = new Matrix();
               transform.TranslateMatrix(x, y, z);

               // Each destination point is its own undo group, so three target points give three
               // separate undo steps.
               Document.UndoHistory.StoreUndoGroup(true, "COPY");
               //begin for
               //for each figure in the selection transform .
               TimeStart(Document, selSet.Count);

               // A resolver is made for each destination point. For a figure that was already
               // created while another selected figure's references were resolved,
               // GetNewAddedOfItem returns that copy, so the figure is not added a second time.
               ResolveReferenceObjects ReferenxeRule = new ResolveReferenceObjects(null, selSet, 0);

               foreach (vdFigure sFig in selSet)
               {
                  newFigure = ReferenxeRule.GetNewAddedOfItem(sFig);
                  if (newFigure == null)
                  {
                     newFigure = ReferenxeRule.AddReference(sFig, false, false);
                     // A figure that cannot be copied is skipped. It then joins no group and adds
                     // nothing to the redraw box.
                     if (newFigure == null) continue;
                  }

                  // Undo recording is turned off only around the transform of the new copy, and
                  // PopEnable restores it straight after.
                  Document.UndoHistory.PushEnable(false);
                  newFigure.Transformby(transform);
                  Document.UndoHistory.PopEnable();

                  if (sFig.BelongsTo != null)
                  {
                     foreach (vdGroup g in sFig.BelongsTo)
                     {
                        // Deleted groups and groups that are not selectable get no copied
                        // counterpart.
                        if (g.Deleted || !g.Selectable) continue;
                        String NewGroupName = "";
                        if (NewGroupNames.ContainsKey(g.Name))
                           NewGroupName = NewGroupNames[g.Name];
                        else
                        {
                           int Count = 0;
                           string gName = g.Name;
                           // A name that is already a copy name is split into its counter and its
                           // base name. For example, "vdCopy3_Door" gives Count 3 and gName
                           // "Door", so the first candidate is "vdCopy4_Door".
                           if (g.Name.StartsWith("vdCopy") && g.Name.IndexOf("_") >= 0)
                           {
                              string sCount = g.Name.Remove(0, 6);
                              sCount = sCount.Substring(0, sCount.IndexOf('_'));
                              bool recognized = int.TryParse(sCount, out Count);
                              // When the text between "vdCopy" and the first underscore is not a
                              // number, numbering restarts from 0. The text after the underscore
                              // is still used as the base name.
                              if (!recognized) Count = 0;
                              gName = g.Name.Substring(g.Name.IndexOf("_") + 1);
                           }
                           // The counter is raised until the name is unused in Document.Groups. If
                           // "vdCopy4_Door" exists, the next candidate is "vdCopy5_Door".
                           do
                           {
                              Count++;
                              NewGroupName = "vdCopy" + Count.ToString() + "_" + gName;
                           } while (Document.Groups.FindName(NewGroupName) != null);
                           // The new name is stored under the source group's name, so every copied
                           // figure from that group for this point is added to the same new group.
                           NewGroupNames.Add(g.Name, NewGroupName);
                        }
                        vdGroup newGroup = Document.Groups.Add(NewGroupName);
                        // Extended properties are cloned only while the new group is still empty,
                        // that is, once per new group and not once for each member figure.
                        if (g.XProperties != null && g.XProperties.Count > 0 && newGroup.Count < 1)
                        {
                           foreach (vdXProperty p1 in g.XProperties)
                           {
                              if (p1 == null) continue;
                              vdXProperty p2 = (vdXProperty)p1.Clone();
                              newGroup.XProperties.AddItem(p2);
                           }

                        }
                        newGroup.AddItem(newFigure);
                     }
                  }
                  // The copies' boxes are collected so that one invalidate after the undo group
                  // redraws every copy placed for this point.
                  bx.AddBox(newFigure.BoundingBox);
                  TimeUpdateDraw(Document);
               }
               TimeStop(Document);
               Document.UndoHistory.StoreUndoGroup(false, "COPY");
               //end for
               
               Document.Invalidate(bx);
            }
         }
         if (Document != null) Document.RaiseActionEnd("CmdCopy");

         return true;
      UserAborted:
         if (Document != null) Document.RaiseActionError("CmdCopy");
         return false;
      }

      #endregion

      #region Erase Command

      ///<summary>
      /// Wrapper for erase command; 
      ///</summary>
      public static void EraseEx(vdDocument doc)
      {
         // Passing null makes CmdSelect prompt the user for the objects to erase.
         new vdCommandAction(doc).CmdErase(null);
      }

      /// <summary>
      /// Executes the erase command. 
      /// </summary>
      /// <param name="SelSet">The object to be erased.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure to be deleted , vdSelection , specifies that all objects into the selection will be deleted.</param>
      /// <returns>True if the command erase at least one object otherwise false</returns>
      public bool CmdErase(Object SelSet)
      {

         if (Document != null)
           if (Document.RaiseActionStart("CmdErase")) return false;

         if (!CmdSelect(SelSet))
         {
            if (Document != null) Document.RaiseActionError("CmdErase");
            return false;

         }

         vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
         //updated region ,before deleting entities
         Document.Invalidate (selSet.GetBoundingBox()) ;
         Document.UndoHistory.StoreUndoGroup(true, "ERASE");
         //start for
         foreach (vdFigure sFig in selSet)
         {
            // Each figure is invalidated before its Deleted flag is set.
            sFig.Invalidate();
            sFig.Deleted = true;
         }
         // The shared selection is emptied so that later commands using the previous selection do
         // not find the erased figures.
         selSet.RemoveAll();
         //end for
         Document.UndoHistory.StoreUndoGroup(false, "ERASE");
         if (Document != null) Document.RaiseActionEnd("CmdErase");
         return true;
      }

      #endregion

      #region Scale Command

      /// <summary>
      /// /// Wrapper for scale command; 
      /// </summary>
      public static void ScaleEx(vdDocument doc)
      {
         // Null selection, base point and factor make every input interactive.
         new vdCommandAction(doc).CmdScale(null,null, null, true);
      }

      /// <summary>
      /// Executes the scale command. 
      /// </summary>
      /// <param name="SelSet">The object to be scaled.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure to be scaled , vdSelection , specifies that all figures into the selection will be scaled.</param>
      /// <param name="BasePoint">base point of the scale.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint.gPoint represents the base point of the scaleing.</param>
      /// <param name="ScaleFactor">Represents the scale factor.This could be a double, gPoint or Null. Null represents unknown or user aborted value , that the command going to getUserDistance., A double value 
      /// represents or the scale factor or the reference value or the destination value.gPoint this is the the scale factor or the reference length or destination length.Acording to the current mode set
      /// to the vdDocument.</param>
      /// <param name="ScaleZDirection">Represents aboolean value that determines if the scale will be applied to the z axis.</param>
      /// <returns>True if the scaling is succesfull.Otherwise false.</returns>
      public bool CmdScale(Object SelSet, Object BasePoint, Object ScaleFactor, Object ScaleZDirection)
      {
         if (Document != null)
           if (Document.RaiseActionStart("CmdScale")) return false;
         

         //step make the selection 
         if (!CmdSelect(SelSet))
         {
            if (Document != null) Document.RaiseActionError("CmdScale");
            return false;

         }
         gPoint BasePointWorld;
         double ScaleFactorWorld;
         vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
         //user inputs check
         //step get BasePoint 
         if (IsObjectUser(BasePoint))
         {
            Prompt("Base Point:");
            StatusCode status = Document.ActionUtility.getUserPoint(out BasePointWorld);
            Prompt(null);
            if (status != StatusCode.Done) goto UserAborted;
         }
         else
            if ((BasePointWorld = BasePoint as gPoint) == null) goto UserAborted;

         //step get scale factor
         if (IsObjectUser(ScaleFactor))
         {
             if (Document.ActionScaleMode == ActionGetTranfromSelection.ScaleModeFlag.FitToUserDefine)
                 Prompt("Scale Factor or [Reference]:");
             else
                 Prompt("Scale Factor:");
             ActionGetTranfromSelection cScale = new ActionGetTranfromSelection(BasePointWorld,Document.ActiveLayOut,selSet ,ActionTransformParameter.ScaleXY); // pWhith rubber band
             // The document's current scale mode sets how the picked value is read, starting from
             // a reference of 1.
             cScale.SetScaleMode(Document.ActionScaleMode, 1);
             if (Document.ActionScaleMode == ActionGetTranfromSelection.ScaleModeFlag.FitToUserDefine)
                 cScale.SetAcceptedStringValues(new string[] { "Reference;R;r" }, null);
             Document.ActionAdd(cScale);
             if (Document.ActionWaitToFinish(cScale, true) != StatusCode.Done)
             {
                 Prompt(null);
                 goto UserAborted;
             }

             Prompt(null);

             // A picked point gives a factor equal to its 3D distance from the base point, so
             // picking 2 units away doubles the size.
             if (cScale.Value is gPoint)
                 ScaleFactorWorld = BasePointWorld.Distance3D((gPoint) cScale.Value);
             else if (cScale.Value is double)
                 ScaleFactorWorld = (double)cScale.Value;
             else if (cScale.Value.ToString() == "Reference")
             {
                 Prompt("Specify reference length:");
                 object Refvalue = Document.ActionUtility.getUserDist(null);
                 Prompt(null);
                 if (Refvalue == null || !(Refvalue is double))
                     goto UserAborted;
                 double refValue = (double)Refvalue;

                 Prompt("Scale Factor or [Points for destination length]:");
                 cScale = new ActionGetTranfromSelection(BasePointWorld, Document.ActiveLayOut, selSet, ActionTransformParameter.ScaleXY);
                 // The second pick is measured against the reference length the user entered.
                 cScale.SetScaleMode(ActionGetTranfromSelection.ScaleModeFlag.FitToUserDefine, refValue);
                 cScale.SetAcceptedStringValues(new string[] { "Points;P;p" }, null);
                 Document.ActionAdd(cScale);
                 if (Document.ActionWaitToFinish(cScale, true) != StatusCode.Done)
                 {
                     Prompt(null);
                     goto UserAborted;
                 }
                 Prompt(null);

                 if (cScale.Value is gPoint)
                     ScaleFactorWorld = BasePointWorld.Distance3D((gPoint)cScale.Value);
                 else if (cScale.Value is double)
                     ScaleFactorWorld = (double)cScale.Value;
                 else if (cScale.Value.ToString() == "Points")
                 {
                     Prompt("Specify destination length:");
                     object result = Document.ActionUtility.getUserDist(null);
                     Prompt(null);
                     if (result == null || !(result is double))
                         goto UserAborted;
                     // The factor is the destination length divided by the reference length. For
                     // example, a reference of 2 and a destination of 5 give a factor of 2.5.
                     ScaleFactorWorld = (double)result / refValue;
                 }
                 else goto UserAborted;
             }
             else
                 goto UserAborted;
         }
         else
            ScaleFactorWorld = (ScaleFactor is gPoint) ? BasePointWorld.Distance3D((gPoint)ScaleFactor) : (double)ScaleFactor;

         //step scale z direction question
         bool ScaleEntZ;
         if (IsObjectUser(ScaleZDirection))
         {
            Prompt("Scale Z? [Yes/No] <Yes>:");
            Document.ActionUtility.SetAcceptedStringValues(new string[] { "Yes;Y;y", "No;N;n" }, "Yes");
            string AnswerScale =Document.ActionUtility.getUserString();
            Prompt(null);
            // Only the exact accepted value "Yes" turns Z scaling on. Any other answer leaves Z
            // unscaled.
            if (AnswerScale == "Yes")
               ScaleEntZ = true;
            else
               ScaleEntZ = false;
         }
         else if (ScaleZDirection is bool)
            ScaleEntZ = (bool)ScaleZDirection;
         else ScaleEntZ = false;

         //Calculate the Base point in the world coordinates
         BasePointWorld = Document.User2WorldMatrix.Transform(BasePointWorld);

         //main procedure
         //generic calculation of the transform matrix according to the user input
         Matrix transform = new Matrix();
         // The matrix moves the base point to the origin, scales, then moves it back, so the base
         // point stays fixed. For example, base (10,0,0) and factor 2 send (12,0,0) to (14,0,0).
         transform.TranslateMatrix(-BasePointWorld.x, -BasePointWorld.y, -BasePointWorld.z);
         if (ScaleEntZ)
            transform.ScaleMatrix(ScaleFactorWorld, ScaleFactorWorld, ScaleFactorWorld);
         else
            transform.ScaleMatrix(ScaleFactorWorld, ScaleFactorWorld, 1.0);
         transform.TranslateMatrix(BasePointWorld.x, BasePointWorld.y, BasePointWorld.z);
         // The box is taken before the transform and merged with the box after it, so both the old
         // and the new area are redrawn.
         Box oldBox = selSet.GetBoundingBox();
         Document.UndoHistory.StoreUndoGroup(true, "SCALE");
         //for each figure in the selection transform .
         TimeStart(Document, selSet.Count);
         foreach (vdFigure sFig in selSet)
         {
            // A reference object is transformed only when ShouldBeTransformed accepts it for this
            // selection. Every other figure is always transformed.
            if (!(sFig is IvdReferenceObj) || ((IvdReferenceObj)sFig).ShouldBeTransformed(selSet, true))
            {
                sFig.Transformby(transform);
                TimeUpdateDraw(Document);
            }
         }
         TimeStop(Document);
         Document.UndoHistory.StoreUndoGroup(false, "SCALE");
         oldBox.AddBox(selSet.GetBoundingBox());

         // The redraw area is widened by one pixel plus half the scaled grip size in pixels, so
         // grips drawn at the edge of the box are also repainted.
         Document.Invalidate(oldBox,
             ((vdRender)Document.ActiveActionRender).PixelSize * (1 + ((vdRender)Document.ActiveActionRender).GlobalProperties.GripSizeScaled / 2));

         if (Document != null) Document.RaiseActionEnd("CmdScale");

         return true;

         UserAborted:
         if (Document != null) Document.RaiseActionError("CmdScale");
         return false;
      }

      /// <summary>
      /// Executes the scale command. 
      /// </summary>
      /// <param name="SelSet">The object to be scaled.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure to be scaled , vdSelection , specifies that all figures into the selection will be scaled.</param>
      /// <param name="BasePoint">base point of the scale.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint.gPoint represents the base point of the scaleing.</param>
      /// <param name="ScaleFactor">Represents the scale factor.This could be a double, gPoint or Null. Null represents unknown or user aborted value , that the command going to getUserDistance., A double value 
      /// represents or the scale factor or the reference value or the destination value.gPoint this is the the scale factor or the reference length or destination length.Acording to the current mode set
      /// to the vdDocument.</param>
      /// <returns>True if the scaling is succesfull.Otherwise false.</returns>
      public bool CmdScale(Object SelSet, Object BasePoint, Object ScaleFactor)
      {
         // This overload never scales along Z.
         return CmdScale(SelSet, BasePoint, ScaleFactor, false);
      }

      #endregion

      #region Move Command

      /// <summary>
      /// Wrapper for move command; 
      /// </summary>
      public static void MoveEx(vdDocument doc)
      {
         // Null arguments make CmdMove ask for the selection, the from point and the to point.
         new vdCommandAction(doc).CmdMove(null, null, null);
      }

      #endregion

      #region Progress meter

      private void TimeStop(vdDocument Document)
      {
         Document.MeterProgress.stop();
      }

      private void TimeStart(vdDocument Document , int count)
      {
         Document.MeterProgress.start("Finishing command", count); 
      }

      private void TimeUpdateDraw(vdDocument Document)
      {
         Document.MeterProgress.Progress();
      }

      #endregion

      /// <summary>
      /// Executes the move command. 
      /// </summary>
      /// <param name="SelSet">The object to be copied.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure to be moved , vdSelection , specifies that all figures into the selection will be moved.</param>
      /// <param name="FromPoint">From point of the move.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint. gPoint represents the an input base point for move,</param>
      /// <param name="ToPoint">To point of the move.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint.gPoint represents the base point of the scaleing.</param>
      /// <returns>Returns true if the operation is Done, or false otherwise</returns>
      public bool CmdMove(Object SelSet, Object FromPoint, Object ToPoint)
      {
          // With FollowMode.None the destination pick has no bounding curve.
          return CmdMove(SelSet, FromPoint, ToPoint, FollowMode.None,null);
      }

      /// <summary>
      /// Executes the move command. 
      /// </summary>
      /// <param name="SelSet">The object to be copied.This could be vdSelection, vdFigure or Null. Null or unknown value specify that the command will getUserSelection with mode = prev. vdFigure , specify
      /// that the command will remove all selected objects and select the vdFigure to be moved , vdSelection , specifies that all figures into the selection will be moved.</param>
      /// <param name="FromPoint">From point of the move.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint. gPoint represents the an input base point for move,</param>
      /// <param name="ToPoint">To point of the move.This is a gPoint or Null. Null represents unkown or user aborted value , that the command going to getUserPoint.gPoint represents the base point of the scaleing.</param>
      /// <param name="followMode">The mode used by the bounding action while the user picks the destination point.</param>
      /// <param name="FollowTarget">The target object used by the bounding action.</param>
      /// <returns>Returns true if the operation is Done, or false otherwise</returns>
      public bool CmdMove(Object SelSet, Object FromPoint, Object ToPoint,FollowMode followMode ,Object FollowTarget)
      {
          if (Document != null)
              if (Document.RaiseActionStart("CmdMove")) return false;

          //step make the selection 
          if (!CmdSelect(SelSet))
          {
              if (Document != null) Document.RaiseActionError("CmdMove");
              return false;

          }

          gPoint BasePointWorld;
          vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
          if (IsObjectUser(FromPoint))
          {
              Prompt("From Point:");
              StatusCode fromStatus = Document.ActionUtility.getUserPoint(out BasePointWorld);
              Prompt(null);
              if (fromStatus != StatusCode.Done) goto UserAborted;
          }
          else
              if ((BasePointWorld = FromPoint as gPoint) == null) goto UserAborted;
          double x, y, z;
          gPoint BasePointWorld1;
          if (IsObjectUser(ToPoint))
          {
              ActionGetTranfromSelection pTrp = new ActionGetTranfromSelection(BasePointWorld, Document.ActiveLayOut, selSet, ActionTransformParameter.Translation);
              // The bounding action lets the destination pick follow a curve according to
              // followMode and FollowTarget.
              pTrp.SetBoundingAction(BoundingAction.ActionCreate("Select bounding curve:", followMode, FollowTarget, Document, pTrp, selSet));
              Prompt("To Point:");
              Document.ActionAdd(pTrp);
              StatusCode toStatus = Document.ActionWaitToFinish(pTrp, true);
              Prompt(null);
              // A finished pick that returns anything other than a gPoint is treated as an abort.
              if (toStatus != StatusCode.Done || !(pTrp.Value is gPoint)) goto UserAborted;
              BasePointWorld1 = new gPoint((gPoint)pTrp.Value);
          }
          else
          {
              BasePointWorld1 = ToPoint as gPoint;
              if (BasePointWorld1 == null) goto UserAborted;
          }

          // Both points are converted to world coordinates before they are subtracted, so the
          // displacement is measured in world space.
          BasePointWorld1 = Document.User2WorldMatrix.Transform(BasePointWorld1);
          BasePointWorld = Document.User2WorldMatrix.Transform(BasePointWorld);
          x = BasePointWorld1.x - BasePointWorld.x;
          y = BasePointWorld1.y - BasePointWorld.y;
          z = BasePointWorld1.z - BasePointWorld.z;
          Matrix transform = new Matrix();
          transform.TranslateMatrix(x, y, z);

          // The box is taken before the move so that the area the figures leave is also redrawn.
          Box oldBox = selSet.GetBoundingBox();
          TimeStart(Document, selSet.Count);
          Document.UndoHistory.StoreUndoGroup(true, "MOVE");
          foreach (vdFigure sFig in selSet)
          {
              // Reference objects are handled by the same rule as in CmdScale.
              if (!(sFig is IvdReferenceObj) || ((IvdReferenceObj)sFig).ShouldBeTransformed(selSet, true))
              {
                  sFig.Transformby(transform);
                  TimeUpdateDraw(Document);
              }
          }
          TimeStop(Document);
          Document.UndoHistory.StoreUndoGroup(false, "MOVE");
          oldBox.AddBox(selSet.GetBoundingBox());

          Document.Invalidate(oldBox,
              ((vdRender)Document.ActiveActionRender).PixelSize * (1 + ((vdRender)Document.ActiveActionRender).GlobalProperties.GripSizeScaled / 2));

          if (Document != null) Document.RaiseActionEnd("CmdMove");

          return true;
      UserAborted:
          if (Document != null) Document.RaiseActionError("CmdMove");
          return false;
      }

      #region Select Command

      /// <summary>
      /// Wrapper for select command; 
      /// </summary>
      /// <param name="doc"></param>
      public static void SelectEx(vdDocument doc)
      {
         new vdCommandAction(doc).CmdSelect(null);
      }

      /// <summary>
      /// Wrapper for select command; 
      /// </summary>
      /// <param name="doc"></param>
      public static void SelectEx(vdDocument doc, string Mode)
      {
          new vdCommandAction(doc).CmdSelect(Mode);
          // The count reported is the size of the shared previous selection after CmdSelect ran,
          // including when the selection failed.
          vdSelection Selection = doc.Selections.Add("FENBEREL_PREVIOUS_SELSET");
          if (Selection != null)
          {
              doc.Prompt("\r\n" + Selection.Count.ToString() + " items selected.");
              doc.Prompt(null);
          }
      }

      /// <summary>
      /// Executes the select command. 
      /// </summary>
      /// <param name="SelectMode">This could be either a vdFigure , a vdSelection or a string. If the SelectMode is a vdFigure
      /// the selection is removed from any previous selected objects and the vdFigure is added to the selection of the doc. 
      /// In case the SelectMode is a vdSelection the command remove any previous selected objects from the vdSelection and add the 
      /// the new vdSelection to the vdSelection of the doc.
      /// In case the SelectMode is a string the commands performs this string.The parameters that the doc's selection method accespts.</param>     
      /// <returns>True if the select is succesfull.Otherwise</returns>
      public bool CmdSelect(Object SelectMode)
      {
         if (Document != null)
           if (Document.RaiseActionStart("CmdSelect")) return false;

         vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");

         if (SelectMode is vdFigure)
         {
            selSet.RemoveAll();
            selSet.AddItem(SelectMode as vdFigure, false, vdSelection.AddItemCheck.Nochecking);
            if (Document != null) Document.RaiseActionEnd("CmdSelect");
            if (selSet.Count == 0) return false;
            return true;
         }

         if (SelectMode is vdSelection)
         {
            vdSelection newSel = SelectMode as vdSelection;
            // When the shared selection itself is passed in, it is kept as it is, because
            // RemoveAll would also empty the source.
            if (newSel == selSet)
            {
               if (Document != null) Document.RaiseActionEnd("CmdSelect");
               if (selSet.Count == 0) return false;
               return true;
            }

            selSet.RemoveAll();
            selSet.AddRange(newSel, vdSelection.AddItemCheck.Nochecking);
            if (Document != null) Document.RaiseActionEnd("CmdSelect");
            if (selSet.Count == 0) return false;
            return true;
         }

         if (SelectMode is string || SelectMode == null)
         {
            // A null mode falls through every keyword compare below and reaches the interactive
            // prompt.
            string Mode = (string)SelectMode;
            if ((string.Compare(Mode, "all", true)) == 0)
            {
               bool bSelect = selSet.Select(RenderSelect.SelectingMode.ALL, null);
               // A selection that finishes but holds no figures is reported as failure.
               if (selSet.Count == 0) bSelect = false;
               if (bSelect)
               {
                  if (Document != null) Document.RaiseActionEnd("CmdSelect");
               }
               else
                  if (Document != null) Document.RaiseActionError("CmdSelect");

               return bSelect;
            }

            // "prev" reuses whatever the shared selection already holds, and succeeds only when it
            // is not empty.
            if ((string.Compare(Mode, "prev", true)) == 0)
            {
               if (Document != null) Document.RaiseActionEnd("CmdSelect");
               if (selSet.Count == 0) return false;
               return true;
            }

            if ((string.Compare(Mode, "userfp", true)) == 0)
            {
               //step remove privious selection
               selSet.RemoveAll();
               //step user input
               gPoints ptsWord_User = Document.ActionUtility.getUserPerigramViewCS(false, true);
               bool bSelect = selSet.Select(RenderSelect.SelectingMode.FENCEPOINT, ptsWord_User);
               if (selSet.Count == 0) bSelect = false;
               if (bSelect)
               {
                  if (Document != null) Document.RaiseActionEnd("CmdSelect");
               }
               else
                  if (Document != null) Document.RaiseActionError("CmdSelect");
               return bSelect;
            }

            if ((string.Compare(Mode, "usercp", true)) == 0)
            {
               //step remove privious selection
               selSet.RemoveAll();
               //step user input
               gPoints ptsWord_User = Document.ActionUtility.getUserPerigramViewCS(true, true);
               bool bSelect = selSet.Select(RenderSelect.SelectingMode.CROSSPOINT, ptsWord_User);
               if (selSet.Count == 0) bSelect = false;
               if (bSelect)
               {
                  if (Document != null) Document.RaiseActionEnd("CmdSelect");
               }
               else
                  if (Document != null) Document.RaiseActionError("CmdSelect");
               return bSelect;
            }

            if ((string.Compare(Mode, "userwp", true)) == 0)
            {
               //step remove privious selection
               selSet.RemoveAll();
               //step user input
               gPoints ptsWord_User = Document.ActionUtility.getUserPerigramViewCS(true, false);
               bool bSelect = selSet.Select(RenderSelect.SelectingMode.WINDOWPOINT, ptsWord_User);
               if (selSet.Count == 0) bSelect = false;
               if (bSelect)
               {
                  if (Document != null) Document.RaiseActionEnd("CmdSelect");
               }
               else
                  if (Document != null) Document.RaiseActionError("CmdSelect");
               return bSelect;
            }

            if ((string.Compare(Mode, "userls", true)) == 0)
            {
               //step remove privious selection
               selSet.RemoveAll();
               bool bSelect = false;
               // Start a polyline and ask the user to pickpoints.
               vdSelection outSelection;
               gPoints ptsWorld;

               // The lasso result is copied into the shared selection only when the user finishes
               // with Done. Otherwise the selection stays empty.
               StatusCode status = Document.ActionUtility.getUserStartLassoSelection(false, null, out outSelection, out ptsWorld);	// Let the user pickpoints
               if (status == StatusCode.Done)
               {
                  selSet.RemoveAll();
                  selSet.AddRange(outSelection, vdSelection.AddItemCheck.Nochecking);
                  bSelect = true;
               }

               if (selSet.Count == 0) bSelect = false;
               if (bSelect)
               {
                  if (Document != null) Document.RaiseActionEnd("CmdSelect");
               }
               else
                  if (Document != null) Document.RaiseActionError("CmdSelect");

               return bSelect;
            }

            if ((string.Compare(Mode, "filter", true)) == 0)
            {
                //step remove privious selection
                selSet.RemoveAll();
                bool bSelect = false;
                  // A null result from the filter dialog means no figures were chosen, and the
                  // command fails.
                  vdSelection filterPT = frmFilterEntities.Show(Document, Document.ActionControl);
                  if (filterPT != null)
                  {
                      selSet.RemoveAll();
                      selSet.AddRange(filterPT, vdSelection.AddItemCheck.Nochecking);
                      bSelect = true;
                  }
                  if (selSet.Count == 0) bSelect = false;
                  if (bSelect)
                  {
                      if (Document != null) Document.RaiseActionEnd("CmdSelect");
                  }
                  else
                      if (Document != null) Document.RaiseActionError("CmdSelect");

                  return bSelect;                
            }

            //prompt
            if (IsObjectUser(Mode))
            {
               Prompt(GlobalizedDictionary.Dictionary["Select entities:"] + "[all , prev , last , fi , w , c , wp , cp , fp , grip , ls]");
               vdSelection tempSelection = null;
               // The interactive pick goes into a separate temporary selection, so the shared
               // selection is replaced only after the pick succeeds.
               tempSelection = Document.Selections.Add("FENBEREL_TEMPORARY_SELSET");
               tempSelection.RemoveAll();
               vdSelection outSelection = Document.ActionUtility.getUserSelection(tempSelection, false);
               Prompt(null);
               if (outSelection == null)
               {
                  if (Document != null) 
                  {
                      if (tempSelection != null)
                      {
                          tempSelection.RemoveAll();
                      }
                      // On cancel, the temporary selection is emptied and removed, and the shared
                      // selection keeps its previous contents.
                      Document.Selections.RemoveItem(tempSelection);
                      Document.RaiseActionError("CmdSelect");
                  }
                  return false;
               }
               // Events are frozen during the clear-and-refill and unfrozen straight after the
               // refill.
               selSet.FreezeEvents = true;
               selSet.RemoveAll();
               selSet.AddRange(outSelection, vdSelection.AddItemCheck.Nochecking);
               selSet.FreezeEvents = false;
               // The temporary selection is removed and the returned selection is emptied once its
               // items have been copied into the shared selection.
               Document.Selections.RemoveItem(tempSelection);
               outSelection.RemoveAll();
               if (Document != null) Document.RaiseActionEnd("CmdSelect");
               if (selSet.Count == 0) return false;
               return true;
            }
         }
         // Any other argument type leaves the selection unchanged and reports an error.
         if (Document != null) Document.RaiseActionError("CmdSelect");
         return false;
      }
      #endregion
      
      #region WRITEBLOCK Command

      /// <summary>
      ///Wrapper for WriteBlock command.
      /// </summary>
      /// <param name="doc">This variable refers to the drawing.</param>
      public static void WriteBlockEx(vdDocument doc)
      {
          // All-null arguments make the write-block command ask for every input.
          new vdCommandAction(doc).CmdWriteBlock(null, null, null, null);
      }

      #endregion
   }
}
