/*
 * Tests ModuleCommon's shared behaviour through the example averaging module and two private
 * subclasses: one exposes protected members, and one is a different module kind. Table, Wired and
 * Feed build a module with a global Block Size, a native input and an owned output, and put frames
 * into a buffer. The cases cover readiness, parameter registration and global sharing, CopyFrom,
 * naming, buffer allocation, the output description, units and the native signal search, plus one
 * run of the example program with redirected console streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using ZALMEZO.AnalysisCommon.Example;
using ZALMEZO.RecordingInterface;
using Xunit;

namespace ZALMEZO.AnalysisCommon.Tests
{
    public class ModuleTests
    {
        /// <summary>
        /// Reaches the protected members that the example's module does not call for these cases.
        /// </summary>
        private class ProbeModule : ExponentialAverageModule
        {
            /// <summary>
            /// The ref passes through so that the caller's reference can be swapped for the table's
            /// shared instance, as the global parameter test checks.
            /// </summary>
            public void Add(ref IModuleParameter mp)
            {
                AddModuleParam(ref mp);
            }

            public int BlockSize
            {
                get { return GetSpectrumBlockSize(); }
            }

            public ISignal NativeSignal()
            {
                return GetNativeSignal(this);
            }
        }

        private class OtherKindModule : ModuleCommon
        {
            protected override void InitializeModuleProperty()
            {
                property.Name = "Other";
            }

            public override void Operation()
            {
            }
        }

        private static GlobalParamTable Table(int blockSize)
        {
            GlobalParamTable table = new GlobalParamTable();
            ParameterList list = new ParameterList(typeof(int)) { Name = "Block Size", IsRangeParameter = false };
            list.DefaultValue = blockSize;
            table.AddModuleParameter(new ModuleParameter(list, true));
            return table;
        }

        /// <summary>
        /// Block Size and the input buffer size are set equal, so one full buffer is one frame. The
        /// output has a parent module but no buffer until AllocateBuffer runs.
        /// </summary>
        private static T Wired<T>(T module, int bufferSize, ISignal signal) where T : ModuleCommon
        {
            module.GlobalParamTable = Table(bufferSize);
            module.Inputs.Add(new DataSource { Name = "Mic 1", IsNativeSource = true, RelatedSignal = signal, BufferAttribute = new DataSourceBufferAttribute(bufferSize) });
            module.Outputs.Add(new DataSource { Name = "AVG(Mic 1)", ParentModule = module });
            return module;
        }

        /// <summary>
        /// CurrentSize takes the frame's length, so fewer values than the buffer holds leave the
        /// input not ready.
        /// </summary>
        private static void Feed(DataSourceBufferAttribute buffer, params double[] frame)
        {
            frame.CopyTo(buffer.Buffer, 0);
            buffer.CurrentSize = frame.Length;
        }

        [Fact]
        public void Operation_AveragesFrames_OnlyWhenInputBufferIsFull()
        {
            ExponentialAverageModule module = Wired(new ExponentialAverageModule(), 2, new Signal());
            DataSourceBufferAttribute input = module.Inputs[0].BufferAttribute;
            // Nothing has been fed yet, so Operation stops before allocating and there is no
            // output buffer.
            module.Operation();
            Assert.Null(module.GetOutputBufferAttribute(0));

            Feed(input, 4, 8);
            module.Operation();
            Feed(input, 8, 0);
            module.Operation();
            // The first frame is taken whole, and the second is weighted by the default gain 0.25:
            // 4 + 0.25*(8 - 4) = 5 and 8 + 0.25*(0 - 8) = 6.
            Assert.Equal(new double[] { 5, 6 }, module.Outputs[0].BufferAttribute.Buffer);

            // A short frame and then a missing input buffer are both skipped, so the count stays
            // at 2.
            Feed(input, 1);
            module.Operation();
            module.Inputs[0].BufferAttribute = null;
            module.Operation();
            Assert.Equal(2, module.FrameCount);
        }

        [Fact]
        public void Example_PrintsAveragedFrames_AndSkipsWrongLengths()
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // The second line holds only 2 numbers, so it is reported as not ready, and the
                // third line becomes frame 2.
                Console.SetIn(new StringReader("1 2 3 4\n1 2\n5 6 7 8\n"));
                Console.SetOut(output);
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            string[] lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("AVG(Mic 1): X in s, Y in Pa, frame size 4", lines[0]);
            Assert.Equal("frame 1: 1 2 3 4", lines[1]);
            Assert.Contains("input not ready", lines[2]);
            Assert.Equal("frame 2: 2 3 4 5", lines[3]);
        }

        [Fact]
        public void AddModuleParam_ListsOnce_AndForwardsChanges()
        {
            ProbeModule module = new ProbeModule();
            IModuleParameter gain = Assert.Single(module.Parameters);
            List<ModuleParameterChangedEventArgs> raised = new List<ModuleParameterChangedEventArgs>();
            module.ParameterValueChanged += (sender, e) => raised.Add(e);
            // Adding the same parameter again, or a null one, leaves the list at its one entry.
            module.Add(ref gain);
            IModuleParameter none = null;
            module.Add(ref none);
            Assert.Single(module.Parameters);

            // A value change reaches the module's ParameterValueChanged with the module and the
            // parameter as arguments.
            gain.Value = 0.5;
            ModuleParameterChangedEventArgs args = Assert.Single(raised);
            Assert.Same(module, args.Module);
            Assert.Same(gain, args.ModuleParameter);
        }

        private static IModuleParameter WindowParameter()
        {
            ParameterList list = new ParameterList(typeof(string)) { Name = "Window", IsRangeParameter = false };
            list.DefaultValue = "Hanning";
            return new ModuleParameter(list, true);
        }

        [Fact]
        public void GlobalParameter_IsOneInstanceAcrossModulesSharingATable()
        {
            GlobalParamTable table = new GlobalParamTable();
            ProbeModule first = new ProbeModule { GlobalParamTable = table };
            ProbeModule second = new ProbeModule { GlobalParamTable = table };
            IModuleParameter a = WindowParameter();
            IModuleParameter b = WindowParameter();
            first.Add(ref a);
            // With a shared table, the second Add swaps b for the instance the first module
            // registered, a.
            second.Add(ref b);
            Assert.Same(a, b);
            Assert.Same(a, table.GetModuleParameter("Window"));

            int raised = 0;
            second.ParameterValueChanged += (sender, e) => raised++;
            // The second module sees the change at index 1, after its Gain, and raises its event
            // once.
            a.Value = "Flat Top";
            Assert.Equal("Flat Top", second.Parameters[1].Value);
            Assert.Equal(1, raised);

            // Without a table a global parameter stays the module's own.
            IModuleParameter c = WindowParameter();
            IModuleParameter original = c;
            new ProbeModule().Add(ref c);
            Assert.Same(original, c);
        }

        [Fact]
        public void GetSpectrumBlockSize_ReadsBlockSize()
        {
            ProbeModule module = new ProbeModule { GlobalParamTable = Table(512) };
            Assert.Equal(512, module.BlockSize);
            module.GlobalParamTable = new GlobalParamTable();
            // A table without Block Size gives 0.
            Assert.Equal(0, module.BlockSize);
        }

        [Fact]
        public void CopyFrom_CopiesParametersAndSources_OfTheSameKindOnly()
        {
            Signal signal = new Signal();
            ExponentialAverageModule src = Wired(new ExponentialAverageModule(), 4, signal);
            src.Inputs[0].Name = "Mic 2";
            src.Parameters[0].Value = 0.75;
            ExponentialAverageModule dst = Wired(new ExponentialAverageModule(), 8, null);
            // Kept to show that CopyFrom leaves the destination's own buffer in place.
            DataSourceBufferAttribute dstBuffer = dst.Inputs[0].BufferAttribute;

            // Parameter values and input descriptions come across. The input buffer and the
            // output's parent module stay the destination's own.
            Assert.True(dst.CopyFrom(src));
            Assert.Equal(0.75, dst.Parameters[0].Value);
            Assert.Equal("Mic 2", dst.Inputs[0].Name);
            Assert.Same(signal, dst.Inputs[0].RelatedSignal);
            Assert.Same(dstBuffer, dst.Inputs[0].BufferAttribute);
            Assert.Same(dst, dst.Outputs[0].ParentModule);

            Assert.NotEqual(Guid.Empty, dst.ModuleGuid);
            // CopyFrom returns false both for a module of another kind and for an unwired module
            // of the same kind.
            Assert.False(dst.CopyFrom(Wired(new OtherKindModule(), 4, signal)));
            Assert.False(dst.CopyFrom(new ExponentialAverageModule()));
        }

        [Fact]
        public void OutputNaming()
        {
            ExponentialAverageModule module = new ExponentialAverageModule();
            // The name is the abbreviation with the input names joined by commas inside brackets.
            // With no inputs it is null.
            Assert.Equal("AVG(a,b)", module.GetOutputName(new List<string> { "a", "b" }, 0));
            Assert.Null(module.GetOutputName(new List<string>(), 0));
            Assert.Equal("AVG", module.GetOutputDisplayNamePrefix(0));
            Assert.Equal("Exponential Average", module.ToString());
            // Matched outer brackets are stripped repeatedly, and an unmatched one stays.
            Assert.Equal("a", module.TrimBrackets("((a))"));
            Assert.Equal("(a", module.TrimBrackets("(a"));
            Assert.Null(module.TrimBrackets(null));
        }

        [Fact]
        public void Buffers_FollowTheFirstInputsSize()
        {
            ExponentialAverageModule module = Wired(new ExponentialAverageModule(), 8, null);
            // The output block size follows the first input's buffer, and a second AllocateBuffer
            // keeps the same buffer. Output 1 does not exist, so its buffer is null.
            Assert.Equal(8, module.GetOutputBlockSize(0));
            Assert.True(module.AllocateBuffer());
            DataSourceBufferAttribute allocated = module.GetOutputBufferAttribute(0);
            Assert.Equal(8, allocated.BufferSize);
            module.AllocateBuffer();
            Assert.Same(allocated, module.GetOutputBufferAttribute(0));
            Assert.Null(module.GetOutputBufferAttribute(1));

            // Without an input buffer the size falls back to 1024, and AllocateBuffer then
            // replaces the 8-sample buffer.
            module.Inputs[0].BufferAttribute = null;
            Assert.Equal(1024, module.GetOutputBlockSize(0));
            module.AllocateBuffer();
            Assert.Equal(1024, module.GetOutputBufferAttribute(0).BufferSize);
        }

        [Fact]
        public void OutputSignalAttribute_DescribesOutputFromInputSignal()
        {
            Signal signal = new Signal();
            signal.Properties.xUnit = "s";
            signal.Properties.yUnit = "Pa";
            signal.Properties.xStep = 0.001;
            signal.Properties.zStep = 0.5;
            signal.Properties.defaultOffsetY = 0.1;
            signal.SetQuantity(1, "Sound pressure");
            ExponentialAverageModule module = Wired(new ExponentialAverageModule(), 8, signal);

            // When the signal has no dimensions, the output gets new X and Y dimensions, X with a
            // time exponent of 1, and none for Z. A zero defaultFactorY comes out as 1, while the
            // offset passes through.
            SignalAttribute attr = module.GetOutputSignalAttribute(0);
            Assert.Equal(SignalType.ANALYSIS, attr.SignalType);
            Assert.Equal("AVG(Mic 1)", attr.SignalName);
            Assert.Equal("s", attr.XUnit);
            Assert.Equal("Pa", attr.YUnit);
            Assert.Equal("Sound pressure", attr.YQuantity);
            Assert.Equal(0.001, attr.XStep);
            Assert.Equal(0.5, attr.ZStep);
            Assert.Equal(8, attr.FrameSize);
            Assert.Equal(0, attr.ModuleOutputIndex);
            Assert.Equal(1, Assert.IsType<NVHPhysicalDimension>(attr.PhyDimX).TimeExp);
            Assert.IsType<NVHPhysicalDimension>(attr.PhyDimY);
            Assert.Null(attr.PhyDimZ);
            Assert.Equal(1, attr.DefaultFactorY);
            Assert.Equal(0.1, attr.DefaultOffsetY);

            AoPhysicalDimension x = new AoPhysicalDimension();
            AoPhysicalDimension y = new AoPhysicalDimension();
            signal.SetPhysicDimension(0, x);
            signal.SetPhysicDimension(1, y);
            signal.Properties.defaultFactorY = 2.5;
            // Once the signal supplies dimensions and a factor, the same instances and the same
            // value are passed on.
            attr = module.GetOutputSignalAttribute(0);
            Assert.Same(x, attr.PhyDimX);
            Assert.Same(y, attr.PhyDimY);
            Assert.Equal(2.5, attr.DefaultFactorY);
        }

        [Fact]
        public void UpdateOutputSignalUnit_CopiesEachDimension()
        {
            Signal signal = new Signal();
            SignalProperties p = signal.Properties;
            p.xUnit = "Hz";
            p.CurFactorX = 2;
            p.CurOffsetX = 3;
            p.yUnit = "Pa";
            p.CurFactorY = 4;
            p.CurOffsetY = 5;
            p.zUnit = "s";
            p.CurFactorZ = 6;
            p.CurOffsetZ = 7;
            ExponentialAverageModule module = Wired(new ExponentialAverageModule(), 4, signal);

            SignalProperties outX = new SignalProperties();
            // The axis 0, 1 or 2 picks which unit, factor and offset are copied, and the other
            // axes stay untouched.
            module.UpdateOutputSignalUnit(0, 0, outX);
            Assert.Equal(("Hz", 2.0, 3.0), (outX.xUnit, outX.CurFactorX, outX.CurOffsetX));
            Assert.Null(outX.yUnit);

            SignalProperties outY = new SignalProperties();
            module.UpdateOutputSignalUnit(0, 1, outY);
            Assert.Equal(("Pa", 4.0, 5.0), (outY.yUnit, outY.CurFactorY, outY.CurOffsetY));

            SignalProperties outZ = new SignalProperties();
            module.UpdateOutputSignalUnit(0, 2, outZ);
            Assert.Equal(("s", 6.0, 7.0), (outZ.zUnit, outZ.CurFactorZ, outZ.CurOffsetZ));
        }

        [Fact]
        public void GetNativeSignal_FollowsNonNativeInputUpstream()
        {
            Signal signal = new Signal();
            ProbeModule upstream = Wired(new ProbeModule(), 4, signal);
            ProbeModule downstream = new ProbeModule();
            // A non-native input without a signal leads to its parent module, whose native input
            // holds the signal.
            downstream.Inputs.Add(new DataSource { IsNativeSource = false, ParentModule = upstream });
            Assert.Same(signal, downstream.NativeSignal());
        }
    }
}
