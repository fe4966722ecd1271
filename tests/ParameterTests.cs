/*
 * Exercises ParameterList, ModuleParameter and GlobalParamTable through their public members with
 * xUnit assertions. Each test builds its own objects, so no state is shared between tests. Values
 * go in through AddParam, AddParams, DefaultValue or XML loading, and the tests assert on what
 * Validate, Values, DefaultValue and the other members then report. The XML tests use Save to
 * write a list into a fresh document and read it back with LoadFromXML. ModuleParameter tests wrap
 * a list and count change events, and the table tests store and look up parameters by name.
 */
using System;
using System.Xml;
using Common;
using Xunit;

namespace ZALMEZO.AnalysisCommon.Tests
{
    /// <summary>
    /// Covers range validation, adding and removing values, default-value rules, the generated
    /// description and the XML round trip of ParameterList.
    /// </summary>
    public class ParameterListTests
    {
        /// <summary>
        /// Reaches the protected global flag, which has no public accessor.
        /// </summary>
        private class GlobalParameterList : ParameterList
        {
            /// <summary>
            /// Passes the value type to the base list, as the typed ParameterList constructor does.
            /// </summary>
            public GlobalParameterList(Type type) : base(type)
            {
            }

            /// <summary>
            /// Used as the target of LoadFromXML, which fills in the value type from the XML; the
            /// round-trip test checks that ValueType comes back as double.
            /// </summary>
            public GlobalParameterList() : base()
            {
            }

            /// <summary>
            /// Lets the XML tests set the flag before saving and check it after loading.
            /// </summary>
            public bool IsGlobal
            {
                get { return isGlobalParameterList; }
                set { isGlobalParameterList = value; }
            }
        }

        /// <summary>
        /// Builds a double list named Gain whose first two values serve as the bounds; range mode
        /// is on without being set here, and the bounds may come in either order.
        /// </summary>
        private static ParameterList RangeList(double min, double max)
        {
            ParameterList list = new ParameterList(typeof(double)) { Name = "Gain" };
            list.AddParam(min);
            list.AddParam(max);
            return list;
        }

        [Fact]
        public void Validate_InRangeMode_AcceptsValuesBetweenFirstTwoBounds()
        {
            ParameterList list = RangeList(0, 10);
            // Both bounds are inclusive: the int 0 and 10.0 pass, while 10.5 and -1 fall outside
            // 0..10.
            Assert.True(list.Validate(0));
            Assert.True(list.Validate(10.0));
            Assert.False(list.Validate(10.5));
            Assert.False(list.Validate(-1));
            // With the bounds given as 10 then 0, the range is still 0..10, so 5.0 passes.
            Assert.True(RangeList(10, 0).Validate(5.0));

            // A range list with a single value has no second bound, and it rejects even that
            // value.
            ParameterList single = new ParameterList(typeof(double));
            single.AddParam(1.0);
            Assert.False(single.Validate(1.0));

            // With range mode off, Validate accepts 99.0 although the list holds only 1.0.
            single.IsRangeParameter = false;
            Assert.True(single.Validate(99.0));
        }

        [Fact]
        public void AddParam_ConvertsToListType_AndRefusesDuplicatesAndBadValues()
        {
            ParameterList list = new ParameterList(typeof(double));
            // The int 5 is stored as a double, so the later 5.0 counts as a duplicate and is
            // refused; "abc" cannot be converted and is refused, which leaves one value.
            Assert.True(list.AddParam(5));
            Assert.IsType<double>(list.Values[0]);
            Assert.False(list.AddParam(5.0));
            Assert.False(list.AddParam("abc"));
            Assert.Equal(1, list.Count);
        }

