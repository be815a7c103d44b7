/*
 * Selects which calculator the factory builds for a Computation. Members take implicit values in
 * declaration order, from None 0 through TranspileIntToSingle 25, so inserting or reordering
 * members renumbers every later one. The factory keys its table by member, not by position.
 */
namespace IxbeLor.Libraries.PidCalculator.Models.Enums
{
    public enum ComputationType
    {
        None,
        Boolean,
        Calculation,
        MultiBoolean,
        Transpile,
        LinkedCalculation,
        MultiLinkedCalculation,
        // Customs
        Custom_0x83_5002_like,
        Custom_0x0B_5002_like,
        Custom_0x24_5002_like,
        Custom_0x6B_5002_like,
        Custom_0x6F_5002_like,
        Custom_0xAD_5002_like,
        Custom_0x01_q0_5002_like,
        Custom_0x01_q1_5002_like,
        Custom_0x01_visibility_5002_like,
        Custom_0x01_visibility_5002_plus_like,
        HyperboleCalculation,
        Custom_0x2147_5031_like,
        Custom_NoPid_EngineLoad_5031,
        Custom_NoPid_Boost_5031,
        Custom_NoPid_RearRightSpin_5031,
        Custom_NoPid_RearLeftSpin_5031,
        Custom_NoPid_RelativeSlip_5031,
        BooleanVisibility,
        TranspileIntToSingle,
    }
}
