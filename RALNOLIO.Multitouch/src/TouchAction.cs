/*
 * Touch phases, implicitly numbered zero, one and two in listed order.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	enum TouchAction {
		TouchDown, 
		TouchMove, 
		TouchUp
	}
}
