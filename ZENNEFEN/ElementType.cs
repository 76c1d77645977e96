using System;

namespace ZENNEFEN
{
	/// <summary>
	/// Description of ElementType.
	/// </summary>
	[Serializable]
	public enum ElementType
	{
		TwoBindPointElement,
		Knot,
		/// <summary>
		/// Only some knot kinds are listed here. Shiber and Turn have no entry.
		/// </summary>
		Gate,
		Grade,
		Twist,
		Branch
	}
}
