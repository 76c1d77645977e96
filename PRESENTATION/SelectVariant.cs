namespace PRESENTATION
{
	/// <summary>
	/// вариант выделения
	/// </summary>
	public enum SelectVariant
	{
		Select = 0,
		Unselect = 1,
		Invert = 2,
		/// <summary>
		/// Nothing = 3 is the no-change option.
		/// </summary>
		Nothing = 3
	}
}
