/*
 * Provides the shared base for run items that compute a bill of materials from input parameters
 * and lookup tables. A run item builds its result in Bom, stages repeated rows in TempBom, and
 * copies them back per batch. Its construction order, with virtual hooks called last, decides what
 * subclasses can rely on. Table rows from DataDictionary become EpdList objects that can be
 * indexed, sorted and searched. Values written as "@Name" resolve to public properties of the
 * running instance. Non-standard outcomes are recorded on the BOM or item and map to localized
 * text through numeric reason codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using System.ComponentModel;
using System.Reflection;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Velririx.EDS.ExcelAddIn.LanguagePackage;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract partial class CRunItemBase: SystemFunctionLibrary
    {
        private bool GetItemValue(string item, out object value)
        {
            if (item.StartsWith("@"))
            {
                PropertyInfo p = this.GetType().GetProperty(item.Substring(1));
                if (p != null)
                {
                    value = p.GetValue(this, null);
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            else if (SystemKey.IsNA(item))
            {
                value = null;
            }
            else
            {
                value = item;
            }
            return true;
        }

        /// <summary>
        /// Subclasses override this to register actions in SetDrawingItemHandlers. It runs at the
        /// end of the base constructor, before any derived constructor body.
        /// </summary>
        protected virtual void FillDrawingItemMethods()
        {

        }

        /// <summary>
        /// Runs the handler registered under key. A key with no registered handler is silently
        /// ignored, so callers get no signal that nothing ran.
        /// </summary>
        protected void ExcuteSubMethod(string key)
        {
            if (SetDrawingItemHandlers.ContainsKey(key))
            {
                SetDrawingItemHandlers[key]();
            }
        }

        protected virtual void SubFormula()
        {

        }

        public virtual void SubSetInputParameter(Dictionary<string, string> input)
        {

        }

        /// <summary>
        /// Holds the last reported value for each out-of-range parameter name, written by
        /// NotifyNotInRange.
        /// </summary>
        public Dictionary<string, string> NotInRangeDic = new Dictionary<string, string>();

        /// <summary>
        /// Maps a name to the action ExcuteSubMethod invokes, and is filled by
        /// FillDrawingItemMethods overrides.
        /// </summary>
        protected IDictionary<string, Action> SetDrawingItemHandlers = new Dictionary<string, Action>();

        /// <summary>
        /// Maps a table number to its rows, each row being ordered column/value pairs. ListGetTable
        /// reads from it.
        /// </summary>
        public IDictionary<string, IList<IList<KeyValuePair<string, string>>>> DataDictionary = new Dictionary<string, IList<IList<KeyValuePair<string, string>>>>();

        /// <summary>
        /// Per-parameter flags. IsNotInputParameter treats the flag value "813" as counting an
        /// otherwise empty or NA parameter as input.
        /// </summary>
        public Dictionary<string, string> GlobalParamFlags = new Dictionary<string, string>();

        #region Init Method

        /// <summary>
        /// The order matters: Bom and TempBom exist and the three unit arrays are sized by
        /// CurArrayLength before Initialize and FillDrawingItemMethods run. Overrides of those two
        /// virtual methods can use these members. Because C# runs the derived override before the
        /// derived constructor body, fields set in a subclass constructor are not yet assigned when
        /// the hooks run.
        /// </summary>
        public CRunItemBase()
        {
            this.Bom = new BomBase(this);
            this.TempBom = new BomBase(this);
            InputParamDic = new Dictionary<string, string>();
            CADCommandsList = new List<CADCommands>();
            FIRSTUNIT = new bool?[CurArrayLength];
            FirstUnitF = new bool?[CurArrayLength];
            FirstUnitR = new bool?[CurArrayLength];
            Initialize();
            FillDrawingItemMethods();
        }

        public bool?[] FIRSTUNIT { get; set; }

        public bool? FIRSTML { get; set; }

        /// <summary>
        /// 当为dou20S-F以及4023-F-F时使用F侧CABIN相关结构
        /// </summary>
        public bool?[] FirstUnitF { get; set; }

        /// <summary>
        /// 当为dou20S-F以及4023-F-F时使用R侧CABIN相关结构
        /// </summary>
        public bool?[] FirstUnitR { get; set; }

        public bool? FIRSTMLR { get; set; }

        public bool? FIRSTMLF { get; set; }
        #endregion

        /// <summary>
        /// Parses the code as an Int32, so non-numeric or oversized text throws instead of
        /// returning. Known codes map to localized resource text, and several codes share one
        /// resource, such as both NONE_ROW_SELECTED variants. Any other number returns an empty
        /// string.
        /// </summary>
        public static string GetUnStandardDescription(string unStandrdkey)
        {
            switch (Int32.Parse(unStandrdkey))
            {
                case UNSTANDARD_SETUNSTANDARD: return LanguageHelper.GetString("UseSetUnStandardFunc");
                case UNSTANDARD_CHECKLIMITATION: return LanguageHelper.GetString("CheckLimitationCondition");
                case UNSTANDARD_INPUTPARAM: return LanguageHelper.GetString("InputParameterOutRange");
                case UNSTANDARD_CHILD: return LanguageHelper.GetString("BomHasNonStandardChildPart");
                case UNSTANDARD_PARTNO_NOMATCH: return LanguageHelper.GetString("PartNoOrComponentNoHasNoMatchItem");
                case SOVIRTUALPARTNOFOUND: return LanguageHelper.GetString("CalculateSoSovirturalPartNotFound");
                case MATERIALNOFOUND: return LanguageHelper.GetString("MaterialSuffixNotFound");
                case USE_UNSTANDARD_PARAMTER: return LanguageHelper.GetString("UsedNonStandardParameters");
                case SAMEPNBUTOUTPARADIFFERENT: return LanguageHelper.GetString("PartNoSameButNonStandardVarNotSame");
                case ONE_ROW_SELECTED: return LanguageHelper.GetString("OneRowSelected");
                case USING_NOT_BE_ASSIGNMENTED_VAR: return LanguageHelper.GetString("CalculationTableUsedNotAssignmentVariable");
                case B_USING_NOT_BE_ASSIGNMENTED_VAR: return LanguageHelper.GetString("UsedNonStandardParameters");
                case B_NONE_ROW_SELECTED: return LanguageHelper.GetString("NoneRowSelected");
                case B_ONE_ROW_SELECTED: return LanguageHelper.GetString("OneRowSelected");
                case B_NA_ROW_SELECTED: return LanguageHelper.GetString("PartSuffixIsNa");
                case B_PN_IS__: return LanguageHelper.GetString("PartSuffixIs_");
                case B_QT_IS__: return LanguageHelper.GetString("QtIs_");
                case B_DRAWING_NOT_MATCH: return LanguageHelper.GetString("DrawingNoNotMatch");
                case B_PARTNO_NOT_MATCH: return LanguageHelper.GetString("PartNoNotMatch");
                case B_DLLFILENOFOUND: return LanguageHelper.GetString("ParameterizePartDllFileNotFound");
                case B_SOVIRTUALPARTNOFOUND: return LanguageHelper.GetString("SovirturalPartNotFound");
                case NONE_ROW_SELECTED: return LanguageHelper.GetString("NoneRowSelected");
                case NONE_ROW_SELECTED_PN: return LanguageHelper.GetString("NoneRowSelected_PN");
                case NONE_ROW_SELECTED_QT: return LanguageHelper.GetString("NoneRowSelected_QT");
                case NA_ROW_SELECTED: return LanguageHelper.GetString("PartSuffixIsNa");
                case PN_IS__: return LanguageHelper.GetString("PartSuffixIs_");
                case QT_IS__: return LanguageHelper.GetString("QtIs_");
                case DRAWING_NOT_MATCH: return LanguageHelper.GetString("DrawingNoNotMatch");
                case DLLFILENOFOUND: return LanguageHelper.GetString("DllFileNotFound");
                case DLLFILE_AND_PART_NOFOUND: return LanguageHelper.GetString("DllFileAndPartInfoNoFound");
                case PART_NOFOUND: return LanguageHelper.GetString("PartInfoNoFoundInSystem");
                case SamePartUnStructure: return LanguageHelper.GetString("PartNoSameButStructureNotSame");
                case RUNINGEXCEPTION: return LanguageHelper.GetString("CalculateErrorPleaseCheckLog");
                case QT_ZERO_MINUS: return LanguageHelper.GetString("QtyNegativeOrZero");
                case VALUE_ZERO_MINUS: return LanguageHelper.GetString("LengthWidthThicknessWeightCalculateNegativeOrZero");
                case WEIGHT_NOT_INRANGE: return LanguageHelper.GetString("WeightNotInRange");
                case DIFFERENTLIST: return LanguageHelper.GetString("DifferentList");
                case DIFFERENTMP: return LanguageHelper.GetString("DifferentMP");
                case PARTPROPISNULL: return LanguageHelper.GetString("PartPropIsNull");
                case NONEMATCHPARTS: return LanguageHelper.GetString("NoneMatchParts");
                default: return string.Empty;
            }
        }

        #region Method

        /// <summary>
        /// Raised by NotifyNotInRange after the value has been stored in NotInRangeDic.
        /// </summary>
        public event ReturnNotInRangParamHandler NotificationRangeEvent;

        public BomBase Bom { get; set; }
        public BomBase TempBom { get; set; }

        private bool __PartNumberisset = true;
        public string PartNumber
        {
            get { return __PartNumber; }
            set { __PartNumberisset = true; __PartNumber = value; }
        }
        private bool __MatSuffixisset = true;
        public string MatSuffix
        {
            get { return __MatSuffix; }
            set { __MatSuffixisset = true; __MatSuffix = value; }
        }
        public Dictionary<int, string> PartPropAssignDic = new Dictionary<int, string>();

        protected ElevatorDoorType Child_Is_FrontOrRear { get; set; }

        public BomItem BomItem { get; set; }

        public IDictionary<string, int> ParamOrders = new Dictionary<string, int>();

        public int Loop3DNumber { get; set; }

        /// <summary>
        /// 获得某个变量的字串类型
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected string GetParameterValueStr(object parameter)
        {
            if (parameter != null)
                return parameter.ToString();
            return null;
        }

        /// <summary>
        /// Uses the indexer, so reporting the same parameter again replaces its earlier value
        /// instead of throwing. Subscribers are notified only after the dictionary is updated.
        /// </summary>
        protected void NotifyNotInRange(string parameterName, string value)
        {
            NotInRangeDic[parameterName] = value;

            if (NotificationRangeEvent != null)
            {
                NotificationRangeEvent(parameterName, value);
            }

        }

        /// <summary>
        /// Appends one copy of every TempBom row to Bom per batch, then clears TempBom. The loop
        /// compares an int with a nullable double, so a null batch copies nothing and a fractional
        /// batch rounds up: batch 2.5 runs for i = 0, 1 and 2. With batch 2, each staged row
        /// appears twice, with BatchParaName suffixed ",0" and ",1".
        /// </summary>
        protected void CopyTempBom(double? batch)
        {
            int i = 0;
            while (i < batch)
            {
                foreach (var item in TempBom.Bom)
                {
                    // CloneEntity copies property values by reference. The reasons object and the
                    // Items dictionary are replaced below so the copies do not share them with the
                    // staged row.
                    BomItem cloneBomItem = CloneEntity(item);
                    try
                    {
                        // A failed clone is swallowed, and the copy then keeps the reasons
                        // reference taken by CloneEntity.
                        cloneBomItem.UnstandardReasons = item.UnstandardReasons.Clone() as UnStandardReasons;
                    }
                    catch
                    {

                    }
                    cloneBomItem.Items = new SerializableDictionary<string, string>(item.Items);
                    cloneBomItem.BatchParaName = cloneBomItem.BatchParaName + "," + i.ToString();
                    // A non-empty ChildSuff on the target BOM overrides the material of every
                    // copied row.
                    if (!string.IsNullOrEmpty(Bom.ChildSuff))
                    {
                        cloneBomItem.Material = Bom.ChildSuff;
                    }
                    Bom.Bom.Add(cloneBomItem);
                    // Both the copy and the staged original are attached to Bom. The staged row
                    // therefore points at Bom even though it remains in TempBom until the Clear
                    // after the loop.
                    cloneBomItem.SetBom(Bom);
                    item.SetBom(Bom);
                }
                i++;
            }
            TempBom.Clear();
        }


        public string GetOriginalProperty(int propId)
        {
            // Forwards PartNumber and propId to the shared function dispatcher. A non-string
            // result makes the cast throw, while a null result passes through.
            return (string)DelegateCommonFunctionCall(FunctionId.GetOriginalProperty, new object[] { PartNumber, propId });
        }


        /// <summary>
        /// 克隆任意类型的对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static T CloneEntity<T>(T o)
        {
            // Makes a shallow copy through public properties of the static type T, not the runtime
            // type. Properties that exist only on a derived class are not copied when T is a base
            // type. T needs a public parameterless constructor for Activator.CreateInstance.
            // Reflection's SetValue throws for any public property without a setter.
            Type t = typeof(T);
            object cloneObject = Activator.CreateInstance(t);
            foreach (var tempProperty in t.GetProperties())
            {
                PropertyInfo p = t.GetProperty(tempProperty.Name);
                if (p != null)
                {
                    p.SetValue(cloneObject, tempProperty.GetValue(o, null), null);
                }
            }
            return (T)cloneObject;
        }

        protected void Settle3DLoop()
        {

        }

        /// <summary>
        /// 获取BOM
        /// </summary>
        /// <returns></returns>
        public virtual BomBase GetResult()
        {
            return Bom;
        }


        public virtual void SetParaValueShow()
        {

        }

        public virtual void SubSetParaValueShow()
        {

        }

        public virtual void ComputePNO()
        {

        }

        public virtual void ComputeFM()
        {

        }

        /// <summary>
        /// 设置此BOM为非标BOM
        /// </summary>
        /// <param name="reason">非标原因</param>
        public string SetUnStandard(string reason = null)
        {
            // Marks the whole BOM non-standard under the UNSTANDARD_SETUNSTANDARD code and also
            // raises a non-standard task item with the same reason. The method always returns
            // null.
            Bom.SetStandard(false, UNSTANDARD_SETUNSTANDARD, reason);
            OnAddNonstandardTaskItem(UNSTANDARD_SETUNSTANDARD, reason);
            return null;
        }

        public virtual void Initialize()
        {

        }

        /// <summary>
        /// Returns true when the parameter was not supplied or carries no usable value. That covers
        /// null or empty text, "NA", a comma list of only NA such as "NA,NA", and only commas such
        /// as ",,". A mixed value such as "NA," splits to "NA" and an empty entry, so it passes
        /// neither test and counts as input. A GlobalParamFlags value of "813" makes an otherwise
        /// empty value count as input.
        /// </summary>
        public bool IsNotInputParameter(string para)
        {
            if (InputParamDic == null)
            {
                return true;
            }
            if (!InputParamDic.ContainsKey(para))
            {
                return true;
            }
            string value = InputParamDic[para];
            if (string.IsNullOrEmpty(value) || value == "NA" || IsD3NA(value) || value.All(o => o == ','))
            {
                if (GlobalParamFlags.ContainsKey(para) && GlobalParamFlags[para] == "813")
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private bool IsD3NA(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            // Splits on commas so multi-valued entries are judged element by element. Every
            // element must be exactly "NA", compared case-sensitively.
            string[] _params = value.Split(new char[] { ',' });
            if (_params.All(o => o == "NA"))
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Scans the public fields of CRunItemBase that carry a DescriptionAttribute and compares
        /// each field's value, as text, with reasonValue. The first match returns its description
        /// followed by a line break. With no match, the input is returned unchanged, so unknown
        /// reasons pass through as they are.
        /// </summary>
        public static string GetAttributeDesc(string reasonValue)
        {
            StringBuilder ret = new StringBuilder();
            var cc = typeof(CRunItemBase);
            foreach (var fi in cc.GetFields())
            {
                var attr = Attribute.GetCustomAttribute(fi,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attr != null)
                {
                    if ((fi.GetValue(null) != null ? fi.GetValue(null).ToString() : string.Empty).Equals(reasonValue))
                    {
                        ret.AppendLine(attr.Description);
                        return ret.ToString();
                    }
                }
            }
            return reasonValue;
        }
        /// <summary>
        /// Evaluates funcRight twice. The first call only fills base.UnstandredPara with any
        /// non-standard parameters it reads. If any were read, bomItem is marked non-standard under
        /// USE_UNSTANDARD_PARAMTER, naming leftStr, and left is not assigned. Otherwise funcRight
        /// is evaluated again and its result assigned. The expression must therefore tolerate
        /// running twice.
        /// </summary>
        protected void SetBomItemValue<T, O>(BomItem bomItem, ref T left, Func<O> funcRight, string leftStr)
        {
            try
            {
                base.UnstandredPara.Clear();
                funcRight();
                if (base.IsHaveUnstandredPara())
                {
                    string ret_str = base.PrintUnstandredPara(leftStr);
                    bomItem.SetStandard(false, ret_str.Trim(), USE_UNSTANDARD_PARAMTER, leftStr);
                    return;
                }
                base.AssigmentValue(ref left, funcRight());
            }
            catch (Exception exc)
            {
                // Exceptions are logged with the target name and not rethrown, so left keeps its
                // previous value.
                this.Log(leftStr + "  " + exc.ToString(), "Error");
            }
            finally
            {
                // Clearing again in finally keeps parameters collected here from leaking into the
                // next evaluation, even after a return or an exception.
                UnstandredPara.Clear();
            }
        }

        #region

        public virtual void SetCADInfo()
        {

        }

        public virtual void SetCADTitleInfo()
        {

        }

        public virtual List<KeyValuePair<string, object>> GetCADPropertyDataList()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDimensionsList()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADChildStatusDataList()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADFeatureDataList()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADCompsList()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADSystemParam()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADLayer()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDrwLayer()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDrwTol()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDrwView()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDrwViewScale()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDwgNumericVal()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDwgStringVal()
        {
            return new List<KeyValuePair<string, object>>();
        }

        public virtual List<KeyValuePair<string, object>> GetCADDwgTableVal()
        {
            return new List<KeyValuePair<string, object>>();
        }


        /// <summary>
        /// 模型名字，如果为空，则用BOMNAME
        /// </summary>
        public string ModelName { get; set; }
        public string ReferenceConfiguration { get; set; }
        /// <summary>
        /// Reads RelevanceModelEx as a loose flag. Null or empty text is false, as are "N", "NO",
        /// "FALSE", "0" and "否" in any letter case. Any other text, such as "Y" or "abc", is true.
        /// Setting the property writes "YES" or "NO".
        /// </summary>
        public bool RelevanceModel
        {
            get
            {
                string value = RelevanceModelEx;
                return (!string.IsNullOrEmpty(value)) && value.ToUpper() != "N" && value.ToUpper() != "NO" && value.ToUpper() != "FALSE" && value != "0" && value.ToUpper() != "否";
            }
            set
            {
                RelevanceModelEx = value ? "YES" : "NO";
            }
        }

        public string RelevanceModelEx { get; set; }

        /// <summary>
        /// Uses the same loose flag rules as RelevanceModel, applied to EngineeringDrawingEx.
        /// </summary>
        public bool EngineeringDrawing
        {
            get
            {
                string value = EngineeringDrawingEx;
                return (!string.IsNullOrEmpty(value)) && value.ToUpper() != "N" && value.ToUpper() != "NO" && value.ToUpper() != "FALSE" && value != "0" && value.ToUpper() != "否";
            }
            set
            {
                EngineeringDrawingEx = value ? "YES" : "NO";
            }
        }

        public string EngineeringDrawingEx { get; set; }

        public bool ExpandedDrawing { get; set; }

        public IList<CADCommands> CADCommandsList { get; set; }

        #endregion

        #region list

        /// <summary>
        /// Converts a stored table into an EpdList of DynamicModel rows. Returns null for an empty
        /// table number or one missing from DataDictionary, and an empty list for a table with no
        /// rows. Each cell becomes one entry keyed by its column name.
        /// </summary>
        public EpdList ListGetTable(string tNo)
        {
            if (string.IsNullOrEmpty(tNo))
            {
                return null;
            }
            if (!DataDictionary.ContainsKey(tNo))
            {
                return null;
            }
            EpdList epdList = new EpdList();
            IList<IList<KeyValuePair<string, string>>> list = DataDictionary[tNo];
            Dictionary<string, PropertyInfo> cachedPropertyInfos = new Dictionary<string, PropertyInfo>();
            PropertyInfo[] arraypi = this.GetType().GetProperties();
            foreach (var row in list)
            {
                Dictionary<string, object> itemdictionary = new Dictionary<string, object>();
                foreach (var value in row)
                {
                    Type type;
                    // A cell value "@Name" is replaced by the matching property of this instance,
                    // compared case-insensitively. If no property matches, the cell falls through
                    // and is handled as ordinary text.
                    if (!string.IsNullOrEmpty(value.Value) && value.Value.StartsWith("@"))
                    {
                        PropertyInfo p = arraypi.FirstOrDefault(o => o.Name.ToUpper() == value.Value.Substring(1).ToUpper());
                        if (p != null)
                        {
                            itemdictionary[value.Key] = p.GetValue(this, null);
                            continue;
                        }
                    }
                    type = null;
                    // The property found for each column key is cached per call, misses included
                    // as null, so each column is looked up only once across all rows.
                    if (!cachedPropertyInfos.ContainsKey(value.Key))
                    {
                        PropertyInfo pi = arraypi.FirstOrDefault(o => o.Name.ToUpper() == value.Key.ToUpper());
                        cachedPropertyInfos[value.Key] = pi;
                    }
                    type = cachedPropertyInfos[value.Key] != null ? cachedPropertyInfos[value.Key].PropertyType : null;

                    // When a same-named property exists, its type drives ConvertValue, so a column
                    // "Width" backed by a double property is converted rather than kept as text.
                    // "NA" becomes null in both branches.
                    if (type != null)
                    {
                        itemdictionary[value.Key] = value.Value == "NA" ? null : ConvertValue(type, value.Value);
                    }
                    else
                        itemdictionary[value.Key] = value.Value == "NA" ? null : value.Value;

                }
                epdList.Add(new DynamicModel(itemdictionary));
            }
            // Clears non-standard parameters that the property reads above may have recorded.
            UnstandredPara.Clear();
            return epdList;
        }

        /// <summary>
        /// Splits indexCols on commas, dropping empty entries, so "A,,B" indexes on A and B. A null
        /// table is returned as null, and empty indexCols leaves the table unindexed.
        /// </summary>
        public EpdList ListGetTable(string tNo, string indexCols)
        {
            EpdList epdList = ListGetTable(tNo);
            if (epdList == null || string.IsNullOrEmpty(indexCols))
            {
                return epdList;
            }
            epdList.RebuildIndex(indexCols.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            return epdList;
        }

        /// <summary>
        /// 间表重建索引
        /// </summary>
        /// <param name="listPara"></param>
        /// <param name="colStr"></param>
        /// <returns></returns>
        public bool ListRebuildIndex(EpdList listPara, string colStr)
        {
            // Returns false for a null list. Otherwise the result comes from EpdList.RebuildIndex.
            if (listPara == null)
                return false;
            return listPara.RebuildIndex(colStr);
        }


        /// <summary>
        /// 排序计算
        /// </summary>
        /// <param name="listPara"></param>
        /// <param name="cols"></param>
        /// <param name="modes">指定排序顺序（NO:降序）默认为升序排序</param>
        /// <returns></returns>
        public EpdList ListSort(EpdList listPara, string cols, string modes = null)
        {
            // Returns the input instance itself when there is nothing to sort, and a new EpdList
            // otherwise. modes is read in step with cols: "NO" in any case sorts that column
            // descending, and a missing or other entry sorts it ascending. For example, cols "A,B"
            // with modes "NO" sorts A descending, then B ascending.
            if (listPara == null || listPara.Empty() || string.IsNullOrEmpty(cols))
            {
                return listPara;
            }
            string[] cols_array = cols.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] sort_array = string.IsNullOrEmpty(modes) ? new string[0] : modes.Split(new char[] { ',' });

            IOrderedEnumerable<DynamicModel> order = null;
            for (int i = 0; i < cols_array.Length; i++)
            {
                // column is declared inside the loop, so each key lambda captures its own column.
                // This matters because the ordering runs only at ToList below. Rows lacking the
                // column sort on a null key.
                var column = cols_array[i];
                bool is_descending = false;
                if (sort_array.Length <= i)
                {
                    is_descending = false;
                }
                else
                {
                    if (string.IsNullOrEmpty(sort_array[i]))
                    {
                        is_descending = false;
                    }
                    else
                    {
                        if (sort_array[i].ToUpper() == "NO")
                        {
                            is_descending = true;
                        }
                        else
                        {
                            is_descending = false;
                        }
                    }
                }
                if (order == null)
                {
                    if (is_descending)
                    {
                        order = listPara.OrderByDescending(o => o.ContainsKey(column) ? o[column] : null);
                    }
                    else
                    {
                        order = listPara.OrderBy(o => o.ContainsKey(column) ? o[column] : null);
                    }
                    continue;
                }
                if (is_descending)
                {
                    order = order.ThenByDescending(o => o.ContainsKey(column) ? o[column] : null);
                }
                else
                {
                    order = order.ThenBy(o => o.ContainsKey(column) ? o[column] : null);
                }
            }
            EpdList outEpdList = new EpdList();
            if (order != null)
            {
                outEpdList.Load(order.ToList());
            }
            return outEpdList;
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="epdList"></param>
        /// <param name="col_array"></param>
        /// <param name="value_array"></param>
        /// <returns></returns>
        public EpdList ListFindIndex(EpdList epdList, string[] col_array, string[] value_array)
        {
            if (epdList == null)
            {
                return null;
            }
            // Searches only through an existing index on exactly these columns. Without one, an
            // empty list is returned and no row scan is made, so callers must index first, for
            // example with the two-argument ListGetTable or ListRebuildIndex. A null list returns
            // null.
            if (epdList.IndexFind(col_array))
            {
                return new EpdList(epdList.FindRowsByIndex(col_array, value_array, false));
            }
            return new EpdList();
        }

        #endregion
    }
}
