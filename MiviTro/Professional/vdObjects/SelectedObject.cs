/*
 * Wraps one picked figure with its object-to-world matrix and the chain of figures that contained
 * it when it was hit. The constructor receives the figure stack recorded during selection and
 * keeps every other vdFigure in it as an owner, in stack order, so the last owner added is the one
 * TopOwner returns.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true)]
    [Guid("7E8DCA97-B2E7-42af-85C3-444AA86DC912")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(ISelectedObject))]
    public class SelectedObject : ISelectedObject
    {
        TransformedFigure mSelected;
        TransformedFigureArray mOwners = new TransformedFigureArray();
        internal SelectedObject(vdFigure figure, Matrix FigureMatrix, RenderSelect.FigureStackItem[] mFigStackItem, Matrix view2world)
        {
            // Both the figure and each owner get their stack matrix multiplied by view2world, so a
            // stack matrix M becomes M * view2world.
            mSelected = new TransformedFigure(figure, FigureMatrix * view2world);
            foreach (object item in mFigStackItem)
            {
                RenderSelect.FigureStackItem extData = item as RenderSelect.FigureStackItem;
                if (extData == null)
                    continue;
                if (extData.mFigure == null)
                    continue;
                // Entries that are not vdFigure are dropped, and so is the selected figure itself,
                // compared by reference, so Owners never holds the entry that matches
                // SelectedEntity.
                if (!(extData.mFigure is vdFigure)) continue;
                if ((object)extData.mFigure == (object)figure)
                    continue;
                TransformedFigure owner = new TransformedFigure(extData.mFigure as vdFigure, extData.mMatrix * view2world);
                mOwners.Add(owner);
            }
        }

        /// <summary>
        /// Gets the selected entity and the transformation matrix.
        /// </summary>
        public TransformedFigure SelectedEntity
        {
            get
            {
                return mSelected;
            }
        }

        /// <summary>
        /// Gets a list of owner entities.
        /// </summary>
        public TransformedFigureArray Owners
        {
            get
            {
                return mOwners;
            }
        }
        /// <summary>
        /// Get the TransformedFigure of the  top owner entity
        /// </summary>
        public TransformedFigure TopOwner
        {
            get
            {
                // With no owners the selected figure serves as its own top owner.
                if (mOwners.Count == 0)
                    return SelectedEntity;
                return mOwners[mOwners.Count - 1];
            }
        }

        /// <summary>
        ///Overloads the ToString method.
        /// </summary>
        public override string ToString()
        {
            // Prints the selected figure, then the top owner's entity and handle, padded to 20 and
            // 5 characters.
            return string.Format("{0} -> {1,-20}-{2,-5}", SelectedEntity,
                (TopOwner != null ? TopOwner.Entity.ToString() : ""),
                (TopOwner != null ? TopOwner.Entity.Handle.ToString() : ""));
        }
    }
}
