/*
 * Supplies the conversion, comparison and host-call helpers that run item formulas are built on.
 * Text is read as numbers and booleans using the invariant culture and a fixed word list.
 * ConvertValue maps any value onto a property type and treats empty or NA text as missing, while
 * Equal compares numerically whenever both sides read as numbers. Errors and non-standard items
 * are raised through events that do nothing without subscribers, host functions are reached
 * through CommonFunctionHandler, and the static CurArrayLength applies to every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;

namespace Jalnovik.EDS.ExcelAddIn.FunctionLibrary
{
    /// <summary>
    /// 公式函数库基类，计算方案（RunItem）的公式通过它转换数值、报告错误并调用宿主的公共函数
    /// </summary>
    public abstract class SystemFunctionLibrary
    {
        /// <summary>
        /// FIRSTUNIT、FirstUnitF、FirstUnitR 数组的长度，由宿主在创建计算方案前设置
        /// </summary>
        public static int CurArrayLength { get; set; } = 1;

        /// <summary>
        /// 公式读取到的非标参数名称（由生成的模型代码添加）
        /// </summary>
        public List<string> UnstandredPara { get; } = new List<string>();

        /// <summary>
        /// 公式运行时错误
        /// </summary>
        public event EventHandler<FunctionErrorEventArgs> RuntimeErrorEvent;

        /// <summary>
        /// 添加非标任务项（非标原因，备注）
        /// </summary>
        public event Action<int, string> AddNonstandardTaskItemEvent;

        /// <summary>
        /// 宿主提供的公共函数（函数ID，参数）
        /// </summary>
        public Func<int, object[], object> CommonFunctionHandler;

        /// <summary>
        /// NumberStyles.Float allows surrounding spaces, a sign, a decimal point and an exponent
        /// but no thousands separator, so "1e3" gives 1000 while "1,200" gives null.
        /// </summary>
        public double? _Value_To_Number(string value)
        {
            double result;
            if (value == null || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Anything outside the yes and no word lists, such as maybe or an empty string, gives null
        /// rather than false.
        /// </summary>
        public bool? _Value_To_Bool(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.IsYES())
            {
                return true;
            }
            string upper = value.Trim().ToUpper();
            if (upper == "N" || upper == "NO" || upper == "FALSE" || upper == "0" || upper == "否")
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Any exception thrown by func is caught and reported as null, the same result as a null
        /// value.
        /// </summary>
        public string _ValueToString(Func<object> func)
        {
            try
            {
                return ValueToText(func());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string _Value_ToArrayString_1(string[] values)
        {
            return values == null ? null : string.Join(",", values);
        }

        /// <summary>
        /// 将值转换为属性的类型；NA或空值转换为null（非可空值类型为默认值）
        /// </summary>
        public object ConvertValue(Type type, object value)
        {
            // For int? the target is int; this difference decides at the end whether a missing
            // value becomes null or a default.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            string text = value as string;
            object result = null;
            // Checked before the type test, so NA or blank text gives null even when string is the
            // requested type.
            if (value == null || (text != null && IsEmptyOrNA(text)))
            {
                result = null;
            }
            else if (type.IsInstanceOfType(value))
            {
                return value;
            }
            else if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                // Each piece is converted recursively, so "1, NA,3" becomes {1,0,3} as double[]
                // but {1,null,3} as double?[].
                string[] items = (text ?? ValueToText(value)).Split(',');
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(ConvertValue(elementType, items[i].Trim()), i);
                }
                return array;
            }
            else if (target == typeof(string))
            {
                result = ValueToText(value);
            }
            else if (target == typeof(double) || target == typeof(int))
            {
                double? number = text != null ? _Value_To_Number(text) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes
                // 2, and it throws OverflowException outside the int range.
                result = number.HasValue && target == typeof(int) ? (object)Convert.ToInt32(number.Value) : (object)number;
            }
            else if (target == typeof(bool))
            {
                result = text != null ? _Value_To_Bool(text) : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            else
            {
                result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            // Missing values become the default for non-nullable value types, such as 0 for int,
            // and stay null for nullable and reference types.
            return result == null && type == target && type.IsValueType ? Activator.CreateInstance(type) : result;
        }

        /// <summary>
        /// 比较两个值：数字按数值比较（与装箱类型或文本无关），其他按文本比较
        /// </summary>
        public bool Equal(object left, object right)
        {
            // Null equals only null. For example 1, 1.0m and "1.0" are equal as numbers, while
            // "abc" and "ABC" differ because text is compared case-sensitively.
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            double? l = ToNumber(left);
            double? r = ToNumber(right);
            if (l.HasValue && r.HasValue)
            {
                return l.Value == r.Value;
            }
            return ValueToText(left) == ValueToText(right);
        }

        protected bool IsHaveUnstandredPara()
        {
            return UnstandredPara.Count > 0;
        }

        protected string PrintUnstandredPara(string target)
        {
            // Duplicates are removed before joining: target X with A, B, A gives X: A,B.
            return string.Format("{0}: {1}", target, string.Join(",", UnstandredPara.Distinct()));
        }

        protected void AssigmentValue<T, O>(ref T left, O right)
        {
            object value = right;
            // A value already of type T is assigned as it is; anything else goes through
            // ConvertValue, so NA text assigned to an int gives 0.
            left = value is T ? (T)value : (T)ConvertValue(typeof(T), value);
        }

        public void Log(string message, string level)
        {
            Trace.WriteLine(message, level);
        }

        protected void TriggerRuntimeErrorEvent(FunctionErrorEventArgs e)
        {
            if (RuntimeErrorEvent != null)
            {
                RuntimeErrorEvent(this, e);
            }
        }

        protected void OnAddNonstandardTaskItem(int reason, string remark)
        {
            if (AddNonstandardTaskItemEvent != null)
            {
                AddNonstandardTaskItemEvent(reason, remark);
            }
        }

        /// <summary>
        /// 调用宿主设置的公共函数，未设置时返回null
        /// </summary>
        public object DelegateCommonFunctionCall(int functionId, params object[] args)
        {
            // With no handler every call returns null, so callers cannot tell a missing handler
            // from a null result.
            if (CommonFunctionHandler == null)
            {
                return null;
            }
            return CommonFunctionHandler(functionId, args);
        }

        private double? ToNumber(object value)
        {
            if (value is string)
            {
                return _Value_To_Number((string)value);
            }
            TypeCode code = Type.GetTypeCode(value.GetType());
            // This TypeCode range covers the integral types, Single, Double and Decimal; Boolean
            // and Char fall outside it and are compared as text.
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return null;
        }

        private static bool IsEmptyOrNA(string value)
        {
            return string.IsNullOrWhiteSpace(value) || SystemKey.IsNA(value);
        }

        internal static string ValueToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is decimal)
            {
                // G29 drops trailing zeros, so 1.500m becomes 1.5 and matches the text of the
                // double 1.5.
                return ((decimal)value).ToString("G29", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
