/*
 * Internal codes for drawing entity kinds. They are numbered without gaps from 0 to 24, and
 * CustomType is the last value after the named vd kinds.
 */
namespace MiviTro.Professional.Dialogs
{
	internal enum EntityTypesEnum
	{
		vdLine = 0,
		vdArc = 1,
		vdCircle = 2,
		vdEllipse = 3,
		vdPolyline = 4,
		vdMultiline = 5,
		vdRect = 6,
		vdText = 7,
		vdMText = 8,
		vdArcAlignedText = 9,
		vdPolyhatch = 10,
		vd3DFace = 11,
		vdPolyface = 12,
		vdGroundSurface = 13,
		vdInsert = 14,
		vdPoint = 15,
		vdPointCloud = 16,
		vdDimension = 17,
		vdLeader = 18,
		vdViewport = 19,
		vdHelix = 20,
		vdImage = 21,
		vdInfinityLine = 22,
		vdAttrib = 23,
		CustomType = 24,
	}
}
