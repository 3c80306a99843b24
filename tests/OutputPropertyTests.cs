/*
 * Tests DbPropertyInfo, which maps an output property to a value on a BomBase or a BomItem. When
 * IsCorrespondMember is set, BomMemberName names a member; otherwise it names an Items entry or a
 * table in TableParamListContainer, chosen by MemberDataType. MergeBomBaseValue copies from a
 * source bom only for output or constant types. ValueConvertToType turns table values into
 * database types. The type predicates and SpecialPropId.IsSpecialPropId are checked for sample
 * cases.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Xunit;

namespace RunItemBase.Tests
{
    public class OutputPropertyTests
    {
        /// <summary>
        /// Fills one member, one Items entry and one table cell, so each lookup route has a value
        /// to read.
        /// </summary>
        private static BomBase FilledBom(double weight, string item, string cell)
        {
            BomBase bom = new TestRunItem().Bom;
            bom.Weight = weight;
            bom.Items["Color"] = item;
            bom.AddToTableParamListContainer("Holes", "H1", cell);
            return bom;
        }

        [Fact]
        public void FetchValueReadsAMemberAnItemOrATableOfABomAndOfABomItem()
        {
            BomBase bom = FilledBom(12.5, "RED", "10");
            BomItem bomItem = bom.NewBomItem();
            bomItem.PartNumber = "P-1";
            bomItem.Items["Color"] = "BLUE";
            bomItem.AddToTableParamListContainer("Holes", "H2", "20");

            // The member name is matched against the Weight property despite the different case.
            var member = new DbPropertyInfo { IsCorrespondMember = true, BomMemberName = "WEIGHT" };
            var itemValue = new DbPropertyInfo { BomMemberName = "Color", MemberDataType = (int)PropDataType.String };
            var table = new DbPropertyInfo { BomMemberName = "Holes", MemberDataType = (int)PropDataType.Dictionary };

            Assert.Equal(12.5, member.FetchValue(bom));
            Assert.Equal("P-1", new DbPropertyInfo { IsCorrespondMember = true, BomMemberName = "PartNumber" }.FetchValue(bomItem));
            Assert.Equal("RED", itemValue.FetchValue(bom));
            // The same Items name reads a different value on the bom and on the item.
            Assert.Equal("BLUE", itemValue.FetchValue(bomItem));
            Assert.Equal("10", ((SerializableDictionary<string, string>)table.FetchValue(bom))["H1"]);
            Assert.Equal("20", ((SerializableDictionary<string, string>)table.FetchValue(bomItem))["H2"]);
            // An unknown non-member name reads as null, while an unknown member on the bom throws
            // with this message.
            Assert.Null(new DbPropertyInfo { BomMemberName = "None" }.FetchValue(bomItem));

            var error = Assert.Throws<Exception>(() => new DbPropertyInfo { IsCorrespondMember = true, BomMemberName = "None" }.FetchValue(bom));
            Assert.Equal("在BomBase中没有找到成员属性None的值", error.Message);
        }

        [Fact]
        public void MergeBomBaseValueCopiesOnlyOutputAndConstantValues()
        {
            BomBase source = FilledBom(12.5, "RED", "10");
            BomBase target = FilledBom(1, "GREEN", "0");

            // Output and constant types are copied, while a Boolean type leaves target's "GREEN"
            // alone until the Output call below.
            new DbPropertyInfo { IsCorrespondMember = true, BomMemberName = "WEIGHT", MemberDataType = (int)DbDataType.Output }.MergeBomBaseValue(target, source);
            new DbPropertyInfo { BomMemberName = "Holes", MemberDataType = (int)DbDataType.Constant }.MergeBomBaseValue(target, source);
            new DbPropertyInfo { BomMemberName = "Color", MemberDataType = (int)PropDataType.Boolean }.MergeBomBaseValue(target, source);

            Assert.Equal(12.5, target.Weight);
            Assert.Equal("10", target.TableParamListContainer["Holes"]["H1"]);
            Assert.Equal("GREEN", target.Items["Color"]);

            new DbPropertyInfo { BomMemberName = "Color", MemberDataType = (int)DbDataType.Output }.MergeBomBaseValue(target, source);
            Assert.Equal("RED", target.Items["Color"]);
        }

        [Fact]
        public void ValueConvertToTypeConvertsTableTextToTheDatabaseType()
        {
            var number = new DbPropertyInfo { MemberDataType = (int)PropDataType.Number };

            // Text and numbers convert to nullable or plain targets, and a number becomes text as
            // "2.5". "NA" becomes "", and null stays null even for int.
            Assert.Equal(2.5m, number.ValueConvertToType(typeof(decimal?), "2.5"));
            Assert.Equal(2.5, number.ValueConvertToType(typeof(double), "2.5"));
            Assert.Equal(3, number.ValueConvertToType(typeof(int?), 3.0));
            Assert.Equal(true, number.ValueConvertToType(typeof(bool), "True"));
            Assert.Equal("2.5", number.ValueConvertToType(typeof(string), 2.50));
            Assert.Equal("", number.ValueConvertToType(typeof(string), "NA"));
            Assert.Null(number.ValueConvertToType(typeof(int), null));

            // The failure message names the property's data type and the target type.
            var error = Assert.Throws<Exception>(() => number.ValueConvertToType(typeof(int), "abc"));
            Assert.Equal("无法将数据类型Number转换为Int32", error.Message);
            Assert.Throws<Exception>(() => number.ValueConvertToType(typeof(Guid), "abc"));
        }

        [Fact]
        public void TypePredicatesAndSpecialPropertyIds()
        {
            // ConditionList counts as a dictionary type and StringVariableOnly as a string type.
            Assert.True(new DbPropertyInfo { MemberDataType = (int)PropDataType.ConditionList }.IsDictionaryType());
            Assert.True(new DbPropertyInfo { MemberDataType = (int)PropDataType.StringVariableOnly }.IsStringType());
            Assert.True(new DbPropertyInfo { MemberDataType = (int)PropDataType.Number }.IsNumber());
            Assert.True(new DbPropertyInfo { MemberDataType = (int)PropDataType.Boolean }.IsBool());
            Assert.False(new DbPropertyInfo { MemberDataType = (int)PropDataType.Number }.IsBool());

            Assert.True(SpecialPropId.IsSpecialPropId(SpecialPropId.Part_InputParam));
            Assert.False(SpecialPropId.IsSpecialPropId(SpecialPropId.Part_PartNumber));
        }
    }
}