        [Fact]
        public void AddParams_ReplacesAll_AndRefusesMixedBatch()
        {
            ParameterList list = RangeList(0, 10);
            // The pair 1.0, 2.0 replaces the bounds 0 and 10; the batch holding "x" is refused as
            // a whole and leaves 1.0, 2.0 in place.
            Assert.True(list.AddParams(1.0, 2.0));
            Assert.False(list.AddParams(3.0, "x"));
            Assert.Equal(new object[] { 1.0, 2.0 }, list.Values.ToArray());
        }

        [Fact]
        public void RemoveAndClear()
        {
            ParameterList list = RangeList(1, 2);
            list.AddParam(3.0);
            // The list holds 1.0, 2.0, 3.0. The string "1" matches nothing, the boxed 1.0 removes
            // by value, the int 0 removes by index (now 2.0), and index 5 is out of range.
            Assert.False(list.RemoveParam("1"));
            Assert.True(list.RemoveParam((object)1.0));
            Assert.True(list.RemoveParam(0));
            Assert.False(list.RemoveParam(5));
            Assert.Equal(new object[] { 3.0 }, list.Values.ToArray());
            // ClearParams returns true when it removed values and false on an already empty list.
            Assert.True(list.ClearParams());
            Assert.Equal(0, list.Count);
            Assert.False(new ParameterList(typeof(double)).ClearParams());
        }

        [Fact]
        public void Values_AreSortedWhenRead()
        {
            // Values added as 3, 1, 2 are read back as 1, 2, 3.
            ParameterList list = RangeList(3, 1);
            list.AddParam(2.0);
            Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, list.Values.ToArray());
        }

        [Fact]
        public void DefaultValue_IsRangeChecked_AndFallsBackToFirstValue()
        {
            ParameterList list = RangeList(4, 10);
            // 20.0 lies outside 4..10, so the default falls back to the first value, 4.0; 5.0 lies
            // inside and is kept.
            list.DefaultValue = 20.0;
            Assert.Equal(4.0, list.DefaultValue);
            list.DefaultValue = 5.0;
            Assert.Equal(5.0, list.DefaultValue);

            // With range mode off, a string list accepts any default, even one it does not hold.
            ParameterList valueList = new ParameterList(typeof(string)) { IsRangeParameter = false };
            valueList.DefaultValue = "anything";
            Assert.Equal("anything", valueList.DefaultValue);
        }

        [Fact]
        public void DefaultValue_OfEnumList_KeepsOnlyMemberNames()
        {
            // A list typed by an enum reports itself as an enum list and keeps a default only when
            // it names an enum member; "Sideways" is ignored and "hind" stays.
            ParameterList list = new ParameterList(typeof(ExecutionSequence));
            Assert.True(list.IsEnumParameterList);
            list.DefaultValue = "hind";
            Assert.Equal("hind", list.DefaultValue);
            list.DefaultValue = "Sideways";
            Assert.Equal("hind", list.DefaultValue);
        }

        [Fact]
        public void Description_IsBuiltFromNameWhenMissing()
        {
            ParameterList list = new ParameterList(typeof(int)) { Name = "Lines" };
            // With no Description set, reading it returns elemDescription, a hyphen and the list's
            // Name.
            Assert.Equal(CommonConstant.elemDescription + "-Lines", list.Description);
        }

