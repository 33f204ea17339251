/*
 * Stand-in for the MCU6 treadmill (not the real device): a plain DeviceCore subclass that serves
 * the root, device and BasicControl service descriptions of StaticCosocmV4Texts and keeps the
 * service's state variables in memory, as raw protocol text by variable index. The Set* actions
 * store their inputs in the matching Target/Actual variables, the Get* actions answer with the
 * stand-in's own figures, and every changed variable goes to a subscribed client as an event.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using jalveFen;
using TORVIMEX.Core;
using TORVIMEX.Core.Description;
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Messages;
using TORVIMEX.Device;
using TORVIMEX.Level1;
using TORVIMEX.Transport;

namespace TreadmillDevice
{
    /// <summary>
    /// The constructor parses the BasicControl service description once and seeds each variable
    /// with an empty string for string types and "0" otherwise; queries and updates refuse any
    /// index outside that table with code 802. An action collects its In arguments by name and
    /// handles some actions on its own terms: SetSpeed is refused with 801 outside
    /// MinimalSpeed..MaximalSpeed; Stop acts as Speed 0; ResetCounterValues zeroes Time, Distance
    /// and EnergyConsumption; SetPersonData stores its inputs into the figures instead of into any
    /// variables. Out arguments are then filled from the figures. Change stores values under the
    /// MyValues lock and sends a single event for device 0, service 0, only when something changed.
    /// Device and service counts are fixed at 1, and the service and device index arguments are
    /// ignored.
    /// </summary>
    public class Treadmill : DeviceCore
    {
        /// <summary>
        /// Refusal codes of the stand-in
        /// </summary>
        public const uint SpeedOutOfRange = 801;
        public const uint UnknownVariable = 802;

        private ServiceDescription MyService;

        /// <summary>
        /// Current value of each state variable, by variable index
        /// </summary>
        private Dictionary<int, string> MyValues = new Dictionary<int, string>();

        /// <summary>
        /// What the Get* actions answer, by out-argument name; SetPersonData overwrites the person data
        /// </summary>
        private Dictionary<string, string> MyFigures = new Dictionary<string, string>()
        {
            { "DeviceType", "MCU6 treadmill stand-in" }, { "Variant", "1" }, { "SerialNumber", "0001" }, { "FirmwareVersion", "1.0" },
            { "MinimalSpeed", "0.50" }, { "MaximalSpeed", "20.00" },
            { "MinAcceleration", "0.10" }, { "MaxAcceleration", "2.00" },
            { "MinimalElevation", "0.00" }, { "MaximalElevation", "15.00" },
            { "Gender", "M" }, { "Age", "30" }, { "Height", "180" }, { "Weight", "75.00" },
        };

        public Treadmill(ITransport transport)
            : base(transport)
        {
            MyService = (ServiceDescription)ServiceDescription.MakeDescription(StaticCosocmV4Texts.BasicControlServiceDescription, 0);
            foreach (Variable variable in MyService.variableList)
            {
                MyValues.Add(variable.VariableIndex, variable.DataType.SimpleDataType == SimpleType.dt_string ? "" : "0");
            }
        }

        protected override string GetServiceDescriptionString(int serviceIndex)
        {
            return StaticCosocmV4Texts.BasicControlServiceDescription;
        }

        protected override string GetDeviceDescriptionString()
        {
            return StaticCosocmV4Texts.DeviceDescription;
        }

        protected override string GetRootDescription()
        {
            return StaticCosocmV4Texts.RootDescription;
        }

        protected override int GetDeviceCount()
        {
            return 1;
        }

        protected override int GetServiceCount(int deviceIndex)
        {
            return 1;
        }

        protected override void ProcessQueryMessage(int varIndex, int serviceIndex, ref string result)
        {
            lock (MyValues)
            {
                CheckVariable(varIndex);
                result = MyValues[varIndex];
            }
        }

        protected override void ProcessUpdateVariableMessage(int varIndex, int serviceIndex, TORVIMEXValue newValue)
        {
            lock (MyValues)
            {
                CheckVariable(varIndex);
            }
            Change(new Dictionary<int, string>() { { varIndex, newValue.GetValueAsString } });
        }

        protected override void ProcessActionMessage(int actionIndex, int serviceIndex, List<Level1Argument> inArgs, ref List<Level1Argument> outArgs)
        {
            Action action = MyService.ActionList.Find(a => a.ActionIndex == actionIndex);
            Dictionary<string, string> input = new Dictionary<string, string>();
            foreach (Argument argument in action.ArgumentList)
            {
                Level1Argument value = inArgs.Find(a => a.Index == argument.ArgumentIndex);
                if (argument.Direction == Argument.DirectionEnum.In && value != null)
                {
                    input.Add(argument.Name, value.Value.GetValueAsString);
                }
            }

            Dictionary<int, string> changes = new Dictionary<int, string>();
            switch (action.Name)
            {
                case "SetSpeed":
                    double speed = Number(input["Speed"]);
                    if (speed < Number(MyFigures["MinimalSpeed"]) || speed > Number(MyFigures["MaximalSpeed"]))
                    {
                        throw new TORVIMEXDeviceException(new TORVIMEXErrorCode(SpeedOutOfRange, "speed out of range"));
                    }
                    break;
                case "Stop":
                    input.Add("Speed", "0");
                    break;
                case "ResetCounterValues":
                    foreach (Variable variable in MyService.variableList)
                    {
                        if (variable.Name == "Time" || variable.Name == "Distance" || variable.Name == "EnergyConsumption")
                        {
                            changes.Add(variable.VariableIndex, "0");
                        }
                    }
                    break;
                case "SetPersonData":
                    lock (MyFigures)
                    {
                        foreach (KeyValuePair<string, string> item in input)
                        {
                            MyFigures[item.Key] = item.Value;
                        }
                    }
                    input.Clear();
                    break;
            }

            // a Set* action's input X goes to the variables TargetX and ActualX, where they exist
            foreach (Variable variable in MyService.variableList)
            {
                foreach (KeyValuePair<string, string> item in input)
                {
                    if (variable.Name == "Target" + item.Key || variable.Name == "Actual" + item.Key)
                    {
                        changes.Add(variable.VariableIndex, item.Value);
                    }
                }
            }
            Change(changes);

            lock (MyFigures)
            {
                foreach (Argument argument in action.ArgumentList)
                {
                    if (argument.Direction == Argument.DirectionEnum.Out)
                    {
                        outArgs.Add(new Level1Argument(argument.ArgumentIndex, Encoding.UTF8.GetBytes(MyFigures[argument.Name])));
                    }
                }
            }
        }

        private void CheckVariable(int varIndex)
        {
            if (!MyValues.ContainsKey(varIndex))
            {
                throw new TORVIMEXDeviceException(new TORVIMEXErrorCode(UnknownVariable, "unknown variable " + varIndex));
            }
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Stores the new values and sends them to a subscribed client
        /// </summary>
        private void Change(Dictionary<int, string> changes)
        {
            List<UpdatedVariable> updates = new List<UpdatedVariable>();
            lock (MyValues)
            {
                foreach (KeyValuePair<int, string> item in changes)
                {
                    MyValues[item.Key] = item.Value;
                    updates.Add(new UpdatedVariable(new Level1Argument(item.Key, Encoding.UTF8.GetBytes(item.Value))));
                }
            }
            if (updates.Count > 0)
            {
                SendEventMessageToClient(0, 0, updates, false, false);
            }
        }
    }
}
