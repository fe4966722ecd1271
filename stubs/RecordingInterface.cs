// Stand-in for the ZALMEZO.RecordingInterface library, which can't be had here: only the
// signal types and members that ZALMEZO.AnalysisCommon uses, and one plain in-memory ISignal
// for the host's side, since the recording system is what hands signals to the host.
using ASAM.ODS.BaseModel;

namespace ZALMEZO.RecordingInterface
{
    public enum SignalType
    {
        ANALYSIS
    }

    public enum ZAxisQuantity
    {
    }

    public class RecordingProperty
    {
    }

    /// <summary>
    /// Describes a recorded signal: names, units, axis steps and scaling of each axis.
    /// </summary>
    public class SignalProperties
    {
        public RecordingProperty RecordingProperties;
        public Common._NVHType nvhType;
        public string xName;
        public string xUnit;
        public string yUnit;
        public string zUnit;
        public double xStart;
        public double xStep;
        public double zStart;
        public double zStep;
        public double samplingRate;
        public double defaultFactorY;
        public double defaultOffsetY;
        public double CurFactorX;
        public double CurOffsetX;
        public double CurFactorY;
        public double CurOffsetY;
        public double CurFactorZ;
        public double CurOffsetZ;
    }

    public interface ISignal
    {
        SignalProperties Properties
        {
            get;
        }

        /// <summary>
        /// The physical dimension of an axis (0 X, 1 Y, 2 Z), or null when it has none.
        /// </summary>
        AoPhysicalDimension GetPhysicDimension(int axis);

        string GetQuantity(int axis);
    }

    /// <summary>
    /// A signal held in memory: its properties, and a physical dimension and quantity for each
    /// of the three axes.
    /// </summary>
    public class Signal : ISignal
    {
        private SignalProperties properties = new SignalProperties();
        private AoPhysicalDimension[] physicDimensions = new AoPhysicalDimension[3];
        private string[] quantities = new string[3];

        public SignalProperties Properties
        {
            get { return properties; }
        }

        public AoPhysicalDimension GetPhysicDimension(int axis)
        {
            return physicDimensions[axis];
        }

        public void SetPhysicDimension(int axis, AoPhysicalDimension dimension)
        {
            physicDimensions[axis] = dimension;
        }

        public string GetQuantity(int axis)
        {
            return quantities[axis];
        }

        public void SetQuantity(int axis, string quantity)
        {
            quantities[axis] = quantity;
        }
    }
}
