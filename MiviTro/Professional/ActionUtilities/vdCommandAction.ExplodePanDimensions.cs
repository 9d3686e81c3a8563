using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Professional.Actions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.TypeConverters;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
namespace MiviTro.Professional.ActionUtilities
{
#region vdCommandAction

	public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
	{

/// <summary>Explode command only on selected entities. </summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="SelSet">The selection set</param>
public bool CmdExplode(object SelSet)
{
	if (Document != null && Document.RaiseActionStart("CmdExplode"))return false;
	bool ret;
	ret = CmdSelect(SelSet);
	if(!ret)
	{
		if(Document != null)Document.RaiseActionError("CmdExplode");
		return false;
	}
	// The previous call to CmdSelect leaves the chosen entities in the named selection
	// "FENBEREL_PREVIOUS_SELSET"; this returns that selection.
	vdSelection sl = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET"); 
	// The old bounds are invalidated before the entities are replaced, so the area they covered is
	// redrawn.
	Document.Invalidate(sl.GetBoundingBox());
	Document.UndoHistory.StoreUndoGroup(true,"EXPLODE");
	foreach (vdFigure fig in sl)
	{
		vdEntities ents = fig.Explode();
		if (ents != null && ents.Count != 0)
		{
			IvdObjectCollection owner = fig.Owner as IvdObjectCollection;
			if (fig is IExplodedCollection)
				owner = (fig as IExplodedCollection).ExplodedCollection;
			if (owner != null)
			{
				// The source figure is only marked deleted, so the undo group can bring it back.
				fig.Deleted = true;
				foreach (vdFigure f in ents)
				{
					(owner as IvdObjectCollectionAddItem).AddItem(f);
				}
			}
		}
	}
	Document.UndoHistory.StoreUndoGroup(false,"EXPLODE");
	if(Document != null)Document.RaiseActionEnd("CmdExplode");
	return true;    
}

public static void BurstEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdBurst(null);
}
/// <summary>Burst an InsertBlock.</summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="SelSet">The selection set</param>
public bool CmdBurst(object SelSet)
{
	if (Document != null && Document.RaiseActionStart("CmdBurst"))return false;
	bool ret;
	ret = CmdSelect(SelSet);
	if(!ret)
	{
		if(Document != null)Document.RaiseActionError("CmdBurst");
		return false;
	}
	vdSelection sl = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET"); 
	Document.Invalidate(sl.GetBoundingBox());
	Document.UndoHistory.StoreUndoGroup(true,"BURST");
	foreach (vdFigure fig in sl)
	{
		// Only block references are burst; every other selected figure is left as it is.
		if (fig is vdInsert)
		{
			vdEntities ents = fig.Explode();
			if (ents != null && ents.Count != 0)
			{
				IvdObjectCollection owner = fig.Owner as IvdObjectCollection;
				if (fig is IExplodedCollection)
					owner = (fig as IExplodedCollection).ExplodedCollection;
				if (owner != null)
				{
					fig.Deleted = true;
					foreach (vdFigure f in ents)
					{
						// Attribute definitions become plain text that keeps the attribute value,
						// so the value is not lost once the block is gone.
						if (f is vdAttribDef)
						{
							vdText txt = new vdText(f.Document);
							txt.MatchProperties(f,f.Document);
							txt.TextString = (f as vdAttribDef).ValueString;
							(owner as IvdObjectCollectionAddItem).AddItem(txt);
						}
						else
						{
							(owner as IvdObjectCollectionAddItem).AddItem(f);
						}
					}
				}
			}
		}
	}
	Document.UndoHistory.StoreUndoGroup(false,"BURST");
	if(Document != null)Document.RaiseActionEnd("CmdBurst");
	return true;    
}
public static void PanEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).Pan();
}
        public void Pan()
        {
            Document.ActionUtility.getUserPan();
        }
