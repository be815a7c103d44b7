/*
 * Formula kinds with implicit values None 0, StraightLine 1, Hyperbole 2.
 */
namespace IxbeLor.Libraries.PidCalculator.Models.Enums
{
    public enum FormulaType
    {
        None,
        StraightLine,
        Hyperbole,
    }
}
