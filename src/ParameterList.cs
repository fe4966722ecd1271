/*
 * Stores a named, typed list of values with a default, and saves it to and loads it from XML nodes
 * through the Utils helpers. New lists start in range mode, where the two smallest stored values
 * bound what Validate and the DefaultValue setter accept. Otherwise the list is a plain set of
 * choices, and enum types check defaults against the enum's names. Reading Values or calling
 * Validate sorts the stored list in place. That changes the indices GetParam, GetValue,
 * RemoveParam(int) and the DefaultValue fallback see.
 */
using System;
using System.Collections;
using Common;
using System.Xml;
using System.Diagnostics;

namespace ZALMEZO.AnalysisCommon
{
    [Serializable]
    public class ParameterList:IParameterList
    {
        protected string paramListName;
        protected object defaultValue;
        protected ArrayList paramRange;
        protected Type paramType;
        protected bool isRangeParameterList;
        protected bool isGlobalParameterList;
        protected string description;
        protected string unit;

        public string Name         
        { get { return paramListName; }
          set { paramListName = value; }
        }

        public string Unit { get { return unit; } set { unit = value; } }
        /// <summary>
        /// An empty description is replaced by one built from a constant and Name, and that text is
        /// stored. Later reads and SaveToXML keep it even after Name changes.
        /// </summary>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(description))
                {
                    description = string.Format("{0}-{1}", CommonConstant.elemDescription, Name);
                    return description;
                }
                return description;
            }
            set { description = value; }
        }
			
		public bool IsRangeParameter          
        {
            get { return isRangeParameterList; }
            set { isRangeParameterList=value;}
        }

        public bool IsEnumParameterList
        { get { return (paramType != null) && paramType.IsEnum; } }

        public int Count
        {
            get
            {
                if (paramRange == null)
                {
                    return 0;
                }
                else
                {
                    return paramRange.Count;
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, after sorting it. ArrayList.Sort throws if
        /// the elements are not mutually comparable.
        /// </summary>
        public ArrayList Values
        {
            get 
            {
                if (paramRange != null && paramRange.Count > 0)
                {
                    paramRange.Sort();
                }
                return paramRange;
            }
            set { paramRange = value; }
        }

        public Type ValueType 
        { get { return paramType; } set{ paramType=value;} }

        public object DefaultValue
        {
            get
            {
                // Index 0 is the smallest value only if the list is already sorted. Once set, this
                // default is kept even if the list changes.
                if (defaultValue == null && paramRange != null && paramRange.Count > 0)
                {
                    defaultValue = paramRange[0];
                }
                return defaultValue;
            }
            // For enum types, the value is stored as given only when its ToString matches an enum
            // name, ignoring case. Otherwise the default is silently kept, and a null value
            // throws. Non-range lists accept anything, and range lists accept only what Validate
            // passes.
            set
            {
                if (IsEnumParameterList)
                {
                    string[] names;
                    ulong[] values;
                    Utils.CEGetEnumNamesAndValues(paramType, out names, out values);
                    string valStr = value.ToString();

                    foreach (string item in names)
                    {
                        if (string.Compare(item, valStr, true) == 0) //ignorecase
                        {
                            defaultValue = value;
                            break;
                        }
                    }
                    return;
                }

                if (!IsRangeParameter)
                {
                    defaultValue = value;
                    return;
                }

                if (Validate(value))
                {
                    defaultValue = value;
                }
            }
        }

        /// <summary>
        /// paramType starts unset, and SaveToXML needs it because it reads paramType.FullName.
        /// </summary>
        public ParameterList()
        {
            paramListName = string.Empty;
            defaultValue=null;
            paramRange = null;
            isRangeParameterList = true;
        }
        public ParameterList(Type type)
            :this()
        {
            paramType = type;
        }

        public override string ToString()
        {
            return paramListName;
        }

        public void SaveToXML(XmlNode node)
        {
            Utils.AddAttribute(node, CommonConstant.attrParamName, paramListName);
            // The range flag is always written, since new lists start in range mode; the global
            // flag only when true. LoadFromXML leaves a field unchanged when its attribute is absent.
            Utils.AddAttribute(node, CommonConstant.attrParamRange, isRangeParameterList);
            if (isGlobalParameterList)
            {
                Utils.AddAttribute(node, CommonConstant.attrParamGlobal, isGlobalParameterList);
            }
            Utils.AddChild(node, CommonConstant.elemParamType, paramType.FullName);

            // Saving can mutate the object, because an unset default is filled here before being
            // written.
            if (defaultValue == null && paramRange != null && paramRange.Count > 0)
            {
                defaultValue = GetParam(0);
            }
            Utils.AddChild(node, CommonConstant.elemParamDefaultValue, defaultValue);

            // Enum lists write no range element, and LoadFromXML skips reading one for them.
            if (!IsEnumParameterList)
            {
                string strData = Utils.BuildIDListString(paramRange);                
                Utils.AddChild(node, CommonConstant.elemParamRange, strData);
            }
            Utils.AddChild(node, CommonConstant.elemDescription, Description); 
        }

        /// <summary>
        /// Absent attributes leave fields unchanged. Type.GetType gets a FullName without an
        /// assembly and returns null for types it cannot find that way, and then
        /// paramType.IsPrimitive throws.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            Utils.ReadAttribute<string>(node, CommonConstant.attrParamName, ref paramListName);
            Utils.ReadAttribute<bool>(node, CommonConstant.attrParamRange, ref isRangeParameterList);
            Utils.ReadAttribute<bool>(node, CommonConstant.attrParamGlobal, ref isGlobalParameterList);
            
            string strType=string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.elemParamType, ref strType);
          
            paramType = Type.GetType(strType);

            // For primitive and enum types the default element must exist, since its InnerText is
            // read directly.
            XmlNode childNode = node.SelectSingleNode(CommonConstant.elemParamDefaultValue);
            if (paramType.IsPrimitive)
            {
                defaultValue = Convert.ChangeType(childNode.InnerText, paramType, null);
            }
            else if (paramType.IsEnum)
            {
                defaultValue = Enum.Parse(paramType,childNode.InnerText,true);
            }
            else
            {
                defaultValue = null;
            }
            Utils.ReadChild<object>(node, CommonConstant.elemParamDefaultValue, ref defaultValue);

            if (!IsEnumParameterList)
            {
                string strRange=string.Empty;
                Utils.ReadChild<string>(node, CommonConstant.elemParamRange, ref strRange);
                paramRange=Utils.ParseIDString(strRange,paramType);
            }
            Utils.ReadChild<string>(node, CommonConstant.elemDescription, ref description);
        }

        /// <summary>
        /// Past the end this returns default(T), while a negative index throws. The cast unboxes,
        /// so T must be the exact stored type; for example, an int read as double throws.
        /// </summary>
        public T GetValue<T>(int index)
        {
            T retVal = default(T);
            if (paramRange != null && paramRange.Count > index)
            {
                retVal = (T)paramRange[index];
            }
            return retVal;
        }

        public object GetParam(int index)
        {
            if (paramRange != null && paramRange.Count > index)
            {
                return paramRange[index];
            }
            return null;
        }

        /// <summary>
        /// Another type is converted first, so the string "5" in an int list is stored as 5. A
        /// failed conversion is traced and returns false. Duplicates found by Contains return
        /// false, and a null param throws outside the try.
        /// </summary>
        public bool AddParam(object param)
        {
            //////////////////////////////////////////////////
            // make sure the new parameter is the same type //
            //////////////////////////////////////////////////
            if (param.GetType() != paramType)
            {
                try
                {
                    param = Convert.ChangeType(param, paramType);
                    if (param == null) 
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }
            }
            
            ///////////////////////
            // initialize the array
            ///////////////////////            
            if (paramRange == null)
            {
                paramRange =new ArrayList() ;
                paramRange.Add(param);
                return true;
            }

            /////////////////////////////
            // check to see if it already exists
            /////////////////////////////
            if (!paramRange.Contains(param))
            {
                paramRange.Add(param);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the whole list without converting or removing duplicates. The type check runs
        /// before Clear, so a mismatch leaves the old list intact.
        /// </summary>
        public bool AddParams(params object[] list)
        {
            foreach (object item in list)
            {
                if (item.GetType() != paramType)
                {
                    return false;
                }
            }
            
            if (paramRange == null)
            {
                paramRange = new ArrayList();
                
            }

            paramRange.Clear();
            paramRange.AddRange(list);
            return true;
        }       

        /// <summary>
        /// Needs an exact type match, with none of AddParam's conversion, and removes only the
        /// first equal element.
        /// </summary>
        public bool RemoveParam(object param)
        {
            if (param.GetType() != paramType )
            {
                return false;
            }
            
            if (paramRange!=null && paramRange.Contains(param))
            {
                paramRange.Remove(param);
                return true;
            }
            return false;
        }

        public bool RemoveParam(int index)
        {
            if (paramRange != null && index>=0 && index<paramRange.Count)
            {
                paramRange.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false only when no list was ever created. The emptied list object stays.
        /// </summary>
        public bool  ClearParams()
        {
            if (paramRange != null)
            {
                paramRange.Clear();
                return true;
            }
            return false;
        }

        public bool Validate(object value)
        {
            double min, max, real;
            // Needs at least two stored values; with fewer, the index error is caught and the
            // value counts as invalid. Values sorts them, so the order they were added in does not
            // matter.
            if (isRangeParameterList)
            {
                try
                {
                    ArrayList sortedValues = Values;
                    min = Convert.ToDouble(sortedValues[0]);
                    max = Convert.ToDouble(sortedValues[1]);
                    real = Convert.ToDouble(value);
                    return real >= min && real <= max;
                }
                catch
                {
                    return false;
                }
            }
            // Lists not in range mode accept every value.
            return true;
        }
    }
}
