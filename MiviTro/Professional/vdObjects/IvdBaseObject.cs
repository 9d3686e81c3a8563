/*
 * COM-visible base contract for document objects: the owning vdDocument and owner, a type name,
 * and whether a document is registered. SetUnRegisterDocument takes a document and returns a bool.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("948676EC-0B46-40EB-8BB3-C465C09B2578")]
    public interface IvdBaseObject : IBaseObject
    {
        vdDocument Document { get; }
        vdBaseObject Owner { get; }
        bool SetUnRegisterDocument(vdDocument document);
        string ToString();
        string _TypeName { get; }
        bool IsDocumentRegister { get; }
    }
}
