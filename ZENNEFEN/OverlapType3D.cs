using System;

namespace ZENNEFEN
{
	/// <summary>
	/// Description of OverlapTipo.
	/// </summary>
	[Serializable]
	public enum OverlapType3D
	{
		/// <summary>
		/// первый сегмент под вторым сегментом
		/// </summary>
		IsUnder = 0,

		/// <summary>
		/// первый сегмент над вторым сегментом
		/// </summary>
		IsAbove = 1,

		/// <summary>
		/// сегменты не пресекаются
		/// </summary>
		NoOverlap = 2,

		/// <summary>
		/// сегменты пересекаются
		/// </summary>
		IsIntersect = 3,
		
		/// <summary>
		/// сегменты пересекаются на краю диапазонов
		/// </summary>
		IsCloseness = 4
	}
}
