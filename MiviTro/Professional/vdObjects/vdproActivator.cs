/*
 * Maps the type names written in a drawing file to .NET types and new objects for the serializer,
 * on behalf of one document. GeTypeFromString and CreateInstance each match the name against a
 * fixed list of built-in names. Names not in the list go to the base Activator; CreateInstance
 * then also tries the document's proxy class records, loading the named dll from the application
 * folder or else building a vdProxyFigure or vdProxyObject. CreateActivator builds the activator,
 * binds it to the document and registers proxy and framework types. The IObjectsSerialization
 * members write one object to a memory stream, read one back, and clone by doing both.
 */
namespace MiviTro.Professional.vdObjects 
{
	using System;
	using System.IO;
	using MiviTro.Geometry;
	using MiviTro.Serialize;
	using MiviTro.Render;
	using MiviTro.Professional;
	using MiviTro.Professional.vdFigures;
	using MiviTro.Professional.vdPrimaries;
	using MiviTro.Professional.vdCollections;
	using System.Reflection;
	
	/// <summary>
	/// Helper class instantiates the type corresponding to a particular system name. 
	/// </summary>
	internal class vdproActivator : MiviTro.Serialize.Activator , IObjectsSerialization
    {
        /// <summary>
        /// These values are the bytes kept in vdProxyClass.ProxyType: vdProxyClasses.Add(Type)
        /// stores Figure for types assignable to vdFigure and SimpleObject for any other type, and
        /// CreateInstance tests for Figure to choose between vdProxyFigure and vdProxyObject.
        /// </summary>
        public enum ProxyType
        {
            /// <summary>
            /// vdProxyClasses.Add(Type) never stores None, but the Add overload that takes a byte
            /// can; CreateInstance treats a record with 0 the same as SimpleObject and builds a
            /// vdProxyObject.
            /// </summary>
            None                                = 0,
            Figure                              = 1,
            SimpleObject                        = 2
        }
		/// <summary>
		/// Set by CreateActivator and may be null. With no document, CreateInstance has no proxy
		/// records to use, OnAddAssemplyForType and OnThrowException raise no document error,
		/// FindDllFileName uses only the base search, and the IObjectsSerialization members return
		/// null.
		/// </summary>
		internal vdDocument mDocument;
        /// <summary>
		/// Returns the type of a specific object by using the object name parameter.  
		/// </summary>
		/// <param name="typeName">Specifies an object name. </param>
		/// <returns>Returns the type of the object if it was found. </returns>
		public override Type GeTypeFromString(string typeName)
		{
			// A switch on a null string would fall to the default branch and pass null on to the
			// base lookup and GetTypeFullname; returning here keeps null out of that path.
			if (typeName == null)
				return null;
			// The match is exact and case sensitive: "vdline" matches no case and goes to the
			// default branch, unlike the proxy lookup in CreateInstance, which ignores case.
			switch (typeName)
			{
                case "vdFileProperties":
                    return typeof(vdFileProperties);
				case "vdGroundSurface":
					return typeof(MiviTro.Professional.vdFigures.vdGroundSurface);
				case "vdLine":
					return typeof(MiviTro.Professional.vdFigures.vdLine);
				case "vdArc":
					return typeof(MiviTro.Professional.vdFigures.vdArc);
				case "vdCircle":
					return typeof(MiviTro.Professional.vdFigures.vdCircle);
				case "vdEllipse":
					return typeof(MiviTro.Professional.vdFigures.vdEllipse);
				case "vdImage":
					return typeof(MiviTro.Professional.vdFigures.vdImage);
				case "vdPolyline":
					return typeof(MiviTro.Professional.vdFigures.vdPolyline);
				case "vdRect":
					return typeof(MiviTro.Professional.vdFigures.vdRect);
				case "vd3DFace":
					return typeof(MiviTro.Professional.vdFigures.vd3DFace);
				case "vdAttrib":
					return typeof(MiviTro.Professional.vdFigures.vdAttrib);
				case "vdAttribDef":
					return typeof(MiviTro.Professional.vdFigures.vdAttribDef);
				case "vdDimension":
					return typeof(MiviTro.Professional.vdFigures.vdDimension);
				case "vdInsert":
					return typeof(MiviTro.Professional.vdFigures.vdInsert);
				case "vdLight":
					return typeof(MiviTro.Professional.vdFigures.vdLight);
				case "vdMText":
					return typeof(MiviTro.Professional.vdFigures.vdMText);
				case "vdPoint":
					return typeof(MiviTro.Professional.vdFigures.vdPoint);
				case "vdPolyface":
					return typeof(MiviTro.Professional.vdFigures.vdPolyface);
				case "vdPolyfaceHatched":
					return typeof(MiviTro.Professional.vdFigures.vdPolyfaceHatched);
				case "vdPolyhatch":
					return typeof(MiviTro.Professional.vdFigures.vdPolyhatch);
				case "vdText":
					return typeof(MiviTro.Professional.vdFigures.vdText);
				case "vdViewport":
					return typeof(MiviTro.Professional.vdFigures.vdViewport);
				// The vdDocument type is listed here as well; CreateInstance builds it with an
				// argument of true, the only case in that list that passes a constructor argument.
				case "vdDocument":
					return typeof(MiviTro.Professional.vdObjects.vdDocument);
				case "vdHatchProperties":
					return typeof(MiviTro.Professional.vdObjects.vdHatchProperties);
				case "vdPrint":
					return typeof(MiviTro.Professional.vdObjects.vdPrint);
				case "vdSectionClip":
					return typeof(MiviTro.Professional.vdObjects.vdSectionClip);
				case "vdHatchPattern":
					return typeof(MiviTro.Professional.vdPrimaries.vdHatchPattern);
				case "vdLineType":
					return typeof(MiviTro.Professional.vdPrimaries.vdLineType);
				case "vdBlock":
					return typeof(MiviTro.Professional.vdPrimaries.vdBlock);
				case "vdDimstyle":
					return typeof(MiviTro.Professional.vdPrimaries.vdDimstyle);
				case "vdImageDef":
					return typeof(MiviTro.Professional.vdPrimaries.vdImageDef);
				case "vdLayer":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayer);
				case "vdLayout":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayout);
				case "vdLayoutSplit":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayoutSplit);
				case "vdTextstyle":
					return typeof(MiviTro.Professional.vdPrimaries.vdTextstyle);
				case "vdPalette":
					return typeof(MiviTro.Professional.vdObjects.vdPalette);
				case "vdAttribs":
					return typeof(MiviTro.Professional.vdCollections.vdAttribs);
				case "vdBlocks":
					return typeof(MiviTro.Professional.vdCollections.vdBlocks);
				case "vdDimstyles":
					return typeof(MiviTro.Professional.vdCollections.vdDimstyles);
				case "vdDocuments":
					return typeof(MiviTro.Professional.vdCollections.vdDocuments);
				case "vdEntities":
					return typeof(MiviTro.Professional.vdCollections.vdEntities);
				case "vdHandleList":
					return typeof(MiviTro.Professional.vdCollections.vdHandleList);
				case "vdHatchPatterns":
					return typeof(MiviTro.Professional.vdCollections.vdHatchPatterns);
				case "vdImages":
					return typeof(MiviTro.Professional.vdCollections.vdImages);
				case "vdLayers":
					return typeof(MiviTro.Professional.vdCollections.vdLayers);
				case "vdLayouts":
					return typeof(MiviTro.Professional.vdCollections.vdLayouts);
				case "vdLights":
					return typeof(MiviTro.Professional.vdCollections.vdLights);
				case "vdLineTypes":
					return typeof(MiviTro.Professional.vdCollections.vdLineTypes);
				case "vdSectionClips":
					return typeof(MiviTro.Professional.vdCollections.vdSectionClips);
				case "vdTextstyles":
					return typeof(MiviTro.Professional.vdCollections.vdTextstyles);
				case "vdColor":
					return typeof(MiviTro.Professional.vdObjects.vdColor);
				case "vdHandle":
					return typeof(MiviTro.Professional.vdObjects.vdHandle);
				case "gPoint":
					return typeof(MiviTro.Geometry.gPoint);
				case "gTriangle":
					return typeof(MiviTro.Geometry.gTriangle);
				case "gTriangles":
					return typeof(MiviTro.Geometry.gTriangles);
				case "LUnits":
					return typeof(MiviTro.Geometry.LUnits);
				case "AUnits":
					return typeof(MiviTro.Geometry.AUnits);
				case "Vector":
					return typeof(MiviTro.Geometry.Vector);
				case "vdXProperties":
					return typeof(MiviTro.Professional.vdCollections.vdXProperties);
				case "vdXProperty":
					return typeof(MiviTro.Professional.vdObjects.vdXProperty);
				case "LineTypeSegments":
					return typeof(MiviTro.Render.LineTypeSegments);
				case "LineTypeSegment":
					return typeof(MiviTro.Render.LineTypeSegment);
				case "ByteArray":	
					return typeof(MiviTro.Geometry.ByteArray);
				case "Vertexes":
					return typeof(MiviTro.Geometry.Vertexes);
				case "Vertex":
					return typeof(MiviTro.Geometry.Vertex);
				case "gPoints":	
					return typeof(MiviTro.Geometry.gPoints);
				case "Int32Array":
					return typeof(MiviTro.Geometry.Int32Array);
				case "grPatternLines":	
					return typeof(MiviTro.DrawElements.grPatternLines);
				case "grPatternLine":
					return typeof(MiviTro.DrawElements.grPatternLine);
				case "DoubleArray":
					return typeof(MiviTro.Geometry.DoubleArray);
				case "Matrix":
					return typeof(MiviTro.Geometry.Matrix);
				case "Quaternion":
					return typeof(MiviTro.Geometry.Quaternion);
				case "Box":
					return typeof(MiviTro.Geometry.Box);
				case "vdPolyCurves":
					return typeof(MiviTro.Professional.vdCollections.vdPolyCurves);
				case "vdCurves":
					return typeof(MiviTro.Professional.vdCollections.vdCurves);
				// The proxy records themselves are built-in names, so reading the list of custom
				// classes from a file needs no custom assembly.
				case "vdProxyClass":
					return typeof(MiviTro.Professional.vdObjects.vdProxyClass);
                case "vdProxyClasses":
					return typeof(MiviTro.Professional.vdObjects.vdProxyClasses);
				case "StringArray":
					return typeof(MiviTro.Professional.vdCollections.StringArray);
				case "grTextStyleExtra":
					return typeof(MiviTro.Render.grTextStyleExtra);
				case "PrinterScale":
					return typeof(MiviTro.Professional.PrinterScale);
				case "MARGINS":
					return typeof(MiviTro.Professional.MARGINS);
				case "vdInfinityLine":
					return typeof(MiviTro.Professional.vdFigures.vdInfinityLine);
				case "vdLeader":
					return typeof(MiviTro.Professional.vdFigures.vdLeader);
				case "vdGroups":
					return typeof(MiviTro.Professional.vdCollections.vdGroups);
				case "vdGroup":
					return typeof(MiviTro.Professional.vdPrimaries.vdGroup);
				case "vdSelection":
					return typeof(MiviTro.Professional.vdCollections.vdSelection);
				case "vdSelections":
					return typeof(MiviTro.Professional.vdCollections.vdSelections);
				case "LineType":
					return typeof(MiviTro.Render.LineType);
				case "vdRenderGlobalProperties":
					return typeof(MiviTro.Render.vdRenderGlobalProperties);
				// vdProxyObject and vdProxyFigure resolve here, but CreateInstance has no case for
				// them; asked for by name, they go to its default branch.
				case "vdProxyObject":
					return typeof(MiviTro.Professional.vdPrimaries.vdProxyObject);
				case "vdProxyFigure":
					return typeof(MiviTro.Professional.vdPrimaries.vdProxyFigure);
				case "vdNamedUCSs":
					return typeof(MiviTro.Professional.vdCollections.vdNamedUCSs);
				case "vdNamedUCS":
					return typeof(MiviTro.Professional.vdPrimaries.vdNamedUCS);
				case "vdView":
					return typeof(MiviTro.Professional.vdPrimaries.vdView);
				case "vdViews":
					return typeof(MiviTro.Professional.vdCollections.vdViews);
				case "vdMappedImage":
					return typeof(MiviTro.Professional.vdObjects.vdMappedImage);
				case "vdMappedImages":
					return typeof(MiviTro.Professional.vdObjects.vdMappedImages);
				case "GridMeasured":
					return typeof(MiviTro.Professional.GridMeasured);
				case "vdRectangle":
					return typeof(MiviTro.Render.vdRectangle);
				case "linesegments":
					return typeof(MiviTro.Geometry.linesegments);
				case "OsnapPoint":
					return typeof(MiviTro.Geometry.OsnapPoint);
				case "OsnapPoints":
					return typeof(MiviTro.Geometry.OsnapPoints);
				case "grChars":
					return typeof(MiviTro.DrawElements.grChars);
				case "vdGdiPenStyles":
					return typeof(MiviTro.Render.vdGdiPenStyles);
				case "grElements":
					return typeof(MiviTro.DrawElements.grElements);
				case "grFaceRecords":
					return typeof(MiviTro.DrawElements.grFaceRecords);
				case "RenterSelectObjectArray":
					return typeof(MiviTro.Render.RenderSelect.RenterSelectObjectArray);
				case "grSolids":	
					return typeof(MiviTro.DrawElements.grSolids);
				// The System types are matched by their short names with no namespace, so "String"
				// resolves to System.String and "Color" to System.Drawing.Color.
				case "String":
					return typeof(System.String);
				case "Double":
					return typeof(System.Double);
				case "Int32":
					return typeof(System.Int32);
				case "Boolean":
					return typeof(System.Boolean);
				case "Byte":
					return typeof(System.Byte);
				case "Int16":
					return typeof(System.Int16);
				case "Int64":
					return typeof(System.Int64);
				case "UInt16":
					return typeof(System.UInt16);
				case "UInt64":
					return typeof(System.UInt64);
				case "UInt32":
					return typeof(System.UInt32);
				case "Single":
					return typeof(System.Single);
				case "Enum":
					return typeof(System.Enum);
				case "Color":
					return typeof(System.Drawing.Color);
				case "Rectangle":
					return typeof(System.Drawing.Rectangle);
				case "ElevatedGradientColors":
					return typeof(MiviTro.Render.ElevatedGradientColors);
				case "vdMultilineStyleElement":
					return typeof(MiviTro.Professional.vdPrimaries.vdMultilineStyleElement);
				case "vdMultilineStyleElements":
					return typeof(MiviTro.Professional.vdPrimaries.vdMultilineStyleElements);
				case "vdMultilineStyle":
					return typeof(MiviTro.Professional.vdPrimaries.vdMultilineStyle);
				case "MultiLineJoints":
					return typeof(MiviTro.Professional.vdFigures.MultiLineJoints);
				case "MultiLineJoint":
					return typeof(MiviTro.Professional.vdFigures.MultiLineJoint);
				case "vdMultilineStyles":
					return typeof(MiviTro.Professional.vdCollections.vdMultilineStyles);
				case "vdTab":
					return typeof(MiviTro.Professional.vdFigures.vdTab);
				case "Vectors":
					return typeof(MiviTro.Geometry.Vectors);
				case "ImageBind":
					return typeof(MiviTro.Render.ImageBind);
				case "vdGdiPenStyle":
					return typeof(MiviTro.Render.vdGdiPenStyle);
				case "DocumentRenderGlobalProperties":
					return typeof(MiviTro.Professional.vdObjects.DocumentRenderGlobalProperties);
				// The activator's own type name is in this list but not in CreateInstance's list.
				case "vdproActivator":
					return typeof(MiviTro.Professional.vdObjects.vdproActivator);
				case "vdMultiline":
					return typeof(MiviTro.Professional.vdFigures.vdMultiline);
				case "vdTable":
					return typeof(MiviTro.Professional.Table.vdTable);
				case "vdTableRecord":
					return typeof(MiviTro.Professional.Table.vdTableRecord);
				case "vdTables":
					return typeof(MiviTro.Professional.Table.vdTables);
				case "TableNameArray":
					return typeof(MiviTro.Professional.vdCollections.TableNameArray);
				case "vdGdiPenStyleMaterialExtra":
					return typeof(MiviTro.Render.vdGdiPenStyleMaterialExtra);
				case "vdHelix":
					return typeof(MiviTro.Professional.vdFigures.vdHelix);
				case "vdPrintStyle":
					return typeof(MiviTro.Professional.vdObjects.vdPrintStyle);
				case "vdPrintStyleTable":
					return typeof(MiviTro.Professional.vdObjects.vdPrintStyleTable);
				case "vdPointCloud":
					return typeof(MiviTro.Professional.vdFigures.vdPointCloud);
 				case "vdLayersFilterClass":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayersFilterClass);
				case "vdLayersFilter":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayersFilter);
				case "vdLayersGroup":
					return typeof(MiviTro.Professional.vdPrimaries.vdLayersGroup);
				case "vdArcAlignedText":
					return typeof(MiviTro.Professional.vdFigures.vdArcAlignedText);
				case "vdCurveAlignedText":
					return typeof(MiviTro.Professional.vdFigures.vdCurveAlignedText);
				case "vd3pTriangle":
					return typeof(MiviTro.Professional.vdFigures.vd3pTriangle);
				case "vdLayersFilters":
					return typeof(MiviTro.Professional.vdCollections.vdLayersFilters);
				case "vdLayersGroups":
					return typeof(MiviTro.Professional.vdCollections.vdLayersGroups);
				case "vdViewCube":
					return typeof(MiviTro.Professional.vdObjects.vdViewCube);
				case "vds_notes":
					return typeof(MiviTro.vds_notes);
				case "vds_note":
					return typeof(MiviTro.vds_note);
				// cube3d and compass are types nested in vdScreenCube3D and are matched by the
				// nested name alone, without the outer class name.
				case "cube3d":
					return typeof(vdScreenCube3D.cube3d);
				case "compass":
					return typeof(vdScreenCube3D.compass);
                case "GPS_POSITION":
                    return typeof(MiviTro.Geometry.GPS.GPS_POSITION);
                case "GPS_MAP":
                    return typeof(MiviTro.Geometry.GPS.GPS_MAP);
                case "vdObjectArray":
                    return typeof(MiviTro.Professional.vdCollections.vdObjectArray);
                case "UserProperty":
                    return typeof(MiviTro.Serialize.UserProperty);
                case "UserProperties":
                    return typeof(MiviTro.Serialize.UserProperties);
				// Names not in the list: the base Activator is asked first, and its answer, found
				// or null, is what this branch returns.
				default:
                    var ttt = base.GeTypeFromString(typeName);
                    if (ttt == null)
                    {
                        // For a name the base does not know, GetTypeFullname gives a name that is
                        // then used as the key for GetAssemply and AddAssemplyInternal; when it
                        // gives null, nothing more is done.
                        string dllname = GetTypeFullname(typeName);
                        if (dllname != null)
                        {
                            Assembly asmr = null;
                            // When GetAssemply reports no assembly for that name, the name is
                            // recorded through AddAssemplyInternal with whatever asmr came back
                            // and empty dll names; the method still returns null for this call.
                            bool asm_exist = GetAssemply(dllname, out asmr);
                            if (!asm_exist)
                            {
                                AddAssemplyInternal(dllname, asmr, "", ""); //add him in list to be sure that it is called
                            }
                        }
                    }
                    return ttt;
			}
		}

        /// <summary>
        /// When an assembly added for a type is null and a document is attached, the failure is
        /// reported through the document's generic error. cancelAdd is not changed here, so the
        /// caller's value stands.
        /// </summary>
        protected override void OnAddAssemplyForType(string TypeFullName, Assembly asm, String dllName, String dllPathName, ref bool cancelAdd)
        {
            if (asm == null && mDocument != null)
            { 
                // For example, a type "MyLib.Shape" with dllName "MyLib" gives the message
                // "MyLib.Shape could not be resolved for MyLib assembly".
                mDocument.RaiseGenericError("vdproActivator.GetTypeFromString", TypeFullName + " could not be resolved for " + dllName + " assembly");
            }
        }

		/// <summary>
		/// Creates an instance from a specific type of object.
		/// </summary>
		/// <param name="typeName">Specifies an object name.</param>
		/// <returns>Returns an instance of the relative object. </returns>
		public override object CreateInstance(string typeName)
		{
			// This list is not the same as the one in GeTypeFromString: several names there, such
			// as vdTable, vdMultiline and the System types, have no case here and reach the
			// default branch.
			switch (typeName)
			{
                case "vdFileProperties":
                    return new vdFileProperties();
				case "vdGroundSurface":
					return new MiviTro.Professional.vdFigures.vdGroundSurface();
				case "vdLine":
					return new MiviTro.Professional.vdFigures.vdLine();
				case "vdArc":
					return new MiviTro.Professional.vdFigures.vdArc();
				case "vdCircle":
					return new MiviTro.Professional.vdFigures.vdCircle();
				case "vdEllipse":
					return new MiviTro.Professional.vdFigures.vdEllipse();
				case "vdImage":
					return new MiviTro.Professional.vdFigures.vdImage();
				case "vdPolyline":
					return new MiviTro.Professional.vdFigures.vdPolyline();
				case "vdRect":
					return new MiviTro.Professional.vdFigures.vdRect();
				case "vd3DFace":
					return new MiviTro.Professional.vdFigures.vd3DFace();
				case "vdAttrib":
					return new MiviTro.Professional.vdFigures.vdAttrib();
				case "vdAttribDef":
					return new MiviTro.Professional.vdFigures.vdAttribDef();
				case "vdDimension":
					return new MiviTro.Professional.vdFigures.vdDimension();
				case "vdInsert":
					return new MiviTro.Professional.vdFigures.vdInsert();
				case "vdLight":
					return new MiviTro.Professional.vdFigures.vdLight();
				case "vdMText":
					return new MiviTro.Professional.vdFigures.vdMText();
				case "vdPoint":
					return new MiviTro.Professional.vdFigures.vdPoint();
				case "vdPolyface":
					return new MiviTro.Professional.vdFigures.vdPolyface();
				case "vdPolyfaceHatched":
					return new MiviTro.Professional.vdFigures.vdPolyfaceHatched();
				case "vdPolyhatch":
					return new MiviTro.Professional.vdFigures.vdPolyhatch();
				case "vdText":
					return new MiviTro.Professional.vdFigures.vdText();
				case "vdViewport":
					return new MiviTro.Professional.vdFigures.vdViewport();
				case "vdDocument":
					// The argument true is passed to the vdDocument constructor here; every other
					// case in this list uses a constructor without arguments.
					return new MiviTro.Professional.vdObjects.vdDocument(true);
				case "vdHatchProperties":
					return new MiviTro.Professional.vdObjects.vdHatchProperties();
				case "vdPrint":
					return new MiviTro.Professional.vdObjects.vdPrint();
				case "vdSectionClip":
					return new MiviTro.Professional.vdObjects.vdSectionClip();
				case "vdHatchPattern":
					return new MiviTro.Professional.vdPrimaries.vdHatchPattern();
				case "vdLineType":
					return new MiviTro.Professional.vdPrimaries.vdLineType();
				case "vdBlock":
					return new MiviTro.Professional.vdPrimaries.vdBlock();
				case "vdDimstyle":
					return new MiviTro.Professional.vdPrimaries.vdDimstyle();
				case "vdImageDef":
					return new MiviTro.Professional.vdPrimaries.vdImageDef();
				case "vdLayer":
					return new MiviTro.Professional.vdPrimaries.vdLayer();
				case "vdLayout":
					return new MiviTro.Professional.vdPrimaries.vdLayout();
				case "vdLayoutSplit":
					return new MiviTro.Professional.vdPrimaries.vdLayoutSplit();
				case "vdTextstyle":
					return new MiviTro.Professional.vdPrimaries.vdTextstyle();
				case "vdPalette":
					return new MiviTro.Professional.vdObjects.vdPalette();
				case "vdAttribs":
					return new MiviTro.Professional.vdCollections.vdAttribs();
				case "vdBlocks":
					return new MiviTro.Professional.vdCollections.vdBlocks();
				case "vdDimstyles":
					return new MiviTro.Professional.vdCollections.vdDimstyles();
				case "vdDocuments":
					return new MiviTro.Professional.vdCollections.vdDocuments();
				case "vdEntities":
					return new MiviTro.Professional.vdCollections.vdEntities();
				case "vdHandleList":
					return new MiviTro.Professional.vdCollections.vdHandleList();
				case "vdHatchPatterns":
					return new MiviTro.Professional.vdCollections.vdHatchPatterns();
				case "vdImages":
					return new MiviTro.Professional.vdCollections.vdImages();
				case "vdLayers":
					return new MiviTro.Professional.vdCollections.vdLayers();
				case "vdLayouts":
					return new MiviTro.Professional.vdCollections.vdLayouts();
				case "vdLights":
					return new MiviTro.Professional.vdCollections.vdLights();
				case "vdLineTypes":
					return new MiviTro.Professional.vdCollections.vdLineTypes();
				case "vdSectionClips":
					return new MiviTro.Professional.vdCollections.vdSectionClips();
				case "vdTextstyles":
					return new MiviTro.Professional.vdCollections.vdTextstyles();
				case "vdColor":
					return new MiviTro.Professional.vdObjects.vdColor();
				case "vdHandle":
					return new MiviTro.Professional.vdObjects.vdHandle();
				case "gPoint":
					return new MiviTro.Geometry.gPoint();
				case "gTriangle":
					return new MiviTro.Geometry.gTriangle();
				case "gTriangles":
					return new MiviTro.Geometry.gTriangles();
				case "LUnits":
					return new MiviTro.Geometry.LUnits();
				case "AUnits":
					return new MiviTro.Geometry.AUnits();
				case "Vector":
					return new MiviTro.Geometry.Vector();
				case "vdXProperties":
					return new MiviTro.Professional.vdCollections.vdXProperties();
				case "vdXProperty":
					return new MiviTro.Professional.vdObjects.vdXProperty();
				case "LineTypeSegments":
					return new MiviTro.Render.LineTypeSegments();
				case "LineTypeSegment":
					return new MiviTro.Render.LineTypeSegment();
				case "ByteArray":
					return new MiviTro.Geometry.ByteArray();
				case "Vertexes":
					return new MiviTro.Geometry.Vertexes();
				case "Vertex":
					return new MiviTro.Geometry.Vertex();
				case "gPoints":
					return new MiviTro.Geometry.gPoints();
				case "Int32Array":
					return new MiviTro.Geometry.Int32Array();
				case "grPatternLines":
					return new MiviTro.DrawElements.grPatternLines();
				case "grPatternLine":
					return new MiviTro.DrawElements.grPatternLine();
				case "DoubleArray":
					return new MiviTro.Geometry.DoubleArray();
				case "Matrix":
					return new MiviTro.Geometry.Matrix();
				case "Quaternion":
					return new MiviTro.Geometry.Quaternion();
				case "Box":
					return new MiviTro.Geometry.Box();
				case "vdPolyCurves":
					return new MiviTro.Professional.vdCollections.vdPolyCurves();
				case "vdCurves":
					return new MiviTro.Professional.vdCollections.vdCurves();
				case "vdProxyClass":
					return new MiviTro.Professional.vdObjects.vdProxyClass();
				case "vdProxyClasses":
					return new MiviTro.Professional.vdObjects.vdProxyClasses();
				case "StringArray":
					return new MiviTro.Professional.vdCollections.StringArray();
				case "grTextStyleExtra":
					return new MiviTro.Render.grTextStyleExtra();
				case "PrinterScale":
					return new MiviTro.Professional.PrinterScale();
				case "MARGINS":
					return new MiviTro.Professional.MARGINS();
				case "vdInfinityLine":
					return new MiviTro.Professional.vdFigures.vdInfinityLine();
				case "vdLeader":
					return new MiviTro.Professional.vdFigures.vdLeader();
				// GlobalsInterRop and GlobalUtilities are in this list but not in
				// GeTypeFromString, which sends them to the base lookup.
				case "GlobalsInterRop":
					return new MiviTro.Geometry.GlobalsInterRop();
				case "GlobalUtilities":
					return new MiviTro.Professional.Utilities.GlobalUtilities();
				case "vdGroups":
					return new MiviTro.Professional.vdCollections.vdGroups();
				case "vdGroup":
					return new MiviTro.Professional.vdPrimaries.vdGroup();
				case "vdSelection":
					return new MiviTro.Professional.vdCollections.vdSelection();
				case "vdSelections":
					return new MiviTro.Professional.vdCollections.vdSelections();
				case "LineType":
					return new MiviTro.Render.LineType();
				case "vdRenderGlobalProperties":
					return new MiviTro.Render.vdRenderGlobalProperties();
				case "vdNamedUCSs":
					return new MiviTro.Professional.vdCollections.vdNamedUCSs();
				case "vdViews":
					return new MiviTro.Professional.vdCollections.vdViews();
				case "vdView":
					return new MiviTro.Professional.vdPrimaries.vdView();
				case "vdNamedUCS":
					return new MiviTro.Professional.vdPrimaries.vdNamedUCS();
				case "vdMappedImage":
					return new MiviTro.Professional.vdObjects.vdMappedImage();
				case "vdMappedImages":
					return new MiviTro.Professional.vdObjects.vdMappedImages();
				case "GridMeasured":
					return new MiviTro.Professional.GridMeasured();
				case "vdRectangle":
					return new MiviTro.Render.vdRectangle();
				case "ElevatedGradientColors":
					return new MiviTro.Render.ElevatedGradientColors();
				case "vdMultilineStyleElement":
					return new MiviTro.Professional.vdPrimaries.vdMultilineStyleElement();
				case "vdMultilineStyleElements":
					return new MiviTro.Professional.vdPrimaries.vdMultilineStyleElements();
				case "vdMultilineStyle":
					return new MiviTro.Professional.vdPrimaries.vdMultilineStyle();
				case "MultiLineJoints":
					return new MiviTro.Professional.vdFigures.MultiLineJoints();
				case "MultiLineJoint":
					return new MiviTro.Professional.vdFigures.MultiLineJoint();
				case "vdMultilineStyles":
					return new MiviTro.Professional.vdCollections.vdMultilineStyles();
				case "vdHelix":
					return new MiviTro.Professional.vdFigures.vdHelix();
				case "vdPrintStyle":
					return new MiviTro.Professional.vdObjects.vdPrintStyle();
				case "vdPrintStyleTable":
					return new MiviTro.Professional.vdObjects.vdPrintStyleTable();
				case "vdTables":
					return new MiviTro.Professional.Table.vdTables();
				// LoadUnknownObjectsEventArgs and ReadProxy are likewise only in this list.
				case "LoadUnknownObjectsEventArgs":
					return new MiviTro.Professional.vdObjects.LoadUnknownObjectsEventArgs();
				case "ReadProxy":
					return new MiviTro.Professional.vdObjects.ReadProxy();
				case "vdPointCloud":
					return new MiviTro.Professional.vdFigures.vdPointCloud();
				case "vdLayersFilterClass":
					return new MiviTro.Professional.vdPrimaries.vdLayersFilterClass();
				case "vdLayersFilter":
					return new MiviTro.Professional.vdPrimaries.vdLayersFilter();
				case "vdLayersGroup":
					return new MiviTro.Professional.vdPrimaries.vdLayersGroup();
				case "vdArcAlignedText":
					return new MiviTro.Professional.vdFigures.vdArcAlignedText();
				case "vdCurveAlignedText":
					return new MiviTro.Professional.vdFigures.vdCurveAlignedText();
				case "vd3pTriangle":
					return new MiviTro.Professional.vdFigures.vd3pTriangle();
				case "vdLayersFilters":
					return new MiviTro.Professional.vdCollections.vdLayersFilters();
				case "vdLayersGroups":
					return new MiviTro.Professional.vdCollections.vdLayersGroups();
				case "vdViewCube":
					return new MiviTro.Professional.vdObjects.vdViewCube();
				case "vds_notes":
					return new MiviTro.vds_notes();
				case "vds_note":
					return new MiviTro.vds_note();
				case "cube3d":
					return new vdScreenCube3D.cube3d();
				case "compass":
					return new vdScreenCube3D.compass();
				case "GPS_POSITION":
                    return new MiviTro.Geometry.GPS.GPS_POSITION();
				case "GPS_MAP":
                    return new MiviTro.Geometry.GPS.GPS_MAP();
                case "vdObjectArray":
                    return new MiviTro.Professional.vdCollections.vdObjectArray();
				case "UserProperty":
                    return new MiviTro.Serialize.UserProperty();
				case "UserProperties":
                    return new MiviTro.Serialize.UserProperties();
                // Unknown names are resolved in this order: the base Activator, then the
                // document's proxy records, then a vdProxyFigure or vdProxyObject that keeps the
                // name.
                default:
                    object xobject = null;
                    // Only a null answer from the base goes on to the proxy records; any object
                    // the base builds is returned as it is.
                    xobject = base.CreateInstance(typeName);
                    if (xobject != null) 
                        return xobject;
                    // Without a document there are no proxy records, so the null from the base is
                    // returned.
                    if (mDocument == null)
                        return xobject;
                    // The string indexer of ProxyClasses calls FindName, which compares CommonName
                    // ignoring case, so "MYSHAPE" finds a record named "MyShape"; it gives null
                    // when no record matches, and then this method returns null.
                    vdProxyClass proxyclass=mDocument.ProxyClasses[typeName];
                    if (proxyclass != null)  
                    {
                        Assembly asm=null;
                        // Here GetAssemply is keyed by the record's FullTypeName; when it reports
                        // an assembly, asm is used directly and no dll is loaded.
                        bool asm_exist = GetAssemply(proxyclass.FullTypeName, out asm);
                        if (!asm_exist)
                        {
                            string tmp_dllFileName=proxyclass.DllFileName;
                            // The library is loaded from the application's folder only, by its file name: a drawing names it but does not choose where it is read from.
                            tmp_dllFileName = Path.Combine(MiviTro.Serialize.Activator.GetAssemplyPath(), Path.GetFileName(proxyclass.DllFileName));
                            // The path built above is the application's folder joined with the
                            // bare file name of DllFileName, so a stored "sub\Shapes.dll" is read
                            // as "Shapes.dll" in that folder.
                            try
                            {
                              // Assembly.LoadFrom throws when the file is missing or is not a
                              // valid assembly; the catch below keeps that from ending the read.
                              asm = System.Reflection.Assembly.LoadFrom(tmp_dllFileName);
                            }
                            catch
                            {
                               // On a failed load asm stays null, and the class is recorded with a
                               // null assembly, its DllName and the path that was tried.
                               AddAssemplyInternal(proxyclass.FullTypeName, null, proxyclass.DllName, tmp_dllFileName); //add him in list to be sure that it is called
                            }
                        
                        }
                        // asm is set either by GetAssemply or by a successful LoadFrom; when it is
                        // null, the proxy object below is built instead.
                        if (asm != null)
                        {
                            // With throwOnError false, GetType returns null rather than throwing
                            // when the assembly has no type of that full name.
                            System.Type t = asm.GetType(proxyclass.FullTypeName, false);
                            if (t != null)
                            {
                                // The found type is registered with AddType before the instance is
                                // made.
                                AddType(t);
                                // When CreateInstanceFromType gives null, the code falls through
                                // to the proxy objects below, as it does when the type is not
                                // found.
                                xobject = CreateInstanceFromType(t);
                                if (xobject != null)
                                    return xobject;
                            }
                        }
                        // The stored byte is compared with 1: a record added from a vdFigure type
                        // (ProxyType 1) whose type cannot be built gives a vdProxyFigure; records
                        // with 0 or 2 give a vdProxyObject.
                        if (proxyclass.ProxyType == (int)ProxyType.Figure)
                        {
                            // CustomType keeps the name as read, with the casing used in the file
                            // and not that of the record.
                            xobject = new vdProxyFigure();
                            ((vdProxyFigure)xobject).CustomType=typeName;
                        }
                        else
                        {
                           xobject=new vdProxyObject();
                           ((vdProxyObject)xobject).CustomType=typeName;
                        }
                    }
                    // Null only when no proxy record matched the name; with a record, some object
                    // is always returned.
                    return xobject;
			}
        }

        /// <summary>
        /// Throws an exception message.
        /// </summary>
        /// <param name="ex">Exception.</param>
		public override void OnThrowException(Exception ex)
		{
            // The document is told first, with the exception's message; without a document only
            // the throw happens.
            if (mDocument != null)
			    mDocument.RaiseGenericError("Create Instance of object", ex.Message);			
			// The exception is thrown again, so the caller of the failed creation still sees it
			// after the document's error is raised.
			throw ex;
		}

        /// <summary>
        /// The document's FindFile search comes first; the base search is the fallback, and the
        /// only search when there is no document.
        /// </summary>
        public override String FindDllFileName(string dllfilename)
        {
            if (mDocument == null)
                return base.FindDllFileName(dllfilename);
            string tmpDllFileName=dllfilename;
            // tmpDllFileName is an out argument, so the starting value above is replaced by
            // whatever FindFile writes, found or not.
            bool result=mDocument.FindFile(dllfilename, out tmpDllFileName);
            // When FindFile fails, its out value is dropped and the base search decides the
            // result.
            if (!result)
                tmpDllFileName = base.FindDllFileName(dllfilename);
            return tmpDllFileName;
        }

        /// <summary>
		/// Creates an object of the vdproActivator type.
		/// </summary>
		/// <param name="document">The vdDocument to be assigned to the vdActivator.</param>
		/// <returns>Returns the corresponding vdActivator object.</returns>
		internal static MiviTro.Serialize.Activator CreateActivator(vdDocument document)
		{
			// The document is bound before any types are added, so the proxy registration below
			// can use it.
			vdproActivator activator= new vdproActivator();
			activator.mDocument = document;
            // AddTypeToActivator registers only the proxy classes whose assemblies are already
            // loaded in the AppDomain; other records are left for CreateInstance to load on
            // demand.
            if (document != null)
			    document.ProxyClasses.AddTypeToActivator(activator);
			//Now Call AddAssemplyTypes for all main framework Assemblys and Add some common types
			//for performance reasons
			activator.AddAssemplyTypes(typeof(vdDocument).Assembly, "MiviTro");
			activator.AddAssemplyTypes(typeof(MiviTro.Geometry.gPoint).Assembly, "MiviTro");
			activator.AddAssemplyTypes(typeof(MiviTro.Render.vdRender).Assembly, "MiviTro");
            // AddCommonTypes runs after the three framework assemblies have been added.
            activator.AddCommonTypes();
            // A static call on the base Activator with a type full name and a dll file name; it
            // runs again each time an activator is created.
            MiviTro.Serialize.Activator.LoadCustomAssemblyTypes("MiviTro.SolidModeler.vdBox", "MiviTro.SolidModeler.dll");
			return activator;
		}

        #region IObjectsSerialization Members
        /// <summary>
        /// Writes a single object in the document's serial form; returns null when there is no
        /// document or no object.
        /// </summary>
        MemoryStream IObjectsSerialization.ExportObject(object obj)
        {
            if (mDocument == null)
                return null;
            if (obj == null)
                return null;
            // A new writer for each call, so no state is kept between exports.
            MemorySerializer writer = new MemorySerializer(0);
            // When the document's files use a GUID handle table, the writer takes the document's
            // GUID, so handles in the stream match those ReadObject expects for the same document.
            if (mDocument.FileProperties.UseGuidHandleTable)
                writer.HandleTableGuid = mDocument.HandleTableGuid;
            // WriteBegin, the object, WriteEnd and Flush must run in this order before the stream
            // is taken, or the stream lacks its framing or unwritten data.
            writer.WriteBegin();
            writer.Serialize(obj, null);
            writer.WriteEnd();
            writer.Flush();
            // The stream is taken before the writer is disposed, and it is the stream that is
            // returned.
            MemoryStream result = writer.ToMemoryStream(); 
            writer.Dispose();
            writer = null;
            return result;
        }

        /// <summary>
        /// Reads one object written by ExportObject, using the document's activator and handle
        /// table settings; returns null on null data, no document, a failed read or more than one
        /// object.
        /// </summary>
        object IObjectsSerialization.ReadObject(MemoryStream exportedData)
        {
            if (exportedData == null)
                return null;
             if (mDocument == null)
                return null;
            // The reader uses the activator the document exposes, not necessarily this instance.
            MiviTro.Serialize.DeSerializer serializer = new MemoryDeSerializer(exportedData, mDocument.Activator);
            if (mDocument.FileProperties.UseGuidHandleTable)
                serializer.HandleTableGuid = mDocument.HandleTableGuid;
            vdDocument.OpenFlagsEnum old = mDocument.Openflags;
            mDocument.Openflags = vdDocument.OpenFlagsEnum.RecoverAll;
            object[] result=null;
            // The static glob_ActiveDeserializedDocument names this document while the read runs
            // and is cleared right after it.
            vdDocument.glob_ActiveDeserializedDocument = mDocument;
            // Any exception from Read is caught and leaves result null, so a bad stream gives null
            // rather than an error.
            try
            {
              result = serializer.Read();
            }
            catch 
            {

            }
            // These two steps run whether the read succeeded or failed, because the catch above
            // ends every failure.
            vdDocument.glob_ActiveDeserializedDocument = null;
            mDocument.Openflags = old;
            if (result == null)
                return null;
            // The stream must hold exactly one top-level object; zero or several give null.
            if (result.Length != 1)
                return null;
            object res = result[0];
            serializer.Dispose();
            serializer = null;
            return res;          
        }
        /// <summary>
        /// A copy made by writing the object to memory and reading it back, so the result is a new
        /// object built from the serial form, or null if either step gives null.
        /// </summary>
        object IObjectsSerialization.CloneObject(object obj)
        {
            MemoryStream ms = (this as IObjectsSerialization).ExportObject(obj);
            return (this as IObjectsSerialization).ReadObject(ms);
        }
        #endregion
    }
}
