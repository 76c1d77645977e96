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
        IsTestDelegateCall = 1 << 9,
        AfterCalculation = 1 << 10,
        WaitingForKnotRefresh = 1 << 11,
        SVent = 1 << 12,
        Simple = 1 << 13,
        isUndead = 1 << 14,
        GettingParam = 1 << 15,
        Stop = 1 << 16,
        Debug = 1 << 17,
        Conditions = 1 << 18,
        Updating = 1 << 19,
        Failed = 1 << 20,
        withoutBD = 1 << 21,
        DebugCalculation = 1 << 22,
        PRODUCTIVE_proizv = 1 << 23,
        EditCQ = 1 << 24,
        WriteDebugInformation = 1 << 25,
        WriteXMLlite = 1 << 26,
        FirstRunSession = 1 << 27,
        DebugUniversal = 1 << 28,
        saveCalcResults = 1 << 29,
        DebugInterface = 1 << 30
    }
}
