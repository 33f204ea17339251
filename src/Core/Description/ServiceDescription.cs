/*
 * Parses the indexed text of a service description into a ServiceDescription that holds the
 * service type, the actions with their arguments, and the state variables. MakeDescription reads
 * the text one line at a time. It collects each action, argument and variable as an array of
 * strings indexed by the line's index. It turns that array into an Action, Argument or Variable
 * only when a later line or the end of the text closes it. An exception raised while parsing is
 * rethrown unchanged if it is already a TORVIMEXException; any other exception is wrapped in one
 * with DescriptionParsingError.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
  public class ServiceDescription : Description
  {
    private string MyServiceType;
    private List<Action> MyActionList;
    private List<Variable> MyVariableList;

    public string ServiceType
    {
      get { return this.MyServiceType; }
    }

    public List<Action> ActionList
    {
      get { return this.MyActionList; }
    }

    public List<Variable> variableList
    {
      get { return this.MyVariableList; }
    }

    /// <summary>
    /// Private, so instances come only from MakeDescription.
    /// </summary>
    private ServiceDescription(string serviceType, List<Action> actions, List<Variable> variables)
    {
      this.MyServiceType = serviceType;
      this.MyActionList = actions;
      this.MyVariableList = variables;
    }

    /// <summary>
    /// Top level: 0 service index, 1 serviceType, 2 serviceId, 3 UTV, 4 major and 5 minor version,
    /// 6 the actions and 7 the state variables. An action (depth 1 under 6) has 0 index, 1 name and
    /// optionally 2 with its arguments (depth 2: 0 index, 1 name, 2 direction, 5 data type); a state
    /// variable (depth 1 under 7) has 0 index, 1 name, 2 data type and 4 flags. An entry ends where
    /// the next one at its depth starts with index 0, or where the text goes up a level.
    /// </summary>
    internal static Description MakeDescription(string message, int serviceIndex)
    {
      try
      {
        // An empty line ends the loop below, so the leading line break is cut off first. Without
        // this, a text starting with \r\n would yield no lines and fail as serviceType missing.
        if (message.StartsWith("\r\n"))
        {
          message = message.Substring(2);
        }
        StringReader description = new StringReader(message);
        // Indexed by the index of a level-0 line, so a top-level index of 8 or more throws and is
        // reported as a parsing error.
        string[] service = new string[8];
        List<Action> actionList = new List<Action>();
        List<Variable> variableList = new List<Variable>();
        List<Argument> argumentList = null;
        string[] entry = null;
        string[] argument = null;
        // Stays -1 until the first level-0 line, so a level-1 line before it is refused.
        int section = -1;
        while (true)
        {
          string text = description.ReadLine();
          DescriptionLine line = string.IsNullOrEmpty(text) ? null : new DescriptionLine(text);

          // An argument is complete when the text ends, when a line of level 0 or 1 follows, or
          // when a new argument starts with index 0. Both completions run before the new line is
          // stored. This order matters because a new level-1 entry replaces argumentList and a new
          // level-0 line changes section.
          if (argument != null && (line == null || line.Level < 2 || line.Index == 0))
          {
            Argument.DirectionEnum direction;
            if (argument[2] == "in")
            {
              direction = Argument.DirectionEnum.In;
            }
            else if (argument[2] == "out")
            {
              direction = Argument.DirectionEnum.Out;
            }
            else
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'in' or 'out' but was '" + argument[2] + "'");
            }
            argumentList.Add(new Argument(int.Parse(argument[0]), argument[1], direction, false, new DataType(DataType.SimpleTypeFromString(argument[5])), null));
            argument = null;
          }
          // The entry becomes an action if the section still in force is 6 and a variable
          // otherwise, since entries only start in sections 6 and 7.
          if (entry != null && (line == null || line.Level == 0 || (line.Level == 1 && line.Index == 0)))
          {
            if (section == 6)
            {
              actionList.Add(new Action(int.Parse(entry[0]), entry[1], argumentList));
            }
            else
            {
              variableList.Add(new Variable(int.Parse(entry[0]), entry[1], new DataType(DataType.SimpleTypeFromString(entry[2])), entry[4]));
            }
            entry = null;
          }
          if (line == null)
          {
            break;
          }

          if (line.Level == 0)
          {
            section = line.Index;
            service[section] = line.Value;
          }
          else if (line.Level == 1 && (section == 6 || section == 7))
          {
            if (line.Index == 0)
            {
              // An action or variable gets five slots and an argument six. A higher index throws
              // IndexOutOfRangeException, and a nonzero index before any index 0 meets a null
              // array; both are wrapped below.
              entry = new string[5];
              argumentList = new List<Argument>();
            }
            entry[line.Index] = line.Value;
          }
          else if (line.Level == 2 && section == 6 && entry != null)
          {
            if (line.Index == 0)
            {
              argument = new string[6];
            }
            argument[line.Index] = line.Value;
          }
          else
          {
            // Reached by level-1 lines outside sections 6 and 7, level-2 lines outside an action,
            // and deeper lines.
            throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
          }
        }
        if (string.IsNullOrEmpty(service[1]))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "serviceType missing");
        }
        return (new ServiceDescription(service[1], actionList, variableList));
      }
      catch (System.Exception x)
      {
        if (x is TORVIMEXException)
        {
          throw;
        }
        throw (new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, x.Message));
      }
    }
  }
}
