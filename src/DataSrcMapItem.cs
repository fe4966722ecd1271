using System;
using ZALMEZO.RecordingInterface;
using System.Xml.Serialization;

namespace ZALMEZO.AnalysisCommon
{
    /// <summary>
    /// The live signal is excluded from XML, so after deserialization RelatedSignal is null and
    /// must be resolved again from the name and file.
    /// </summary>
    [Serializable]
    public class DataSrcMapItem
    {
        /// <summary>
        /// The analysis node name, which is the same as the analysis 
        /// node name in the analysis plan document.
        /// This is used to map the nodes in the analysis plan with
        /// the datasource in the analysis graph.
        /// </summary>
        public string AnalysisNodeName;

        /// <summary>
        /// The datasource internal name used for internal use to resolve the
        /// runtime information for analysis and display.
        /// </summary>
        public string DataSrcInternalName;

        /// <summary>
        /// The related signal's name bound with this datasource.
        /// </summary>
        public string RelatedSignalName;
        
        /// <summary>
        /// The file name where the signal resides in.
        /// </summary>
        public string RelatedRecordingFile;

        /// <summary>
        /// The related signal bound with this data source.
        /// </summary>
        [XmlIgnore()]
        public ISignal RelatedSignal;
    }
}
