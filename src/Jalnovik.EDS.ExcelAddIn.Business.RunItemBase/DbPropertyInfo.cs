/*
 * Describes how one output column maps onto BOM data, and performs the read, copy and type
 * conversion for it. FetchValue reads from a BomBase or BomItem. It either uses reflection on a
 * property named by BomMemberName or reads the Items and TableParamListContainer dictionaries.
 * MergeBomBaseValue copies the same member from one BomBase to another. ValueConvertToType turns a
 * fetched value into the column's .NET type. MemberDataType is read as a PropDataType in the type
 * tests and as a DbDataType in MergeBomBaseValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velririx.EDS.ExcelAddIn.LanguagePackage;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Newtonsoft.Json;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public class DbPropertyInfo
    {
        public int Id { get; set; }

        /// <summary>
        /// 对应BomBase.Items中的Key或相应的BomBase成员变量名 大写
        /// </summary>
        public string BomMemberName { get; set; }

        /// <summary>
        /// 从BomBase的中读取数据还有BomItem中的读取数据：
        /// 真            从BomBase 反射获取
        /// 假            从BomBase.Items BomItem.Items 中获取
        /// </summary>
        public bool IsCorrespondMember { get; set; }

        /// <summary>
        /// DbDataType
        /// </summary>
        public int MemberDataType { get; set; }

        /// <summary>
        /// True for ConditionList and Dictionary. Members of these kinds are read from
        /// TableParamListContainer rather than Items.
        /// </summary>
        public bool IsDictionaryType()
        {
            var memberType = (PropDataType) MemberDataType;
            return memberType == PropDataType.ConditionList || memberType == PropDataType.Dictionary;
        }

        /// <summary>
        /// Any of the three string kinds counts, including the kinds that hold variables.
        /// </summary>
        public bool IsStringType()
        {
            var memberType = (PropDataType) MemberDataType;
            return memberType == PropDataType.String
                   || memberType == PropDataType.StringHasVariable
                   || memberType == PropDataType.StringVariableOnly;
        }

        public bool IsNumber()
        {
            return MemberDataType == (int) PropDataType.Number;
        }

        public bool IsBool()
        {
            return MemberDataType == (int) PropDataType.Boolean;
        }

        public string DbColName { get; set; }

        /// <summary>
        /// 数据库中的数据类型 参考MetaData_PropertyInfo的定义
        /// </summary>
        public int MemberDbType { get; set; }

        /// <summary>
        /// Returns null when a dictionary key is absent, but throws when a reflected property is
        /// absent.
        /// </summary>
        public object FetchValue(object data)
        {
            object val = null;
            if (IsCorrespondMember)
            {
                // Matches names without regard to case by upper-casing both sides. GetProperties
                // covers only properties, so public fields such as ChildSuff or FMItem cannot be
                // read this way.
                var info = data.GetType().GetProperties().FirstOrDefault(o => o.Name.ToUpper() == BomMemberName.ToUpper());
                if (info == null)
                    throw new Exception(string.Format(LanguageHelper.GetString("DbPropertyInfo_NotFoundMemberPropertyValue"), data is BomBase ? "BomBase" : "BomItem", BomMemberName));
                val = info.GetValue(data, System.Reflection.BindingFlags.GetProperty, null, null, null);
            }
            else
            {
                if (IsDictionaryType())
                {
                    // Anything that is not a BomItem is treated as a BomBase.
                    if (data is BomItem)
                        val = FetchDictionaryFromItem(data as BomItem, BomMemberName);
                    else
                        val = FetchDictionaryFromBase(data as BomBase, BomMemberName);
                }
                else
                {
                    if (data is BomItem)
                        val = FetchValueFromItem(data as BomItem, BomMemberName);
                    else
                        val = FetchValueFromBase(data as BomBase, BomMemberName);
                }
            }
            return val;
        }

        SerializableDictionary<string, string> FetchDictionaryFromItem(BomItem item, string key)
        {
            if (item.TableParamListContainer.ContainsKey(key))
                return item.TableParamListContainer[key];
            return null;
        }

        SerializableDictionary<string, string> FetchDictionaryFromBase(BomBase item, string key)
        {
            if (item.TableParamListContainer.ContainsKey(key))
                return item.TableParamListContainer[key];
            return null;
        }

        object FetchValueFromItem(BomItem item, string key)
        {
            if (item.Items.ContainsKey(key))
                return item.Items[key];
            return null;
        }

        object FetchValueFromBase(BomBase item, string key)
        {
            if (item.Items.ContainsKey(key))
                return item.Items[key];
            return null;
        }

        /// <summary>
        /// Only the Output and Constant kinds are copied; every other kind leaves dataTarget
        /// unchanged.
        /// </summary>
        public void MergeBomBaseValue(BomBase dataTarget, BomBase dataSource)
        {
            var dbType = (DbDataType) MemberDataType;
            switch (dbType)
            {
                case DbDataType.Output:
                case DbDataType.Constant:
                    if (IsCorrespondMember)
                    {
                        // Looked up on the BomBase type with IgnoreCase, so a BomMemberName of
                        // WEIGHT finds the Weight property.
                        var info = typeof (BomBase).GetProperty(BomMemberName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                        var val = info.GetValue(dataSource, System.Reflection.BindingFlags.GetProperty, null, null, null);
                        info.SetValue(dataTarget, val, null);
                    }
                    else
                    {
                        if (IsDictionaryType())
                        {
                            // Stores the source's inner dictionary under the same key in the
                            // target, replacing any existing entry.
                            dataTarget.TableParamListContainer[BomMemberName] =
                                dataSource.TableParamListContainer[BomMemberName];
                        }
                        else
                        {
                            dataTarget.Items[BomMemberName] = dataSource.Items[BomMemberName];
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 根据目标类型进行类型转换。这个目标类型是从数据库中取出来的。
        /// 原先的方案是可以直接把数据搞成目标类型
        /// 在 v8.5的版本里，在行库里数据经过Json化后变成了字符串，所以需要把字符串转换为数据库中的类型。
        /// </summary>
        /// <param name="destType"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public object ValueConvertToType(Type destType, object val)
        {
            object result = null;
            // A null input returns null for every destType, before any type is checked.
            if (val == null)
                return result;
            try
            {
                // Conversions follow Convert's rules. For example, the double 2.5 converted to int
                // gives 2 and 3.5 gives 4, while the string 2.5 converted to int fails.
                if (destType == typeof(decimal?) || destType == typeof(decimal))
                    result = Convert.ToDecimal(val);
                else if (destType == typeof (double?) || destType == typeof (double))
                    result = Convert.ToDouble(val);
                else if (destType == typeof (int) || destType == typeof (int?))
                    result = Convert.ToInt32(val);
                else if (destType == typeof (DateTime?) || destType == typeof (DateTime))
                    result = Convert.ToDateTime(val);
                else if (destType == typeof (bool?) || destType == typeof (bool))
                    result = Convert.ToBoolean(val);
                else if (destType == typeof (string))
                {
                    // number类型表格库存入的是实数，需要进行去除0
                    string sVal = string.Format("{0:0.#########}", val);
                    // For a number, the pattern drops trailing zeros and keeps at most nine
                    // decimals, e.g. 12.500 gives 12.5 and 3.0 gives 3. A string input is returned
                    // unchanged by the formatter, so the literal NA becomes an empty string.
                    if (sVal == "NA")
                        result = string.Empty;
                    else
                        result = sVal;
                }
                else
                    throw new Exception();
            }
            catch (Exception)
            {
                // Any failure, including an unsupported destType, is replaced by one localized
                // message naming the PropDataType and the target type. The original exception is
                // not kept.
                throw new Exception(string.Format(LanguageHelper.GetString("DbPropertyInfo_CanNotHandleTypeChange"), (PropDataType) MemberDataType, destType.Name));
            }
            return result;
        }
    }
}