        /// <summary>
        /// Writes the list into a Param root element of a new document and returns that element, so
        /// tests can inspect it or pass it to LoadFromXML.
        /// </summary>
        private static XmlElement Save(ParameterList list)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement node = doc.CreateElement("Param");
            doc.AppendChild(node);
            list.SaveToXML(node);
            return node;
        }

        [Fact]
        public void Xml_RoundTripsRangeList()
        {
            // Sets every field that the XML carries, including the global flag and the
            // description, so the loaded copy can be compared field by field; the default 0.5 lies
            // inside 0.25..1.0.
            GlobalParameterList list = new GlobalParameterList(typeof(double)) { Name = "Gain", IsGlobal = true, Description = "gain of new data" };
            list.AddParam(0.25);
            list.AddParam(1.0);
            list.DefaultValue = 0.5;

            GlobalParameterList loaded = new GlobalParameterList();
            loaded.LoadFromXML(Save(list));
            Assert.Equal("Gain", loaded.Name);
            Assert.True(loaded.IsRangeParameter);
            Assert.True(loaded.IsGlobal);
            Assert.Equal(typeof(double), loaded.ValueType);
            Assert.Equal(0.5, loaded.DefaultValue);
            Assert.Equal(new object[] { 0.25, 1.0 }, loaded.Values.ToArray());
            Assert.Equal("gain of new data", loaded.Description);
        }

        [Fact]
        public void Xml_RoundTripsStringValueList()
        {
            // No default is set here, yet the loaded default is "Hanning", the first value added
            // rather than the first one in the sorted Values.
            ParameterList list = new ParameterList(typeof(string)) { Name = "Window", IsRangeParameter = false };
            list.AddParam("Hanning");
            list.AddParam("Flat Top");

            // Loading into GlobalParameterList shows that the flag comes back false when the
            // source list was not global.
            GlobalParameterList loaded = new GlobalParameterList();
            loaded.LoadFromXML(Save(list));
            Assert.Equal("Window", loaded.Name);
            Assert.False(loaded.IsRangeParameter);
            Assert.False(loaded.IsGlobal);
            Assert.Equal(typeof(string), loaded.ValueType);
            Assert.Equal("Hanning", loaded.DefaultValue);
            Assert.Equal(new object[] { "Flat Top", "Hanning" }, loaded.Values.ToArray());
            Assert.Equal(list.Description, loaded.Description);
        }

        [Fact]
        public void Xml_EnumListSavesNoValues()
        {
            // An enum list writes no range element; on loading, the type and the default come
            // back, but Count is 0 and Values is null.
            ParameterList list = new ParameterList(typeof(ExecutionSequence)) { Name = "Sequence" };
            list.DefaultValue = ExecutionSequence.Hind;
            XmlElement node = Save(list);
            Assert.Null(node.SelectSingleNode(CommonConstant.elemParamRange));

            ParameterList loaded = new ParameterList();
            loaded.LoadFromXML(node);
            Assert.Equal(typeof(ExecutionSequence), loaded.ValueType);
            Assert.Equal(ExecutionSequence.Hind, loaded.DefaultValue);
            Assert.Equal(0, loaded.Count);
            Assert.Null(loaded.Values);
        }

        [Fact]
        public void Xml_MissingAttributeAndChildLeaveFieldsAsTheyWere()
        {
            XmlDocument doc = new XmlDocument();
            // Hand-written XML with a name, type, default and range but no range-mode or
            // description entries; the text "400,800" is read as two Int32 values.
            doc.LoadXml("<Param " + CommonConstant.attrParamName + "='Lines'>"
                + "<" + CommonConstant.elemParamType + ">System.Int32</" + CommonConstant.elemParamType + ">"
                + "<" + CommonConstant.elemParamDefaultValue + ">400</" + CommonConstant.elemParamDefaultValue + ">"
                + "<" + CommonConstant.elemParamRange + ">400,800</" + CommonConstant.elemParamRange + ">"
                + "</Param>");
            // Fields set beforehand that the XML does not mention keep their values: range mode
            // stays off and the description stays "kept".
            ParameterList loaded = new ParameterList { IsRangeParameter = false, Description = "kept" };
            loaded.LoadFromXML(doc.DocumentElement);
            Assert.False(loaded.IsRangeParameter);
            Assert.Equal("kept", loaded.Description);
            Assert.Equal(400, loaded.DefaultValue);
            Assert.Equal(new object[] { 400, 800 }, loaded.Values.ToArray());
        }
    }

    /// <summary>
    /// Covers value assignment, the change event and equality of ModuleParameter.
    /// </summary>
    public class ModuleParameterTests
    {
        [Fact]
        public void Value_StoresValidValue_AndRaisesOnce()
        {
            ParameterList list = new ParameterList(typeof(double)) { Name = "Gain" };
            list.AddParams(0.0, 1.0);
            // DisplayName comes from the list's Name, and the first Value is 0.0, the list's first
            // value.
            ModuleParameter mp = new ModuleParameter(list, false);
            Assert.Equal("Gain", mp.DisplayName);
            Assert.Equal(0.0, mp.Value);

            int raised = 0;
            mp.ParameterValueChanged += delegate (IModuleParameter changed)
            {
                Assert.Same(mp, changed);
                raised++;
            };
            // A valid new value is stored and raises the event exactly once, passing the parameter
            // itself.
            mp.Value = 0.25;
            Assert.Equal(0.25, mp.Value);
            Assert.Equal(1, raised);

            // Neither the null nor the string "0.25", which converts to the current value, raises
            // the event, and the value ends at 0.25.
            mp.Value = null;
            mp.Value = "0.25";
            Assert.Equal(0.25, mp.Value);
            Assert.Equal(1, raised);

            // 2.0 lies outside 0..1, so the setter throws ArgumentException and both the value and
            // the event count stay unchanged.
            Assert.Throws<ArgumentException>(() => mp.Value = 2.0);
            Assert.Equal(0.25, mp.Value);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void Equals_ComparesNameAndValue()
        {
            // Equality and the hash code follow both the name and the value: the same pair
            // compares equal, and changing either one breaks equality.
            ModuleParameter gain = new ModuleParameter("Gain", 0.5);
            Assert.Equal(gain, new ModuleParameter("Gain", 0.5));
            Assert.Equal(gain.GetHashCode(), new ModuleParameter("Gain", 0.5).GetHashCode());
            Assert.NotEqual(gain, new ModuleParameter("Gain", 0.25));
            Assert.NotEqual(gain, new ModuleParameter("Offset", 0.5));
        }
    }

    /// <summary>
    /// Covers adding, finding, removing and clearing entries of GlobalParamTable by name.
    /// </summary>
    public class GlobalParamTableTests
    {
        /// <summary>
        /// Wraps a non-range list of the value's runtime type whose default is the given value.
        /// </summary>
        private static ModuleParameter Parameter(string name, object value)
        {
            ParameterList list = new ParameterList(value.GetType()) { Name = name, IsRangeParameter = false };
            list.DefaultValue = value;
            return new ModuleParameter(list, true);
        }

        [Fact]
        public void Table_AddsFindsAndRemovesByName()
        {
            GlobalParamTable table = new GlobalParamTable();
            ModuleParameter blockSize = Parameter("Block Size", 1024);
            Assert.True(table.AddModuleParameter(blockSize));
            Assert.True(table.AddModuleParameter(Parameter("Overlap", 0.5)));
            // Names must be unique whatever the value, both for list-based parameters and for
            // those made from a name and a value.
            Assert.False(table.AddModuleParameter(Parameter("Block Size", 2048)));
            Assert.True(table.AddModuleParameter(new ModuleParameter("Lines", 400)));
            Assert.False(table.AddModuleParameter(new ModuleParameter("Lines", 800)));

            Assert.Equal(3, table.Count);
            // Lookup returns the stored instance itself, and an unknown name gives null.
            Assert.Same(blockSize, table.GetModuleParameter("Block Size"));
            Assert.Null(table.GetModuleParameter("Window"));
            Assert.True(table.IsExist("Overlap"));
            Assert.Contains(blockSize, table.ModuleParameters);

            // Removal by name succeeds once and fails on the second attempt; clearing a non-empty
            // table returns true.
            Assert.True(table.RemoveParamList("Overlap"));
            Assert.False(table.RemoveParamList("Overlap"));
            Assert.False(table.IsExist("Overlap"));
            Assert.True(table.ClearModuleParameters());
            Assert.Equal(0, table.Count);
        }
    }
}
