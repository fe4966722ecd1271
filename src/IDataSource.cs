using System;
using System.Collections.Generic;
using ZALMEZO.RecordingInterface;

namespace ZALMEZO.AnalysisCommon
{
    /// <summary>
    /// ModuleCommon uses BufferAttribute.BufferSize and CurrentSize to decide readiness and
    /// reallocation, and reads ParentModule and IsNativeSource to find the native signal.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// The name of the data source of the corresponding variable of the
        /// analysis.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The display name of the data source. This is used to give a direct display name of
        /// data source to the end user.
        /// </summary>
        string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// The default caption for specific window.
        /// </summary>
        string DefaultCaption
        {
            get;
            set;
        }
        /// <summary>
        /// Indicate whether this is a native source ( ie. loaded ).
        /// </summary>
        bool IsNativeSource
        {
            get;
            set;
        }

        /// <summary>
        /// The data buffer attribute of the data source.
        /// </summary>
        DataSourceBufferAttribute BufferAttribute
        {
            get;
            set;
        }

        /// <summary>
        /// The data source type of this data source.
        /// </summary>
        Common.DataSourceType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether this data source is a candidate of a display.
        /// </summary>
        bool IsDisplayCandidate
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether this data source is a candidate of a saving operation,
        /// which could be a file or could be a window of the system.
        /// </summary>
        bool IsSaveCandidate
        {
            get;
            set;
        }

        /// <summary>
        /// To indicate whether this is a source cached.
        /// </summary>
        bool IsSourceCacheHistorical
        {
            get;
            set;
        }

        /// <summary>
        /// The related parameters are saved on the data source. 
        /// </summary>
        List<IModuleParameter> Parameters
        {
            get;
        }

        /// <summary>
        /// The integrated signal to interactive with the recording interface.
        /// </summary>
        ISignal RelatedSignal
        {
            get;
            set;
        }
      

        /// <summary>
        /// The parent module owning this data source. It can be the analysis module
        /// or the importing module in the architecture.
        /// </summary>
        IModule ParentModule
        {
            // For an input that is not native, ModuleCommon.GetNativeSignal requires this to be
            // non-null.
            get;
            set;
        }

        /// <summary>
        /// The data source can have a description.
        /// </summary>
        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// The data source is been ready for analysis. The algorithm:
        /// If this is a source of a module, then this is the module exec()
        /// is true.
        /// If this is not a source of a module, then this is always true.
        /// </summary>
        bool IsSourceReady
        {
            get;
        }

        /// <summary>
        /// The IsTachoSource method returns the flag specifying
        /// whether this data source is to describe the sweep signal.
        /// </summary>
        bool IsTachoSource
        {
            get;
            set;
        }

        /// <summary>
        /// The IsExcitation method returns the flag specifying
        /// whether this data source is to describe the excitation
        /// signal.
        /// </summary>
        bool IsExcitation
        {
            get;
            set;
        }

        /// <summary>
        /// The IsRawStream method returns the flag specifying
        /// whether this data source is to describe the raw stream.
        /// </summary>
        bool IsRawStream
        {
            get;
            set;
        }

        bool IsSupport3D
        {
            get;
            set;
        }

        /// <summary>
        /// The recording file name the data source bound with.
        /// </summary>
        string RelatedRecording
        {
            get;
            set;
        }

        /// <summary>
        /// The offset and count of range ( start and count ), 
        /// the array just length equals 2. Unit is count.
        /// </summary>
        long[] AnalysisRange
        {
            // This holds two elements, start and count, both in samples.
            get;
            set;
        }

        /// <summary>
        /// Available block section in the signal
        /// </summary>
        List<ulong[]> BlockSections
        {
            get;
            set;
        }

        /// <summary>
        /// Copy from the source.
        /// </summary>
        bool CopyFrom(IDataSource src);
    }
}
