/*
 * Contract for a module parameter: a name, a read-write value, an optional parameter list, a
 * global flag and a value-change event.
 */
namespace ZALMEZO.AnalysisCommon
{
    public interface IModuleParameter
    {
        /// <summary>
        /// The interface represents a module's parameter.
        /// </summary>
        string DisplayName
        {
            get;
        }
        object Value
        {
            get;
            set;
        }
        IParameterList GetParamList();
        bool IsGlobal
        {
            get;
        }
        event ParameterValueChangedEventHanlder ParameterValueChanged;
    }
}
