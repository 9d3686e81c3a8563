/*
 * Builds version strings and name constants from four private parts, so the derived strings change
 * together when those parts change. Standard and Converter4 share the Minor and revision parts,
 * and Converter4 uses "4" in place of Major. The wrapper and component names use only Major
 * followed by ".x". All values are compile-time constants.
 */
namespace vdVersionInfo
{
    internal static class Constants
    {
        private const string Major = "7";
        private const string Minor = "7014";
        private const string RevisionMajor = "0";
        private const string RevisionBuild = "6";
        /// <summary>
        /// With the parts shown, Standard is "7.7014.0.6".
        /// </summary>
        internal const string Standard = Major + "." + Minor + "." + RevisionMajor + "." + RevisionBuild;
        /// <summary>
        /// Uses the same parts as Standard but with the major part fixed at 4, giving "4.7014.0.6".
        /// </summary>
        internal const string Converter4 = "4" + "." + Minor + "." + RevisionMajor + "." + RevisionBuild;
        /// <summary>
        /// build holds Minor alone, "7014".
        /// </summary>
        internal const string build = Minor;
        /// <summary>
        /// Gives "_vdFrameComWrapper (7.x)"; changing Major renames this and the other names below.
        /// </summary>
        internal const string VDFRAMECONTROL_WRAPPER = "_vdFrameComWrapper (" + Major + ".x)";

        internal const string VDGRIDCONTROL_WRAPPER = "_vdGripComWrapper (" + Major + ".x)";

        internal const string VDPROCONTROL_WRAPPER = "_vdProComWrapper (" + Major + ".x)";

        internal const string VDCOMMANDLINECONTROL_WRAPPER = "MiviTro CommandLine Control " + "(" + Major+".x" + ")";

        internal const string VDRAWCOMPONENTS = "MiviTro Components (" + Major +".x" + ")";

        /// <summary>
        /// The GUID strings are fixed literals that use none of the version parts, so they stay the
        /// same when those parts change.
        /// </summary>
        internal const string GUID_TALREFEN_ACTIONS_LIB = "963BC29C-6F91-433a-88ED-59F08D1C7141";
        internal const string GUID_TALREFEN_GEOMETRY_LIB = "97F70494-3355-4d25-8A9B-26E5CD846E50";
        internal const string GUID_TALREFEN_RENDER_LIB = "977F5B5D-8198-4f41-B2CB-25B742DF61ED";
        internal const string GUID_TALREFEN_SERIALIZE_LIB = "729F1920-2308-4618-BB59-AA1B14342BE3";
        internal const string GUID_TALREFEN_PROFESSIONAL_LIB = "CFF8A530-61BE-4416-8EB3-047160921536";
        internal const string GUID_TALREFEN_VDRAWPRO5_LIB = "A30F13D7-6CF3-4a55-B871-C5450A3EB5AE";
        internal const string GUID_TALREFEN_VDPROCONTROL_LIB = "9999A075-5AF6-4E1C-8942-FBF0FFFEC282";
        internal const string GUID_TALREFEN_VDCOMMANDLINE_LIB = "bc0af5af-4600-4e90-910c-adda88e55613";
        internal const string GUID_TALREFEN_VDSCROLLABLE_LIB = "146d8567-ab40-4a82-8fbb-ac2e92448ff5";
        internal const string GUID_TALREFEN_VDROPERTYGRID_LIB = "3aeb0489-57c7-44ca-8728-1b0e590a7cad";
        internal const string GUID_TALREFEN_VDRAY_LIB = "88f8ac51-c77d-43f0-a815-df89f35962fb";
    }
}
