using System;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.Geometry;

namespace MiviTro.Professional.ActionUtility.SpaceNavigator
{
    /// <summary>
    /// An action for 3D mouse track. 
    /// </summary>
    public class Mouse3DTrackAction : MiviTro.Actions.BaseAction
    {
        /// <summary>
        /// Steers the view from 3D mouse events until Escape is pressed.
        /// </summary>
        vdDocument mdoc;

        /// <summary>
        /// A function that parses the event data.
        /// </summary>
        /// <param name="document">The current vdDocument.</param>
        /// <param name="spwEvent">A pointer to the event data.</param>
        public virtual void ParseMouseEvent(vdDocument document, SiApp.SiSpwEvent spwEvent)
        {
            //Parse the event data and change the camera
            SiApp.SiEventType eventType = spwEvent.type;

            switch (eventType)
            {
                case SiApp.SiEventType.SI_MOTION_EVENT:
                    //Parse motion events

                    Matrix worldToView = null;
                    double viewSize = 0.0;
                    gPoint viewCenter = null;

                    vdRender vdRenderr = document.ActiveRender;
                    // Motion data is turned into new view matrix, size and center; the document
                    // changes only when something moved.
                    bool hasChanged = MiviTro.Professional.ActionUtility.SpaceNavigator.SiApp.ParseMotionData(
                        vdRenderr, spwEvent.spwData, out worldToView,
                        out viewSize, out viewCenter);

                    if (hasChanged == true)
                    {
                        //Change the camera(View/Zoom) according to the results of the parse motion data
                        document.World2ViewMatrix = worldToView;
                        document.ViewSize = viewSize;
                        document.ViewCenter = viewCenter;

                        // Redraw breaks off on a pending paint message so fast motion does not
                        // queue full redraws.
                        vdRenderr.BreakOnMessage = MiviTro.WinMessages.MessageManager.BreakMessageMethod.OnPaint;
                        document.Redraw(false);

                    }
                    break;
                case SiApp.SiEventType.SI_ZERO_EVENT:
                    //no motion
                    break;
                case SiApp.SiEventType.SI_BUTTON_EVENT:
                    break;
                case SiApp.SiEventType.SI_COMBO_EVENT:
                    //combo events contain both sensor and button data
                    break;
                case SiApp.SiEventType.SI_APP_EVENT:
                    break;
                case SiApp.SiEventType.SI_SYNC_EVENT:
                    break;
                case SiApp.SiEventType.SI_BUTTON_PRESS_EVENT:
                    break;
                case SiApp.SiEventType.SI_BUTTON_RELEASE_EVENT:
                    break;
            }
        }
        /// <summary>
        /// A function that handle the escape.
        /// </summary>
        /// <param name="e">The event arguments pointer.</param>
        public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Key value 27 is Escape.
            if (e.KeyValue==27)
                FinishAction(this);
        }
        /// <summary>
        /// A function that shows the action.
        /// </summary>
        public override void Show()
        {        
            base.Show();
        }
        /// <summary>
        /// A function that handles the windows proc events.
        /// </summary>
        /// <param name="m">A pointer to the struct with the window messages.</param>
        public override void WndProc(MessageManager.MSG m)
        {
            // Messages that are not 3D mouse events give null and are ignored.
            SiApp.SiSpwEvent eventData = SiApp.TrackMouseEvents(m);
            if (eventData == null) return;

            ParseMouseEvent(this.doc, eventData);

            // A zero result is set to 1 to mark the message as handled.
            if (m.Result == IntPtr.Zero) { m.Result = new System.IntPtr(1); }
        }

        /// <summary>
        /// Gets the parent document.
        /// </summary>
        public MiviTro.Professional.vdObjects.vdDocument doc
        {
            get
            {
                return mdoc;
            }
        }

        /// <summary>
        /// A constructor of class.
        /// </summary>
        /// <param name="document"></param>
        public Mouse3DTrackAction(vdDocument document)
        {
            mdoc = document;
            ValueTypeProp |= valueType.ValueObject;
        }

        /// <summary>
        /// Gets true since the user is always waiting for paint/zoom/pan events.
        /// </summary>
        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Gets false since we dont want to have repaint.
        /// </summary>
        public override bool ShowOnPaint
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Gets false since we dont require update.
        /// </summary>
        public override bool UsesDraw
        {
            get
            {
                return false;
            }
        }
    }
}
