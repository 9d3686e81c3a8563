namespace MiviTro.Serialize
{
    /// <summary>
    /// Marks a serializable type whose saved objects are read back as proxies when the reading program does not know the type.
    /// </summary>
    public interface IvdProxySerializer : IVDSerialise
    {
    }
}
