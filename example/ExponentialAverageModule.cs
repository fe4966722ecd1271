using System;

namespace ZALMEZO.AnalysisCommon.Example
{
    /// <summary>
    /// Averages the frames of its first input exponentially into its first output: the first
    /// frame is taken whole, each later one weighted by the "Gain" parameter.
    /// </summary>
    public class ExponentialAverageModule : ModuleCommon
    {
        private int frameCount;

        /// <summary>
        /// The number of frames averaged since the last ResetFrameCount.
        /// </summary>
        public int FrameCount
        {
            get { return frameCount; }
        }

        protected override void InitializeModuleProperty()
        {
            property.Name = "Exponential Average";
            property.ModuleAbbreviation = "AVG";
            property.ModuleGuid = new Guid("5b0e7c52-3d1a-4f6e-9a47-2c8d1e6f0a31");
        }

        protected override void InitializeDefaultParameterList()
        {
            ParameterList gainList = new ParameterList(typeof(double));
            gainList.Name = "Gain";
            gainList.AddParam(0.0);
            gainList.AddParam(1.0);
            gainList.DefaultValue = 0.25;
            IModuleParameter gain = new ModuleParameter(gainList, false);
            AddModuleParam(ref gain);
        }

        public override void ResetFrameCount()
        {
            frameCount = 0;
        }

        /// <summary>
        /// Averages the first "Block Size" samples once every input buffer is full.
        /// </summary>
        public override void Operation()
        {
            if (!IsInputBufferReady())
            {
                return;
            }

            AllocateBuffer();
            int frameSize = GetSpectrumBlockSize();
            double gain = frameCount == 0 ? 1.0 : Convert.ToDouble(GetParameterByName("Gain").Value);
            DataSourceBufferAttribute output = outputs[0].BufferAttribute;
            CSAComputeLib.CSA_NormalAverage(output.Buffer, inputs[0].BufferAttribute.Buffer, frameSize, gain);
            output.CurrentSize = output.BufferSize;
            frameCount++;
        }
    }
}
