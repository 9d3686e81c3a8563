using System;
using MiviTro.Geometry;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdEventArgs
{
    ///<summary>
    ///MiviTro.Professional.vdEventArgs.FilterOsnapEventArgs class is the Class created when the vdView.FilterOsnapPoint event is triggered.
    ///</summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Professional.vdEventArgs.IFilterOsnapEventArgs))]
    [Guid("197D6AF4-D3F8-479f-9E37-C36C82358452")]
    public class FilterOsnapEventArgs : System.EventArgs, IFilterOsnapEventArgs
    {
        OsnapPoint mOsnapPoint;
        /// <summary>
        /// Defaults to false, so the snap check runs unless a handler sets Cancel to true.
        /// </summary>
        bool mCancel;
        public FilterOsnapEventArgs(OsnapPoint OsnapObject)
        {
            // The passed point is stored as given; null is not rejected here.
            mOsnapPoint = OsnapObject;
        }
        ///<summary>
        ///Gets the vdObjectSnap object created to perform Object snap checks.
        ///</summary>
        public OsnapPoint ObjectSnap
        {
            get { return mOsnapPoint; }
        }

        /// <summary>
        /// Gets or sets whether the Object snap check must be performed or it must be canceled.
        /// </summary>
        public bool Cancel
        {
            get { return mCancel; }
            set { mCancel = value; }
        }
    }
}
