using System;
using System.Collections.Generic;

namespace ZALMEZO.AnalysisCommon
{
    public delegate void ParameterValueChangedEventHanlder(IModuleParameter mp);

    /// <summary>
    /// This delegate will be fired when the parameter editor is required to change. 
    /// If the module has a parameter editor, the parameter editor must implement the handler of this.
    /// </summary>
    public delegate void ModuleParameterEditorHandler();

    /// <summary>
    /// Table of module parameters shared globally by name.
    /// </summary>
    [Serializable]
    public class GlobalParamTable
    {
        // Stores a map between the global parameter name and the related module parameter.
        protected Dictionary<string, IModuleParameter> parameterMap;
        
        // Stores the supported types which being sored in parameter table.
        protected static List<Type> supportedTypes;

        /// <summary>
        /// Statically initialize the parameter list supprted.
        /// </summary>
        static GlobalParamTable()
        {
            // Lists the value types the table is meant to hold. AddModuleParameter does not check
            // against it.
            supportedTypes = new List<Type>();
            supportedTypes.Add(typeof(String));
            supportedTypes.Add(typeof(Int32));
            supportedTypes.Add(typeof(Single));
            supportedTypes.Add(typeof(Double));
        }

        /// <summary>
        /// Return the supported type list.
        /// </summary>
        public static ICollection<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        public List<IModuleParameter> ModuleParameters
        {
            get 
            {
                List<IModuleParameter> mpList = new List<IModuleParameter>();
                foreach (IModuleParameter mp in parameterMap.Values)
                {
                    mpList.Add(mp);
                }
                return mpList;
            }
        }

        public int Count
        { 
            get {return parameterMap.Count;}
        }

        /// <summary>
        /// Constructs a default instance of the class of GlobalParameterList,
        /// and create the parameter space which stores the paramter.
        /// </summary>
        public GlobalParamTable()
        {
            parameterMap = new Dictionary<string, IModuleParameter>();
        }

        /// <summary>
        /// Adds a global parameter to the list.
        /// </summary>
        /// <param name="mp">The IModuleParameter to be added.</param>
        public bool AddModuleParameter(IModuleParameter mp)
        {
            // Checked and stored under DisplayName, the key ModuleCommon looks parameters up by.
            if (!parameterMap.ContainsKey(mp.DisplayName))
            {
                parameterMap.Add(mp.DisplayName, mp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes paramter out from the global parameter list.
        /// </summary>
        /// <param name="name">The parameter name in list to be removed.</param>
        /// <returns>True if the removal succeed; false otherwise</returns>
        public bool RemoveParamList(string name)
        {
            if (parameterMap.ContainsKey(name))
            {
                parameterMap.Remove(name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Obtains a parameter from the table using the name parameter.
        /// </summary>
        /// <param name="name">The name of the parameter to be returned.</param>
        /// <returns>The related module parameter.</returns>
        public IModuleParameter GetModuleParameter(string name)
        {
            // Returns null for unknown names instead of throwing.
            if (parameterMap.ContainsKey(name))
                return parameterMap[name];

            return null;
        }

        /// <summary>
        /// Removes all parameter of the table.
        /// </summary>
        /// <returns> true if the parameter table is cleared and false otherwise.</returns>
        public bool ClearModuleParameters()
        {
            parameterMap.Clear();
            return true;
        }

        /// <summary>
        /// Check if the parameter exists in the table.
        /// </summary>
        /// <param name="paramListName">The parameter name to be checked with.</param>
        /// <returns> true if the parameter exists and false otherwise. </returns>
        public bool IsExist(string paramListName)
        {
            return parameterMap.ContainsKey(paramListName);
        }
    }
}
