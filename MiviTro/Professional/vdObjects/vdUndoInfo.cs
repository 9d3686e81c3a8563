using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Serialize;
using MiviTro.Geometry;


namespace MiviTro.Professional.vdObjects
{
}
