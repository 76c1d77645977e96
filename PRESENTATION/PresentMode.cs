using CommonUse;

namespace PRESENTATION
{
    /// <summary>
    /// в каком режиме создавались фигуры
    /// </summary>
    public enum PresentMode { Add, Chg };
}
