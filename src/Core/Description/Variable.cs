using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using TORVIMEX.Core;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
    /// <summary>
    /// Variable description structure
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// Variable index in the service
        /// </summary>
        private int MyVariableIndex;
        /// <summary>
        /// Variable name
        /// </summary>
        private string MyName;
        /// <summary>
        /// Variable data type
        /// </summary>
        private DataType MyDataType;
        /// <summary>
        /// Variable flags
        /// </summary>
        private string MyFlags;

        /// <summary>
        /// Checks whether the object is equal to an other varible.
        /// This is the case, if they have the same index.
        /// </summary>
        /// <param name="obj">the variable to compair with</param>
        /// <returns>true if they have the same index.</returns>
        public override bool Equals(object obj)
        {
             if (!(obj is Variable))
                return false;

            return this.VariableIndex ==
                ((Variable)obj).VariableIndex;
        }

        /// <summary>
        /// Returns the hashcode for a variable.
        /// This is simply it's index.
        /// </summary>
        /// <returns>returns the index of the variable.</returns>
        public override int GetHashCode()
        {
            return this.VariableIndex;
        }

        /// <summary>
        /// Variable index in service
        /// <value>variable index</value>
        /// </summary>
        public int VariableIndex
        {
            get
            {
                return MyVariableIndex;
            }

        }

        /// <summary>
        /// Variable name
        /// <value>variable name</value>
        /// </summary>
        public string Name
        {
            get
            {
                return MyName;
            }
        }

        /// <summary>
        /// Variable data type
        /// <value>data type</value>
        /// </summary>
        public DataType DataType
        {
            get
            {
                return MyDataType;
            }

        }

        /// <summary>
        /// Variable flags
        /// <value>flags</value>
        /// </summary>
        public string Flags
        {
            get
            {
                return MyFlags;
            }

        }

        /// <summary>
        /// Initialising constructor
        /// </summary>
        /// <param name="x_VariableIndex">index of the variable</param>
        /// <param name="name">name of the variable</param>
        /// <param name="dataType">data type</param>
        /// <param name="Flags">flags</param>
        public Variable(int x_VariableIndex, string name, DataType dataType, string Flags)
        {
            MyVariableIndex = x_VariableIndex;
            MyName = name;
            MyFlags = Flags;
            MyDataType = dataType;
        }
    }
}
