/*
 * Eight directions, implicitly valued zero to seven in the listed order.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	public enum Direction
	{
		RIGHT ,
		DOWNRIGHT ,
		DOWN ,
		DOWNLEFT ,
		UPRIGHT ,
		UP ,
		UPLEFT ,
		LEFT
	}
}
