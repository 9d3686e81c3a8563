/*
 * The handler receives the candidate object and may change AddTo, which is passed by reference.
 */
namespace MiviTro.Professional.vdObjects
{
    public delegate void FilterObjectEventHandler(object sender, object obj, ref bool AddTo);
}
