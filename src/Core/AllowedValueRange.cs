/*
 * Holds a numeric range as minimum, maximum and step, all doubles that can be changed after
 * construction. The values are stored as given, with no check on their order or on the step's
 * sign.
 */
using TORVIMEX.Core;

namespace TORVIMEX.Core
{
  /// <summary>
  /// Provides a variability of classes supporting common TORVIMEX-specific data types or base types of TORVIMEX.
  /// </summary>

  public class AllowedValueRange
  {
    private double MyMinimum;
    private double MyMaximum;
    private double MyStep;

    public double Minimum
    {
      get { return MyMinimum; }
      set { MyMinimum = value; }
    }

    public double Maximum
    {
      get { return MyMaximum; }
      set { MyMaximum = value; }
    }

    public double Step
    {
      get { return MyStep; }
      set { MyStep = value; }
    }

    public AllowedValueRange(double minimum, double maximum, double step)
    {
      MyStep = step;
      MyMaximum = maximum;
      MyMinimum = minimum;
    }
  }
}
