using System;

namespace CommonUse
{
    /// <summary>    
    /// Флаг для разрешения/блокирования работы панели инструментов и меню
    /// </summary>
    /// <remarks>
    /// Если что-то назначается при созданиии объекта, то это не нужно
    /// назначать здесь. 
    /// </remarks>
    [Flags]
    public enum StatusFlagType
    {
        //Undef==NO: ничего не делает
        IsUndef = 1,
        
        //разрешение для выполнения/ остановка рассчета
        IsCalculating = 1 << 1,
        
        //флажок намерения сделать уравновешивание
        //настройка осей
        IsPartBalancing = 1 << 2,
        /// <summary>
        /// Each single flag is its own bit so they can be combined and tested with bitwise AND.
        /// </summary>
        IsFullBalancing = 1 << 3,

        //статус уравновешивания по нагрузке (NotCalculating: NO)
        IsBalancing = IsPartBalancing | IsFullBalancing,

        //прерывание работы пользователем или алгоритмом
        IsUserBreaking = 1 << 4,
        IsAlgoBreaking = 1 << 5,
        /// <summary>
        /// Combined mask for a break by either the user or the algorithm.
        /// </summary>
        IsBreaking = IsUserBreaking | IsAlgoBreaking,

        IsConstructing = 1 << 6,

        IsPrepareV = 1 << 7,

        IsRegulating = 1 << 8,
        IsTestDelegateCall = 1 << 9
    }
}
