/*
 * Defines the base run-item classes for calculation schemes, plus helper types. SCS and VTSS items
 * run a fixed pipeline: compute internal parameters, check design limits, select subparts, then
 * set CAD title and drawing info; VTSS also calls ComputeFM and exposes two events. MBOM and PBOM
 * items each create their own BomBase and run parameter computation followed by part selection.
 * The inherited Bom and IgnoreLimitCheck members link each pipeline to the shared base. The file
 * also supplies an XML-serializable dictionary, a list of non-standard reasons that converts to
 * and from XML or JSON, and result-code enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;


namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 计算方案基础类，将成为所有计算方案类的基类。
    /// </summary>
    /// <returns></returns>
    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {

    }
    /// <summary>
    /// 载人舱结构设计计算方案基类
    /// </summary>
    /// <returns></returns>
    public abstract class SCSRunItem : CRunItemBase
    {
        #region 重载虚函数
        /// <summary>
        /// 获取方法类型
        /// </summary>
        /// <returns></returns>
        public override RunItemType GetItemType()
        {
            return RunItemType.SCS;
        }
        #endregion

        #region 具体方法中需要重载的虚函数
        /// <summary>
        /// The default returns false, which Excute reads as "no limit violated", so an item that
        /// does not override this always goes on to subpart selection.
        /// </summary>
        public virtual bool CheckLimitation()
        {
            return false;
        }
        /// <summary>
        /// 计算内部参数
        /// </summary>
        public virtual void ComputeInternalParameter()
        {

        }

        /// <summary>
        /// 选择子件
        /// </summary>
        public virtual void SelectSubPart()
        {
        }

        #endregion

        /// <summary>
        /// Internal parameters are computed before the limit check, and the check runs before any
        /// subpart or CAD step, so overrides of the later steps run only after both.
        /// </summary>
        public override void Excute()
        {
            //计算内部参数
            ComputeInternalParameter();
            //检查设计限制条件
            bool canRun = CheckLimitation();
            // A true result from CheckLimitation is handled as a violated design limit, even
            // though the variable is named canRun.
            if (canRun)
            {
                // The Bom is marked non-standard before IgnoreLimitCheck is tested, so the mark
                // stays even when execution is allowed to continue.
                Bom.SetStandard(false, UNSTANDARD_CHECKLIMITATION);//不满足设计限制条件
                if (!IgnoreLimitCheck)
                {
                    // With limit checking in force, only the parameter values are shown and the
                    // method returns, so SelectSubPart, SetCADTitleInfo and SetCADInfo never run
                    // for this item.
                    this.SetParaValueShow();
                    return;
                }
            }
            //选择子件
            SelectSubPart();
            //设置标题信息
            SetCADTitleInfo();
            //设置CAD 图纸信息
            SetCADInfo();
        }
    }
    /// <summary>
    /// 模块体工程BOM类
    /// </summary>
    /// <returns></returns>
    public abstract class MBomRunItem : CRunItemBase
    {
        /// <summary>
        /// Both steps are abstract, so every concrete MBOM item must supply parameter computation
        /// and part selection for Excute to call in that order.
        /// </summary>
        public abstract void ComputeInternalParameter();
        public abstract void SelPartInfo();

        /// <summary>
        /// 主构造函数
        /// </summary>
        public MBomRunItem()
            : base()
        {
            // Each instance builds its own BomBase with itself as owner, and GetResult hands back
            // this same object.
            Bom = new BomBase(this);
        }

        #region 重载虚函数
        /// <summary>
        /// 获取方法类型
        /// </summary>
        /// <returns></returns>
        public override RunItemType GetItemType()
        {
            return RunItemType.MBOM;
        }

        /// <summary>
        /// 重载虚函数 , 功能 : 方案开始计算之前
        /// </summary>
        public override void Excute()
        {
            // Parameters are computed before part selection, and no limit check or CAD step runs
            // for this item type.
            ComputeInternalParameter();
            SelPartInfo();
        }
        /// <summary>
        /// 获取当前计算方案中选择的件信息
        /// </summary>
        /// <returns></returns>
        public override BomBase GetResult()
        {
            // Returns the live Bom created in the constructor, not a copy, so later changes by the
            // caller affect this item's result.
            return Bom;
        }
        #endregion
    }
    /// <summary>
    /// 机械分组工程BOM类
    /// </summary>
    /// <returns></returns>
    public abstract class PBomRunItem : CRunItemBase
    {
        /// <summary>
        /// As in MBomRunItem, concrete PBOM items must implement both steps, which Excute runs in
        /// order.
        /// </summary>
        public abstract void ComputeInternalParameter();
        public abstract void SelPartInfo();
        /// <summary>
        /// 主构造函数
        /// </summary>
        public PBomRunItem()
            : base()
        {
            // The same setup as MBomRunItem: the item owns a fresh BomBase from construction
            // onward.
            Bom = new BomBase(this);
        }

        #region 重载虚函数
        /// <summary>
        /// 获取方法类型
        /// </summary>
        /// <returns></returns>
        public override RunItemType GetItemType()
        {
            return RunItemType.PBOM;
        }

        /// <summary>
        /// 重载虚函数 , 功能 : 方案开始计算之前
        /// </summary>
        public override void Excute()
        {
            // Parameter computation always precedes part selection, with no limit check in
            // between.
            ComputeInternalParameter();
            SelPartInfo();
        }
        /// <summary>
        /// 获取当前计算方案中选择的件信息
        /// </summary>
        /// <returns></returns>
        public override BomBase GetResult()
        {
            return Bom;
        }
        #endregion
    }
    /// <summary>
    /// 增压泵舱设计计算方案类
    /// </summary>
    /// <returns></returns>
    public abstract class VTSSRunItem : CRunItemBase
    {
        /// <summary>
        /// 获取方法类型
        /// </summary>
        /// <returns></returns>
        public override RunItemType GetItemType()
        {
            return RunItemType.VTSS;
        }

        #region 具体方法中需要重载的虚函数
        /// <summary>
        /// Returns false by default, meaning no violated limit, so the full VTSS pipeline runs
        /// unless a subclass overrides it.
        /// </summary>
        public virtual bool CheckLimitation()
        {
            return false;
        }
        /// <summary>
        /// 计算内部参数
        /// </summary>
        public virtual void ComputeInternalParameter()
        {

        }

        /// <summary>
        /// 选择子件
        /// </summary>
        public virtual void SelectSubPart()
        {
        }

        #endregion

        /// <summary>
        /// Raised only through OnCalApvpHandler, which passes this item and the given BomItem to
        /// subscribers.
        /// </summary>
        public event Action<CRunItemBase, BomItem> CalAPVPHandler;

        /// <summary>
        /// Raised only through OnCalVtssHandler, with the same sender-and-item pair as
        /// CalAPVPHandler.
        /// </summary>
        public event Action<CRunItemBase, BomItem> CalVTSSHandler;

        /// <summary>
        /// Follows the SCS order, with ComputeFM placed after subpart selection and before the CAD
        /// title and drawing steps, so it can see the chosen subparts.
        /// </summary>
        public override void Excute()
        {
            //计算内部参数
            ComputeInternalParameter();
            //检查设计限制条件
            bool canRun = CheckLimitation();
            if (canRun)
            {
                // As in SCSRunItem, the non-standard mark is set whether or not IgnoreLimitCheck
                // later lets the pipeline continue.
                Bom.SetStandard(false, UNSTANDARD_CHECKLIMITATION);//不满足设计限制条件
                if (!IgnoreLimitCheck)
                {
                    // Returning here skips SelectSubPart, ComputeFM and both CAD steps.
                    this.SetParaValueShow();
                    return;
                }
            }

            //选择子件
            SelectSubPart();
            //调用电子世界接口
            ComputeFM();

            //设置标题信息
            SetCADTitleInfo();
            //设置CAD 图纸信息
            SetCADInfo();
        }

        protected virtual void OnCalApvpHandler(BomItem bomItem)
        {
            // The null test skips raising the event when there are no subscribers, so calling this
            // with no handlers attached does nothing.
            if (CalAPVPHandler != null)
            {
                CalAPVPHandler(this, bomItem);
            }
        }

        protected virtual void OnCalVtssHandler(BomItem bomItem)
        {
            // Works the same way as OnCalApvpHandler, but for the VTSS event.
            if (CalVTSSHandler != null)
            {
                CalVTSSHandler(this, bomItem);
            }
        }
    }

    /// <summary>
    /// 可序列化的Dictionary (实现接口 IXmlSerializable)
    /// </summary>
    /// <returns></returns>
    public class SerializableDictionary<TKey, TValue>
                : Dictionary<TKey, TValue>, IXmlSerializable
    {

        #region 主构造器
        /// <summary>
        /// 主构造器
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> dic)
        {
            // A null source gives an empty dictionary instead of an exception.
            if (dic == null)
            {
                return;
            }

            foreach (var item in dic)
            {
                // Keys are set with the indexer instead of Add, so copying never throws on a key
                // that is already present.
                this[item.Key] = item.Value;
            }
        }

        public SerializableDictionary()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Returning null is what IXmlSerializable allows when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Neither this property nor CombCondition is written by WriteXml or read by ReadXml; only
        /// the key/value pairs take part in XML.
        /// </summary>
        public string PartNumber { get; set; }

        public List<SerializableDictionary<TKey, TValue>> CombCondition { get; set; }

        /// <summary>
        /// Expects the reader on the wrapper element, with children shaped like those WriteXml
        /// produces: item elements holding a key and a value element, each with one
        /// XmlSerializer-serialized object.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty wrapper such as <Dict/> has no end tag, so after the read the method
            // returns at once without looking for one.
            bool wasEmpty = reader.IsEmptyElement;
            bool hasRead = reader.Read();

            if (wasEmpty || !hasRead)
                return;

            // Loops over item elements until the wrapper's end tag is reached, and reads one
            // key/value pair per pass.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                //开始读取Item
                reader.ReadStartElement("item");

                //开始读取Key
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                //开始读取Value
                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                //结束读取Item
                reader.ReadEndElement();
                // Skips whitespace between items, so the NodeType test in the loop sees the next
                // item or the closing tag.
                reader.MoveToContent();
                // Dictionary.Add throws if the XML contains the same key twice.
                this.Add(key, value);
            }
            // Consumes the wrapper's end tag, leaving the reader just past this dictionary for the
            // enclosing serializer.
            reader.ReadEndElement();
        }

        /// <summary>
        /// The wrapper element is written by the caller; this method writes only the item children,
        /// one for each key.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {
                //开始写Item
                writer.WriteStartElement("item");
                {
                    //开始写Key
                    writer.WriteStartElement("key");
                    // Each key and value is written as a complete XmlSerializer element inside its
                    // key or value tag, matching what ReadXml deserializes.
                    keySerializer.Serialize(writer, key);
                    writer.WriteEndElement();

                    //开始写Value
                    writer.WriteStartElement("value");
                    valueSerializer.Serialize(writer, this[key]);
                    writer.WriteEndElement();
                }
                //结束写Item
                writer.WriteEndElement();
            }
        }

    }

    /// <summary>
    /// 不满足设计条件类型列表(实现接口 ICloneable)
    /// </summary>
    public class UnStandardReasons : List<UnStandardReason>, ICloneable
    {
        /// <summary>
        /// Null or empty entries in args are dropped, so Add("L", 3, null, "x") stores a reason
        /// with the single argument "x".
        /// </summary>
        public void Add(string name, int unValue, params string[] args)
        {
            UnStandardReason reason = new UnStandardReason(name, unValue);
            if (args != null)
            {
                foreach (string arg in args)
                {
                    //参数为空不添加
                    if (!String.IsNullOrEmpty(arg))
                    {
                        reason.Args.Add(arg);
                    }
                }
            }
            this.Add(reason);
        }

        public void Add(string name, int unValue)
        {
            // Adds a reason whose Args list starts empty.
            this.Add(new UnStandardReason(name, unValue));
        }

        /// <summary>
        /// The source reasons are renamed in place and added by reference, so the passed-in list
        /// sees the new name and shares these objects.
        /// </summary>
        public void Merge(string name, UnStandardReasons reasons)
        {
            foreach (var reason in reasons)
            {
                reason.Name = name;
                this.Add(reason);
            }
        }

        public UnStandardReason GetReason(int reason)
        {
            // Matches on Value alone and returns the first hit, or null when no reason has that
            // value.
            return this.FirstOrDefault(o => o.Value == reason);
        }

        public UnStandardReason GetReason(string key, int reason)
        {
            // Both Name and Value must match; returns null when nothing matches.
            return this.FirstOrDefault(o => o.Name == key && o.Value == reason);
        }
        /// <summary>
        /// 设置参数取值不在范围内
        /// </summary>
        /// <param name="NotInRange"></param>
        public void SetNotInRange(Dictionary<string, string> NotInRange)
        {
            // A null or empty map leaves every reason unchanged.
            if (NotInRange == null || NotInRange.Count == 0)
            {
                return;
            }
            StringBuilder tmpSb = new StringBuilder();
            foreach (var item in NotInRange)
            {
                // Pairs are joined with no separator beyond the semicolon; for example, {L:5, W:3}
                // becomes "L = 5;W = 3;".
                tmpSb.Append(String.Format("{0} = {1};", item.Key, item.Value));
            }
            // The string becomes an argument only on reasons already in the list with the
            // input-parameter value; if none exist, it is discarded.
            SetReasonArgs(CRunItemBase.UNSTANDARD_INPUTPARAM, tmpSb.ToString());
        }

        /// <summary>
        /// Appends the same argument to every reason with a matching Value, not only the first.
        /// </summary>
        public void SetReasonArgs(int reason, string arg)
        {
            foreach (var r in this)
            {
                if (r.Value == reason)
                {
                    r.Args.Add(arg);
                }
            }
        }

        public bool HasReason(int reason)
        {
            foreach (var r in this)
            {
                if (r.Value == reason)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasReason(string key, int reason)
        {
            foreach (var r in this)
            {
                if (r.Name == key && r.Value == reason)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 将类转换为相关结构的XML字符串
        /// </summary>
        /// <returns></returns>
        public String GetXMLString()
        {
            // Produces <UnStandardReasons> holding one <UnStandardReason Name Value> per entry,
            // each with an <Args> child, which may be empty, listing <Arg> elements.
            XElement ues = new XElement("UnStandardReasons");
            foreach (var use in this)
            {
                XElement ue = new XElement("UnStandardReason");
                // A null Name leaves the attribute out, and GetReaon and CoverXmlTorReasons then
                // read it back as an empty string.
                ue.SetAttributeValue("Name", use.Name);
                ue.SetAttributeValue("Value", use.Value);

                XElement args = new XElement("Args");
                ue.Add(args);
                foreach (string arg in use.Args)
                {
                    XElement es = new XElement("Arg", arg);
                    args.Add(es);
                }
                ues.Add(ue);
            }
            return ues.ToString();
        }

        /// <summary>
        /// 解析不满足原因XML字符串，输出不满足原因键值对列表
        /// </summary>
        /// <param name="resonsXML"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetReaon(string resonsXML)
        {
            // Returns one pair per reason element, the name and its rendered description; it
            // returns an empty list for null or empty input or a root with another name.
            List<KeyValuePair<string, string>> KeyValues = new List<KeyValuePair<string, string>>();
            if (String.IsNullOrEmpty(resonsXML))
            {
                return KeyValues;
            }
            // XElement.Parse throws on text that is not XML; this method has no JSON fallback,
            // unlike CoverXmlTorReasons.
            XElement uses = XElement.Parse(resonsXML);
            if (uses.Name != "UnStandardReasons")
            {
                return KeyValues;
            }
            foreach (var use in uses.Elements())
            {
                XAttribute name = use.Attribute("Name");
                XAttribute value = use.Attribute("Value");
                // Each child element must have both an Args element and a Value attribute.
                var arges = use.Element("Args").Elements();
                List<object> argList = new List<object>();
                foreach (var arg in arges)
                {
                    argList.Add(arg.Value);
                }
                string tmpResult = string.Empty;
                if (argList.Count == 0)
                {
                    tmpResult = CRunItemBase.GetUnStandardDescription(value.Value);
                }
                else
                {
                    // The description is a format string filled from the arguments in order; a
                    // description "{0} too large" with the argument "L = 5;" gives "L = 5; too
                    // large".
                    tmpResult = String.Format(CRunItemBase.GetUnStandardDescription(value.Value), argList.ToArray());
                }
                var keyValue = new KeyValuePair<string, string>(name == null ? "" : name.Value, tmpResult);
                KeyValues.Add(keyValue);
            }
            return KeyValues;
        }


        /// <summary>
        /// 将XML字符串转换为类
        /// </summary>
        /// <param name="resonsXML"></param>
        /// <returns></returns>
        public static UnStandardReasons CoverXmlTorReasons(string resonsXML)
        {
            // Returns an empty list instead of throwing when the input is null or empty,
            // unparseable as both XML and JSON, or has a different root.
            var result = new UnStandardReasons();
            if (String.IsNullOrEmpty(resonsXML))
            {
                return result;
            }

            XElement tmpUses = null;


            try
            {
                tmpUses = XElement.Parse(resonsXML);
            }
            catch (Exception)
            {
                //使用json.NET解析
                try
                {
                    // Json.NET turns a JSON object with a single top-level property into an
                    // XDocument, whose root is then checked like a parsed XML root.
                    XDocument doc = Newtonsoft.Json.JsonConvert.DeserializeXNode(resonsXML);
                    resonsXML = doc.ToString();
                    tmpUses = doc.Root;
                }
                catch (Exception)
                {
                    return result;
                }
            }


            if (tmpUses.Name != "UnStandardReasons")
            {
                return result;
            }
            foreach (var use in tmpUses.Elements())
            {
                XAttribute name = use.Attribute("Name");
                XAttribute value = use.Attribute("Value");
                var arges = use.Element("Args").Elements();
                // The Value attribute must hold an integer, since int.Parse throws on anything
                // else.
                UnStandardReason r = new UnStandardReason(name == null ? "" : name.Value, int.Parse(value.Value));
                foreach (var arg in arges)
                {
                    r.Args.Add(arg.Value);
                }
                result.Add(r);
            }
            return result;
        }

        /// <summary>
        /// 设置Key的值为辅指定字符串
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            // Renames every reason in place.
            foreach (var r in this)
            {
                r.Name = name;
            }
        }
        /// <summary>
        /// 删除Key为指定name的Reason
        /// </summary>
        /// <param name="name"></param>
        public void RemoveForName(string name)
        {
            // Walks backwards so that removing an entry does not shift the indices still to be
            // visited.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].Name == name)
                {
                    this.Remove(this[i]);
                }
            }
        }

        /// <summary>
        /// Null entries are left out of the copy, and each remaining reason is cloned, so the new
        /// list shares no reason objects or Args lists with this one.
        /// </summary>
        public object Clone()
        {
            var reasons = new UnStandardReasons();
            foreach (var reason in this)
            {
                if (reason != null)
                {
                    reasons.Add(reason.Clone() as UnStandardReason);
                }
            }
            return reasons;
        }
    }

    /// <summary>
    /// 不满足设计条件(实现接口 ICloneable)
    /// </summary>
    public class UnStandardReason : ICloneable
    {
        public string Name { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// Starts as an empty list, so Add, SetReasonArgs and the XML writers can append or
        /// enumerate without a null check.
        /// </summary>
        public List<string> Args = new List<string>();

        /// <summary>
        /// Leaves Name null, which GetXMLString writes as a missing Name attribute.
        /// </summary>
        public UnStandardReason(int unValue)
        {
            Value = unValue;
        }

        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="unValue">不满足设计条件的值 对应<see cref="UnStandardReasons"/></param>
        public UnStandardReason(string name, int unValue)
        {
            Name = name;
            Value = unValue;
        }

        public object Clone()
        {
            // The copy gets its own new Args list below, so changing its arguments does not affect
            // the original.
            UnStandardReason reason = new UnStandardReason(this.Name, this.Value);
            if (this.Args != null)
            {
                reason.Args = new List<string>();
                foreach (var ar in this.Args)
                {
                    reason.Args.Add(ar);
                }
            }
            return reason;
        }
    }

    /// <summary>
    /// 属性数据类型
    /// </summary>
    public enum PropDataType
    {
        /// <summary>
        /// 布尔值
        /// </summary>
        Boolean = 1,
        /// <summary>
        /// 数字
        /// </summary>
        Number = 2,
        /// <summary>
        /// 文本
        /// </summary>
        String = 3,
        /// <summary>
        /// 条件列表
        /// </summary>
        ConditionList = 4,
        /// <summary>
        /// 字典
        /// </summary>
        Dictionary = 5,
        /// <summary>
        /// 公式，仅支持变量。可用参数取值：非变量，必须为标准C#标识符，即遵循大小写及下划线原则的合法的C#变量名，且为有效参数，否则如题错误。
        /// </summary>
        StringVariableOnly = 6,
        /// <summary>
        /// 公式，支持多个变量的混合公式，如果存在变量，必须满足标准C#的变量名遵守相关规则
        /// </summary>
        StringHasVariable = 7,

    }

    /// <summary>
    /// BomTable计算结果
    /// </summary>
    public enum BomTableComputeResult
    {
        /// <summary>
        /// Description attributes give readable text for some codes; ONE_ROW_SELECTED, QtyIsError,
        /// WTLError, WeightError and the five aliases at the end have none.
        /// </summary>
        [System.ComponentModel.Description("计算表格时使用的未赋值的中间变量")]
        USING_NOT_BE_ASSIGNMENTED_VAR = 5000,

        [System.ComponentModel.Description("Table中没有选中的行")]
        NONE_ROW_SELECTED = 5100,

        ONE_ROW_SELECTED = 5200,

        [System.ComponentModel.Description("件号后缀为NA")]
        NA_ROW_SELECTED = 5300,

        [System.ComponentModel.Description("件号后缀为_")]
        PN_IS__ = 5400,

        [System.ComponentModel.Description("选件数量为_")]
        QT_IS__ = 5500,

        [System.ComponentModel.Description("图号不匹配")]
        DRAWING_NOT_MATCH = 5600,

        /// <summary>
        /// The only negative code in this enum.
        /// </summary>
        [System.ComponentModel.Description("件号不匹配")]
        PARTNO_NOT_MATCH = -400,

        [System.ComponentModel.Description("未找到对应的DLL文件")]
        DLLFILENOFOUND= 5700,

        [System.ComponentModel.Description("未找到对应的虚拟件")]
        SOVIRTUALPARTNOFOUND = 5800,

        QtyIsError = 6200,
        WTLError = 6300,
        WeightError = 6400,
        /// <summary>
        /// NoMatch, MatchSizeError, PNError and NoDrawingNumber reuse the values 5100, 5200, 5400
        /// and 5600, so they compare equal to the earlier members with those values, and converting
        /// such a value to a name may give either member.
        /// </summary>
        NoMatch = 5100,
        MatchSizeError = 5200,
        PNError = 5400,
        NoDrawingNumber = 5600,
    }

    /// <summary>
    /// 选择件没有找到原因
    /// </summary>
    public enum ReturnReason
    {
        /// <summary>
        /// Zero is also the default value of this enum, so an unset field reads as None.
        /// </summary>
        None = 0,
        PartNotFind = 1,
        DllNotFind = 2,
        MPNull = 3,
    }
}
