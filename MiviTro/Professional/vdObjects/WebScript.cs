namespace MiviTro.Professional.vdObjects
{
    /// <summary>The scripts of a drawing shown in a web page; a drawing opened or made new starts them again.</summary>
    internal sealed class WebScript
    {
        readonly vdDocument mDocument;

        internal WebScript(vdDocument document)
        {
            mDocument = document;
        }

        /// <summary>The number of times the scripts were started.</summary>
        internal int InitCount { get; private set; }

        internal void Init()
        {
            InitCount++;
        }
    }
}
