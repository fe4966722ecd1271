/*
 * Event data naming the module and the parameter whose value changed, filled by ModuleCommon when
 * relaying a change. Setters are internal, and the parameterless constructor leaves both null.
 */
using System;

namespace ZALMEZO.AnalysisCommon
{
    public class ModuleParameterChangedEventArgs : EventArgs
    {
        public ModuleParameterChangedEventArgs()
        {
        }

        public ModuleParameterChangedEventArgs(IModule m, IModuleParameter mp)
        {
            Module = m;
            ModuleParameter = mp;
        }

        private IModule module;
        public IModule Module
        {
            get { return module; }
            internal set { module = value; }
        }

        private IModuleParameter moduleParameter;
        public IModuleParameter ModuleParameter
        {
            get { return moduleParameter; }
            internal set { moduleParameter = value; }
        }
    }
}
