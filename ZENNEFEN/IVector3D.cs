using System.Drawing;

namespace ZENNEFEN
{
	/// <summary>
	/// векторы
	/// </summary>
	public interface IVector3D
	{
		/// <summary>
		/// начальная точка сегмента axonoMK
		/// </summary>
		PointF3D outPointF3D { get; }

		/// <summary>
		/// окончание сегмента axonoMK
		/// </summary>
		PointF3D inPointF3D { get; }

		/// <summary>
		/// направление
		/// </summary>
		Dir3D dir3D { get; }

		/// <summary>
		/// длина MK
		/// </summary>
		float length { get; }

		/// <summary>
		/// поиск 3D-координаты точки по 2D-координатам
		/// </summary>
		/// <param name="intersectPoint">2D-координаты</param>
		/// <returns>3D-координаты</returns>
		PointF3D GetOverlapPointF3D(PointF intersectPoint);

		/// <summary>
		/// аксонометрический вектор
		/// </summary>
		AxonoVector axonoVector { get; }

		/// <summary>
		/// область признака
		/// </summary>
		ConditionType conditionType { get; set; }

	}
}
