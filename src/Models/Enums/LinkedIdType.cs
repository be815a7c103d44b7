/*
 * Kind of linked id sent with GetPids: None 0, ASAM 1, ECU 2.
 */
namespace IxbeLor.Libraries.PidCalculator.Models.Enums
{
    public enum LinkedIdType
    {
        None,
        ASAM,
        ECU
    }
}
