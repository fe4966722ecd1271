using System;
using System.Collections.Generic;

namespace ZALMEZO.AnalysisCommon
{
    #region Local Column Class

    /// <summary>
    /// This class is used to describe the local column of channel represented
    /// by the data source.
    /// It is an ordered collection but element can be accessed by index, e.g. aColumn[3].
    /// 
    /// The default number of elements in the collection is maximum.
    /// </summary>
    public sealed class DSLocalColumn : IEnumerable<double>
    {
        /// <summary>
        /// Fixed at 8 slots. Slots 6 and 7 have no named property and can only be reached through
        /// the indexer.
        /// </summary>
        private const int arraySize = 8;
        private double[] parameterArray;

        public double Start    // Start
        {
            get { return parameterArray[0]; }
            set { parameterArray[0] = value; }
        }
        public double Step    // Step
        {
            get { return parameterArray[1]; }
            set { parameterArray[1] = value; }
        }
        public double End    // End
        {
            get { return parameterArray[2]; }
            set { parameterArray[2] = value; }
        }
        public double ValidCount    // Valid Count
        {
            get { return parameterArray[3]; }
            set { parameterArray[3] = value; }
        }
        public double Minimum    // Minimum
        {
            get { return parameterArray[4]; }
            set { parameterArray[4] = value; }
        }
        public double Maximum    // Maximum
        {
            get { return parameterArray[5]; }
            set { parameterArray[5] = value; }
        }

        public DSLocalColumn()
        {
            // NaN marks a slot as unset, so readers must test with double.IsNaN, not with
            // equality.
            parameterArray = new double[arraySize];

            for (int i = 0; i < parameterArray.Length; ++i)
            {
                parameterArray[i] = double.NaN;
            }
        }

        #region IDSLocalColumnElements Members

