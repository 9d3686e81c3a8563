using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Utilities;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Holds the fields of a saved object whose type is not recognised, so they can be written back
    /// in the same order and with the same names they were read.
    /// </summary>
    internal class vdProxyObject : IvdProxySerializer, IVDSerialise
    {
        private string mcustomtype;
        protected vdXProperties mProxyProperties = new vdXProperties();

        public vdProxyObject()
        {
        }
        /// <summary>
        /// Save/Load WriteFile/OpenFile objects must have Serialize and DeSerialze functions.
        /// This function written to Save the values. Declare explicitvly this function.
        /// </summary>
        /// <param name="serializer">Serializer object.Class that serialize the class</param>
        public void Serialize(Serializer serializer)
        {
            // Fields are written in the order they were added during load, so a load followed by a
            // save keeps the original field order.
            foreach (vdXProperty pr in mProxyProperties)
            {
                serializer.Serialize(pr.PropValue, pr.Name);
            }
        }
        /// <summary>
        /// Save/Load WriteFile/OpenFile objects must have Serialize and DeSerialze functions.
        /// This function written to Load the values. Declare explicitvly this function.
        /// </summary>
        /// <param name="deserializer">Deserializer object.Class that Deserialize the class</param>
        /// <param name="fieldname">name of the readed field</param>
        /// <param name="value">The value of the named field</param>
        /// <returns>Return if the value succesfuly loaded</returns>
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Every field read is accepted and stored by name, and true is always returned so the
            // reader never reports an unknown field for a proxy.
            vdXProperty pr = mProxyProperties.Add(fieldname);
            pr.PropValue = value;
            return true;
        }

        public string CustomType { get => mcustomtype; set => mcustomtype = value; }
    }
}
