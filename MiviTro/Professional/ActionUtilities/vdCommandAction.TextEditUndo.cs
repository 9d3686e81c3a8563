/*
 * Implements the clipboard paste, text and multiline-text creation and editing, undo and redo
 * commands of the command action. Each public command follows one pattern: it raises an
 * action-start event and returns early if that call reports true, then gathers its inputs from the
 * user or from the arguments. It changes the document inside undo groups and ends by raising
 * either an action-end or an action-error event. Static wrappers build a command action over a
 * document and run the matching command with null arguments. Interactive steps add an action to
 * the document and block on ActionWaitToFinish until the user finishes or cancels.
 */
using MiviTro.Serialize;

using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.vdCollections;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Generics;
using System;

namespace MiviTro.Professional.ActionUtilities
{
	/// <summary>
	/// <para>An implementation of IvdCommandAction </para> 
	/// <para>If you want to make extentions on an action you should implement the interface IvdCommandAction and then extend this implementation.</para> 
	/// <para>When you create the vdDocument you must supply  to the CommandAction property an instance of your decesdent implementation.</para> 
	/// </summary>
	public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
	{
		/// <summary>
		/// Pastes from clipboard to current document.
		/// </summary>
		/// <param name="InsertionPoint">If InsertionPoint is not supplied then the command will run as user prompts.
		/// otherwise will run in silent mode.</param>
		[System.Security.Permissions.UIPermissionAttribute( System.Security.Permissions.SecurityAction.Assert, Clipboard = System.Security.Permissions.UIPermissionClipboard.AllClipboard )]
		public bool CmdClipPaste( object InsertionPoint )
		{

			// A true result from RaiseActionStart cancels the command before any prompt or change,
			// and the method reports false.
			if ( Document != null )
				if ( Document.RaiseActionStart( "CmdClipPaste" ) )
				{
					return false;
				}

			// The clipboard is loaded into a separate temporary document that takes the open flags
			// of the top-most document and is owned by the target document, so the target is
			// untouched until the contents are merged as a block.
			vdDocument xccDocument = new vdDocument( true );
			xccDocument.Openflags |= Document.TopMostDocumet.Openflags;
			xccDocument.InternalSetOwner( Document );
			xccDocument.SetDocument( Document, false );
			// Progress events of the temporary document are forwarded to the target document only
			// while the clipboard loads, and are detached right after.
			xccDocument.OnProgress += new ProgressEventHandler( doc_OnProgress );
			xccDocument.OnProgressStart += new ProgressStartEventHandler( doc_OnProgressStart );
			xccDocument.OnProgressStop += new ProgressStopEventHandler( doc_OnProgressStop );
			bool first = xccDocument.LoadFromClipboard();
			xccDocument.OnProgress -= new ProgressEventHandler( doc_OnProgress );
			xccDocument.OnProgressStart -= new ProgressStartEventHandler( doc_OnProgressStart );
			xccDocument.OnProgressStop -= new ProgressStopEventHandler( doc_OnProgressStop );

			// A failed load disposes the temporary document, and the method falls through to the
			// error event.
			if ( !first )
			{
				xccDocument.Dispose();
				xccDocument = null;
			}
			if ( xccDocument != null )
			{
				// The block creation and the insert share one undo group, so undoing the paste
				// removes both; the group is closed even when the insert fails.
				Document.UndoHistory.StoreUndoGroup( true, "CLIPPASTE" );
				// The block name is made unique from the given prefix, so repeated pastes never
				// collide with an existing block.
				vdBlock vdb = Document.Blocks.AddFromDocument( Document.Blocks.getUniqueTableName( "VDCLIP_6_" ), xccDocument, vdDocument.MergeTablesFlags.CreateNew );
				xccDocument.Dispose();
				// The temporary document is no longer needed once its contents are merged into the
				// new block.
				bool result = false;
				if ( vdb != null )
				{
					// The block is inserted with scale 1.0 in X and Y and rotation 0.0, so the
					// pasted contents keep their original size and orientation; InsertionPoint
					// decides whether CmdInsert prompts.
					result = CmdInsert( ( object ) vdb.Name, InsertionPoint, ( object ) 1.0, ( object ) 1.0, ( object ) 0.0 );
				}
				Document.UndoHistory.StoreUndoGroup( false, "CLIPPASTE" );
				// A failed insert still leaves the closed undo group and ends in the error event
				// rather than the end event.
				if ( result )
				{
					if ( Document != null )
						Document.RaiseActionEnd( "CmdClipPaste" );
					return true;
				}
			}

			if ( Document != null )
				Document.RaiseActionError( "CmdClipPaste" );

			return false;

		}

		/// <summary>
		/// Relays the temporary document's progress percent and job text to the target document, so
		/// callers see clipboard loading as progress on the document they hold.
		/// </summary>
		void doc_OnProgress( object sender, long percent, string jobDescription )
		{
			Document.RaiseProgress( percent, jobDescription );
		}

		/// <summary>
		/// Relays the end of a progress job from the temporary document to the target document.
		/// </summary>
		void doc_OnProgressStop( object sender, string jobDescription )
		{
			Document.RaiseProgressStop( jobDescription );
		}

		/// <summary>
		/// Relays the start of a progress job and its meter limit from the temporary document to
		/// the target document.
		/// </summary>
		void doc_OnProgressStart( object sender, string jobDescription, long meterLimit )
		{
			Document.RaiseProgressStart( jobDescription, meterLimit );
		}
		/// <summary>
		/// Creates a Text entity.
		/// </summary>
		/// <param name="TextString">Text string</param>
		/// <param name="InsertionPoint">Text insertion point if no argument on this or the next argument is supplied then
		/// the command will run as user prompts.
		/// otherwise will run in silent mode.</param>
		/// <param name="Height">Text height</param>
		/// <param name="RotationAngle">Text rotation angle</param>
		/// <returns>true on success</returns>
		public bool CmdText( object TextString, object InsertionPoint, object Height, object RotationAngle )
		{

			// As in every command here, a true result from RaiseActionStart cancels the command
			// and it reports false.
			if ( Document != null )
				if ( Document.RaiseActionStart( "CmdText" ) )
				{
					return false;
				}
			double ang;
			gPoint insPoint;
			StatusCode retCode;
			// Hght stays 0 unless a height is given or picked; a zero height also leaves the
			// active text style untouched during the typing step below.
			double Hght = 0;
			if ( IsObjectUser( InsertionPoint ) )
			{
				Prompt( "Insertion Point:" );
				// A cancelled or failed pick jumps to the error event, so no later prompt is
				// shown.
				retCode = Document.ActionUtility.getUserPoint( out insPoint );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
			}
			else
			{
				// A supplied insertion point must be a gPoint; any other type goes to the error
				// path.
				insPoint = InsertionPoint as gPoint;
				if ( insPoint == null )
					goto Ex;
			}

			string stringtoInsert;
			if ( IsObjectUser( Height ) )
			{
				Prompt( "Height:" );
				// The height is picked as a distance from the insertion point; a null result means
				// the user cancelled.
				object scalex2 = Document.ActionUtility.getUserDist( insPoint );
				Prompt( null );
				if ( scalex2 == null )
					goto Ex;
				Hght = ( double ) scalex2;
			}
			else
			{
				try
				{
					if ( Height is double )
					{
						Hght = ( double ) Height;
					}
					else
					{
						// A non-double height is parsed from its string with the library's number
						// format, so "2.5" becomes 2.5; a parse failure, including a null Height,
						// goes to the error path.
						Hght = double.Parse( Height.ToString(), MiviTro.Serialize.Activator.GetNumberFormat() );
					}
				}
				catch
				{
					goto Ex;
				}
			}


			if ( IsObjectUser( RotationAngle ) )
			{

				Prompt( "Rotation Angle:" );
				// An empty set of accepted strings with default value 0.0 is registered before the
				// angle prompt.
				Document.ActionUtility.SetAcceptedStringValues( new string[] { }, ( object ) 0.0 );
				object scale_2x2 = Document.ActionUtility.getUserAngle( insPoint );
				Prompt( null );
				// Anything other than a double from the angle prompt is treated as a cancel.
				if ( ! ( scale_2x2 is double ) )
					goto Ex;
				ang = ( double ) scale_2x2;
			}
			else
			{
				try
				{
					if ( RotationAngle is double )
					{
						ang = ( double ) RotationAngle;
					}
					else
					{
						// A non-double angle is parsed like the height; a failure goes to the
						// error path.
						ang = double.Parse( RotationAngle.ToString(), MiviTro.Serialize.Activator.GetNumberFormat() );
					}

				}
				catch
				{
					goto Ex;
				}
			}

			// A null or empty TextString switches to in-place typing; any other value is used as
			// the text and must be a string.
			if ( ( TextString is string && string.Compare( ( string ) TextString, "", true ) == 0 ) || TextString == null )
			{

				bool scalethroung_0 = false;
				double oldHText = 0;
				// During typing the active text style height is swapped for the chosen height, and
				// the old value is restored before the result is checked, so a cancel also
				// restores it.
				if ( !Hght.Equals( 0 ) )
				{
					oldHText = Document.ActiveTextStyle.Height;
					Document.ActiveTextStyle.Height = Hght;
					scalethroung_0 = true;
				}
				Prompt( "Text:" );
				ActionText tba = new ActionText( insPoint, ang, Document.ActiveLayOut );
				Document.ActionAdd( tba );
				retCode = Document.ActionWaitToFinish( tba, true );
				Prompt( null );
				if ( scalethroung_0 )
				{
					Document.ActiveTextStyle.Height = oldHText;
				}
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
				// A result that is not a string leaves stringtoInsert null, and the command then
				// ends in the error event with nothing added.
				stringtoInsert = tba.Value as string;
			}
			else
				stringtoInsert = ( string ) TextString;

			vdText textFigureToinsert = new vdText();
			if ( stringtoInsert != null )
			{
				// The new figure's properties are set with undo recording disabled; it is added to
				// the layout only after PopEnable restores recording.
				Document.UndoHistory.PushEnable( false );
				textFigureToinsert.SetUnRegisterDocument( Document );
				textFigureToinsert.InitializeProperties();
				textFigureToinsert.setDocumentDefaults();
				textFigureToinsert.InsertionPoint = insPoint;
				textFigureToinsert.Rotation = ang;
				textFigureToinsert.TextString = stringtoInsert;
				textFigureToinsert.Height = Hght;
				// The point and angle are in user coordinates, so the finished figure is moved
				// into world coordinates through the document's user-to-world matrix.
				textFigureToinsert.Transformby( Document.User2WorldMatrix );
				Document.UndoHistory.PopEnable();
				Document.ActionLayout.Entities.AddItem( textFigureToinsert );
				Document.ActionDrawFigure( textFigureToinsert );
				if ( Document != null )
					Document.RaiseActionEnd( "CmdText" );
				return true;
			}
			Ex:
			if ( Document != null )
				Document.RaiseActionError( "CmdText" );
			return false;

		}

		/// <summary>
		/// Runs CmdText with all four arguments null.
		/// </summary>
		public static void TextEx( vdDocument doc )
		{
			new vdCommandAction( doc ).CmdText( null, null, null, null );
		}
		/// <summary>
		/// Creates a Text entity.
		/// </summary>
		/// <param name="TextString">Text string</param>
		/// <param name="InsertionPoint">Text insertion point if no argument on this or the next argument is supplied then
		/// the command will run as user prompts.
		/// otherwise will run in silent mode.</param>
		/// <param name="RotationAngle">Text rotation angle</param>
		/// <returns></returns>
		public bool CmdText( object TextString, object InsertionPoint, object RotationAngle )
		{
			// Passes a height of 0.0, so the figure is created with height 0 and the active style
			// height is left as it is during typing.
			return CmdText( TextString, InsertionPoint, ( object ) 0.0, RotationAngle );
		}

		/// <summary>
		/// Binds to the six-argument overload: rotation is fixed at 0.0, text, insertion point and
		/// height are null, and both length limits are 0.
		/// </summary>
		public static void MTextEx( vdDocument doc )
		{
			new vdCommandAction( doc ).CmdMText( null, ( object ) 0.0, null, null, 0, 0 );
		}

		public bool CmdMText( object TextString, object RotationAngle, object InsertionPoint )
		{
			// Both length limits are passed as 0.
			return CmdMText( TextString, RotationAngle, InsertionPoint, 0, 0 );
		}

		/// <summary>
		/// Creates a MText entity.
		/// </summary>
		/// <param name="TextString">Text string</param>
		/// <param name="RotationAngle">Text rotation angle</param>
		/// <param name="InsertionPoint">Text insertion point if no argument on this or the two next arguments are supplied then
		/// the command will run as user prompts.
		/// otherwise will run in silent mode.</param>
		public bool CmdMText( object TextString, object RotationAngle, object InsertionPoint, int maxlinelength, int maxlegth )
		{
			// Adds a height of 0.0 before delegating.
			return CmdMText( TextString, RotationAngle, InsertionPoint, ( object ) 0.0, maxlinelength, maxlegth );
		}
		/// <summary>
		/// Creates a multiline text figure; unlike CmdText, an empty or cancelled-to-null result
		/// still produces a figure with an empty string.
		/// </summary>
		public bool CmdMText( object TextString, object RotationAngle, object InsertionPoint, object Height, int maxlinelength, int maxlegth )
		{

			if ( Document != null )
				if ( Document.RaiseActionStart( "CmdMText" ) )
				{
					return false;
				}

			// Hght defaults to 0 and is replaced by a picked distance or a supplied value.
			double Hght = 0;
			double ang;
			gPoint insPoint;
			string stringtoInsert;
			StatusCode retCode;
			// The insertion point is picked or taken as a gPoint argument; any other type goes to
			// the error path.
			if ( IsObjectUser( InsertionPoint ) )
			{
				Prompt( "Insertion Point:" );
				retCode = Document.ActionUtility.getUserPoint( out insPoint );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
			}
			else
			{
				insPoint = InsertionPoint as gPoint;
				if ( insPoint == null )
					goto Ex;
			}

			if ( IsObjectUser( Height ) )
			{
				Prompt( "Height:" );

				// The height is picked as a distance from the insertion point; a null result means
				// the user cancelled.
				object scalex2 = Document.ActionUtility.getUserDist( insPoint );
				Prompt( null );
				if ( scalex2 == null )
					goto Ex;
				Hght = ( double ) scalex2;
			}
			else
			{
				try
				{
					// Height must be a boxed double; an int, string or null argument makes the
					// cast throw and goes to the error path.
					Hght = ( double ) Height;
				}
				catch
				{
					goto Ex;
				}
			}

			if ( IsObjectUser( RotationAngle ) )
			{
				Prompt( "Rotation Angle:" );

				// An empty set of accepted strings with default value 0.0 is registered before the
				// angle prompt.
				Document.ActionUtility.SetAcceptedStringValues( new string[] { }, ( object ) 0.0 );
				object scale_2x2 = Document.ActionUtility.getUserAngle( insPoint );
				Prompt( null );
				if ( ! ( scale_2x2 is double ) )
					goto Ex;
				ang = ( double ) scale_2x2;
			}
			else
			{
				// As with Height, RotationAngle must be a boxed double; anything else goes to the error path.
				try
				{
					ang = ( double ) RotationAngle;
				}
				catch
				{
					goto Ex;
				}
			}

			// A null or empty TextString opens the multiline typing action with the chosen angle,
			// height and the two length limits; otherwise the argument must be a string.
			if ( ( TextString is string && string.Compare( ( string ) TextString, "", true ) == 0 ) || TextString == null )
			{
				Prompt( "Text:" );
				ActionMText2 tba = new ActionMText2( insPoint, ang, Hght, Document.ActiveLayOut, maxlinelength, maxlegth );
				Document.ActionAdd( tba );
				retCode = Document.ActionWaitToFinish( tba, true );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
				stringtoInsert = tba.Value as string;
			}
			else
				stringtoInsert = ( string ) TextString;
			// Null, empty or whitespace-only text is stored as "", so "  " becomes an empty
			// string.
			if ( stringtoInsert == null || stringtoInsert.Trim().Length == 0 )
			{
				stringtoInsert = "";
			}
			vdMText textFigureToinsert = new vdMText();
			// As in CmdText, figure setup runs with undo recording disabled and the figure is
			// added after recording is restored.
			Document.UndoHistory.PushEnable( false );
			textFigureToinsert.SetUnRegisterDocument( Document );
			textFigureToinsert.InitializeProperties();
			textFigureToinsert.setDocumentDefaults();
			textFigureToinsert.Height = Hght;
			textFigureToinsert.InsertionPoint = insPoint;
			textFigureToinsert.Rotation = ang;
			// BoxWidth is cleared before the text is set and then taken from the bounding box, so
			// the box fits the text as laid out without a width limit.
			textFigureToinsert.BoxWidth = 0;
			textFigureToinsert.TextString = stringtoInsert;
			textFigureToinsert.BoxWidth = textFigureToinsert.BoundingBox.Width;
			textFigureToinsert.Rotation = ang;
			textFigureToinsert.Update();
			// The figure is moved from user to world coordinates after its layout is updated.
			textFigureToinsert.Transformby( Document.User2WorldMatrix );
			Document.UndoHistory.PopEnable();
			Document.ActionLayout.Entities.AddItem( textFigureToinsert );
			Document.ActionDrawFigure( textFigureToinsert );
			if ( Document != null )
				Document.RaiseActionEnd( "CmdMText" );
			return true;
			Ex:
			if ( Document != null )
				Document.RaiseActionError( "CmdMText" );
			return false;
		}

		/// <summary>
		/// Runs CmdMtextEdit with a null argument.
		/// </summary>
		public static void CmdMtextEditEx( vdDocument doc )
		{
			new vdCommandAction( doc ).CmdMtextEdit( null );
		}

		/// <summary>
		/// Both length limits are passed as 0.
		/// </summary>
		public void CmdMtextEdit( object Mtext )
		{
			CmdMtextEdit( Mtext, 0, 0 );
		}

		/// <summary>
		/// Edits text in a vdMText entity.
		/// </summary>
		/// <param name="Mtext">The vdMText entity to edit; if not supplied the command will run as user prompts.</param>
		/// <param name="maxlength">maximum number of characters allowed;0 for no limit</param>
		public void CmdMtextEdit( object Mtext, int maxlinelegth, int maxlength )
		{
			// The start, end and error events of this method use the name "CmdEditMText".
			if ( Document != null )
				if ( Document.RaiseActionStart( "CmdEditMText" ) )
				{
					return;
				}

			gPoint posPoint = null;
			string DisplStr;
			StatusCode retCode;
			vdMText vdml = null;
			// Mtext may be a vdMText to edit directly, a gPoint to pick at, or a value that makes
			// the user pick a point.
			if ( IsObjectUser( Mtext ) )
			{
				Prompt( "Select Mtext object:" );
				retCode = Document.ActionUtility.getUserPoint( out posPoint );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
			}

			if ( posPoint == null )
			{
				// A vdMText argument skips picking; a gPoint argument is picked at, and any other
				// value goes to the error path.
				vdml = Mtext as vdMText;
				gPoint insPoint;
				insPoint = Mtext as gPoint;
				if ( insPoint != null )
				{
					posPoint = insPoint;
				}
				else if ( vdml != null )
					goto found;
				else
					goto Ex;
			}
			// The point is projected to pixels and truncated to integers, because entity picking
			// works in screen coordinates with the scaled pick size.
			posPoint = Document.World2PixelMatrix.projectTransform( posPoint );
			if ( posPoint == null )
				goto Ex;
			Point pst = new Point( ( int ) posPoint.x, ( int ) posPoint.y );
			// Picking anything that is not a vdMText yields null; the command then ends with the
			// end event and no edit.
			vdml = Document.ActionLayout.GetEntityFromPoint( pst, Document.ActionLayout.Render.GlobalProperties.PickSizeScaled, false, vdDocument.LockLayerMethodEnum.DisableAll ) as vdMText;
			found:
			if ( vdml != null )
			{
				// Text on a locked layer is not edited and the command ends with the error event.
				if ( vdml.Layer.Lock )//not to locked
					goto Ex;
				if ( Document != null )
				{
					// Hiding the figure and running the editor happen with undo recording
					// disabled, so only the text change made inside the later undo group is
					// recorded.
					Document.UndoHistory.PushEnable( false );
				}
				// The figure is hidden while the editor runs, with an invalidate before and after
				// the visibility change so both states are redrawn.
				vdml.Invalidate();
				vdml.visibility = vdFigure.VisibilityEnum.Invisible;
				vdml.Invalidate();
				Prompt( "Text:" );
				ActionMText2 tba = new ActionMText2( vdml, Document.ActiveLayOut, maxlinelegth, maxlength );
				Document.ActionAdd( tba );
				retCode = Document.ActionWaitToFinish( tba, true );
				Prompt( null );
				if ( Document != null )
				{
					Document.UndoHistory.PopEnable();
				}
				if ( Document != null )
					Document.UndoHistory.StoreUndoGroup( true, "CmdMtextEdit" );

				// On success the new text is stored and BoxWidth is reset to 0; on cancel the text
				// is kept.
				if ( retCode == StatusCode.Succeeded )
				{
					DisplStr = tba.Value as string;
					vdml.TextString = DisplStr;
					vdml.BoxWidth = 0;
				}
				// Visibility is restored on both success and cancel, inside the undo group.
				vdml.visibility = vdFigure.VisibilityEnum.Visible;
				vdml.Update();
				vdml.Invalidate();

				if ( Document != null )
					Document.UndoHistory.StoreUndoGroup( false, "CmdMtextEdit" );
				// A cancelled edit closes the undo group and restores visibility before raising
				// the error event.
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
				Document.ActionDrawFigure( vdml );

			}
			if ( Document != null )
				Document.RaiseActionEnd( "CmdEditMText" );
			return;
			Ex:
			if ( Document != null )
				Document.RaiseActionError( "CmdEditMText" );
		}

		/// <summary>
		/// Uses 0 as the character limit.
		/// </summary>
		public void CmdTextEdit( object Text )
		{
			CmdTextEdit( Text, 0 );
		}
		/// <summary>
		/// Edits text in a vdText entity.
		/// </summary>
		/// <param name="Text">Text string</param>
		/// <param name="maxlength">maximum number of characters allowed;0 for no limit</param>
		public void CmdTextEdit( object Text, int maxlength )
		{
			// Edits a single-line text figure, with the same selection rules as CmdMtextEdit.
			if ( Document != null )
				if ( Document.RaiseActionStart( "CmdTextEdit" ) )
				{
					return;
				}

			gPoint posPoint = null;
			string DisplStr;
			StatusCode retCode;
			vdText vdml = null;
			// Text may be a vdText to edit directly, a gPoint to pick at, or a value that makes
			// the user pick a point.
			if ( IsObjectUser( Text ) )
			{
				Prompt( "Select Text object:" );
				retCode = Document.ActionUtility.getUserPoint( out posPoint );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
			}
			if ( posPoint == null )
			{
				vdml = Text as vdText;
				gPoint insPoint;
				insPoint = Text as gPoint;
				if ( insPoint != null )
				{
					posPoint = insPoint;
				}
				else if ( vdml != null )
					goto found;
				else
					goto Ex;
			}

			// The picked point is converted to integer pixel coordinates for hit-testing with the
			// scaled pick size.
			posPoint = Document.World2PixelMatrix.projectTransform( posPoint );
			if ( posPoint == null )
				goto Ex;
			Point pst = new Point( ( int ) posPoint.x, ( int ) posPoint.y );
			// Picking anything that is not a vdText yields null, and the command ends without an
			// edit.
			vdml = Document.ActionLayout.GetEntityFromPoint( pst, Document.ActionLayout.Render.GlobalProperties.PickSizeScaled, false, vdDocument.LockLayerMethodEnum.DisableAll ) as vdText;
			found:
			if ( vdml != null )
			{
				if ( vdml.Layer.Lock )//not to locked
					goto Ex;
				// Unlike CmdMtextEdit, the undo group opens before the figure is hidden, so the
				// visibility changes are recorded in the same group as the text change.
				if ( Document != null )
					Document.UndoHistory.StoreUndoGroup( true, "CmdTextEdit" );
				vdml.Invalidate();
				vdml.visibility = vdFigure.VisibilityEnum.Invisible;
				vdml.Invalidate();
				Prompt( "Text:" );
				ActionEditText tba = new ActionEditText( vdml, Document.ActiveLayOut, maxlength );
				Document.ActionAdd( tba );
				retCode = Document.ActionWaitToFinish( tba, true );
				Prompt( null );
				if ( retCode == StatusCode.Succeeded )
				{
					DisplStr = tba.Value as string;
					// The edited result is stored in DisplayString, not TextString.
					vdml.DisplayString = DisplStr;
				}

				vdml.visibility = vdFigure.VisibilityEnum.Visible;
				vdml.Update();
				vdml.Invalidate();
				if ( Document != null )
					Document.UndoHistory.StoreUndoGroup( false, "CmdTextEdit" );
				// A cancel still restores visibility and closes the undo group before raising the
				// error event.
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
				Document.ActionDrawFigure( vdml );

			}
			if ( Document != null )
				Document.RaiseActionEnd( "CmdTextEdit" );
			return;
			Ex:
			if ( Document != null )
				Document.RaiseActionError( "CmdTextEdit" );


		}

		/// <summary>
		/// Runs CmdTextEdit with a null argument.
		/// </summary>
		public static void CmdTextEditEx( vdDocument doc )
		{
			new vdCommandAction( doc ).CmdTextEdit( ( object ) null );

		}

		/// <summary>
		/// Runs CmdEditTxT with a null argument.
		/// </summary>
		public static void CmdEditTxTEx( vdDocument doc )
		{
			new vdCommandAction( doc ).CmdEditTxT( null );
		}

		public void CmdEditTxT( object Text )
		{
			// The public form raises events; the private form can be called with raiseEvents false
			// for a nested run.
			CmdEditTxT( Text, null, true );
		}

		/// <summary>
		/// Sends an edit to the right text editor by the type of the selected figure: plain text,
		/// multiline text, text inside a block insert, or the text of a dimension. Point is the
		/// pick location used to find inner text in inserts and dimensions.
		/// </summary>
		private bool CmdEditTxT( object Text, gPoint Point, bool raiseEvents )
		{
			if ( raiseEvents && Document != null )
				if ( Document.RaiseActionStart( "CmdEditTxT" ) )
				{
					return false;
				}

			vdFigure selfig = null;
			gPoint posPoint = null;
			if ( IsObjectUser( Text ) )
			{
				Prompt( "Select Text object:" );
				// The user picks an entity, and the pick point is kept for finding text inside
				// inserts and dimensions.
				var retCode = Document.ActionUtility.getUserEntity( out selfig, out posPoint );
				Prompt( null );
				if ( retCode != StatusCode.Succeeded )
					goto Ex;
			}
			else
			{
				if ( Point != null )
					posPoint = new gPoint( Point );
				selfig = Text as vdFigure;
			}

			vdText txt = selfig as vdText;
			if ( txt != null )
			{

				// Plain and multiline text go to their own edit commands, which raise their own
				// events inside this command's start and end; true is returned whatever that
				// edit's outcome.
				CmdTextEdit( txt );
				if ( raiseEvents && Document != null )
					Document.RaiseActionEnd( "CmdEditTxT" );
				return true;
			}


			vdMText mtxt = selfig as vdMText;
			if ( mtxt != null )
			{
				CmdMtextEdit( mtxt );
				if ( raiseEvents && Document != null )
					Document.RaiseActionEnd( "CmdEditTxT" );
				return true;
			}

			vdInsert ins = selfig as vdInsert;
			// An insert without a pick point cannot be searched for inner text and falls through
			// to the dimension and error checks.
			if ( ins != null && posPoint != null )
			{

				Matrix UCS = null;
				vdFigure selfig2;

				// The pick point goes from user to world to pixel coordinates, then is truncated
				// to integers for inner-entity picking.
				gPoint WPPoint = Document.User2WorldMatrix.Transform( posPoint );
				var tt = Document.World2PixelMatrix.Transform( WPPoint );
				System.Drawing.Point pst = new System.Drawing.Point( ( int ) tt.x, ( int ) tt.y );
				// The inner pick returns the text found inside the insert, the figure holding it
				// in selfig2, and the UCS used to show the editor in the inner figure's frame.
				var fig = Document.ActiveLayOut.GetInnerEntityFromPoint( out UCS, out selfig2, pst, Document.GlobalRenderProperties.PickSizeScaled, false );
				if ( fig is vdMText )//is a mtext
				{
					// Text inside a locked layer is not edited, and no undo group is opened.
					vdMText vdml = ( ( vdMText ) fig );
					if ( vdml.Layer.Lock )
						goto Ex;
					// The group opens only after the lock check, so a locked layer returns with no
					// group left open.
					if ( Document != null )
						Document.UndoHistory.StoreUndoGroup( true, "EditTxT" );
					// The inner text is hidden, and both it and the figure holding it are updated
					// and redrawn so the hidden state shows while typing.
					selfig2.Invalidate();
					vdml.visibility = vdFigure.VisibilityEnum.Invisible;
					vdml.Update();
					selfig2.Update();//we do that cause is an attached entity
					selfig2.Invalidate();
					Prompt( "Text:" );
					ActionMText2 tba = new ActionMText2( vdml, Document.ActiveLayOut, 0, 0, UCS );
					Document.ActionAdd( tba );
					StatusCode retCode = Document.ActionWaitToFinish( tba, true );
					Prompt( null );
					if ( retCode == StatusCode.Succeeded )
					{
						string displString = tba.Value as string;
						vdml.TextString = displString;
						// BoxWidth is reset to 0 after a successful edit, as in CmdMtextEdit.
						vdml.BoxWidth = 0;
					}
					vdml.visibility = vdFigure.VisibilityEnum.Visible;
					vdml.Update();
					vdml.Invalidate();


					var ss = selfig2 as vdInsert;
					if ( ss != null )
					{
						ss.Update();
						ss.Invalidate();
						// The block that owns the edited text is updated, then every object that
						// references that block, so each insert of the same block shows the new
						// text.
						var blk = ( vdml.Owner as vdEntities ).Owner as vdBlock;
						if ( blk != null )
						{
							blk.Update();
							vdBaseObject[] objs = blk.GetReferenceObjects();
							foreach ( vdBaseObject spBaseObject in objs )
							{
								spBaseObject.Update();
								spBaseObject.Invalidate();
							}
						}
					}

					if ( Document != null )
						Document.UndoHistory.StoreUndoGroup( false, "EditTxT" );
					// A cancel restores visibility and closes the group before the error path.
					if ( retCode != StatusCode.Succeeded )
						goto Ex;
					if ( raiseEvents )
						Document.RaiseActionEnd( "CmdEditTxT" );
					return true;
				}
				else if ( fig is vdText )//is a text
				{
					// Same flow as the multiline branch, using the single-line editor and
					// DisplayString.
					vdText txt2 = ( ( vdText ) fig );
					if ( txt2.Layer.Lock )
						goto Ex;
					if ( Document != null )
						Document.UndoHistory.StoreUndoGroup( true, "EditTxT" );
					selfig2.Invalidate();
					txt2.visibility = vdFigure.VisibilityEnum.Invisible;
					txt2.Update();
					selfig2.Update();//we do that cause is an attached entity
					selfig2.Invalidate();

					Prompt( "Text:" );
					ActionEditText tba = new ActionEditText( txt2, Document.ActiveLayOut, 0, UCS );
					Document.ActionAdd( tba );
					StatusCode retCode = Document.ActionWaitToFinish( tba, true );
					Prompt( null );

					if ( retCode == StatusCode.Succeeded )
					{
						string displString = tba.Value as string;
						txt2.DisplayString = displString;
					}

					txt2.visibility = vdFigure.VisibilityEnum.Visible;
					txt2.Update();
					txt2.Invalidate();
					var ss = selfig2 as vdInsert;
					if ( ss != null )
					{
						ss.Update();
						ss.Invalidate();
						vdBlock blk = null;

						// The owning block is found either through an owning insert or through the
						// entity collection that holds the text.
						if ( txt2.Owner is vdInsert )
						{
							blk = ( ( vdInsert ) txt2.Owner ).Block;
						}
						else if ( txt2.Owner is vdEntities )
						{
							blk = ( ( vdEntities ) txt2.Owner ).Owner as vdBlock;
						}

						if ( blk != null )
						{
							blk.Update();
							vdBaseObject[] objs = blk.GetReferenceObjects();
							foreach ( vdBaseObject spBaseObject in objs )
							{
								spBaseObject.Update();
								spBaseObject.Invalidate();
							}
						}
					}
					if ( Document != null )
						Document.UndoHistory.StoreUndoGroup( false, "EditTxT" );
					if ( retCode != StatusCode.Succeeded )
						goto Ex;
					if ( raiseEvents )
						Document.RaiseActionEnd( "CmdEditTxT" );
					return true;
				}
				else if ( fig is vdDimension )//it is a dimension
				{
					// A dimension inside an insert is handled by a nested call with events off,
					// which takes the dimension branch below with the same pick point; true is
					// returned whatever that call reports.
					bool ret = CmdEditTxT( fig, posPoint, false );
					if ( raiseEvents & ret && Document != null )
						Document.RaiseActionEnd( "CmdEditTxT" );

					return true;
				}
			}


			vdDimension dim = selfig as vdDimension;

			// A dimension without a pick point ends in the error path.
			if ( dim != null && posPoint != null )
			{
				gPoint WPPoint = Document.User2WorldMatrix.Transform( posPoint );
				var tt = Document.World2PixelMatrix.Transform( WPPoint );
				System.Drawing.Point pst = new System.Drawing.Point( ( int ) tt.x, ( int ) tt.y );

				vdEntities ents = new vdEntities();
				ents.AddItem( dim );
				vdArray<vdFigure> figs = new vdArray<vdFigure>();
				vdArray<Matrix> Ucss = new vdArray<Matrix>();


				// Every figure under the pick point is listed with its UCS; the second entry is
				// taken as the text to edit, together with its UCS.
				Document.ActiveLayOut.GetInnerEntitiesListFromPoint( Document.ActiveLayOut.Entities, pst, Document.GlobalRenderProperties.PickSizeScaled, out figs, out Ucss, false );
				vdMText vdml = figs[ 1 ] as vdMText;
				Matrix UCS = Ucss[ 1 ];

				if ( vdml != null )
				{//it is a mtext
					// A locked dimension layer skips the edit and ends in the error path.
					if ( !dim.Layer.Lock )
					{
						if ( Document != null )
							Document.UndoHistory.StoreUndoGroup( true, "EditTxT" );
						dim.dimText = " ";//force update
						//only one figure from the list needs the figure ucs cause is only one figure that can be attached
						//so we have to update the figures and not the dimension cause is no attached figure.
						foreach ( vdFigure fig in figs )
						{
							fig.Update();
							fig.Invalidate();
						}
						Prompt( "Text:" );
						ActionMText2 tba = new ActionMText2( vdml, Document.ActiveLayOut, 0, 0, UCS );
						Document.ActionAdd( tba );
						StatusCode retCode = Document.ActionWaitToFinish( tba, true );
						bool storeused = false;
						Prompt( null );
						if ( retCode == StatusCode.Succeeded )
						{
							string displString = tba.Value as string;
							dim.dimText = displString;
						}
						else
						{
							// A cancel marks the undo group for removal.
							storeused = true;
						}

						// The listed figures are updated and redrawn again after the edit, so the
						// new dimension text shows.
						foreach ( vdFigure fig in figs )
						{
							fig.Update();
							fig.Invalidate();
						}
						if ( Document != null )
							Document.UndoHistory.StoreUndoGroup( false, "EditTxT" );
						if ( storeused )
						{
							// After a cancel the just-closed group is undone, which puts back the
							// dimension text as it was before the forced space; the method then
							// reaches the error event.
							Document.UndoHistory.Undo();
						}
						if ( retCode == StatusCode.Succeeded )
						{
							if ( raiseEvents )
								Document.RaiseActionEnd( "CmdEditTxT" );
							return true;
						}
					}
				}
			}
			Ex:
			if ( raiseEvents && Document != null )
				Document.RaiseActionError( "CmdEditTxT" );
			return false;

		}

		/// <summary>
		/// Runs Undo with an empty option, which undoes one step.
		/// </summary>
		public static void UndoEx( vdDocument doc )
		{
			new vdCommandAction( doc ).Undo( "" );
		}

		/// <summary>
		/// This command calls the Undo Method of the vdUndoHistory.
		/// </summary>
		/// <param name="Option">Option is supplied as text and is a string or null character.</param>
		/// <returns>false if the argumnet is not supplied properly</returns>
		public bool Undo( string Option )
		{
			// Null or "" undoes one step; "begin" and "end" in any case open or close an undo
			// group, so "BEGIN" calls StoreUndoGroup(true); any other option returns false without
			// touching the history.
			switch ( Option )
			{
				case null:
				case "":
					Document.UndoHistory.Undo();
					break;
				default:
					if ( string.Compare( Option, "begin", true ) == 0 )
					{
						Document.UndoHistory.StoreUndoGroup( true );
					}
					else
						if ( string.Compare( Option, "end", true ) == 0 )
						{
							Document.UndoHistory.StoreUndoGroup( false );
						}
						else
						{
							return false;
						}
					break;
			}
			return true;
		}

		/// <summary>
		/// Runs Redo on a new command action over the document.
		/// </summary>
		public static void RedoEx( vdDocument doc )
		{

			new vdCommandAction( doc ).Redo();
		}

		/// <summary>
		/// Redoes one step of the document's undo history.
		/// </summary>
		public void Redo()
		{
			Document.UndoHistory.Redo();
		}
		/// <summary>
		/// Explodes a block reference.
		/// </summary>
		public static void ExplodeEx( vdDocument doc )
		{
			// Passes null, so CmdExplode receives no block reference argument.
			new vdCommandAction( doc ).CmdExplode( null );
		}

	}
}
