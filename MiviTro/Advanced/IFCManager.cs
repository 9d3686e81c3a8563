/*
 * Static helpers wrap vdIFCComponent for the extension check, the dialog filters, opening and
 * saving. Open adds a loaded IFC object to the document's model and then switches the document to
 * a rendered perspective view fitted to the model. Save writes a lone IFC document as it is, or
 * builds a new IFC document that merges the sites of existing IFC documents with all other
 * undeleted entities. Both Open and Save return false at once for a file name without an IFC
 * extension.
 */
using System;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Geometry;
using System.Drawing;

namespace MiviTro.Advanced
{
    public static class IFCManager
    {
        public static bool IsIFCExtension(string fileName)
        {
            return vdIFC.vdIFCComponent.IsIFCExtension(fileName);
        }

        public static string[] DefaultOpenDialogFilter()
        {
            // Returns the pieces between '|' separators, and empty pieces, such as those produced
            // by "a||b" or a trailing '|', are dropped.
            return vdIFC.vdIFCComponent.DefaultOpenDialogFilter.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string DefaultSaveDialogFilter(out string filterVersion)
        {
            return vdIFC.vdIFCComponent.DefaultSaveDialogFilter(out filterVersion);
        }

        public static bool Open(vdDocument document, string fileName)
        {
            if (!IsIFCExtension(fileName)) return false;
            // Import progress is reported through the document's own progress meter.
            vdIFC.vdIFCComponent component = new vdIFC.vdIFCComponent() { MeterProgress = document.MeterProgress };

            var ifc = component.Open(fileName, document.FileProperties.IFCImportProperties);
            // A null result from Open means nothing was imported, so the document is left
            // untouched and false is returned.
            if (ifc != null)
            {
                document.EnsureDefaults();

                document.Model.Entities.AddItem(ifc);
                document.RenderingQuality = vdRender.RenderingQualityMode.Mid;
                document.RenderMode = vdRender.Mode.RenderOn;
                document.PerspectiveMod = global::MiviTro.Render.vdRender.VdConstPerspectiveMod.PerspectON;
                document.GlobalRenderProperties.EdgeColor = Color.DimGray;
                document.LensAngle = 75;
                document.Background = Color.White;
                document.Palette.Forground = Color.LightGray;
                // The view matrix is built from the (1,1,1) direction, and ZoomExtents then fits
                // the whole model into that view.
                Matrix m = new Matrix();
                m.ApplyWCS2ECS(new Vector(1, 1, 1));
                document.World2ViewMatrix = m;
                document.ZoomExtents();
                return true;
            }
            return false;
        }

        public static bool Save(vdDocument document, string fileName)
        {
            if (!IsIFCExtension(fileName)) return false;

            bool retSave = false;
            vdIFC.vdIFCComponent ifcComponent = new vdIFC.vdIFCComponent();

            vdIFC.vdIFCExportProperties exportProperties = new MiviTro.vdIFC.vdIFCExportProperties();

            // IFC2x3 is the default, and only an exact, case-sensitive "IFC4" selects IFC4.
            exportProperties.IFCVersion = MiviTro.vdIFC.IFCVersionEnum.IFC2x3;
            if (document.FileProperties.ExternalFileVersion == "IFC4")
            {
                exportProperties.IFCVersion = MiviTro.vdIFC.IFCVersionEnum.IFC4;
            }

            // Only a model whose sole entity is an IFC document is saved directly, while any other
            // mix, including an empty model, goes through a newly built document.
            if (document.Model.Entities.Count == 1 && document.Model.Entities[0] is vdIFC.vdIFCDocument)
            {
                retSave = ifcComponent.Save(document.Model.Entities[0] as vdIFC.vdIFCDocument, fileName, exportProperties);
            }
            else
            {
                vdIFC.vdIFCDocument newDocument = ifcComponent.New(MiviTro.vdIFC.LengthUnits.Meters);
                
			    //merge all modelspace entities into one document in case that the are not part of a ifc document

                var ifcSite = newDocument.Project.Site;
                // The GUID suffix gives the default site a different name on every save.
                ifcSite.Name = "Test_" + Guid.NewGuid().ToString();
                vdEntities modelSpaceEntities = new vdEntities();

			    // Deleted figures are skipped, IFC documents contribute their sites through
			    // Clone(), and every other figure is collected for the default site.
			    foreach(vdFigure figure in document.Model.Entities)
			    {
				    if (!figure.Deleted){
					    if (figure is vdIFC.vdIFCDocument)
					    {
						    foreach (vdIFC.vdIFCSite site in (figure as vdIFC.vdIFCDocument).Project.Sites)
						    {
							    newDocument.Project.Sites.Add(site.Clone() as vdIFC.vdIFCSite);
						    }
					    }
					    else
					    {
						    modelSpaceEntities.AddItem(figure);
					    }
				    }
			    }

                // With no plain entities, the default site is marked Deleted instead of being
                // filled with an empty product.
                if(modelSpaceEntities.Count == 0)
                {
                   ifcSite.Deleted = true;
                }
                else
                {
				    // All collected non-IFC entities become a single product of the Beam element
				    // type, whatever their actual geometry.
				    vdIFC.vdIFCProduct ifcBeams = new MiviTro.vdIFC.vdIFCProduct(document, "Test", "Test IFC Save",
                        vdIFC.vdIFCProduct.IfcElementTypeName.Beam, modelSpaceEntities);
                    ifcSite.Products.Add(ifcBeams);
				}
				retSave = ifcComponent.Save(newDocument, fileName, exportProperties);
            }
            return retSave;
        }
    }
}
