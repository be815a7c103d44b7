/*
 * Each test builds a visible Computation, has PidValueCalculatorFactory make its calculator, and
 * checks the PidResult that GetSummary or GetBufferSummary gives. The expected values trace the
 * bit numbering, odd-length padding, the all-ones rule and the rules on linked readings across
 * computation types.
 */
using IxbeLor.Libraries.PidCalculator.Factories;
using IxbeLor.Libraries.PidCalculator.Models;
using IxbeLor.Libraries.PidCalculator.Models.Enums;
using Xunit;

namespace IxbeLor.Libraries.PidCalculator.Tests
{
    /// <summary>
    /// Calculators made by PidValueCalculatorFactory, as Environment makes them.
    /// </summary>
    public class CalculatorTests
    {
        private static readonly Dictionary<int, string> Empty = new Dictionary<int, string>();

        /// <summary>
        /// IsVisible is set because a calculator returns null for a hidden computation before
        /// reading anything.
        /// </summary>
        private static Computation Computation(ComputationType type, int startBit, int endBit, params double[] parameters)
        {
            return new Computation { ComputationType = type, StartBit = startBit, EndBit = endBit, IsVisible = true, Parameters = parameters.ToList() };
        }

        /// <summary>
        /// Missing items or acqs become the shared empty dictionary, so a test with no linked
        /// readings needs no setup.
        /// </summary>
        private static PidResult Summary(Computation c, string rawValue, Dictionary<int, string> items = null, Dictionary<int, string> acqs = null)
        {
            return PidValueCalculatorFactory.Create(c).GetSummary(rawValue, items ?? Empty, acqs ?? Empty);
        }

        [Fact]
        public void Calculation_ScalesTheBitRange()
        {
            // Bits 8..15 of "1AF8" are 0xF8 = 248, and 248 × 0.5 − 40 = 84, the expected value.
            var result = Summary(Computation(ComputationType.Calculation, 8, 15, 0.5, -40), "1AF8");

            Assert.Equal(84, result.Value);
            Assert.Equal("84", result.RawValue);
        }

        [Fact]
        public void BitNumbering_StartsAtTheFirstByteAndPadsOddLengthHex()
        {
            // Bits 0..15 are all of 0x1AF8 = 6904. "AF8" is padded to "0AF8", so bits 4..15 are
            // 0xAF8.
            Assert.Equal(6904, Summary(Computation(ComputationType.Calculation, 0, 15, 1), "1AF8").Value);
            Assert.Equal(0xAF8, Summary(Computation(ComputationType.Calculation, 4, 15, 1), "AF8").Value);
            // "10" is 0001 0000, so bit 3 is set and bit 4 is clear.
            Assert.Equal(1, Summary(Computation(ComputationType.Boolean, 3, 3), "10").Value);
            Assert.Equal(0, Summary(Computation(ComputationType.Boolean, 4, 4), "10").Value);
        }

        [Fact]
        public void Boolean_DescribesTheBitFromTheMapping()
        {
            var c = Computation(ComputationType.Boolean, 0, 0);
            c.Mapping = new List<MappingItem> { new MappingItem { Value = 0, Description = "Off" }, new MappingItem { Value = 1, Description = "On" } };

            // "80" sets bit 0 and maps to "On"; "7F" clears it and maps to "Off".
            Assert.Equal("On", Summary(c, "80").ValueDescription);
            Assert.Equal("Off", Summary(c, "7F").ValueDescription);
        }

        [Fact]
        public void BooleanVisibility_ShowsTheBitOnlyWhileSet()
        {
            var c = Computation(ComputationType.BooleanVisibility, 0, 0);

            Assert.Equal(1, Summary(c, "80").Value);
            // A clear bit gives no result at all, rather than 0.
            Assert.Null(Summary(c, "7F"));
        }

