namespace ZENNEFEN
{
	/// <summary>
	/// признак выборки сегментов.
	/// </summary>
	public interface ITest
	{
		/// <summary>
		/// This is a read-only selection marker.
		/// </summary>
		int qq
		{
			get;
		}

	}
}
