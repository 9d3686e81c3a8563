// A stand-in for the enums of the native vdgl drawing engine (the flags, property ids and values its
// calls take). Names are those the renderers pass; a property set and read back has the same number in
// PropertyType and PropertyTypeGet.
using System;

namespace MiviTro.Render
{
    public static class vdglTypes
    {
        [Flags]
        public enum FLAG_ELEMENT
        {
            PRIMITIVE_LINES = 0x1,
            PRIMITIVE_QUADS = 0x2,
            PRIMITIVE_BUFFER = 0x4,
            TRIANGLE_STRIP = 0x8,
            ENABLE_BORDERLINES = 0x10,
        }

        [Flags]
        public enum FLAG_VERTEX
        {
            DEFAULT = 0,
            INVIS = 0x1,
            END_OF_POLY = 0x2,
        }

        [Flags]
        public enum FLAG_CLEAR
        {
            FLAG_CLEAR_COLOR = 0x1,
            FLAG_CLEAR_ZBUFFER = 0x2,
        }

        public enum FunctionType
        {
            FUNC_DRAWPIXEL = 1,
            FUNC_ENTITYDRAWED = 2,
            FUNC_DISABLE_UPDATE_HWND = 3,
        }

        public enum COLOR_MIX
        {
            VGL_COLOR_MIX_INVOKE = 0,
            VGL_COLOR_MIX_ASSIGN = 1,
        }

        public enum PropertyType
        {
            PROP_RENDERMODE = 1,
            PROP_POLYGONMODE = 2,
            PROP_SHADEMODE = 3,
            PROP_FILLMODE = 4,
            PROP_TEXTURE_HANDLE = 5,
            PROP_WIRE_CONTOUR_MODE = 6,
            PROP_SHOWHIDEEDGES = 7,
            PROP_LIGHTINGFACEQUALITY = 8,
            PROP_WIRE_COLOR_BYLAYER = 9,
            PROP_OPENGL_LINECAP_SQUARE = 10,
            PROP_CLEARCOLOR_FACE = 11,
            PROP_CLEARCOLOR_EDGE = 12,
            VGL_COLOR_EDGE = 13,
            VGL_FONT_BOLDWIDTH = 14,
            VGL_TILT_DEGRE = 15,
            VGL_FIXEDPIXELONSHADE = 16,
            VGL_COLOR_MIX_MODE = 17,
            VGL_HIDE_SOLID_REGIONS = 18,
            PROP_ENABLE_DEPTHBUFFER = 19,
            PROP_ENABLE_DEPTHBUFFER_WRITE = 20,
            PROP_ENABLE_LIGHTING = 21,
            PROP_ENABLE_TEXTURE = 22,
            PROP_ENABLE_COLORBUFFER = 23,
            PROP_ENABLE_BUFFERID = 24,
            PROP_COLOR = 25,
            PROP_PENWIDTH = 26,
        }

        public enum PropertyTypeGet
        {
            VGL_COLOR_MIX_MODE = 17,
            VGL_HIDE_SOLID_REGIONS = 18,
            PROP_ENABLE_DEPTHBUFFER = 19,
            PROP_ENABLE_LIGHTING = 21,
            PROP_ENABLE_TEXTURE = 22,
        }

        public enum PropertyValues
        {
            VGL_RENDERMODE_FLAT = 1,
            VGL_RENDERMODE_GOURAUD = 2,
            VGL_POLYGONMODE_FILLED = 1,
            VGL_POLYGONMODE_WIRE = 2,
            VGL_POLYGONMODE_WIRE_SHADE_BOTH = 3,
            VGL_FILLMODE_COLOR_AND_TEXTURE = 1,
        }
    }
}
