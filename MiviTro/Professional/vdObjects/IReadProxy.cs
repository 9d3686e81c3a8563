/*
 * COM-visible contract that takes proxy bytes, a vdDocument and a vdFigure used for matching
 * properties, and returns a vdEntities collection.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdCommandLine;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;


namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("B5FC2337-78BB-4267-8C8C-5E1E94745744")]
    public interface IReadProxy
    {
        vdEntities ExplodeProxies(byte[] bytes, vdDocument document, vdFigure matchPropertiesFig);
    }
}
