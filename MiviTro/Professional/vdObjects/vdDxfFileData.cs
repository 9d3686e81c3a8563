using MiviTro.Render;
using System.Security;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdObjects
{
}
