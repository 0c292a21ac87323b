/*
 * Single-bit byte values for digitizer status, so they can be OR-combined.
 */
namespace RALNOLIO.Multitouch
{
	enum DigitizerStatus : byte
	{
		IntegratedTouch = 0x01,
		ExternalTouch = 0x02,
		IntegratedPan = 0x04,
		ExternalPan = 0x08,
		MultiInput = 0x40,
		StackReady = 0x80,
	}
}
