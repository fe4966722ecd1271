/*
 * Abstract base for analysis modules. It holds the input and output data sources, the module's
 * parameters and an optional shared GlobalParamTable, and builds output names, signal attributes
 * and buffers mostly from the first input. The constructor fills the property and the default
 * parameters through virtual hooks. AddModuleParam then ties each parameter's change event to the
 * module's ParameterValueChanged event, and shares global parameters through the table when one is
 * set. GetOutputSignalAttribute runs CreateSignalAttribute, InitPhysicalDimension and
 * SetPhysicalDimension in that order, and AllocateBuffer sizes output buffers from
 * GetOutputBlockSize.
 */
using System;
using System.Collections.Generic;
using ZALMEZO.RecordingInterface;
using System.Xml.Serialization;
using ASAM.ODS.BaseModel;


using ASAM.ODS.NVH;

namespace ZALMEZO.AnalysisCommon
{
    [Serializable]
    public abstract class ModuleCommon : IModule
    {
        // This sequence is a incremental ID for history
        // of different modules.
        internal static int HISTORY_ID_SEED = 1 ;

        #region Variables definition
        protected List<IDataSource> inputs;
        protected List<IDataSource> outputs;
        protected List<IModuleParameter> parameters;
        protected GlobalParamTable globalParameterTable;
        protected string displayName;
        protected ModuleProperty property;

        /// <summary>
        /// NonSerialized, so a serialized and deserialized module has no subscribers until handlers
        /// are added again.
        /// </summary>
        [field: NonSerialized()]
        protected event EventHandler<ModuleParameterChangedEventArgs> paramValueChanged;

        /// <summary>
        /// Backing value for SequenceID, stored as given with no range check.
        /// </summary>
        protected int _sequenceID;

        #endregion

        #region Abstract & virtual methods

        protected abstract void InitializeModuleProperty();

        public abstract void Operation();

        #endregion

        #region Constructors
        /// <summary>
        /// Lists and property exist, and InitializeModuleProperty has filled the property, before
        /// InitializeDefaultParameterList runs, so overrides can add parameters from the
        /// constructor. The global table is still null at this point, so global parameters added
        /// here are not shared.
        /// </summary>
        public ModuleCommon()
        {
            inputs = new List<IDataSource>();
            outputs = new List<IDataSource>();
            parameters = new List<IModuleParameter>();

            property = new ModuleProperty();

            // Virtual calls from the constructor: overrides run before the derived constructor
            // body, so they must not depend on derived fields set there.
            InitializeModuleProperty();
            InitializeDefaultParameterList();

        }

        #endregion

        #region Properties
        public string DisplayName
        {
            get { return displayName; }
        }
        public int SequenceID
        {
            get { return _sequenceID; }
            set { _sequenceID = value; }
        }

        public ModuleProperty Property
        {
            get { return property; }
        }
        public List<IDataSource> Inputs
        {
            get { return inputs; }
        }
        public List<IDataSource> Outputs
        {
            get { return outputs; }
        }
        public virtual List<IModuleParameter> Parameters
        {
            get { return parameters; }
        }
        /// <summary>
        /// Read from the property, so it is only meaningful once InitializeModuleProperty has run;
        /// CopyFrom refuses a source whose GUID differs.
        /// </summary>
        public Guid ModuleGuid
        {
            get
            {
                return property.ModuleGuid;
            }
        }
        /// <summary>
        /// May be null; AddModuleParam only shares global parameters when a table is assigned, and
        /// GetSpectrumBlockSize needs one.
        /// </summary>
        public GlobalParamTable GlobalParamTable
        {
            get { return globalParameterTable; }
            set { globalParameterTable = value; }
        }

        #endregion

