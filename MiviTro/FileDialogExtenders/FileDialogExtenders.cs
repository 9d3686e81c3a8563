/*
 * Two internal int-backed enums with explicit values. One lists placement choices for an add-on
 * window: bottom-right, right or bottom. The other gives dialog control names fixed numeric
 * identifiers.
 */
namespace FileDialogExtenders
{
    internal enum AddonWindowLocation : int
    {
        BottomRight = 0,
        Right = 1,
        Bottom = 2,
    }

    internal enum ControlsId : int
    {
        ButtonOk = 1,
        ButtonCancel = 2,
        ButtonHelp = 1038,
        GroupFolder = 1088,
        LabelFileType = 1089,
        LabelFileName = 1090,
        LabelLookIn = 1091,
        DefaultView = 1121,
        LeftToolBar = 1184,
        ComboFileName = 1148,
        ComboFileType = 1136,
        ComboFolder = 1137,
        CheckBoxReadOnly = 1040,
    }
}
