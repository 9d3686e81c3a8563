/*
 * COM-visible color contract for drawing objects. A color can be given by palette index, by RGB
 * true color with alpha, by layer or by block. It also carries material data: an image, a matrix,
 * a scale and shading factors from transmit to metallic. Conversions run to and from
 * System.Drawing.Color, 32-bit integers, RGB bytes and strings.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("6286AC92-BD25-4E12-83A2-E909051FC71D")]
    public interface IvdColor : IvdBaseObject, IBaseObject
    {
        byte AlphaBlending { get; set; }
        Color AsSystemColor();
        byte Blue { get; set; }
        bool ByBlock { get; set; }
        /// <summary>
        /// ByBlock, ByColorIndex and ByLayer are separate booleans beside ColorFlag, which is typed
        /// vdColor.ColorType.
        /// </summary>
        bool ByColorIndex { get; set; }
        bool ByLayer { get; set; }
        vdColor.ColorType ColorFlag { get; set; }
        short ColorIndex { get; set; }
        short OldColorIndex { get; set; }
        void CopyFrom(vdColor obj);
        bool Equals(vdColor p);
        /// <summary>
        /// FromInt32 and ToInt32 both use a single int, so they are the pair for storing a color as
        /// one number.
        /// </summary>
        void FromInt32(int rgbm);
        void FromRGB(byte red, byte green, byte blue);
        void FromString(string color);
        void FromSystemColor(Color syscol);
        /// <summary>
        /// GetMaterialScale and SetMaterialScale read and write the material scale as a double.
        /// </summary>
        double GetMaterialScale();
        byte Green { get; set; }
        bool IsBackGround { get; set; }
        bool IsForGround { get; set; }
        /// <summary>
        /// IsMaterialValid reports a bool about the material data held by MaterialImage and
        /// MaterialMatrix.
        /// </summary>
        bool IsMaterialValid();
        vdImageDef MaterialImage { get; set; }
        Matrix MaterialMatrix { get; set; }
        vdPalette Palette { get; set; }
        byte Red { get; set; }
        void SetMaterialScale(double scale);
        Color SystemColor { get; set; }
        int ToInt32();
        uint TrueColor { get; set; }
        double Transmit { get; set; }
        double Ambient { get; set; }
        double Diffuse { get; set; }
        double Specular { get; set; }
        double Roughness { get; set; }
        double Reflection { get; set; }
        double Refraction { get; set; }
        double Metallic { get; set; }
    }
}
