/*
 * Maps each ComputationType to a constructor of the matching IPidValueCalculator, so callers get a
 * calculator from a Computation without naming concrete classes. Create looks up the computation's
 * type in a static table that is built once and shared by all calls. It invokes the stored lambda
 * with that same Computation and returns the result, so each call makes a fresh calculator.
 */
using System;
using System.Collections.Generic;
using IxbeLor.Libraries.PidCalculator.Interfaces;
using IxbeLor.Libraries.PidCalculator.Models;
using IxbeLor.Libraries.PidCalculator.Models.Enums;
using IxbeLor.Libraries.PidCalculator.Wrappers;
using IxbeLor.Libraries.PidCalculator.Wrappers.Pid;

namespace IxbeLor.Libraries.PidCalculator.Factories
{
    public class PidValueCalculatorFactory
    {
        /// <summary>
        /// Every named ComputationType member has an entry, so a lookup fails only for an integer
        /// cast to the enum outside its named members. Some types share a class: BooleanVisibility
        /// builds the same calculator as Custom_0x01_visibility_5002_like, and both rear-spin types
        /// build Cust_NoPid_RearSpin_5031, each from its own Computation.
        /// </summary>
        private static readonly Dictionary<ComputationType, Func<Computation,IPidValueCalculator>> _calculatorFactories = new Dictionary<ComputationType, Func<Computation, IPidValueCalculator>>()
        {
            {ComputationType.Boolean, c => new BooleanPidValueCalculator(c)},
            {ComputationType.Calculation, c => new CalculationPidValueCalculator(c)},
            {ComputationType.MultiBoolean, c => new MultiBooleanPidValueCalculator(c)},
            {ComputationType.Transpile, c => new TranspilePidValueCalculator(c)},
            {ComputationType.LinkedCalculation, c => new LinkedCalculationPidValueCalculator(c)},
            {ComputationType.MultiLinkedCalculation, c => new MultiLinkedCalculationPidValueCalculator(c)},

            // Customs
            {ComputationType.Custom_0x83_5002_like, c => new Cust_0x83_5002(c)},
            {ComputationType.Custom_0x24_5002_like, c => new Cust_0x24_5002(c)},
            {ComputationType.Custom_0x0B_5002_like, c => new Cust_0x0B_5002(c)},
            {ComputationType.Custom_0x6B_5002_like, c => new Cust_0x6B_5002(c)},
            {ComputationType.Custom_0xAD_5002_like, c => new Cust_0xAD_5002(c)},
            {ComputationType.Custom_0x6F_5002_like, c => new Cust_0x6F_5002(c)},
            {ComputationType.Custom_0x01_q0_5002_like, c => new Cust_0x01_q0_5002(c)},
            {ComputationType.Custom_0x01_q1_5002_like, c => new Cust_0x01_q1_5002(c)},

            {ComputationType.Custom_0x01_visibility_5002_like, c => new Cust_0x01_visibility_5002(c)},
            {ComputationType.Custom_0x01_visibility_5002_plus_like, c => new Cust_0x01_visibility_5002_plus(c)},

            {ComputationType.BooleanVisibility, c => new Cust_0x01_visibility_5002(c)},
            {ComputationType.HyperboleCalculation, c => new HyperboleCalculationPidValueCalculator(c)},
            {ComputationType.Custom_0x2147_5031_like, c => new Cust_0x2147_5031(c)},
            {ComputationType.TranspileIntToSingle, c => new TranspileIntToSinglePidValueConverter(c)},
            {ComputationType.Custom_NoPid_EngineLoad_5031, c => new Cust_NoPid_EngineLoad_5031(c)},
            {ComputationType.Custom_NoPid_Boost_5031, c => new Cust_NoPid_Boost_5031(c)},
            {ComputationType.Custom_NoPid_RearRightSpin_5031, c => new Cust_NoPid_RearSpin_5031(c)},
            {ComputationType.Custom_NoPid_RearLeftSpin_5031, c => new Cust_NoPid_RearSpin_5031(c)},
            {ComputationType.Custom_NoPid_RelativeSlip_5031, c => new Cust_NoPid_RelativeSlip_5031(c)},
            {ComputationType.None, c => null}
        };

        /// <summary>
        /// ComputationType.None yields null rather than an exception, so callers must check for
        /// null. An unmapped value such as (ComputationType)99 throws NotSupportedException naming
        /// that value. A null computation fails on the property access before the lookup.
        /// </summary>
        public static IPidValueCalculator Create(Computation computation)
        {
            if (_calculatorFactories.TryGetValue(computation.ComputationType, out var factory))
            {
                return factory.Invoke(computation);
            }

            throw new NotSupportedException($"Computation type {computation.ComputationType} is not supported.");
        }
    }
}
