using System;

namespace ZENNEFEN
{
	/// <summary>
	/// ось в пространстве trident X, Y, Z
	/// </summary>
	[Serializable]
	public enum PoluOs
	{
		pX,
		nX,
		pY,
		nY,
		pZ,
		nZ,
		/// <summary>
		/// Axono values denote axonometric directions. Gate output only handles the six X, Y and Z
		/// half-axes.
		/// </summary>
		pAxono,
		nAxono,
		nonStandart
	}
}
