/*
 * Describes one service action by name and index, with separate lists for its input and output
 * arguments.
 */
using System;
using System.Collections.Generic;


using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Description;
using TORVIMEX.Transport;

namespace TORVIMEX.Level2
{
    /// <summary>
    /// class implementing actions for
    /// local services
    /// </summary>
    public class ServiceAction
    {
        private string name;
        private int index;


        private List<Level2Argument> inArgs;
        private List<Level2Argument> outArgs;


        /// <summary>
        /// There is no setter, so callers fill and read the list created in the constructor; each
        /// get returns that same instance.
        /// </summary>
        public List<Level2Argument> OutArgs
        {
            get
            {
                return outArgs; 
            }

        }


        public List<Level2Argument> InArgs
        {
            get
            {
                return inArgs;
            }
        }




        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }




        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }



        /// <summary>
        /// constructor for remote actions
        /// creates empty argument lists
        /// </summary>
        /// <param name="name">actionname</param>
        /// <param name="index">action index</param>
        public ServiceAction(string name, int index)
        {
            this.Name = name;
            this.Index = index;

            // Both lists start empty and this class never reassigns them, so references taken from
            // InArgs or OutArgs stay tied to this action.
            this.inArgs = new List<Level2Argument>();
            this.outArgs = new List<Level2Argument>();

        }

      
      
    }




}