        public IEnumerator<double> GetEnumerator()
        {
            for (int index = 0; index < parameterArray.Length; ++index)
            {
                yield return parameterArray[index];
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public double this[int index]
        {
            get { return parameterArray[index]; }
            set { parameterArray[index] = value; }
        }

        public int Count
        {
            get { return arraySize; }
        }
        #endregion
    }

    #endregion

    /// <summary>
    /// Reads the private fields of the platform Queue&lt;T&gt; by reflection, so it depends on the
    /// names "_head", "_tail", "_array" and "SetCapacity". If a runtime renames them, the lookups
    /// return null.
    /// </summary>
    public class QueueX<T> : Queue<T>
    {
        private static readonly string head = "_head";
        private static readonly string tail = "_tail";
        private static readonly string array = "_array";
        private static readonly string SetCapacity = "SetCapacity";

        private System.Reflection.FieldInfo headField;
        private System.Reflection.FieldInfo tailField;
        private System.Reflection.FieldInfo arrayField;
        private System.Reflection.MethodInfo setCapacityMethod;

        #region Constructors

        public QueueX() : base() { }
        public QueueX(IEnumerable<T> collection) : base(collection) { }
        public QueueX(int capacity) : base(capacity) { }
        #endregion

        static System.Reflection.FieldInfo GetFieldInfo(string fieldName)
        {
            return typeof(Queue<T>).GetField(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }
        static System.Reflection.MethodInfo GetMethodInfo(string methodName)
        {
            return typeof(Queue<T>).GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        /// <summary>
        /// the same as _head 
        /// </summary>
        int HeadIndex
        {
            get
            {
                if(headField == null)
                {
                    headField = GetFieldInfo(head);
                }
                return (int)headField.GetValue(this);
            }
        }

        /// <summary>
        /// the same as _tail
        /// </summary>
        int TailIndex
        {
            get
            {
                if (tailField == null)
                {
                    tailField = GetFieldInfo(tail);
                }
                return (int)tailField.GetValue(this);
            }
        }

        /// <summary>
        /// the same as _array
        /// </summary>
        T[] Array
        {
            get
            {
                if (arrayField == null)
                {
                    arrayField = GetFieldInfo(array);
                }
                return arrayField.GetValue(this) as T[];
            }
        }

        /// <summary>
        /// Shrinking drops the oldest items until Count equals capacity. Growing calls the private
        /// resize. Every exception is swallowed, so a failure leaves the queue unchanged and
        /// silent.
        /// </summary>
        public void InvokeSetCapacity(int capacity)
        {
            if (setCapacityMethod == null)
            {
                setCapacityMethod = GetMethodInfo(SetCapacity);
            }

            try
            {
                if (Count == capacity)
                {
                    return;
                }
                else if (Count >= capacity)
                {
                    while (Count > capacity)
                    {
                        Dequeue();
                    }
                }
                else
                {
                    setCapacityMethod.Invoke(this, new object[] { capacity });
                }
            }
            catch
            {
            }
        }

        public T Tail()
        {
            if (Count > 0)
            {
                // The tail points one past the newest item, so this steps back one slot with
                // wraparound. For example, with tail 0 and length 128 the index is 127.
                int index = (TailIndex - 1 + Array.Length) % Array.Length;
                if (index >= 0 && Array.Length > index)
                {
                    return Array[index];
                }
                else
                {
                    return default(T);
                }
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// The index is relative to the head, so 0 is the oldest item. Negative indexes are not
        /// rejected here.
        /// </summary>
        public T this[int index]
        {
            get 
            {
                if (index >= this.Count)
                    throw new IndexOutOfRangeException("Index out of range");
                int i = (HeadIndex + index) % Array.Length;
                if (i >= 0 && Array.Length > i)
                {
                    return Array[i];
                }
                else
                {
                    return default(T);
                }
            }
        }
    }

    /// <summary>
    /// This class represents the data source buffer attribute. And to manager the buffer in 
    /// actual analysis process;
    /// </summary>
    public class DataSourceBufferAttribute
    {
        /// <summary>
        /// The buffer which it is managed to be saved in. This is the major part to 
        /// transport data between the analysis modules.
        /// </summary>
        public double[] Buffer;

        /// <summary>
        /// Created lazily with capacity 128 on first access.
        /// </summary>
        private QueueX<double[]> tdBufferQueue;
        private QueueX<double> tdTimeQueue;

        public QueueX<double[]> TDBufferQueue
        {
            get 
            { 
                if (tdBufferQueue == null)
                {
                    tdBufferQueue = new QueueX<double[]>(128);
                }
                return tdBufferQueue;
            }
        }

        public QueueX<double> TDTimeQueue
        {
            get
            {
                if (tdTimeQueue == null)
                {
                    tdTimeQueue = new QueueX<double>(128);
                }
                return tdTimeQueue;
            }
        }

        /// <summary>
        /// The size that the buffer managed.
        /// The buffer allocation operation is dependent on this size.
        /// Meanwhile this is the buffer size afforded by the data source owner module.
        /// </summary>
        public int BufferSize;

        /// <summary>
        /// The current filled buffer size.
        /// </summary>
        public int CurrentSize;

        #region Local col definition

        /// <summary>
        /// This local column describes the local column of X                                                                                                        
        /// </summary>
        public DSLocalColumn XColumn;

        /// <summary>
        /// This local column describes the local column of Y                                                                                                                                                                                                                              
        /// </summary>
        public DSLocalColumn YColumn; 

        /// <summary>
        /// This local column describes the local column of Z                                                                                               
        /// </summary>
        public DSLocalColumn ZColumn;    

        #endregion

        #region Constructor

        /// <summary>
        /// Create an empty data source buffer attribute
        /// </summary>
        public DataSourceBufferAttribute()
        {

        }

        /// <summary>
        /// Create a data source attribute with a buffer of specified size
        /// </summary>
        /// <param name="size"></param>
        public DataSourceBufferAttribute(int size)
        {
            // Only this constructor allocates the buffer and columns. The parameterless one leaves
            // them all null.
            Buffer = new double[size];
            BufferSize = size;
            CurrentSize = 0;

            XColumn = new DSLocalColumn();
            YColumn = new DSLocalColumn();
            ZColumn = new DSLocalColumn();
        }

        #endregion
    }
}