        [Fact]
        public void IsInvalidResult_HidesAllBitsSetInTheRange()
        {
            // Each range is all ones: 8 bits of "FF", 16 of "FFFF", and bits 4..7 of "0F". "FFFE"
            // has one bit clear, so 65534 stays.
            Assert.Null(Summary(Computation(ComputationType.Calculation, 0, 7, 1), "FF"));
            Assert.Null(Summary(Computation(ComputationType.Calculation, 0, 15, 1), "FFFF"));
            Assert.Null(Summary(Computation(ComputationType.Calculation, 4, 7, 1), "0F"));
            Assert.Null(Summary(Computation(ComputationType.TranspileIntToSingle, 0, 31), "FFFFFFFF"));
            Assert.Equal(65534, Summary(Computation(ComputationType.Calculation, 0, 15, 1), "FFFE").Value);
        }

        [Fact]
        public void DefaultIsSupported_NeedsEveryLinkedReadingNonZero()
        {
            var c = Computation(ComputationType.MultiBoolean, 0, 7);
            c.Mapping = new List<MappingItem> { new MappingItem { Value = 2, Description = "Two" } };
            c.LinkedPids = new List<LinkedPid> { new LinkedPid { PidId = 5, StartBit = 4, EndBit = 7 } };

            // Bits 4..7 of "01" are 1, which is non-zero, and are found in items or in acqs. A
            // missing key 6, or "10" whose bits 4..7 are 0, gives null.
            Assert.Equal("Two", Summary(c, "02", new Dictionary<int, string> { { 5, "01" } }).RawValue);
            Assert.Equal("Two", Summary(c, "02", null, new Dictionary<int, string> { { 5, "01" } }).RawValue);
            Assert.Null(Summary(c, "02", new Dictionary<int, string> { { 6, "01" } }));
            Assert.Null(Summary(c, "02", new Dictionary<int, string> { { 5, "10" } }));
        }

        [Fact]
        public void LinkedCalculation_ScalesByTheLinkedReading()
        {
            var c = Computation(ComputationType.LinkedCalculation, 0, 7, 2);
            c.LinkedPids = new List<LinkedPid> { new LinkedPid { PidId = 9, StartBit = 0, EndBit = 15 } };
            c.DecimalDigits = 1;

            // "64" is 100. With no reading 9, the expected 200 is 100 × 2, so this type gives a
            // result even without its linked reading.
            Assert.Equal(50.0, Summary(c, "64", new Dictionary<int, string> { { 9, "8000" } }).Value);
            Assert.Equal(200, Summary(c, "64").Value);
        }

        [Fact]
        public void Custom5002_ShowsTheValueOnlyWhenTheFirstLinkIsSetAndTheSecondClear()
        {
            var c = Computation(ComputationType.Custom_0x83_5002_like, 0, 7, 0.5, 10);
            c.LinkedPids = new List<LinkedPid> { new LinkedPid { PidId = 1, StartBit = 0, EndBit = 7 }, new LinkedPid { PidId = 2, StartBit = 0, EndBit = 7 } };

            // "C8" is 200, and 200 × 0.5 + 10 = 110. A second linked reading that is non-zero
            // hides the value.
            Assert.Equal(110, Summary(c, "C8", new Dictionary<int, string> { { 1, "01" }, { 2, "00" } }).Value);
            Assert.Null(Summary(c, "C8", new Dictionary<int, string> { { 1, "01" }, { 2, "01" } }));
        }

        [Fact]
        public void Cust_0x24_ReadsTheLinkedBitsFromTheLinkedReading()
        {
            var c = Computation(ComputationType.Custom_0x24_5002_like, 0, 15, 1);
            c.LinkedPids = new List<LinkedPid> { new LinkedPid { PidId = 5, StartBit = 7, EndBit = 7, Predicate = "or" } };

            // Bit 7 of "01" is set, so "0000" gives 0. With bit 7 of "00" clear, "0100" gives
            // null.
            Assert.Equal(0, Summary(c, "0000", new Dictionary<int, string> { { 5, "01" } }).Value);
            Assert.Null(Summary(c, "0100", new Dictionary<int, string> { { 5, "00" } }));
        }

