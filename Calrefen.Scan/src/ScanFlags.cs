/*
 * Bit flags that each control one scan option per light; each value is a distinct bit so options
 * combine, e.g. DocumentClipping|FaceClipping is 0x0012.
 */
using System;

namespace Calrefen.Scan
{
	[Flags]
	public enum ScanFlags
	{
		None = 0,
		AmbientFilter = 0x0001,
		DocumentClipping = 0x0002,
		Gray = 0x0004,
		LowResolution = 0x0008,
		FaceClipping = 0x0010,
		CaptureMrz = 0x0020,
		NoGlareReduction = 0x0040,
		CheckUvReaction = 0x0080,
		CaptureBarcode = 0x0100,
		MrzRegionClipping = 0x0200
	}
}
