/*
 * Declares small shared types for formula code: error event arguments, host function ids, run item
 * and door type enumerations, a not-in-range callback and an empty CAD command class.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.FunctionLibrary
{
    /// <summary>
    /// 公式运行时错误的事件参数
    /// </summary>
    public class FunctionErrorEventArgs : EventArgs
    {
        public FunctionErrorEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Set only by the constructor, so the message cannot change after the event is raised.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// 宿主公共函数的ID（DelegateCommonFunctionCall）
    /// </summary>
    public static class FunctionId
    {
        /// <summary>
        /// Passed as the functionId of DelegateCommonFunctionCall; the demo handler compares
        /// against GetOriginalProperty.
        /// </summary>
        public const int GetOriginalProperty = 1;
        public const int SetApvpPartNo = 2;
    }

    /// <summary>
    /// 计算方案类型
    /// </summary>
    public enum RunItemType
    {
        /// <summary>
        /// Values are implicit, starting at 0 in declaration order, so inserting or reordering
        /// members changes their numbers.
        /// </summary>
        ODSRun,
        FM,
        FMX,
        PBOM,
        PMSRunItem,
        PartRunItem,
        EAPartRunItem,
        RoutingCard,
        BEAMRunItem,
        CostingItem,
        CalculationODSRun,
        EBomRunItem,
        SCS,
        MBOM,
        VTSS,
    }

    /// <summary>
    /// 门类型
    /// </summary>
    public enum ElevatorDoorType
    {
        DoorLessEspace,
    }

    /// <summary>
    /// 参数取值不在范围内的通知
    /// </summary>
    public delegate void ReturnNotInRangParamHandler(string parameterName, string value);

    /// <summary>
    /// CAD命令（CRunItemBase.CADCommandsList的元素）
    /// </summary>
    public class CADCommands
    {
    }
}
