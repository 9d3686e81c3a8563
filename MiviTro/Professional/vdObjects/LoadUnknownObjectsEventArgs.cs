/*
 * Carries the data for an event about objects the loader did not recognise: the untyped payload, a
 * tag saying what kind of payload it is, and a settable slot for the vdPrimary built from it.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;


namespace MiviTro.Professional.vdObjects
{
    [ComDefaultInterface(typeof(ILoadUnknownObjectsEventArgs))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("B866E97C-4E0A-4d8a-A6AF-C91902F7F9FF")]
    public class LoadUnknownObjectsEventArgs : EventArgs, ILoadUnknownObjectsEventArgs
    {
        private LoadUnknownObjectsDataType mdataType;
        private Object mData;
        private vdPrimary mConvertedObject;

        /// <summary>
        /// Leaves Data and ConvertedObject null and dataType at its default, so callers fill them
        /// in through the properties.
        /// </summary>
        public LoadUnknownObjectsEventArgs()
        {
        }

        // Construct and initialize settable properties.
        public LoadUnknownObjectsEventArgs(IDxfRecords records)
        {
            // The DXF records are stored as the untyped Data and tagged Dxf, so a reader knows
            // which type to cast Data back to.
            mData = records;
            mdataType = LoadUnknownObjectsDataType.Dxf;
        }
        

        public LoadUnknownObjectsDataType dataType { 
            get { return mdataType; }
            set { mdataType = value; }
        }
        public Object Data
        {
            get { return mData; }
            set { mData = value; }
        }
        public vdPrimary ConvertedObject
        {
            get { return mConvertedObject; }
            set { mConvertedObject = value; }
        }
    }
}
