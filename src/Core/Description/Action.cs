/*
 * Holds one action of a service description as ServiceDescription.MakeDescription builds it: its
 * action index, its name and its argument list, all set once by the constructor and only read
 * afterwards.
 */
using System.Collections.Generic;

namespace TORVIMEX.Core.Description
{
    public class Action
    {
        int MyActionIndex;
        string MyName;
        List<Argument> MyArgumentList;

        public int ActionIndex
        {
            get
            {
                return (MyActionIndex);
            }
        }

        public string Name
        {
            get
            {
                return (MyName);
            }
        }

        public List<Argument> ArgumentList
        {
            get
            {
                return (MyArgumentList);
            }
        }

        /// <summary>
        /// The argument list is kept by reference, not copied.
        /// </summary>
        public Action(int x_ActionIndex, string name, List<Argument> argumentList)
        {
            MyActionIndex = x_ActionIndex;
            MyName = name;
            MyArgumentList = argumentList;
        }
    }
}