        #region Events
        public event EventHandler<ModuleParameterChangedEventArgs> ParameterValueChanged
        {
            add
            {
                this.paramValueChanged += value;
            }
            remove
            {
                this.paramValueChanged -= value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Hook called once from the base constructor; the default adds nothing.
        /// </summary>
        protected virtual void InitializeDefaultParameterList()
        {
        }

        /// <summary>
        /// Passed by ref so that, when a global parameter of the same DisplayName is already in the
        /// table, the caller's variable is switched to that shared instance and every module
        /// holding it sees one value. If the table lacks the name, this instance becomes the shared
        /// one. Null is ignored.
        /// </summary>
        protected virtual void AddModuleParam(ref IModuleParameter mp)
        {
            if (mp == null)
            {
                return;
            }

            if (mp.IsGlobal && globalParameterTable != null)
            {
                if (globalParameterTable.IsExist(mp.DisplayName))
                {
                    mp = globalParameterTable.GetModuleParameter(mp.DisplayName);
                }
                else
                {
                    globalParameterTable.AddModuleParameter(mp);
                }
            }

            // Contains uses ModuleParameter.Equals, which compares DisplayName and Value, so
            // re-adding the same or an equal parameter neither duplicates it nor subscribes the
            // handler twice.
            if (!parameters.Contains(mp))
            {
                parameters.Add(mp);
                mp.ParameterValueChanged += new ParameterValueChangedEventHanlder(OnParameterValueChange);
            }
        }

        /// <summary>
        /// Linear search by DisplayName; returns the first match, or null when none matches.
        /// </summary>
        protected IModuleParameter GetParameterByName(string name)
        {
            IModuleParameter parameter = null;
            foreach(IModuleParameter p in parameters)
            {
                if (p.DisplayName == name)
                {
                    parameter = p;
                    break;
                }
            }
            return parameter;
        }

        /// <summary>
        /// Follows Inputs[0] upstream through each parent module until a native source is reached
        /// and returns its signal; only the first input is followed, so every module on the way
        /// needs at least one input.
        /// </summary>
        protected ISignal GetNativeSignal(IModule iModule)
        {
            if (iModule.Inputs[0].IsNativeSource)
            {
                return iModule.Inputs[0].RelatedSignal;
            }
            else
            {
                return GetNativeSignal(iModule.Inputs[0].ParentModule);
            }
        }


        #endregion

        /// <summary>
        /// Relays a parameter's own change event as the module's event, with this module as sender;
        /// nothing is raised when no handler is attached.
        /// </summary>
        protected virtual void OnParameterValueChange(IModuleParameter mp)
        {
            if (paramValueChanged != null)
            {
                ModuleParameterChangedEventArgs e = new ModuleParameterChangedEventArgs(this, mp);

                paramValueChanged(this, e);
            }
        }

        public override string ToString()
        {
            return Property.Name;
        }

        #region "IModule" Interface

        /// <summary>
        /// Inputs and outputs are copied position by position, and the source must have at least as
        /// many of each. A failed copy returns false at once, leaving earlier positions already
        /// copied. Parameters are matched by DisplayName, so ones missing in the source keep their
        /// values.
        /// </summary>
        public bool CopyFrom(IModule src)
        {
            ModuleCommon _src = src as ModuleCommon;

            if (_src == null)
            {
                return false;
            }

            if (_src.ModuleGuid != this.ModuleGuid)
            {
                return false;
            }

            for (int i = 0; i < inputs.Count; i++)
            {
                if (i < _src.inputs.Count)
                {
                    if (!inputs[i].CopyFrom(_src.inputs[i]))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            for (int i = 0; i < outputs.Count; i++)
            {
                if (i < _src.outputs.Count)
                {
                    if (!outputs[i].CopyFrom(_src.outputs[i]))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            for (int i = 0; i < parameters.Count; i++)
            {
                IModuleParameter mp = parameters[i];
                for (int j = 0; j < _src.parameters.Count; j++)
                {
                    IModuleParameter smp = _src.parameters[j];
                    if (smp.DisplayName == mp.DisplayName)
                    {
                        // Goes through the Value setter, so equal string forms are skipped,
                        // rejected values throw ArgumentException, and real changes raise this
                        // module's event.
                        mp.Value = smp.Value;
                        break;
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Abbreviation followed by all input names in brackets, comma-separated; e.g. abbreviation
        /// "A" with inputs "x" and "y" gives "A(x,y)". An empty list yields null.
        /// </summary>
        public virtual string GetOutputName(List<string> inputNameList, int outputIndex)
        {
            if (inputNameList.Count == 0)
                return null;
                
            string newName = Property.ModuleAbbreviation + "(" + inputNameList[0];
            for (int i = 1; i <= inputNameList.Count - 1; i++)            
                newName = newName + "," + inputNameList[i];
            newName = newName + ")";
            
            return newName;
        }

        public virtual string GetOutputDisplayNamePrefix(int outputIndex)
        {
            return Property.ModuleAbbreviation;
        }

        /// <summary>
        /// True only when every input has a buffer attribute whose CurrentSize equals BufferSize;
        /// with no inputs it is true.
        /// </summary>
        protected virtual bool IsInputBufferReady()
        {
            for (int i = 0; i < inputs.Count; i++)
            {
                if (Inputs[i].BufferAttribute == null || inputs[i].BufferAttribute.CurrentSize != inputs[i].BufferAttribute.BufferSize)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs at least one entry in Inputs; returns the first input's buffer size, or 1024 when
        /// that input or its buffer attribute is null.
        /// </summary>
        public virtual int GetOutputBlockSize(int outputIndex)
        {
            if (inputs[0] == null || inputs[0].BufferAttribute == null)
                return 1024;
            return inputs[0].BufferAttribute.BufferSize;
        }

        /// <summary>
        /// Takes dimensions and scaling from the first input's signal. A missing X dimension
        /// becomes a new one with TimeExp 1, a missing Y dimension a plain new one, and Z is only
        /// created when Dimension is above 2. A zero Y factor is replaced by 1.
        /// </summary>
        protected void InitPhysicalDimension(SignalAttribute attr)
        {
            int dim = (int)attr.Dimension;

            ISignal inputSignal = inputs[0].RelatedSignal;
            SignalProperties inputProps = inputSignal.Properties;

            attr.PhyDimX = inputSignal.GetPhysicDimension(0);
            if (attr.PhyDimX == null)
            {
                attr.PhyDimX = new NVHPhysicalDimension();
                attr.PhyDimX.TimeExp = 1;
            }
            
            attr.PhyDimY = inputSignal.GetPhysicDimension(1);
            if (attr.PhyDimY == null)
            {
                attr.PhyDimY = new NVHPhysicalDimension();
            }

            if (dim > 2)
            {
                attr.PhyDimZ = new NVHPhysicalDimension();
                attr.PhyDimZ.TimeExp = 1;
            }

            attr.DefaultFactorX = 1;
            attr.DefaultOffsetX = 0;
            attr.DefaultFactorY = inputProps.defaultFactorY;
            if( attr.DefaultFactorY == 0) attr.DefaultFactorY = 1;
            attr.DefaultOffsetY = inputProps.defaultOffsetY;
            attr.DefaultFactorZ = 1;
            attr.DefaultOffsetZ = 0;
        }

        /// <summary>
        /// Runs after InitPhysicalDimension, so overrides can replace the defaults it set.
        /// </summary>
        protected virtual void SetPhysicalDimension(SignalAttribute attr)
        {

        }
        /// <summary>
        /// Copies one axis's unit, current factor and offset from the first input: 0 is X, 1 is Y,
        /// any other value is treated as Z.
        /// </summary>
        public virtual void UpdateOutputSignalUnit(int outputIndex, int dimension, SignalProperties outProps)
        {
            ISignal inputSignal = inputs[0].RelatedSignal;
            SignalProperties inputProps = inputSignal.Properties;

            if (dimension == 0)
            {
                outProps.xUnit  = inputProps.xUnit;
                outProps.CurFactorX = inputProps.CurFactorX;
                outProps.CurOffsetX = inputProps.CurOffsetX;
            }
            else if(dimension == 1)
            {
                outProps.yUnit = inputProps.yUnit;
                outProps.CurFactorY = inputProps.CurFactorY;
                outProps.CurOffsetY = inputProps.CurOffsetY;
            }
            else //(dimension == 2)
            {
                outProps.zUnit = inputProps.zUnit;
                outProps.CurFactorZ = inputProps.CurFactorZ;
                outProps.CurOffsetZ = inputProps.CurOffsetZ;
            }
        }
        /// <summary>
        /// Default attribute for an analysis signal named after the chosen output, with X and Y
        /// metadata from the first input and Z described as time in seconds. Dimension is fixed at
        /// 2, so InitPhysicalDimension creates no Z dimension unless an override raises it.
        /// </summary>
        public virtual SignalAttribute CreateSignalAttribute(int outputIndex)
        {
            SignalAttribute attr = new SignalAttribute();

            ISignal inputSignal = inputs[0].RelatedSignal;
            SignalProperties inputProps = inputSignal.Properties;

            attr.SignalType  = SignalType.ANALYSIS;
            
            attr.RecordingProperty = inputProps.RecordingProperties;
            
            attr.XName = inputProps.xName;
            attr.SignalName = this.outputs[outputIndex].Name;

            attr.XUnit = inputProps.xUnit;
            attr.YUnit = inputProps.yUnit;
            attr.ZUnit = "Seconds";
            attr.XQuantity = "Time";
            attr.YQuantity = inputSignal.GetQuantity(1);
            attr.ZQuantity = "Time";
            attr.XStep = inputProps.xStep;             
            attr.XStart = inputProps.xStart;
            attr.ZStart = inputProps.zStart;
            attr.ZStep = inputProps.zStep;
            attr.SamplingRate = inputProps.samplingRate;

            attr.Dimension = 2;

            attr.WeightingType = Common._AcousticWeighting.FREQUENCY_WEIGHTING_NONE;
            attr.NVHType = inputProps.nvhType;

            attr.FrameSize = GetOutputBlockSize(outputIndex);
            
            return attr;
        }

        /// <summary>
        /// The attribute must carry its Dimension before InitPhysicalDimension reads it, and
        /// SetPhysicalDimension runs last so it can overwrite those defaults.
        /// </summary>
        public SignalAttribute GetOutputSignalAttribute(int outputIndex)
        {
            SignalAttribute attr = CreateSignalAttribute(outputIndex);
            attr.ModuleOutputIndex = outputIndex;
            InitPhysicalDimension(attr);
            SetPhysicalDimension(attr);

            return attr;
        }

        public virtual void ResetFrameCount()
        {
        }

        /// <summary>
        /// Get Frame size of spectrum analysis mode block
        /// </summary>
        /// <returns>Frame size</returns>
        protected int GetSpectrumBlockSize()
        {
            // Needs GlobalParamTable set; 0 means there is no "Block Size" parameter. The cast
            // unboxes, so the stored value must be a boxed int.
            IModuleParameter gp = globalParameterTable.GetModuleParameter("Block Size");
            if (gp == null)
                return 0;
            return (int)gp.Value;
        }

        /// <summary>
        /// Replaces an output's attribute only when it is missing or its BufferSize differs from
        /// GetOutputBlockSize. A new attribute starts with CurrentSize 0 and all-NaN local columns;
        /// matching ones keep their data. Always returns true.
        /// </summary>
        public virtual bool AllocateBuffer()
        {
            for (int i = 0; i < outputs.Count; i++)
            {
                if (outputs[i].BufferAttribute == null || outputs[i].BufferAttribute.BufferSize != GetOutputBlockSize(i))
                {
                    DataSourceBufferAttribute attr = new DataSourceBufferAttribute(GetOutputBlockSize(i));
                    outputs[i].BufferAttribute = attr;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for indexes at or past the output count; a negative index throws from the
        /// list.
        /// </summary>
        public virtual DataSourceBufferAttribute GetOutputBufferAttribute(int i)
        {
            if (i < outputs.Count)
                return outputs[i].BufferAttribute;
            else
                return null;
        }
        #endregion

        /// <summary>
        /// Uses for trimming the brackets on string ends.
        /// </summary>
        public string TrimBrackets(string str)
        {
            // Trims only when both ends are brackets, and then removes every leading and trailing
            // bracket: "((a))" becomes "a", and "(a)(b)" becomes "a)(b".
            if (string.IsNullOrEmpty(str) ||
                !str.StartsWith("(") || !str.EndsWith(")"))
            {
                return str;
            }
            else
            {
                return str.Trim('(', ')');
            }
        }
    }
}