public static void DimRotatedHor(MiviTro.Professional.vdObjects.vdDocument doc) 
{
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Rotated ,null,null,0);
}
public static void DimRotatedVer(MiviTro.Professional.vdObjects.vdDocument doc)
{
	// Pi/2 radians, that is a vertical dimension line.
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Rotated ,null,null,1.5707963267949);
}
public static void DimAligned(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Aligned,null ,null,0);
}
public static void DimAngular(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Angular,null,null,0);
}
public static void DimDiameter(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Diameter,null ,null,0);
}
public static void DimRadial(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDim(VdConstDimType.dim_Radial,null,null,0);
}
public static void DimRotatedAuto(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimAR(null);
}

/// <summary>This is the main function to draw a dimension, you can specify the
/// type of dimension, the defpoints of the dimension, the position of the dimension
/// and the rotation of the dimension</summary>
/// <returns>Returns true if dimension was successfully drawn</returns>
/// <param name="Type">The type of the dimension</param>
/// <param name="DefPoints">The defpoints of the dimension</param>
/// <param name="Position">The position of the dimension</param>
/// <param name="Rotation">The rotation of the dimension but only for
/// dim_Rotataded dimensions (the rest dimensions ignore it)</param>
public bool CmdDim(MiviTro.Professional.Constants.VdConstDimType Type, object DefPoints, object Position, double Rotation)
{
	return CmdDim(Type, DefPoints, Position, Rotation, false);
}

public bool CmdDimAR(object DefPoints)
{
	return CmdDim(VdConstDimType.dim_Rotated, DefPoints, null, 0, true);
}

public static void CmdDimPolylineEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimPolyline(null, null);
}
            
/// <summary>Make a angular dimension to a general polyline.</summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="DefPoints">Defines which polyline to use and which curve to dimension. Use null if you like it ask form user
/// or a vdPolyline object.</param>
/// <param name="Position">Position of polyline dimension</param>
        public bool CmdDimPolyline(object DefPoints, object Position)
        {
			if (Document != null && Document.RaiseActionStart("CmdDimPolyline"))
				return false;

			bool ret = false;
			gPoint worldPoint = null;
			vdFigure fig1 = null;

			if (IsObjectUser(DefPoints))
			{
				String res = "";
                Prompt("Click a section of a Polyline:");
                res = Document.ActionUtility.getUserEntityWithStringValuesOneClick(out fig1, out worldPoint,
					vdDocument.LockLayerMethodEnum.DisableAll, true);
				Prompt(null);
				if (fig1 != null && fig1 is vdPolyline)
				{
					vdPolyline pl = fig1 as vdPolyline;

					// The picked point is in user coordinates; the segment lookup works in world
					// coordinates.
					worldPoint = Document.User2WorldMatrix.Transform(worldPoint);

					int i = pl.SegmentIndexFromPoint(worldPoint, MiviTro.Geometry.Globals.DefaultPointEquality);
					// The polyline has no segment; the method returns without raising an
					// end or error event.
					if (i == -1)
						return false;

					vdCurve cur = pl.GetFigureAtSegmentIndex(i);
					if (cur != null)
					{
						if (cur is vdArc)
						{
                            Prompt("[(R)adial/(D)iameter/(A)ngle/(L)ength] <Angle>:");
							Document.ActionUtility.SetAcceptedStringValues(new string[] {
								"Radial;R;r",
								"Diameter;D;d",
								"Angle;A;a",
								"Length;L;l"}, 
								"Angle");

							String type = Document.ActionUtility.getUserString();
                            Prompt(null);

							ret = false;
							if (type == "Radial")
								ret = CmdDim(VdConstDimType.dim_Radial, new object[] { pl, worldPoint }, Position, 0);
							else if (type == "Diameter")
								ret = CmdDim(VdConstDimType.dim_Diameter, new object[] { pl, worldPoint }, Position, 0);
							else if (type == "Angle")
								ret = CmdDim(VdConstDimType.dim_Angular, new object[] { pl, worldPoint }, Position, 0);
							else if (type == "Length")
								ret = CmdDim(VdConstDimType.dim_Angular, new object[] { pl, worldPoint }, Position, 1);

							if (ret == true)
							{
								if (Document != null) Document.RaiseActionEnd("CmdDimPolyline");
							}
							else
							{
								if (Document != null) Document.RaiseActionError("CmdDimPolyline");
							}
							return ret;
						}
						else if(cur is vdLine)
						{
							// The whole polyline goes to CmdDim together with the click point, so
							// the segment can be found from that point.
							ret = CmdDim(VdConstDimType.dim_Aligned, new object[] { fig1, worldPoint }, Position, 0);
							if (ret == true)
							{
								if (Document != null) Document.RaiseActionEnd("CmdDimPolyline");
							}
							else
							{
								if (Document != null) Document.RaiseActionError("CmdDimPolyline");
							}
							return ret;
						}
					}
				}
			}
			else
			{
				vdPolyline pl = DefPoints as vdPolyline;
				if (pl != null)
				{
					ret = CmdDim(VdConstDimType.dim_Angular, pl, Position, 0);
				}
			}
			if (ret == true)
			{
				if (Document != null) Document.RaiseActionEnd("CmdDimPolyline");
			}
			else
			{
				if (Document != null) Document.RaiseActionError("CmdDimPolyline");
			}
            return ret;      
        }

