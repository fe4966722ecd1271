/*
 * Plain holder of descriptive fields for a module, plus one property wrapping a private field, and
 * marked serializable.
 */
using Common;
using System;
using System.Drawing;

namespace ZALMEZO.AnalysisCommon
{
    [Serializable]
    public class ModuleProperty
    {
        public Guid ModuleGuid;
        public String Name = "ModuleProperty";
        public String ModuleAbbreviation = "AbbrevName";
        /// <summary>
        /// Formatter serialization skips [NonSerialized] fields, and deserialization runs no field
        /// initializers, so these fields come back null or default.
        /// </summary>
        [NonSerialized]
        public String GroupName = "default group";
        [NonSerialized]
        public String Publisher = "Sample Vendor (www.vendor.example)";
        [NonSerialized]
        public String Developer = "Vendor Development Team";
        [NonSerialized]
        public DateTime ReleaseDate = new DateTime(2008, 5, 1);
        public ModuleGroupType ModuleGroup;
        [NonSerialized]
        public Bitmap Image;
        public bool NeedExcitation;
        public int Priority;
		
		ModuleDataConditioningType moduleDataConditioningType;
        public ModuleDataConditioningType ModuleDataConditioningType
        { 
            get{return moduleDataConditioningType;}
            set {moduleDataConditioningType=value;}
        }     
    }
}
