using System;

namespace ZALMEZO.AnalysisCommon
{
    public interface IParameterList
    {
        string Name
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string Unit
        {
            get;
            set;
        }

        object DefaultValue
        {
            get;
            set;
        }

        int Count
        {
            get;
        }

        bool IsEnumParameterList
        {
            get;
        }

        /// <summary>
        /// If this is true, the value is a range; or a value list
        /// If this is false, the value is a VALUE list ; or a name-value list
        /// </summary>
        bool IsRangeParameter
        {
            get;
            set;
        }

        System.Collections.ArrayList Values
        {
            get;
            set;
        }

        Type ValueType
        {
            get;
            set;
        }

        T GetValue<T>(int index);

        /// <summary>
        /// ModuleParameter.Value throws ArgumentException when this returns false.
        /// </summary>
        bool Validate(object value);

        bool AddParam(object param);

        bool AddParams(params object[] list);

        bool ClearParams();
    }
}
