using System;

namespace ZENNEFEN
{
	/// <summary>
	/// Description of Cozhuh.
	/// </summary>
	[Serializable]
	public enum Cozhuh
	{
		/// <summary>
		/// позиция Y-кость на торце у сегмента без смены нумерации
		/// у последнего (со сменой нумерации) позиция Z-кость
		/// </summary>
		LeftCozhuh,
		/// <summary>
		/// The ordinal order is serialized, so new members belong at the end.
		/// </summary>
		RightCozhuh,
	}
}
