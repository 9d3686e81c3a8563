using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
}
