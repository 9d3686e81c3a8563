/*
 * Carries the details of one click on a view cube to handlers: the cube that raised it, the picked
 * element's id and type, a precomputed view, and a Cancel flag a handler can set. The render view
 * and the pick direction are not stored but read through the sender's screen cube each time they
 * are requested.
 */
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    internal class ViewCubeClickArgs : IViewCubeClickArgs
    {
        vdViewCube mSender;
        /// <summary>
        /// Starts at -1, but the constructor always overwrites it.
        /// </summary>
        int mpickId = -1;
        CubePickItemTypeFlag mpickItemType;
        internal ViewCubeClickArgs(vdViewCube sender, int pickId, CubePickItemTypeFlag pickItemType, vdView defaultCalculatedView)
        {
            mSender = sender;
            mpickId = pickId;
            mpickItemType = pickItemType;
            mdefaultCalculatedView= defaultCalculatedView;
        }
        public vdViewCube sender
        {
            get
            {
                return mSender;
            }
        }
        public int PickId
        {
            get
            {
                return mpickId;
            }
        }
        public CubePickItemTypeFlag PickItemType
        {
            get
            {
                return mpickItemType;
            }
        }
        public IvdRenderingView Renderview
        {
            get
            {
                return this.sender.screencube.Renderview;
            }
        }
        public Vector PickVector
        {
            get
            {
                // CubeSide picks are resolved through the cube, every other type through the
                // compass, both by PickId.
                if (PickItemType == CubePickItemTypeFlag.CubeSide)
                    return this.sender.screencube.Cube.ViewPick(this.PickId);
                else
                    return this.sender.screencube.Compass.ViewPick(this.PickId);
            }
        }
        vdView mdefaultCalculatedView;
        public vdView DefaultCalculatedView
        {
            get
            {
                return mdefaultCalculatedView;
            }
        }
        /// <summary>
        /// Defaults to false; the args only hold whatever a handler sets here.
        /// </summary>
        bool mCancel;
        public bool Cancel
        {
            get
            {
                return mCancel;
            }
            set
            {
                mCancel = value;
            }
        }
    }
}
