/*
 * Holds the description of one data source as plain settable properties, which the host and the
 * modules fill in and read. IsSourceReady decides readiness from ParentModule and BufferAttribute
 * together. CopyFrom takes over the descriptive properties of another source and leaves this one's
 * buffer and parent module in place.
 */
using System;
using System.Collections.Generic;
using ZALMEZO.RecordingInterface;

namespace ZALMEZO.AnalysisCommon.Example
{
    /// <summary>
    /// The host's data source: plain properties that the host and the modules fill.
    /// </summary>
    public class DataSource : IDataSource
    {
        /// <summary>
        /// Owned list behind Parameters. CopyFrom swaps in a new list holding the source's items,
        /// so the two sources then share the parameter objects but not the list.
        /// </summary>
        private List<IModuleParameter> parameters = new List<IModuleParameter>();

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string DefaultCaption { get; set; }
        public bool IsNativeSource { get; set; }
        public DataSourceBufferAttribute BufferAttribute { get; set; }
        public Common.DataSourceType Type { get; set; }
        public bool IsDisplayCandidate { get; set; }
        public bool IsSaveCandidate { get; set; }
        public bool IsSourceCacheHistorical { get; set; }
        public ISignal RelatedSignal { get; set; }
        public IModule ParentModule { get; set; }
        public string Description { get; set; }
        public bool IsTachoSource { get; set; }
        public bool IsExcitation { get; set; }
        public bool IsRawStream { get; set; }
        public bool IsSupport3D { get; set; }
        public string RelatedRecording { get; set; }
        /// <summary>
        /// CopyFrom assigns this array and BlockSections by reference, so after a copy both sources
        /// point at the same array and the same list.
        /// </summary>
        public long[] AnalysisRange { get; set; }
        public List<ulong[]> BlockSections { get; set; }

        public List<IModuleParameter> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// True for a source that no module owns; else whether its buffer is full.
        /// </summary>
        public bool IsSourceReady
        {
            get
            {
                // A source without a parent module counts as ready at once. A module's source is
                // ready only when its buffer exists and CurrentSize equals BufferSize, so a
                // 4-sample buffer holding 2 samples reads false, and so does a missing buffer.
                return ParentModule == null
                    || (BufferAttribute != null && BufferAttribute.CurrentSize == BufferAttribute.BufferSize);
            }
        }

        /// <summary>
        /// Copies what describes the source; its buffer and parent module stay as they are.
        /// </summary>
        public bool CopyFrom(IDataSource src)
        {
            // A null source leaves this one unchanged and reports false.
            if (src == null)
            {
                return false;
            }

            Name = src.Name;
            DisplayName = src.DisplayName;
            DefaultCaption = src.DefaultCaption;
            IsNativeSource = src.IsNativeSource;
            Type = src.Type;
            IsDisplayCandidate = src.IsDisplayCandidate;
            IsSaveCandidate = src.IsSaveCandidate;
            IsSourceCacheHistorical = src.IsSourceCacheHistorical;
            RelatedSignal = src.RelatedSignal;
            Description = src.Description;
            IsTachoSource = src.IsTachoSource;
            IsExcitation = src.IsExcitation;
            IsRawStream = src.IsRawStream;
            IsSupport3D = src.IsSupport3D;
            RelatedRecording = src.RelatedRecording;
            AnalysisRange = src.AnalysisRange;
            BlockSections = src.BlockSections;
            parameters = new List<IModuleParameter>(src.Parameters);
            return true;
        }
    }
}
