/*
 * Decides whether one parameter value satisfies a condition string for the conditional branching
 * of formula runs. The words ANY, ALL and ELSE are handled first; ALL and ELSE call the instance's
 * own Is<paramName>InRange method through reflection. Other conditions go through the
 * ExpressionParse parser to find their AND/OR/AND2/NOT combination mode. The comma-separated items
 * are then resolved with GetItemValue and compared according to the value's type. Strings and
 * string arrays are compared by equality or containment, nullable doubles and their arrays against
 * numbers, intervals and stepped intervals, and nullable booleans and their arrays by equality or
 * containment. A value of any other type yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalnovik.EDS.ExcelAddIn.Core;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 带条件分支处理的公式运行基类
    /// </summary>
    public abstract partial class CRunItemBase
        : SystemFunctionLibrary
    {
        /// <summary>
        /// 匹配判断条件
        /// </summary>
        /// <param name="conditionStr">条件表达式</param>
        /// <param name="parser">表达式解析器</param>
        /// <param name="value">传参</param>
        /// <param name="paramName">参数名称</param>
        /// <returns></returns>
        private bool MatchConditionStr(string conditionStr, object value, ExpressionParse parser, string paramName)
        {
            // ToUpper makes ANY, ALL and ELSE case-insensitive. It also requires conditionStr to
            // be non-null, since calling it on null throws NullReferenceException. ANY accepts
            // every value without looking at it.
            if (conditionStr.ToUpper() == "ANY")
            {
                return true;
            }
            else if (conditionStr.ToUpper() == "ALL" || conditionStr.ToUpper() == "ELSE")
            {
                // For ALL and ELSE the instance itself judges the value. With paramName "Speed"
                // the code looks for a public property Speed and a public method IsSpeedInRange.
                // GetMethod by name alone throws AmbiguousMatchException if that method is
                // overloaded.
                string methodName = string.Format("Is{0}InRange", paramName);
                PropertyInfo p = this.GetType().GetProperty(paramName);
                MethodInfo m = this.GetType().GetMethod(methodName);
                // Both the property and the check method must exist; if either is missing, control
                // goes to the else below and the condition counts as met.
                if (m != null && p != null)
                {
                    var parameters = m.GetParameters();

                    // A check method without parameters cannot receive the value, so the condition
                    // fails. Invoke below passes exactly one argument, so a method with two or
                    // more parameters would make Invoke throw TargetParameterCountException.
                    if (!parameters.Any())
                    {
                        return false;
                    }

                    // The first parameter's declared type decides whether string input must be
                    // converted before the call.
                    var paramType = parameters[0].ParameterType;

                    // When the property is declared as an array and an array was passed, each
                    // element is checked on its own and the results are combined with AND.
                    if (p.PropertyType.IsArray && value != null && value.GetType().IsArray)
                    {
                        Array newValue = value as Array;

                        // Starts true, so an empty array passes, and only bool results can pull it
                        // to false.
                        bool r = true;

                        foreach (var item in newValue)
                        {
                            object theVal = item;

                            // A boxed nullable reports its underlying type, so a boxed double
                            // against a double? parameter matches through
                            // Nullable.GetUnderlyingType and needs no conversion. Null elements
                            // skip this test and are passed to the check method as null.
                            if (item != null && item.GetType() != paramType && item.GetType() != Nullable.GetUnderlyingType(paramType))
                            {
                                // 数据转换
                                if (item is String)
                                {
                                    // Strings are converted only for double? and bool? parameters.
                                    // A string meant for any other parameter type, or a non-string
                                    // of the wrong type, fails the whole condition at once.
                                    // Example: "2.5" against a double? parameter goes through
                                    // _Value_To_Number, while "2.5" against an int parameter
                                    // returns false.
                                    if (paramType == typeof(double?)) theVal = _Value_To_Number(item as String);
                                    else if (paramType == typeof(bool?)) theVal = _Value_To_Bool(item as String);
                                    else return false;
                                }
                                else
                                    return false;
                            }

                            // Calls the check method on this instance with the single, possibly
                            // converted element.
                            object oR = m.Invoke(this, new[] { theVal });

                            // A result that is not a bool is ignored and leaves r unchanged.
                            if (oR is bool)
                            {
                                r = r && (bool)oR;
                            }
                        }

                        // Reached when every bool result was true, or when the array was empty.
                        return r;
                    }
                    else
                    {
                        // Scalar path: the same conversion rule as for array elements, applied to
                        // the whole value.
                        if (value != null && value.GetType() != paramType && value.GetType() != Nullable.GetUnderlyingType(paramType))
                        {
                            // 数据转换
                            if (value is String)
                            {
                                if (paramType == typeof(double?)) value = _Value_To_Number(value as String);
                                else if (paramType == typeof(bool?)) value = _Value_To_Bool(value as String);
                                else return false;
                            }
                            else
                                return false;
                        }

                        // The check method's result, when it is a bool, becomes the answer.
                        object obj = m.Invoke(this, new[] { value });

                        if (obj is bool)
                        {
                            return (bool)obj;
                        }
                    }
                }
                else
                {
                    // Without both a matching property and an Is...InRange method, ALL and ELSE
                    // accept any value.
                    return true;
                }
            }

            // OR is the default combination mode; ParseItemType can replace it through the ref
            // argument.
            CommaExpressItemComputeType itemType = CommaExpressItemComputeType.OR;//按或的方式

            // ParseItemType returns the condition text that the rest of the method works on, and
            // leaves in itemType the mode it found.
            conditionStr = parser.ParseItemType(conditionStr, ref itemType);//转换出是与还是或

            // If nothing is left once the mode is taken off, there is nothing to match against.
            if (string.IsNullOrEmpty(conditionStr))
            {
                return false; 
            }

            // Plain comma split with empty pieces dropped, so "A,,B" gives two parts. The string
            // and bool branches use these parts. The numeric branch splits again with
            // ParseCommaExpr.
            String[] conditionParts = conditionStr.Split(",".ToArray(), StringSplitOptions.RemoveEmptyEntries);

            // A null value matches only a condition that lists NA as one of its parts. The
            // comparison ignores case but does not trim, so " NA" with a leading space does not
            // count.
            if (value == null)
            {
                return conditionParts.Any(o => o.ToUpper() == "NA");
            }

            // String branch: each condition part is resolved to the text of its value, then
            // compared with the value or with the elements of a string array.
            if (value is String || value is String[])
            {
                int i = 0;
                // The lambda writes to the captured i and itemType. ToList runs it at once, so any
                // mode found on the first part is already in itemType before the comparisons below
                // read it.
                var conditionArray =
                conditionParts.Select(o =>
                    {
                        // Only the first part can carry a mode prefix, and only while the whole
                        // string has not already set a mode other than OR.
                        if (i == 0 && itemType == CommaExpressItemComputeType.OR)
                        {
                            o = parser.ParseItemType(o, ref itemType);
                        }

                        // i counts parts so that only index 0 is reparsed for a mode.
                        i++;

                        object itemValue = null;
                        // Parts that GetItemValue cannot resolve, or that resolve to null, become
                        // null entries; these never equal a non-null string.
                        if (GetItemValue(o, out itemValue) && itemValue != null)
                        {
                            return itemValue.ToString();
                        }
                        else
                            return null;
                    }).ToList();

                // Both string cases compare against the same list of resolved texts; they differ
                // only in how the list is combined.
                if (value is String)
                {
                    String tempV = value as String;

                    // AND2 means exclusion: the value must differ from every resolved part.
                    // Example: parts A and B with value C gives true, while value A gives false.
                    if (itemType == CommaExpressItemComputeType.AND2)//与的方式,结果集中的都不包含
                    {
                        return conditionArray.All(o => o != tempV);
                    }
                    else//或的方式,结果集中有一个包含即可
                    {
                        // OR and any other mode: true when some resolved part equals the value,
                        // using ordinal, case-sensitive string equality.
                        return conditionArray.Any(o => o == tempV);
                    }
                }
                else
                {
                    String[] tempVal = value as String[];

                    // NOT: none of the resolved parts may appear in the array. A null entry counts
                    // as present only if the array holds a null element.
                    if (itemType == CommaExpressItemComputeType.NOT)//非的方式，结果没有单独明确存在的
                    {
                        return conditionArray.All(o => !tempVal.Contains(o));
                    }
                    else//其他情况按与计算
                    {
                        // Every resolved part must be an element of the array, and extra elements
                        // do not matter. Example: parts A and B give true with array [A, B, C] and
                        // false with [A, C].
                        return conditionArray.All(o => tempVal.Contains(o));
                    }
                }
            }

            // Numeric branch, for a boxed double or a double?[]. A boxed int or a double[] fails
            // these tests and ends at the final false.
            if (value is double? || value is double?[])
            {
                // Interval items such as [1,5) contain a comma of their own, which is why this
                // branch takes its list from ParseCommaExpr instead of the plain split above.
                IList<string> conditionParts1 = parser.ParseCommaExpr(conditionStr);

                int i = 0;
                conditionParts1 =
                conditionParts1.Select(o =>
                    {
                        // Unlike the string and bool branches, the mode found on the first item
                        // goes into a throwaway variable, so itemType keeps the value set for the
                        // whole string.
                        if (i == 0 && itemType == CommaExpressItemComputeType.OR)
                        {
                            CommaExpressItemComputeType t = default(CommaExpressItemComputeType);
                            o = parser.ParseItemType(o, ref t);
                        }

                        i++;

                        object itemValue = null;
                        // Each item is replaced by the text of its resolved value, or by null when
                        // it cannot be resolved; the switch below classifies that text.
                        if (GetItemValue(o, out itemValue) && itemValue != null)
                        {
                            return itemValue.ToString();
                        }
                        else
                            return null;
                    }).ToArray();

                // Exactly one of valueV and valueVal is non-null here: valueV for a single number,
                // valueVal for an array.
                double? valueV = value as double?;

                double?[] valueVal = value as double?[];
                // lenOfArr keeps the original element count, so the end can tell whether any
                // element was removed from conditionList.
                int lenOfArr = 0;

                List<double?> conditionList = new List<double?>();

                if (valueVal != null)
                {
                    lenOfArr = valueVal.Length;

                    // An empty array matches nothing.
                    if (lenOfArr == 0) return false;

                    // conditionList is a copy. Each matching item removes the elements it covers,
                    // and the passed array itself is not modified.
                    conditionList = valueVal.ToList();//传参数
                }

                // For a single number, r collects the result. Under AND2 it starts true and each
                // item can only clear it, so the value must fall outside every item. Under other
                // modes it starts false and any matching item sets it.
                bool r = itemType == CommaExpressItemComputeType.AND2;

                for (int index = 0; index < conditionParts1.Count; index++)
                {
                    string part = conditionParts1[index];

                    if (part == null)
                    {
                        // value is non-null at this point, so an unresolved item leaves r as it
                        // is.
                        r = r || value == null;
                    }
                    else
                    {
                        string partFull = part.Trim();

                        // ParseItem classifies the item text as Number, Range or Step; any other
                        // kind makes the whole condition false in the default case.
                        CommaExpressItemType type = parser.ParseItem(partFull);

                        switch (type)
                        {
                            // Single-number item: the text is parsed as a double. If parsing
                            // fails, text starting with @ is resolved through GetItemValue, with a
                            // null result counting as 0. Any other result makes the condition
                            // false.
                            case CommaExpressItemType.Number:
                                {
                                    double tempD = 0;
                                    // Double.TryParse without a format provider uses the current
                                    // culture, so the expected decimal separator follows the
                                    // system settings.
                                    if (!Double.TryParse(partFull, out tempD))
                                    {
                                        if (partFull.StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(partFull, out itemValue);

                                            if (itemValue is double?) tempD = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }

                                    // Single value: OR sets r when the numbers are equal, AND2
                                    // clears r when they are equal, and any other mode makes the
                                    // condition false.
                                    if (value is double?)
                                    {
                                        if (itemType == CommaExpressItemComputeType.OR)
                                        {
                                            r = r || (tempD == valueV);
                                        }
                                        else if (itemType == CommaExpressItemComputeType.AND2)
                                        {
                                            r = r && (tempD != valueV);
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                    {
                                        // Array value: AND, OR and NOT remove the matching
                                        // elements, while AND2 leaves the list untouched.
                                        if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                        {
                                            // Lifted equality treats a null element as unequal to
                                            // tempD, so null elements stay in the list.
                                            conditionList.RemoveAll(o => o == tempD);
                                        }
                                    }
                                }
                                break;
                            // Interval item: an opening bracket, lower bound, comma, upper bound
                            // and closing bracket. Example: [1,5) splits into "[1" and "5)",
                            // giving bounds 1 and 5.
                            case CommaExpressItemType.Range:
                                {
                                    // The split uses the first comma, so a bound cannot itself
                                    // contain a comma.
                                    String leftV = partFull.Substring(0, partFull.IndexOf(','));
                                    String rightV = partFull.Substring(partFull.IndexOf(',') + 1);

                                    bool rightC = false;
                                    bool leftC = false;

                                    double leftV1 = 0;
                                    double rightV1 = 0;
                                    // A $ bound means no limit on that side and sets leftC or
                                    // rightC. Otherwise the bound is parsed as a number, or, when
                                    // it starts with @, resolved through GetItemValue with null
                                    // counting as 0. Any other text makes the condition false.
                                    if (leftV.Substring(1) == "$")
                                    {
                                        leftC = true;
                                    }
                                    else if (!Double.TryParse(leftV.Substring(1), out leftV1))
                                    {
                                        if (leftV.Substring(1).StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(leftV.Substring(1), out itemValue);
                                            if (itemValue is double?) leftV1 = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }

                                    // The upper bound is the right piece without its closing
                                    // bracket, so "5)" gives "5".
                                    if (rightV.Substring(0, rightV.Length - 1) == "$")
                                    {
                                        rightC = true;
                                    }
                                    else if (!Double.TryParse(rightV.Substring(0, rightV.Length - 1), out rightV1))
                                    {
                                        if (rightV.Substring(0, rightV.Length - 1).StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(rightV.Substring(0, rightV.Length - 1), out itemValue);
                                            if (itemValue is double?) rightV1 = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }

                                    // ( and ) exclude the bound, while [ and ] include it. The
                                    // four branches below differ only in using < or <= and > or
                                    // >=. Example: value 5 lies outside (1,5) and inside (1,5].
                                    if (leftV[0] == '(' && rightV.Last() == ')')
                                    {
                                        // For a single number, OR sets r when the value lies
                                        // inside the interval and AND2 clears r when it does.
                                        // ($,$) covers the whole number line, so it sets r under
                                        // OR and clears it under AND2.
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                if (leftC && !rightC) r = r || (valueV < rightV1);
                                                else if (!leftC && rightC) r = r || (valueV > leftV1);
                                                else if (leftC && rightC) r = r || true;
                                                else r = r || (valueV > leftV1 && valueV < rightV1);
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !(valueV < rightV1);
                                                else if (!leftC && rightC) r = r && !(valueV > leftV1);
                                                else if (leftC && rightC) r = r && false;
                                                else r = r && !(valueV > leftV1 && valueV < rightV1);
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            // For an array, the elements inside the interval are
                                            // removed. Null elements fail every comparison and
                                            // stay. Example: [2, 7] with (1,5) removes 2 and
                                            // leaves [7].
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                // Each removal predicate mirrors the single-number
                                                // test for the same bracket shape; with one side
                                                // unbounded, only the other bound is checked.
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o < rightV1);//数据小于最大值
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1);//数据大于最小值
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    // ($,$) covers every number, so the list is emptied,
                                                    // null elements included.
                                                    conditionList.Clear();//容纳正负无穷
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1 && o < rightV1);//在区间内
                                                }
                                            }
                                        }
                                    }
                                    else if (leftV[0] == '(' && rightV.Last() == ']')
                                    {
                                        // Exclusive lower bound and inclusive upper bound: ($,10]
                                        // matches any value up to and including 10.
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                if (leftC && !rightC) r = r || (valueV <= rightV1);
                                                else if (!leftC && rightC) r = r || (valueV > leftV1);
                                                else if (leftC && rightC) r = r || true;
                                                else r = r || (valueV > leftV1 && valueV <= rightV1);
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !(valueV <= rightV1);
                                                else if (!leftC && rightC) r = r && !(valueV > leftV1);
                                                else if (leftC && rightC) r = r && false;
                                                else r = r && !(valueV > leftV1 && valueV <= rightV1);
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o <= rightV1);//数据小于等于最大值
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1);//数据大于最小值
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.Clear();//容纳正负无穷
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1 && o <= rightV1);//在区间内
                                                }
                                            }
                                        }
                                    }
                                    else if (leftV[0] == '[' && rightV.Last() == ')')
                                    {
                                        // Inclusive lower bound and exclusive upper bound: [0,10)
                                        // matches 0 but not 10.
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                if (leftC && !rightC) r = r || (valueV < rightV1);
                                                else if (!leftC && rightC) r = r || (valueV >= leftV1);
                                                else if (leftC && rightC) r = r || true;
                                                else r = r || (valueV >= leftV1 && valueV < rightV1);
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !(valueV < rightV1);
                                                else if (!leftC && rightC) r = r && !(valueV >= leftV1);
                                                else if (leftC && rightC) r = r && false;
                                                else r = r && !(valueV >= leftV1 && valueV < rightV1);
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o < rightV1);//数据小于最大值
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1);//数据大于等于最小值
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.Clear();//容纳正负无穷
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && o < rightV1);//在区间内
                                                }
                                            }
                                        }
                                    }
                                    else if (leftV[0] == '[' && rightV.Last() == ']')
                                    {
                                        // Both bounds inclusive: [1,5] matches 1, 5 and everything
                                        // between them.
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                if (leftC && !rightC) r = r || (valueV <= rightV1);
                                                else if (!leftC && rightC) r = r || (valueV >= leftV1);
                                                else if (leftC && rightC) r = r || true;
                                                else r = r || (valueV >= leftV1 && valueV <= rightV1);
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !(valueV <= rightV1);
                                                else if (!leftC && rightC) r = r && !(valueV >= leftV1);
                                                else if (leftC && rightC) r = r && false;
                                                else r = r && !(valueV >= leftV1 && valueV <= rightV1);
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o <= rightV1);//数据小于等于最大值
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1);//数据大于等于最小值
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.Clear();//容纳正负无穷
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && o <= rightV1);//在区间内
                                                }
                                            }
                                        }
                                    }
                                    else
                                        return false;
                                }
                                break;
                            // Stepped interval: an interval followed by / and a step. It matches
                            // values inside the interval that lie a whole number of steps from the
                            // lower bound. Example: [0,100)/5 matches 15, because (15 - 0) % 5 is
                            // 0, and does not match 17, because the remainder is 2.
                            case CommaExpressItemType.Step:
                                {
                                    // The split is at the last slash, so the step is the text
                                    // after it and the interval is the text before it.
                                    String leftV = partFull.Substring(0, partFull.LastIndexOf('/'));
                                    String rightV = partFull.Substring(partFull.LastIndexOf('/') + 1);

                                    double step = 0;
                                    // The step follows the same number-or-@-reference rule as the
                                    // bounds. A step of 0 makes every remainder NaN, which is
                                    // never equal to 0, so nothing matches on the grid.
                                    if (!Double.TryParse(rightV, out step))
                                    {
                                        if (rightV.StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(rightV, out itemValue);

                                            if (itemValue is double?) step = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }


                                    // The interval text is then taken apart exactly as in the
                                    // Range case.
                                    String thelef = leftV.Substring(0, leftV.IndexOf(','));
                                    String theright = leftV.Substring(leftV.IndexOf(',') + 1);

                                    bool rightC = false;
                                    bool leftC = false;

                                    double leftV1 = 0;
                                    double rightV1 = 0;
                                    if (thelef.Substring(1) == "$")
                                    {
                                        leftC = true;
                                    }
                                    else if (!Double.TryParse(thelef.Substring(1), out leftV1))
                                    {
                                        if (thelef.Substring(1).StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(thelef.Substring(1), out itemValue);
                                            if (itemValue is double?) leftV1 = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }

                                    if (theright.Substring(0, theright.Length - 1) == "$")
                                    {
                                        rightC = true;
                                    }
                                    else if (!Double.TryParse(theright.Substring(0, theright.Length - 1), out rightV1))
                                    {
                                        if (theright.Substring(0, theright.Length - 1).StartsWith("@"))//引用要计算
                                        {
                                            object itemValue = null;
                                            GetItemValue(theright.Substring(0, theright.Length - 1), out itemValue);
                                            if (itemValue is double?) rightV1 = (double?)itemValue ?? 0;
                                            else return false;
                                        }
                                        else
                                            return false;
                                    }

                                    // The same four bracket shapes as in the Range case, each with
                                    // an added step test.
                                    if (thelef[0] == '(' && theright.Last() == ')')
                                    {
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                // With no lower bound, the step is measured from 0
                                                // (valueV % step) instead of from leftV1. The
                                                // remainder must be exactly 0, so fractional steps
                                                // can miss values that binary floating point cannot
                                                // hold exactly; for example, 0.3 % 0.1 is not 0.
                                                if (leftC && !rightC) r = r || ((valueV < rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r || ((valueV > leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r || (valueV % step) == 0;
                                                else r = r || ((valueV > leftV1 && valueV < rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                // AND2 clears r when the value lies on the stepped
                                                // grid inside the interval. For ($,$) it keeps r
                                                // only while the value is not a multiple of the
                                                // step.
                                                if (leftC && !rightC) r = r && !((valueV < rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r && !((valueV > leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r && (valueV % step) != 0;
                                                else r = r && !((valueV > leftV1 && valueV < rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    // Array value: elements on the stepped grid inside
                                                    // the interval are removed, using the same origin
                                                    // rule as for a single number. Null elements stay.
                                                    conditionList.RemoveAll(o => o < rightV1 && o % step == 0);
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1 && (o - leftV1) % step == 0);
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    // With both sides unbounded only divisibility by the
                                                    // step is checked, so ($,$)/5 removes 0, 5, -10 and
                                                    // every other multiple of 5.
                                                    conditionList.RemoveAll(o => o % step == 0);
                                                }
                                                else
                                                {
                                                    // Bounded on both sides: (0,20)/5 removes 5, 10 and
                                                    // 15, but not 0 or 20.
                                                    conditionList.RemoveAll(o => o > leftV1 && o < rightV1 && (o - leftV1) % step == 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (thelef[0] == '(' && theright.Last() == ']')
                                    {
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                // Exclusive lower bound and inclusive upper bound
                                                // with a step: (0,10]/5 matches 5 and 10 but not 0.
                                                if (leftC && !rightC) r = r || ((valueV <= rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r || ((valueV > leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r || (valueV % step) == 0;
                                                else r = r || ((valueV > leftV1 && valueV <= rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !((valueV <= rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r && !((valueV > leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r && (valueV % step) != 0;
                                                else r = r && !((valueV > leftV1 && valueV <= rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o <= rightV1 && o % step == 0);
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1 && (o - leftV1) % step == 0);
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o % step == 0);
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o > leftV1 && o <= rightV1 && (o - leftV1) % step == 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (thelef[0] == '[' && theright.Last() == ')')
                                    {
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                // Inclusive lower bound and exclusive upper bound
                                                // with a step: [0,10)/5 matches 0 and 5 but not 10.
                                                if (leftC && !rightC) r = r || ((valueV < rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r || ((valueV >= leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r || (valueV % step) == 0;
                                                else r = r || ((valueV >= leftV1 && valueV < rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !((valueV < rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r && !((valueV >= leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r && (valueV % step) != 0;
                                                else r = r && !((valueV >= leftV1 && valueV < rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o < rightV1 && o % step == 0);
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && (o - leftV1) % step == 0);
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o % step == 0);
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && o < rightV1 && (o - leftV1) % step == 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (thelef[0] == '[' && theright.Last() == ']')
                                    {
                                        if (value is double?)
                                        {
                                            if (itemType == CommaExpressItemComputeType.OR)
                                            {
                                                // Both bounds inclusive with a step: [2,10]/4
                                                // matches 2, 6 and 10, since each lies a multiple of
                                                // 4 above 2.
                                                if (leftC && !rightC) r = r || ((valueV <= rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r || ((valueV >= leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r || (valueV % step) == 0;
                                                else r = r || ((valueV >= leftV1 && valueV <= rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else if (itemType == CommaExpressItemComputeType.AND2)
                                            {
                                                if (leftC && !rightC) r = r && !((valueV <= rightV1) && ((valueV % step) == 0));
                                                else if (!leftC && rightC) r = r && !((valueV >= leftV1) && (((valueV - leftV1) % step) == 0));
                                                else if (leftC && rightC) r = r && (valueV % step) != 0;
                                                else r = r && !((valueV >= leftV1 && valueV <= rightV1) && (((valueV - leftV1) % step) == 0));
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                        {
                                            if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR || itemType == CommaExpressItemComputeType.NOT)
                                            {
                                                if (leftC && !rightC)
                                                {
                                                    conditionList.RemoveAll(o => o <= rightV1 && o % step == 0);
                                                }
                                                else if (!leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && (o - leftV1) % step == 0);
                                                }
                                                else if (leftC && rightC)
                                                {
                                                    conditionList.RemoveAll(o => o % step == 0);
                                                }
                                                else
                                                {
                                                    conditionList.RemoveAll(o => o >= leftV1 && o <= rightV1 && (o - leftV1) % step == 0);
                                                }
                                            }
                                        }
                                    }
                                    else
                                        return false;
                                }
                                break;
                            // An item that is neither a number, an interval nor a stepped interval
                            // makes the whole condition false.
                            default:
                                return false;
                        }
                    }
                }

                // A single number returns the result built up in r.
                if (value is double?)
                {
                    return r;
                }
                else
                {
                    // For an array under AND or OR, the condition holds when at least one element
                    // was removed, that is, when some element matched some item. AND therefore
                    // does not require every element to match. Example: [2, 7] with [1,5] removes
                    // 2, leaving 1 of 2 elements, so the result is true. Under NOT the condition
                    // holds only when no element matched. Under AND2 neither return is reached,
                    // and the method ends at the final false.
                    if (itemType == CommaExpressItemComputeType.AND || itemType == CommaExpressItemComputeType.OR)
                    {
                        return conditionList.Count != lenOfArr;
                    }
                    else if (itemType == CommaExpressItemComputeType.NOT)
                        return conditionList.Count == lenOfArr;
                }
            }


            // Boolean branch, for a boxed bool or a bool?[]. A bool[] does not pass this test.
            if (value is bool? || value is bool?[])
            {
                int i = 0;
                // Resolved condition values, one per part, with null for parts that cannot be
                // resolved.
                IList<bool?> conditionArray = new List<bool?>();

                foreach (var item in conditionParts)
                {
                    string part = item;

                    // As in the string branch, a mode prefix on the first part is read only while
                    // itemType is still OR. Any mode found there changes itemType for the
                    // comparisons below.
                    if (i == 0 && itemType == CommaExpressItemComputeType.OR)
                    {
                        part = parser.ParseItemType(part, ref itemType);
                    }

                    i++;

                    object itemValue = null;

                    // GetItemValue reports success through its return value; a failed lookup and a
                    // null result are treated alike.
                    if (GetItemValue(part, out itemValue) && itemValue != null)
                    {
                        // A bool result is used as it is; any other value is turned into a bool by
                        // IsYES on its text.
                        if (itemValue is bool) conditionArray.Add((bool)itemValue);
                        else conditionArray.Add(itemValue.ToString().IsYES());
                    }
                    else
                    {
                        // The null placeholder keeps one entry per part and can match a null
                        // element of a bool?[] value.
                        conditionArray.Add(null);
                    }
                }

                if (value is bool?)
                {
                    bool? tempV = value as bool?;

                    // AND2: the value must differ from every resolved part; null entries differ
                    // from any non-null value.
                    if (itemType == CommaExpressItemComputeType.AND2)//与的方式,结果集中的都不包含
                    {
                        return conditionArray.All(o => o != tempV);
                    }
                    else//或的方式,结果集中有一个包含即可
                    {
                        // Other modes: true when some resolved part equals the value.
                        return conditionArray.Any(o => o == tempV);
                    }
                }
                else
                {
                    // tempVal is non-null here, because value is non-null and this path is reached
                    // only for a bool?[].
                    var tempVal = value as bool?[];
                    var valueList = tempVal.ToList();

                    if (itemType == CommaExpressItemComputeType.NOT)//非的方式，结果没有单独明确存在的
                    {
                        // NOT removes the elements that are not among the resolved parts, so the
                        // list empties only when no element appears among them.
                        valueList.RemoveAll(o => !conditionArray.Contains(o));
                    }
                    else//其他情况按与计算
                    {
                        // Other modes remove the elements found among the resolved parts, so the
                        // list empties only when every element appears there. This is the reverse
                        // of the string array case, which asks whether every part appears in the
                        // array. Example: parts resolving to true give true with values [true,
                        // true] and false with [true, false].
                        valueList.RemoveAll(o => conditionArray.Contains(o));
                    }

                    // An empty array also leaves an empty list, and so it returns true.
                    return valueList.Count == 0;

                }
            }

            // Values of any other type, and any path above that does not return, end here as a
            // non-match.
            return false;
        }
    }
}