public static void CmdDimArcEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimArc(null, null, null);
}

/// <summary>Make a angular dimension to an Arc.</summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="DefPoints">Defines which arc to dimension. Use null if you like it ask form user
/// or a vdArc object.</param>
/// <param name="type">Type of dimension. Use null for user choice, Angle(0) for angle or
/// Length(1)</param>
/// <param name="Position">Position of Arc dimension</param>
public bool CmdDimArc(object DefPoints, object type, object Position)
{
	if (Document != null && Document.RaiseActionStart("CmdDimArc"))return false;
	bool ret = false;
	vdFigure fig1 = null;
	gPoint worldPoint = null;
	VdConstDimAngularType angType = VdConstDimAngularType.Angle;
	string sAngType = "Angle";

	if (!IsObjectUser(type))
	{
		// A type that is not a user request must be a boxed int, or the cast throws; values other
		// than 0 and 1 keep Angle.
		int t = (int)(type);
		if (t == 0)
		{
			angType = VdConstDimAngularType.Angle;
			sAngType = "Angle";
		}
		else if (t == 1)
		{
			angType = VdConstDimAngularType.Length;
			sAngType = "Length";
		}
	}
	if (IsObjectUser(DefPoints))
	{
		String res = "";
		do
		{
			if (angType == VdConstDimAngularType.Angle)
				sAngType = "Angle";
			if (angType == VdConstDimAngularType.Length)
				sAngType = "Length";
            Prompt("Select an Arc or (T)ype(" + MiviTro.Serialize.GlobalizedDictionary.Dictionary[sAngType] + "):");
			Document.ActionUtility.SetAcceptedStringValues(new string[] {
				"Type;T;t"},null);      
            res = Document.ActionUtility.getUserEntityWithStringValuesOneClick(out fig1, out worldPoint,vdDocument.LockLayerMethodEnum.DisableAll, true);
            Prompt(null); 
			if (res == "Type")
			{
                Prompt("Select Dimension Type (" + sAngType + ") (A)ngle or (L)ength:");
				Document.ActionUtility.SetAcceptedStringValues(new string[] {"Angle;A;a",
					"Length;L;l" },null);
				String s = Document.ActionUtility.getUserString();
				Prompt(null); 
				if (s == "Angle")
				{
					angType = VdConstDimAngularType.Angle;
					sAngType = "Angle";
				}
				else if (s == "Length")
				{
					angType = VdConstDimAngularType.Length;
					sAngType = "Length";
				}
			}
		}while (res != ""); 
		// fig1 is not checked to be an arc here; CmdDim gets whatever entity was picked.
		if (fig1 != null)
		{
			if (angType == VdConstDimAngularType.Angle)
				ret = CmdDim(VdConstDimType.dim_Angular, new object[] { fig1, worldPoint }, Position, 0);
			else ret = CmdDim(VdConstDimType.dim_Angular, new object[] { fig1, worldPoint }, Position, 1);
			if(ret == true)
			{
				if(Document != null)Document.RaiseActionEnd("CmdDimArc");
			}
			else
			{
				if(Document != null)Document.RaiseActionError("CmdDimArc");
			}
			return ret;
		}
	}
	else
	{
		vdArc arc = DefPoints as vdArc;
		if (arc != null)
		{
			if (angType == VdConstDimAngularType.Angle)
				ret = CmdDim(VdConstDimType.dim_Angular, arc, Position, 0);
			else
				ret = CmdDim(VdConstDimType.dim_Angular, arc, Position, 1);
		}
	}
	if (ret == true)
	{
		if (Document != null) Document.RaiseActionEnd("CmdDimArc");
	}
	else
	{
		if (Document != null) Document.RaiseActionError("CmdDimArc");
	}
	return ret;
}

