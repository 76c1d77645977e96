/*
 * Bit flags describing an element's display or selection state, combinable with bitwise OR.
 */
using System;

namespace ZENNEFEN
{
	/// <summary>
	/// Описание ConditionType.
	/// </summary>
	[Serializable]
	[Flags]
	public enum ConditionType
	{
		Usual				= 1,
		Current				= 2,
		Invisible			= 4,
		Intersected3D		= 8,
		Closeness3D			= 16,
		Selected			= 32,
		UnRedefKnot			= 64
	}
}
