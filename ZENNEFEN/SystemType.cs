using System;

namespace ZENNEFEN
{
	/// <summary>
	/// Description of SystemType.
	/// </summary>
	[Serializable]
	public enum SystemType
	{
		InflateSystem = 0,
		/// <summary>
		/// The numeric values are fixed because this enum is serialized.
		/// </summary>
		SuckSystem = 1
	}
}
