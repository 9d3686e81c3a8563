using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdObjects
{
}
