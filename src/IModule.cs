using System;
using System.Collections.Generic;
using ZALMEZO.RecordingInterface;

namespace ZALMEZO.AnalysisCommon
{
    /// <summary>
    /// The sequence for which the module is executed or setup.
    /// For standard;
    /// Front         stand for exec() sequence. Module exec() function is always performed
    /// before the related "MODULE.GetOutputDataSource(int)".
    /// Hind          stand for setup computation sequence. Module's function "MODULE.GetOutputDataSource(int)" is 
    /// always performed before "MODULE.exec()".
    /// </summary>
    public enum ExecutionSequence
    {
        Front,
        Hind
    }

    /// <summary>
    /// ModuleCommon.CopyFrom relies on ModuleGuid to decide whether two modules are the same kind.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// The module property.
        /// This is the same object for all the instances in memory.
        /// </summary>
        ModuleProperty Property
        {
            get;
        }

        /// <summary>
        /// Return the GUID of this module. 
        /// This is the same object for all the instances in memory.
        /// </summary>
        Guid ModuleGuid
        {
            get;
        }

        /// <summary>
        /// The sequence ID used to order the analysis sequence.
        /// </summary>
        int SequenceID
        {
            get;
            set;
        }

        /// <summary>
        /// Get the inputs of this module.
        /// </summary>
        List<IDataSource> Inputs
        {
            get;
        }

        /// <summary>
        /// Get the outputs of this module. 
        /// Note, this can be null.
        /// </summary>
        List<IDataSource> Outputs
        {
            get;
        }

        List<IModuleParameter> Parameters
        {
            get;
        }

        GlobalParamTable GlobalParamTable
        {
            get;
            set;
        }

        /// <summary>
        /// Copy semantic of this interface. This does not copy the
        /// GUID object of this object, but other object will be copied.
        /// </summary>
        /// <param name="src">the source for copying</param>
        /// <returns>true if copy success and false otherwise</returns>
        bool CopyFrom(IModule src);

        /// <summary>
        /// outputIndex is ignored by the base implementation, but derived modules may name each
        /// output differently.
        /// </summary>
        string GetOutputName(List<string> inputNameList, int outputIndex);

        string GetOutputDisplayNamePrefix(int outputIndex);
   
        event EventHandler<ModuleParameterChangedEventArgs> ParameterValueChanged;
    }
}
