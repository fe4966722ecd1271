/*
 * Module parameter whose value is either free or checked against an optional IParameterList; when
 * a list is present, the list's name replaces the stored display name. The Value setter skips
 * repeats, validates and raises ParameterValueChanged, which ModuleCommon relays as its module
 * event. Equality by name and value lets module lists skip duplicates.
 */
using System;

namespace ZALMEZO.AnalysisCommon
{
    [Serializable()]
    public class ModuleParameter : IModuleParameter
    {
        protected string displayName;
        internal object value;
        protected IParameterList parameterList;
        protected bool isGlobal;

        /// <summary>
        /// Not serialized, so a deserialized parameter has no subscribers.
        /// </summary>
        [field: NonSerialized()]
        protected event ParameterValueChangedEventHanlder parameterValueChanged;
        #region	Properties
        public string DisplayName
        {
            get 
            {
                if (parameterList != null)
                    return parameterList.Name;
                else
                    return displayName;
            }
        }

        public object Value
        {
            get { return value; }
            set 
            {
                // Null is ignored, and a value with the same ToString as the current one is
                // skipped without an event; e.g. with current int 5, setting string "5" keeps the
                // int. Values the list rejects throw ArgumentException and leave the value
                // unchanged.
                if (value == null)
                    return;

                if (this.value != null && this.value.ToString().Equals(value.ToString()))
                    return;

                IParameterList pl = GetParamList();

                if(pl == null)
                {
                    this.value = value;
                }
                else if (pl.Validate(value))
                {
                    this.value = value;
                }
                else
                {
                    throw new ArgumentException("Invalid Module Parameter: " + value.ToString());
                }

                OnParameterValueChanged();
            }
        }

        public bool IsGlobal
        {
            get { return isGlobal; }
        }
        #endregion

        #region Events
        public event ParameterValueChangedEventHanlder ParameterValueChanged
        {
            add
            {
                this.parameterValueChanged += value;
            }
            remove
            {
                this.parameterValueChanged -= value;
            }
        }
        #endregion

        #region Constructor
        public ModuleParameter(string name, object val)
        {
            parameterList = null;
            displayName = name;
            this.value = val;
            isGlobal = false;
        }

        /// <summary>
        /// Starts from the list's DefaultValue without validating it or raising the event; the name
        /// then always comes from the list.
        /// </summary>
        public ModuleParameter(IParameterList pl, bool isGlobalParameter)
        {
            this.parameterList = pl;
            displayName = null;
            this.value = pl.DefaultValue;
            isGlobal = isGlobalParameter;
        }
        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(this, obj)) return true;

            ModuleParameter mp = obj as ModuleParameter;

            if (mp == null) return false;

            return this.DisplayName == mp.DisplayName && Object.Equals(this.Value, mp.Value);
        }

        /// <summary>
        /// Hashes only DisplayName, which stays consistent with Equals because equal parameters
        /// share a name; a null name hashes like an empty one.
        /// </summary>
        public override int GetHashCode()
        {
            return (DisplayName ?? string.Empty).GetHashCode();
        }

        public IParameterList GetParamList()
        {
            return parameterList;
        }

        protected virtual void OnParameterValueChanged()
        {
            if(parameterValueChanged != null)
                parameterValueChanged(this);
        }
    }
}
