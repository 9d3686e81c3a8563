// Stands in for the 3Dconnexion SpaceNavigator input library (siappdll.dll and its .NET wrapper
// SiApp), a Windows-only device driver that this project cannot have: no 3D mouse is ever found,
// so no 3D mouse event comes and no motion changes the view.
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.WinMessages;

namespace MiviTro.Professional.ActionUtility.SpaceNavigator
{
    public static class SiApp
    {
        public enum SiEventType
        {
            SI_BUTTON_EVENT = 1,
            SI_MOTION_EVENT = 2,
            SI_COMBO_EVENT = 3,
            SI_ZERO_EVENT = 4,
            SI_EXCEPTION_EVENT = 5,
            SI_OUT_OF_BAND = 6,
            SI_ORIENTATION_EVENT = 7,
            SI_KEYBOARD_EVENT = 8,
            SI_LPFK_EVENT = 9,
            SI_APP_EVENT = 10,
            SI_SYNC_EVENT = 11,
            SI_BUTTON_PRESS_EVENT = 12,
            SI_BUTTON_RELEASE_EVENT = 13,
        }

        /// <summary>The motion of the device: translations x, y, z, rotations x, y, z and the period.</summary>
        public class SiSpwData
        {
            public int[] mData = new int[7];
        }

        public class SiSpwEvent
        {
            public SiEventType type;
            public SiSpwData spwData = new SiSpwData();
        }

        /// <summary>The device event a window message carries; null: there is no device.</summary>
        public static SiSpwEvent TrackMouseEvents(MessageManager.MSG msg)
        {
            return null;
        }

        /// <summary>The view a motion gives; false: there is no device, nothing moved.</summary>
        public static bool ParseMotionData(vdRender render, SiSpwData data, out Matrix worldToView, out double viewSize, out gPoint viewCenter)
        {
            worldToView = null;
            viewSize = 0.0;
            viewCenter = null;
            return false;
        }
    }
}
