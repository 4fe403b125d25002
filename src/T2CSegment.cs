/*
 * Holds a segment's start and end points as two private Vector2 fields.
 */
using UnityEngine;

namespace TELSAFEN
{
	public struct T2CSegment
	{
		private Vector2 start;
		private Vector2 end;
	}
}
