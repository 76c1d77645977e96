using System.Drawing;

namespace ZENNEFEN
{
	/// <summary>
	/// выдача себя, поиск себя
	/// </summary>
	public interface IPresent
	{		
		#region графика
		/// <summary>
		/// Draws using the caller's Graphics.
		/// </summary>
		void DrawSelf(Graphics graphics);
		#endregion графика
	}
}
