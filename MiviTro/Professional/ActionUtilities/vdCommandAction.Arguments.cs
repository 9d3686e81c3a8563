using System;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.ActionUtilities
{
    /// <summary>
    /// The commands of a document: each Cmd method takes its values from its arguments and asks
    /// the user (through the document's action utility) for those given as null or "USER".
    /// </summary>
    public sealed partial class vdCommandAction : MiviTro.Serialize.BaseObject
    {
        vdDocument mDocument;

        public vdCommandAction(vdDocument document)
        {
            mDocument = document;
        }

        /// <summary>The document the commands work on.</summary>
        public vdDocument Document { get { return mDocument; } }

        /// <summary>Shows str on the command line of the document; null clears it.</summary>
        void Prompt(string str)
        {
            if (mDocument != null) mDocument.Prompt(str);
        }

        /// <summary>True when the argument asks the user for the value: null or the string "USER".</summary>
        bool IsObjectUser(object value)
        {
            if (value == null) return true;
            string s = value as string;
            return s != null && string.Compare(s, "USER", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>The argument as the default number a prompt offers; null when it is not a number.</summary>
        object GetUserDefaultValueDouble(object value)
        {
            if (value == null || value is string) return null;
            try { return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { return null; }
        }
    }
}
