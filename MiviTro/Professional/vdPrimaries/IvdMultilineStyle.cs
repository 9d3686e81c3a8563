/*
 * Declares three COM-visible contracts that nest. An element carries an offset, color, line type
 * and line weight. A list-like collection of elements offers add, insert, indexed get and set,
 * Last and several remove forms. A style, inheriting IvdPrimary, holds such a collection through
 * Elements beside its flags, start and end angles, description, fill color and hatch properties.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    [ComVisible(true)]
    [Guid("5B9F76C2-4A5F-4115-9446-B9CD201A9483")]
    public interface IvdMultilineStyleElement
    {
        double Offset
        {
            get;
            set;
        }

        vdColor ElementColor
        {
            get;
            set;
        }

        vdLineType ElementLineType
        {
            get;
            set;
        }

        VdConstLineWeight ElementLineWeight
        {
            get;
            set;
        }
    }

    [ComVisible(true)]
    [Guid("84593496-0E54-4013-8330-6D4C2E3F53D4")]
    public interface IvdMultilineStyleElements
    {
        void Add(vdMultilineStyleElement value);

        void AddRange(vdMultilineStyleElements c);

        int Count
        {
            get;
        }

        void InsertAt(int index, vdMultilineStyleElement Object);

        vdMultilineStyleElement Last();

        void RemoveAll();

        void RemoveAt(int index);

        bool RemoveItem(vdMultilineStyleElement Object);

        void RemoveLast();

        vdMultilineStyleElement this[int index]
        {
            get;
            set;
        }

        /// <summary>
        /// ToString is redeclared so that it becomes a member of this COM interface; a public
        /// ToString on the implementing class satisfies it implicitly.
        /// </summary>
        string ToString();
    }

    [ComVisible(true)]
    [Guid("A4A85F06-D572-40a6-A9BF-88D942FA383B")]
    public interface IvdMultilineStyle : IvdPrimary
    {
        VdMultilineFlags Flags
        {
            get;
            set;
        }

        bool VisibleOnForms
        {
            get;
            set;
        }

        double EndAngle
        {
            get;
            set;
        }

        double StartAngle
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Elements has a setter, so the whole collection can be replaced rather than only edited
        /// through its own Add, InsertAt and Remove members.
        /// </summary>
        vdMultilineStyleElements Elements
        {
            get;
            set;
        }

        vdColor FillColor
        {
            get;
            set;
        }

        vdHatchProperties HatchProperties
        {
            get;
            set;
        }
    }
}
