namespace ZENNEFEN
{
	/// <summary>
	/// Коды групп DXF, которыми SVent помечает значения при записи полилиний.
	/// </summary>
	public enum ObjectNumbers
	{
		Entity = 0,
		Name = 2,
		LayerName = 8,
		X0 = 10,
		Y0 = 20,
		Z0 = 30,
		Color = 62,
		Complex = 66
	}
}
