/*
 * Bundles an object with a property name and a table name; the constructor copies each argument
 * unchanged into its public field.
 */
using System;

namespace MiviTro.Professional.vdCollections
{
    struct resolveproperty
    {
        public Object ObjectOfProperty;
        public String PropertyName;
        public String TableName;

        public resolveproperty(Object _ObjectOfProperty, String _PropertyName, String _TableName)
        {
            this.ObjectOfProperty = _ObjectOfProperty;
            this.PropertyName = _PropertyName;
            this.TableName = _TableName;
        }
    }
}
