/*
 * Holds version strings and library identifier strings as compile-time constants, so any code in
 * the assembly can read them without setup.
 */
using System;

namespace vdVersionInfo
{
    static class  Constants
    {
        private const string Major = "6";
        private const string Minor = "6026";
        private const string RevisionMajor = "1";
        private const string RevisionBuild = "0";

        /// <summary>
        /// Standard writes out Major.Minor.RevisionMajor.RevisionBuild as one literal instead of
        /// joining the private parts, so a version change must edit both. Converter keeps the same
        /// minor and revision with major 3.
        /// </summary>
        internal const string Standard = "6.6026.1.0";
        internal const string Converter = "3.6026.1.0";
        /// <summary>
        /// build repeats the Minor value.
        /// </summary>
        internal const string build = "6026";


        /// <summary>
        /// Each identifier uses the 8-4-4-4-12 hexadecimal layout, and letter case varies between
        /// entries.
        /// </summary>
        internal const string GUID_VECTRODRAW_ACTIONS_LIB = "963BC29C-6F91-433a-88ED-59F08D1C7141";
        internal const string GUID_VECTRODRAW_GEOMETRY_LIB = "97F70494-3355-4d25-8A9B-26E5CD846E50";
        internal const string GUID_VECTRODRAW_RENDER_LIB = "977F5B5D-8198-4f41-B2CB-25B742DF61ED";
        internal const string GUID_VECTRODRAW_SERIALIZE_LIB = "729F1920-2308-4618-BB59-AA1B14342BE3";
        internal const string GUID_VECTRODRAW_PROFESSIONAL_LIB = "CFF8A530-61BE-4416-8EB3-047160921536";
        internal const string GUID_VECTRODRAW_VDRAWPRO5_LIB = "A30F13D7-6CF3-4a55-B871-C5450A3EB5AE";
        internal const string GUID_VECTRODRAW_VDPROCONTROL_LIB = "9999A075-5AF6-4E1C-8942-FBF0FFFEC282";
        internal const string GUID_VECTRODRAW_VDCOMMANDLINE_LIB = "bc0af5af-4600-4e90-910c-adda88e55613";
        internal const string GUID_VECTRODRAW_VDSCROLLABLE_LIB = "146d8567-ab40-4a82-8fbb-ac2e92448ff5";
        internal const string GUID_VECTRODRAW_VDROPERTYGRID_LIB = "3aeb0489-57c7-44ca-8728-1b0e590a7cad";
        internal const string GUID_VECTRODRAW_VDRAY_LIB = "88f8ac51-c77d-43f0-a815-df89f35962fb";
    }
}
