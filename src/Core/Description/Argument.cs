/*
 * Describes one action argument: its position, name, direction, whether it is the return value,
 * its data type and the name of its related variable. Identity rests on position alone: Equals, ==
 * and GetHashCode all compare only the argument index. Two arguments with different names but the
 * same index therefore count as equal. Every value is fixed by the constructor, except that
 * SetDataType can fill in a data type that was built as null.
 */
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
    public class Argument
    {
        public enum DirectionEnum
        {
            In = 0,
            Out = 1,
        }
        int MyArgumentIndex;
        string MyName;
        DirectionEnum MyDirection;
        bool MyRetVal;
        DataType MyDataType;
        string MyRelatedVariable;

        /// <summary>
        /// Any object that is not an Argument, including null, gives false; otherwise only the
        /// index is compared, which matches GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Argument))
            {
                return false;
            }
            return (MyArgumentIndex == ((Argument)obj).MyArgumentIndex);
        }
        public static bool operator ==(Argument a, Argument b)
        {
            // Casting to object forces a reference comparison, so this operator does not call
            // itself. Two nulls are equal; one null is not.
            if (((object)a) == ((object)b))
            {
                return true;
            }
            if (((object)a) == null || ((object)b) == null)
            {
                return false;
            }
            return (a.MyArgumentIndex == b.MyArgumentIndex);
        }
        public static bool operator !=(Argument a, Argument b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return (MyArgumentIndex);
        }

        public DataType DataType
        {
            get
            {
                return MyDataType;
            }
        }
        public int ArgumentIndex
        {
            get
            {
                return (MyArgumentIndex);
            }
        }

        public string Name
        {
            get
            {
                return (MyName);
            }
        }

        public string RelatedVariable
        {
            get
            {
                return (MyRelatedVariable);
            }
        }

        public DirectionEnum Direction
        {
            get
            {
                return (MyDirection);
            }
        }

        public bool RetVal
        {
            get
            {
                return (MyRetVal);
            }
        }

        /// <summary>
        /// Only a null data type may be filled in. A second call, or a call on an argument built
        /// with a type, throws.
        /// </summary>
        public void SetDataType(DataType type)
        {
            if (MyDataType != null)
            {
                throw new TORVIMEXException("data type already set");
            }
            MyDataType = type;
        }

        public Argument(int x_ArgumentIndex, string name, DirectionEnum direction, bool retVal, DataType dataType, string relatedVariable)
        {
            MyArgumentIndex = x_ArgumentIndex;
            MyName = name;
            MyRelatedVariable = relatedVariable;
            MyDirection = direction;
            MyRetVal = retVal;
            MyDataType = dataType;
        }
    }
}
