/*
 * Copies figures so that each source figure gets only one copy, and references between copied
 * figures can point to those copies. AddReference clones a figure into the target collection's
 * document and adds the clone to that collection, or to the source's own owner collection when no
 * target was given. It records the clone under the source Id and then asks the clone to resolve
 * its own references through this same resolver. GetNewAddedOfItem later returns the copy recorded
 * for a source.
 */
using System;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using  MiviTro.Professional.Exceptions;

namespace MiviTro.Professional.vdCollections
{
    public sealed class ResolveReferenceObjects
    {
        IvdObjectCollectionAddItem mentities;
        IFindFigureItem mselset;
        byte mcloneflag;
        /// <summary>
        /// Maps a source figure's Id to the clone made from it. Only AddReference adds entries, and
        /// nothing removes them.
        /// </summary>
        private Dictionary<int, vdFigure> mAddedReferenceObjects = new Dictionary<int, vdFigure>();

        internal ResolveReferenceObjects(IvdObjectCollectionAddItem entities, IFindFigureItem set, byte cloneflag = 0)
        {
            mentities = entities;
            mselset = set;
            mcloneflag = cloneflag;
        }

        bool Contains(vdFigure sourcefig)
        {
            return mAddedReferenceObjects.ContainsKey(sourcefig.Id);
        }

        internal vdFigure GetNewAddedOfItem(vdFigure fig)
        {
            if (!this.Contains(fig))
                return null;
            return mAddedReferenceObjects[fig.Id];
        }

        public vdFigure AddReference(vdFigure refobj)
        {
            return AddReference(refobj, true, true);
        }

        internal vdFigure AddReference(vdFigure refobj,bool checkRosolver,bool checkselection)
        {
            if (refobj == null)
                return null;

            vdFigure fig = null;
            // With checkRosolver set, a source that was already copied returns its recorded clone
            // instead of making a second copy. With checkselection set, a source that the
            // selection does not contain gives null.
            if (!(checkRosolver && this.Contains(refobj)))
            {
                if (!checkselection || mselset.FindItem(refobj))
                {
                    vdDocument doc = null;
                    vdBaseObject bo = mentities as vdBaseObject;
                    if (bo != null)
                        doc = bo.Document;

                    fig = refobj.Clone(doc, this.mcloneflag) as vdFigure;

                    if (mentities == null)
                    {
                        var iv = refobj.Owner as IvdObjectCollectionAddItem;
                        if (iv != null)
                            iv.AddItem(fig);
                        else return null;
                    }
                    else
                        mentities.AddItem(fig);

                    // The clone is recorded before ResolveReferences runs, so a clone that refers
                    // back to this source, directly or through other figures, gets the existing
                    // copy from a nested AddReference call.
                    mAddedReferenceObjects.Add(refobj.Id, fig);
                    if (fig is ISupportResolveReferenceObjects)
                        ((ISupportResolveReferenceObjects)fig).ResolveReferences(refobj, this);
                }
            }
            else
            {
                fig = mAddedReferenceObjects[refobj.Id];
            }
            return fig;
        
        }

    } 
}