public static void CmdDimLineEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimLine(null, null, null);
}
/// <summary>Make a dimension of the given 
/// vdLine object.</summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="DefPoints">Defines which line to use and which curve to dimension. Use null if you like it ask form user</param>
/// <param name="type">Type of dimension, null for dim_Line user choice,  Aligned(0), Vertical(1), Horizontal(2)</param>
/// <param name="Position">Position of the line dimension</param>
public bool CmdDimLine(object DefPoints, object type, object Position)
{
	

	if (Document != null && Document.RaiseActionStart("CmdDimLine"))return false;
	gPoint worldPoint = null;
	vdFigure fig1 = null;
	bool ret = false;
	double rot = 0;
	VdConstDimType dimT = VdConstDimType.dim_Aligned;
	String sType = "Aligned";
	if (!IsObjectUser(type))
	{
		// Values other than 0, 1 and 2 keep the default of an aligned dimension at rotation 0.
		int t = (int)(type);
		if (t == 0)
		{
			dimT = VdConstDimType.dim_Aligned;
			sType = "Aligned";
			rot = 0;
		}
		else if (t == 1)
		{
			dimT = VdConstDimType.dim_Rotated;
			sType = "Horizontal";
			rot = 1.5707963267948;
		}
		else if (t == 2)
		{
			dimT = VdConstDimType.dim_Rotated;
			sType = "Vertical";
			rot = 0;
		}
	}
	if (IsObjectUser(DefPoints))
	{
		String res = "";
		do
		{
			if (dimT == VdConstDimType.dim_Rotated)
			{
				if (rot == 0) sType = "Horizontal";
				else if (Globals.AreEqualAngle(rot, 1.5707963267948)) sType = "Vertical";
			}
			else if (dimT == VdConstDimType.dim_Aligned)
			{
				sType = "Aligned";
			}

            Prompt("Select a Line or (T)ype(" + MiviTro.Serialize.GlobalizedDictionary.Dictionary[sType] + "):");

			Document.ActionUtility.SetAcceptedStringValues(new string[] {
				"Type;T;t"},null);      
            res = Document.ActionUtility.getUserEntityWithStringValuesOneClick(out fig1, out worldPoint,vdDocument.LockLayerMethodEnum.DisableAll, true);
            Prompt(null); 
            
			if (res == "Type")
			{
                Prompt("Select Dimension Type (" + sType + ") (A)ligned,(V)ertical,(H)orizontal:");
				Document.ActionUtility.SetAcceptedStringValues(new string[] {"Aligned;A;a",
					"Vertical;V;v",
					"Horizontal;H;h" },null);
				String s = Document.ActionUtility.getUserString();
				Prompt(null); 
				if (s == "Aligned")
				{
					dimT = VdConstDimType.dim_Aligned;
					sType = "Aligned";
					rot = 0;
				}
				else if (s == "Vertical")
				{
					dimT = VdConstDimType.dim_Rotated;
					sType = "Vertical";
					rot = 1.5707963267948;
				}
				else if (s == "Horizontal")
				{
					dimT = VdConstDimType.dim_Rotated;
					sType = "Horizontal";
					rot = 0;
				}
			}
		}while (res != ""); 
		if (fig1 != null)
		{
			ret = CmdDim(dimT, new object[] { fig1, worldPoint }, Position, rot);
			if(ret == true)
			{
				if(Document != null)Document.RaiseActionEnd("CmdDimLine");
			}
			else
			{
				if(Document != null)Document.RaiseActionError("CmdDimLine");
			}
			return ret;
		}
	}
	else
	{
		vdLine line = DefPoints as vdLine;
		if (line != null)
		{
			// A line passed in directly is always dimensioned aligned, whatever type was given.
			ret = CmdDim(VdConstDimType.dim_Aligned, line, Position, rot);		
		}
	}
	if (ret == true)
	{
		if (Document != null) Document.RaiseActionEnd("CmdDimLine");
	}
	else
	{
		if (Document != null) Document.RaiseActionError("CmdDimLine");
	}
   return ret;
}

public static void CmdDimContinuousLinearEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimContinuous(false, null, null, null, 0d);
}

public static void CmdDimContinuousStackedEx(MiviTro.Professional.vdObjects.vdDocument doc)
{
	new vdCommandAction(doc).CmdDimContinuous(true, null, null, null, 0d);
}

vdDimension AddDim(vdLayout lay, gPoint p1, gPoint p2, gPoint pos, double mDimRotation, VdConstDimType mDimType)
{
	vdDimension dim = new vdDimension();
	vdDocument doc = lay.Document;
	dim.SetUnRegisterDocument(doc);
	dim.InitializeProperties();
	dim.setDocumentDefaults();
	dim.dimType = mDimType;
	dim.DefPoint1 = new gPoint(p1);
	dim.DefPoint2 = new gPoint(p2);
	dim.LinePosition = new gPoint(pos);
	dim.Rotation = mDimRotation;
	// Points are given in user coordinates and moved into world coordinates after the properties
	// are set.
	dim.Transformby(lay.Document.User2WorldMatrix);
	lay.Entities.AddItem(dim);
	Document.ActionDrawFigure(dim); 
	return dim;
}
/// <summary>Draws a group of rotated horinzontal dimensions with defpoints.</summary>
/// <returns>True on successfull or false otherwise</returns>
/// <param name="isStacked">Is the dimension stacked. Use null to ask from user or a boolean true or false</param>
/// <param name="DefPoints">DefPoints to draw the dimension. Use null if you like it ask from user or a gPoints that holds the DefPoints</param>
/// <param name="Position">Position of the dimension. Use null if you like it ask from user or a gPoint that holds the position</param>
/// <param name="DimensionPoints">Where to draw the dimensions. Use a gPoints that holds the dimensionable dimension
/// points (null for prompt)</param>
/// <param name="RotationAngle">Rotation angle to draw the dimensions. Use a value numeric for the exact angle
/// or a string 'A', 'H', 'V' for aligned, horizontal, vertical (null for auto rotation)</param>
       public bool CmdDimContinuous(object isStacked, object DefPoints, object Position, object DimensionPoints, object RotationAngle)
       {
		   if (Document != null && Document.RaiseActionStart("CmdDimContinous"))
			   return false;

			gPoint pt1 = null, pt2 = null, pt3 = null;
			gPoints lst = new gPoints();
			StatusCode result;
			bool ret = false;
			double offset = 0;
			double rot = 0;
			bool IsStacked = false;
			if (IsObjectUser(isStacked))
			{
				Prompt("(L)inear or (S)tacked? [L,S] <Linear>:");
				Document.ActionUtility.SetAcceptedStringValues(new string[] { "Linear;L;l", "Stacked;S;s" }, "Linear");
				String s = Document.ActionUtility.getUserString();
				Prompt(null);
				if (s == "Linear") IsStacked = false; else IsStacked = true;
			}
			else if (isStacked is bool)
			{
				IsStacked = (bool)isStacked;
			}
			else
				goto RETURN;

			gPoint A = null, B = null, C = null;
			result = StatusCode.Success;
			int nDims = 0;
			// While this handler is attached, view changes (center, size, view matrix) made during
			// the interactive steps are kept out of the undo history, so undoing a dimension does
			// not also undo a pan or zoom.
			Document.OnUndoStoreValue += new vdDocument.UndoStoreValueEventHandler(Document_OnUndoStoreValue);
			ActionEntity act = null;
			bool bUndo = false;
			double rotAngle = 0;
			do
			{
				bool isRotatedHorVertAuto = true;

				if (nDims == 0)
				{
					if (IsObjectUser(DefPoints))
					{
						Prompt("First Point:");
						result = Document.ActionUtility.getUserPoint(out pt1);
						Prompt(null);
						if(result != StatusCode.Success) goto RETURN;
						Prompt("Second Point:");
						result = Document.ActionUtility.getUserRefPoint(pt1, out pt2);
						Prompt(null);
						if (result != StatusCode.Success) goto RETURN;
					}
					else if (DefPoints is gPoints)
					{
						gPoints array = DefPoints as gPoints;
						if (array.Count > 1)
						{
							pt1 = array[0];
							pt2 = array[1];
						}
						else goto RETURN;
					}
					else goto RETURN;
					// A numeric RotationAngle is used as it is, in radians. A string chooses
					// aligned, vertical or horizontal, and any other string means auto rotation.
					if (RotationAngle is double)
						rotAngle = (double)RotationAngle;
					isRotatedHorVertAuto = true;
					if (RotationAngle is string)
					{
						string s = RotationAngle as string;
                        switch (s.ToUpper())
						{
							// Aligned takes the angle of the line from the first point to the
							// second point.
							case "A": isRotatedHorVertAuto = false; rotAngle = pt1.GetAngle(pt2); break;
							case "V": isRotatedHorVertAuto = false; rotAngle = 1.5707963267948; break;
							case "H": rotAngle = 0; isRotatedHorVertAuto =false; break;
							default: rotAngle = 0; isRotatedHorVertAuto = true;
                                break;
						}
					}
					if (IsObjectUser(Position))
					{
						Document.Prompt("Dimension Position[(A)ligned , (V)ertical , (H)orizontal , (A)uto(R)otated]:");
						act = new MiviTro.Professional.CommandActions.ActionDimension(VdConstDimType.dim_Rotated, pt1, pt2, null, rotAngle, Document.ActiveLayOut, isRotatedHorVertAuto);
						act.SetAcceptedStringValues(new string[] { "Aligned;A;a",
						"Vertical;V;v",
						"Horizontal;H;h",
						"AutoRotated;AR;ar" }, null);
						Document.ActionAdd( act);
						result = Document.ActionWaitToFinish(act, true); 
						Prompt(null);
						if (result != StatusCode.Success) goto RETURN;
						pt3 = act.Value as gPoint;
						rot = (act.Entity as vdDimension).Rotation;
						// The stacking step is the text height plus twice the text gap. Example:
						// height 2.5 and gap 0.5 give 3.5.
						offset = (act.Entity as vdDimension).TextHeight + (act.Entity as vdDimension).TextDist * 2;
					}
					else if (Position is gPoint)
					{
						pt3 = Position as gPoint;
					}
					else goto RETURN;
					if (pt3 == null) goto RETURN;
					Document.UndoHistory.StoreUndoGroup(true);
					A = new gPoint(pt1);
					B = new gPoint(pt2);
					C = new gPoint(pt3);
					lst.Add(B);
					bUndo = false;
				}

				if (IsObjectUser(DimensionPoints))
				{
					// bUndo is true right after an Undo step, so no new dimension is added for the
					// point that was just removed; the next point prompt follows straight away.
					if (!bUndo)
					{
						// Each dimension gets its own inner undo group, so a single Undo(null) in
						// the loop removes exactly the last dimension and nothing else.
						Document.UndoHistory.StoreUndoGroup(true);
						AddDim(Document.ActiveLayOut, A, B, C, rot,  VdConstDimType.dim_Rotated);
						Document.UndoHistory.StoreUndoGroup(false);
						if (IsStacked)
						{
							// Stacked mode moves each new dimension line one step of offset
							// perpendicular to the rotation. Example: rot 0 and offset 3.5 move C
							// from (0,10) to (0,13.5).
							C = C.Polar(rot + 1.5707963267948, offset);
						}
						nDims++;
					}

					Document.Prompt("Next Point [(U)ndo]:");
					if (IsStacked)
					{
						act = new MiviTro.Professional.CommandActions.ActionDimensionFixedPosition(Document.ActiveLayOut,VdConstDimType.dim_Rotated,A, C, rot);
					}
					else
					{
						act = new MiviTro.Professional.CommandActions.ActionDimensionFixedPosition(Document.ActiveLayOut,VdConstDimType.dim_Rotated, B, C, rot);
					}

                    act.SetAcceptedStringValues(new string[] { "Undo;U;u" }, null);
					Document.ActionAdd(act);
					result = Document.ActionWaitToFinish( act, true); 
					Prompt(null);
					gPoint pt5 = (act.Value as gPoint);
					if (pt5 != null && act.Entity != null)
					{
						bUndo = false;
						// Linear mode chains each dimension from the end of the one before it.
						// Stacked mode keeps A at the first point, so every dimension is measured
						// from the same base.
						if (!IsStacked) 
							A = B;
						B = act.Value as gPoint;
						lst.Add(B);
					}
					else if (result == StatusCode.Success && nDims > 0 && act.Entity == null)
					{
						bUndo = true;
						Document.CommandAction.Undo(null);
						nDims--;
						if(nDims > 0)
							B.CopyFrom( lst[nDims-1]);
						if (IsStacked)
						{
							C = C.Polar(rot - 1.5707963267948, offset);
						}
						lst.RemoveLast();
					}
					else if (result == StatusCode.Success && act.Entity != null)
						break; // Enter, no point: the command ends with the dimensions made so far
				}
			}while(result == StatusCode.Success && IsObjectUser(DimensionPoints));
			// The handler must be removed on every path that reaches here; the goto RETURN jumps
			// skip this line, so the handler is also removed at RETURN when the command fails.
			Document.OnUndoStoreValue -= new vdDocument.UndoStoreValueEventHandler(Document_OnUndoStoreValue);
			// When the points are given, the dimensions are built without interaction; with no
			// Position prompt, rot and offset are still 0, so offset is read again from the first
			// added dimension.
			if (DimensionPoints is gPoints)
			{
				gPoints poly = DimensionPoints as gPoints;
				if (!IsStacked)
				{
					// The first dimension spans the two def points; each point in poly then adds
					// one more dimension.
					vdDimension d2 = AddDim(Document.ActiveLayOut, A, B, C, rotAngle,  VdConstDimType.dim_Rotated);
					offset = d2.TextHeight + d2.TextDist * 2;
					foreach (gPoint pt in poly)
					{
						A.CopyFrom( B);
						B.CopyFrom(pt);
						AddDim(Document.ActiveLayOut, A, B, C, rotAngle,  VdConstDimType.dim_Rotated);
					}
				}
				else
				{
					vdDimension d2 = AddDim(Document.ActiveLayOut, A, B, C, rotAngle,  VdConstDimType.dim_Rotated);
					offset = d2.TextHeight + d2.TextDist * 2;

					// Stacked: every dimension after the first is measured from A and placed one
					// more offset further out.
					C = C.Polar(rotAngle + 1.5707963267948, offset);
					foreach (gPoint pt in poly)
					{
						B.CopyFrom(pt);
						AddDim(Document.ActiveLayOut, A, B, C, rotAngle,  VdConstDimType.dim_Rotated);
						C = C.Polar(rotAngle + 1.5707963267948, offset);
					}
				}
			}
			// Closes the outer undo group that was opened once the position was known, so the
			// whole run undoes as one step.
			Document.UndoHistory.StoreUndoGroup(false);
			ret = true;
            RETURN:
			if (!ret && Document != null)
				Document.OnUndoStoreValue -= new vdDocument.UndoStoreValueEventHandler(Document_OnUndoStoreValue);
			if(ret == true)
			{
				if (Document != null) 
					Document.RaiseActionEnd("CmdDimContinous");
			}
			else
			{
				if (Document != null)
					Document.RaiseActionError("CmdDimContinous");
			}
			return ret;
      }

      /// <summary>
      /// Cancels undo storage only for the three view properties; every other property change is
      /// still recorded.
      /// </summary>
      void Document_OnUndoStoreValue([MarshalAs(UnmanagedType.IDispatch)] object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel)
      {
          if (propName == "ViewCenter" || propName == "ViewSize" ||
              propName == "World2ViewMatrix")
          {
              Cancel = true;
          }
      }

}
#endregion
}