        [Fact]
        public void AndChainedLinks_ShowTheValueOnlyWhenEveryLinkedReadingIsSet()
        {
            foreach (var type in new[] { ComputationType.Custom_0x24_5002_like, ComputationType.MultiLinkedCalculation })
            {
                var c = Computation(type, 0, 7, 1);
                c.LinkedPids = new List<LinkedPid> { new LinkedPid { PidId = 5, StartBit = 0, EndBit = 7, Predicate = "and" }, new LinkedPid { PidId = 6, StartBit = 0, EndBit = 7, Predicate = "and" } };

                // Both linked readings must be non-zero; one at "00" hides the value.
                Assert.Equal(7, Summary(c, "07", new Dictionary<int, string> { { 5, "01" }, { 6, "02" } }).Value);
                Assert.Null(Summary(c, "07", new Dictionary<int, string> { { 5, "01" }, { 6, "00" } }));
            }
        }

        [Fact]
        public void LinkedScaling_ReadsAnOddLengthLinkedReadingWithALeadingZero()
        {
            var c = Computation(ComputationType.Custom_0x0B_5002_like, 0, 7, 1);
            c.LinkedScaling = new List<LinkedPid> { new LinkedPid { PidId = 5, StartBit = 4, EndBit = 7 } };

            // The linked reading "3" is read as "03", so bits 4..7 are 3.
            Assert.Equal(150, Summary(c, "05", new Dictionary<int, string> { { 5, "3" } }).Value);

            c = Computation(ComputationType.Custom_0x24_5002_like, 0, 7, 1);
            c.LinkedScaling = new List<LinkedPid> { new LinkedPid { PidId = 5, StartBit = 0, EndBit = 15 } };
            c.DecimalDigits = 2;

            // "FFF" is read as "0FFF", so bits 0..15 are 4095 rather than an index error.
            Assert.Equal(6.25, Summary(c, "64", new Dictionary<int, string> { { 5, "FFF" } }).Value);
        }

        [Fact]
        public void Custom5031_FoldsTheRationalValueIntoASignedByte()
        {
            // 0xC8 = 200, read as a signed byte, is 200 − 256 = −56.
            Assert.Equal(-56, Summary(Computation(ComputationType.Custom_0x2147_5031_like, 0, 7, 1, 0, 0, 1), "C8").Value);
        }

        [Fact]
        public void BufferedNoPid_ComputesFromBufferedValuesOnly()
        {
            var calculator = PidValueCalculatorFactory.Create(Computation(ComputationType.Custom_NoPid_EngineLoad_5031, 0, 0, 100, 1, 60));

            // This calculator works from the buffered values alone and gives no result for a
            // single raw reading.
            Assert.Equal(120, calculator.GetBufferSummary(new List<double> { 40, 2000 }).Value);
            Assert.Null(calculator.GetSummary("28", Empty, Empty));
        }

        [Fact]
        public void Transpile_ReadsTheCoveredBytesAsAscii()
        {
            // The bytes 56 49 4E 31 are ASCII for "VIN1".
            Assert.Equal("VIN1", Summary(Computation(ComputationType.Transpile, 0, 31), "56494E31").RawValue);
        }

        [Fact]
        public void TranspileIntToSingle_ReadsTheBitsAsASingle()
        {
            var c = Computation(ComputationType.TranspileIntToSingle, 0, 31);
            c.DecimalDigits = 1;
            var result = Summary(c, "41200000");

            // The bits 0x41200000 are the single 10, and "N1" in the invariant culture writes it
            // as "10.0".
            Assert.Equal(10.0, result.Value);
            Assert.Equal("10.0", result.RawValue);
        }

        [Fact]
        public void Factory_GivesNoCalculatorForNoneAndThrowsForAnUnknownType()
        {
            // None yields no calculator, while an enum value with no case throws
            // NotSupportedException.
            Assert.Null(PidValueCalculatorFactory.Create(new Computation { ComputationType = ComputationType.None }));
            Assert.Throws<NotSupportedException>(() => PidValueCalculatorFactory.Create(new Computation { ComputationType = (ComputationType)999 }));
        }
    }
}
