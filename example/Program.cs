/*
 * Drives the averaging module as a console host. It puts a global "Block Size" of 4 in a table the
 * module reads, wires one native input with a 4-sample buffer bound to a signal, adds one output
 * owned by the module, and prints the output's description. Each line from standard input then
 * fills the input buffer and calls Operation, and the output is printed only when the frame count
 * shows a frame was averaged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZALMEZO.RecordingInterface;

namespace ZALMEZO.AnalysisCommon.Example
{
    /// <summary>
    /// Plays the host: sets up the global "Block Size", one averaging module with a native input
    /// bound to a recorded signal and one output, then feeds it a frame for each line of numbers
    /// read from standard input and prints the averaged frame.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Serves both as the global Block Size, which the module reads as its frame length,
            // and as the input buffer size, so one full buffer is exactly one frame.
            const int blockSize = 4;

            GlobalParamTable table = new GlobalParamTable();
            ParameterList blockSizeList = new ParameterList(typeof(int));
            blockSizeList.Name = "Block Size";
            blockSizeList.IsRangeParameter = false;
            blockSizeList.DefaultValue = blockSize;
            table.AddModuleParameter(new ModuleParameter(blockSizeList, true));

            ExponentialAverageModule module = new ExponentialAverageModule();
            module.GlobalParamTable = table;

            Signal signal = new Signal();
            signal.Properties.xName = "Time";
            signal.Properties.xUnit = "s";
            signal.Properties.yUnit = "Pa";
            signal.Properties.samplingRate = 1000;
            signal.Properties.xStep = 0.001;
            signal.SetQuantity(1, "Sound pressure");

            DataSource input = new DataSource();
            input.Name = "Mic 1";
            input.IsNativeSource = true;
            input.RelatedSignal = signal;
            input.BufferAttribute = new DataSourceBufferAttribute(blockSize);
            module.Inputs.Add(input);

            DataSource output = new DataSource();
            // Gives the module's abbreviation with the input names in brackets, here "AVG(Mic 1)".
            output.Name = module.GetOutputName(new List<string> { input.Name }, 0);
            output.ParentModule = module;
            module.Outputs.Add(output);

            SignalAttribute attr = module.GetOutputSignalAttribute(0);
            Console.WriteLine(string.Format("{0}: X in {1}, Y in {2}, frame size {3}", attr.SignalName, attr.XUnit, attr.YUnit, attr.FrameSize));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] items = line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                DataSourceBufferAttribute buffer = input.BufferAttribute;
                for (int i = 0; i < items.Length && i < buffer.BufferSize; i++)
                {
                    buffer.Buffer[i] = double.Parse(items[i], CultureInfo.InvariantCulture);
                }
                // CurrentSize takes the count of numbers on the line, extra ones included. Only a
                // line of exactly 4 numbers fills the buffer; a line of 2 or 5 leaves it not
                // ready, and that frame is skipped.
                buffer.CurrentSize = items.Length;

                // Operation returns nothing, so an unchanged FrameCount is the sign that it
                // stopped at its readiness check.
                int framesBefore = module.FrameCount;
                module.Operation();
                if (module.FrameCount == framesBefore)
                {
                    Console.WriteLine(string.Format("{0} numbers, not {1}: input not ready, frame skipped", items.Length, blockSize));
                    continue;
                }

                // The first successful Operation creates the output buffer with the first input's
                // size, 4. With gain 0.25, the lines "1 2 3 4" and then "5 6 7 8" print 1 2 3 4,
                // then 1 + 0.25*(5 - 1) = 2 and so on: 2 3 4 5.
                string[] texts = new string[blockSize];
                for (int i = 0; i < blockSize; i++)
                {
                    texts[i] = output.BufferAttribute.Buffer[i].ToString("G6", CultureInfo.InvariantCulture);
                }
                Console.WriteLine(string.Format("frame {0}: {1}", module.FrameCount, string.Join(" ", texts)));
            }
        }
    }
}
