/*
 * Tests the parent-to-child material suffix lookup on an EBom item, and round-trips
 * SerializableDictionary through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Xunit;

namespace RunItemBase.Tests
{
    public class SuffixAndDictionaryTests
    {
        [Fact]
        public void SelectCurSubPartSuffixTakesTheChildSuffixAtTheParentsPlace()
        {
            var eBom = new EBom();

            // P2 is second in the parent list, so the second child suffix C2 is returned and
            // stored in Bom.ChildSuff; spaces after commas are ignored.
            Assert.Equal("C2", eBom.SelectCurSubPartSuffix("P2", "P1, P2", "C1, C2"));
            Assert.Equal("C2", eBom.Bom.ChildSuff);
            // An unlisted or blank parent suffix gives an empty string. Unequal list lengths throw
            // even when the parent suffix is found.
            Assert.Equal("", eBom.SelectCurSubPartSuffix("P3", "P1,P2", "C1,C2"));
            Assert.Equal("", eBom.SelectCurSubPartSuffix(" ", "P1,P2", "C1,C2"));
            var error = Assert.Throws<Exception>(() => eBom.SelectCurSubPartSuffix("P1", "P1,P2", "C1"));
            Assert.Equal("父件材料后缀与子件材料后缀的数量不一致", error.Message);

            Assert.True(eBom.IsHaveMatSuffix("-S", "-A,-S"));
            Assert.False(eBom.IsHaveMatSuffix("-X", "-A,-S"));
            // An empty suffix counts as present.
            Assert.True(eBom.IsHaveMatSuffix("", "-A"));
        }

        [Fact]
        public void SerializableDictionaryIsWrittenAndReadBackThroughXmlSerializer()
        {
            var dictionary = new SerializableDictionary<string, List<string>>(new Dictionary<string, List<string>>
            {
                { "Width", new List<string> { "1200", "mm" } },
                { "Empty", new List<string>() },
            });
            var serializer = new XmlSerializer(typeof(SerializableDictionary<string, List<string>>));
            var writer = new StringWriter();
            serializer.Serialize(writer, dictionary);

            var back = (SerializableDictionary<string, List<string>>)serializer.Deserialize(new StringReader(writer.ToString()));

            // Key order survives the round trip, and an empty list reads back empty.
            Assert.Equal(new[] { "Width", "Empty" }, back.Keys);
            Assert.Equal(new[] { "1200", "mm" }, back["Width"]);
            Assert.Empty(back["Empty"]);
            // The root name follows XmlSerializer's naming for generic types; an empty element
            // gives an empty dictionary.
            Assert.Empty((SerializableDictionary<string, string>)new XmlSerializer(typeof(SerializableDictionary<string, string>))
                .Deserialize(new StringReader("<SerializableDictionaryOfStringString />")));
        }
    }
}
