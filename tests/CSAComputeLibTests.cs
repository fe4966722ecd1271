/*
 * Pins down the numeric routines of CSAComputeLib with small inputs whose results can be worked
 * out by hand. These cover averaging, spectra, division, sums and statistics, histograms, search,
 * windowed-sinc FIR design, FIR filtering and decimation, cascaded IIR biquads and the shock
 * response recursion. Several tests check one routine against another, or check blocks with
 * carried state against a single pass.
 */
using System;
using Xunit;

namespace ZALMEZO.AnalysisCommon.Tests
{
    public class CSAComputeLibTests
    {
        [Fact]
        public void PeakHoldAverage_KeepsLargerValues_AndWholeComplexPairs()
        {
            double[] real = { 1, 5, 3 };
            // Real mode keeps the larger of each pair of elements: max(1,2), max(5,4), max(3,3).
            CSAComputeLib.CSA_PeakHoldAverage(real, new double[] { 2, 4, 3 }, 3, false);
            Assert.Equal(new double[] { 2, 5, 3 }, real);

            // (0,6) is larger than (3,4) and replaces it whole; (0,0.5) is smaller than (1,0).
            double[] complex = { 3, 4, 1, 0 };
            // The length counts doubles, so 4 covers two complex values.
            CSAComputeLib.CSA_PeakHoldAverage(complex, new double[] { 0, 6, 0, 0.5 }, 4, true);
            Assert.Equal(new double[] { 0, 6, 1, 0 }, complex);
        }

        [Fact]
        public void Averages_WeightNewAndOldData()
        {
            double[] result = { 4, 0 };
            // Each result moves toward the new data by the gain: 4 + 0.25*(8 - 4) = 5 and 0 +
            // 0.25*(4 - 0) = 1.
            CSAComputeLib.CSA_NormalAverage(result, new double[] { 8, 4 }, 2, 0.25);
            Assert.Equal(new double[] { 5, 1 }, result);

            double[] mixed = new double[1];
            // The weight 0.25 goes with the first source: 0.25*8 + 0.75*4 = 5.
            CSAComputeLib.CSA_Average(mixed, new double[] { 8 }, new double[] { 4 }, 1, 0.25f);
            Assert.Equal(5, mixed[0]);

            double running = 0;
            // The samples update the running value in turn: 0 + 0.5*(4 - 0) = 2, then 2 + 0.5*(8 -
            // 2) = 5.
            CSAComputeLib.CSA_Averagev3(new double[] { 4, 8 }, 2, ref running, 0.5);
            Assert.Equal(5, running);
        }

        [Fact]
        public void Spectra_PowerAndCrossSpectrum()
        {
            double[] psd = new double[2];
            // Each complex pair gives its squared magnitude doubled: (9 + 16)*2 = 50 and (1 + 4)*2
            // = 10.
            CSAComputeLib.FFT_PSDv2(psd, new double[] { 3, 4, 1, 2 }, 2, 2);
            Assert.Equal(new double[] { 50, 10 }, psd);

            // conj(1+2i)*(3+4i) = 11-2i.
            double[] cross = new double[2];
            // The conjugate product is doubled in the same way, giving 22 and -4.
            CSAComputeLib.CSA_PSD(cross, new double[] { 1, 2 }, new double[] { 3, 4 }, 1, 2);
            Assert.Equal(new double[] { 22, -4 }, cross);
        }

        [Fact]
        public void Divisions_TurnNaNDivisorIntoZero()
        {
            double[] complex = new double[4];
            // Each complex pair is divided by one real divisor: (2,4)/2 = (1,2), and the pair over
            // NaN becomes (0,0).
            CSAComputeLib.CSA_Divv3(complex, new double[] { 2, 4, 6, 8 }, new double[] { 2, double.NaN }, 2);
            Assert.Equal(new double[] { 1, 2, 0, 0 }, complex);

            double[] real = { 6, 5 };
            CSAComputeLib.CSA_Divv2(real, new double[] { 3, double.NaN }, 2);
            Assert.Equal(new double[] { 2, 0 }, real);
        }

        [Fact]
        public void ProductsSumsAndLog2()
        {
            double[] product = new double[2];
            CSAComputeLib.CSA_Multiply(product, new double[] { 2, 3 }, new double[] { 4, 5 }, 2);
            Assert.Equal(new double[] { 8, 15 }, product);
            // Multiply2 multiplies the result in place by the second array: 8*2 = 16 and 15*(-1) =
            // -15.
            CSAComputeLib.CSA_Multiply2(product, new double[] { 2, -1 }, 2);
            Assert.Equal(new double[] { 16, -15 }, product);

            double[] square = { 3, -2 };
            CSAComputeLib.CSA_Square2(square, 2);
            Assert.Equal(new double[] { 9, 4 }, square);
            Assert.Equal(25, CSAComputeLib.CSA_SquareSum(new double[] { 3, 4 }, 2));

            double[] values = { 1, 2, 3 };
            // With a count alone, the first n values are summed (1 + 2). With a start and a count,
            // values[1] + values[2] = 5.
            Assert.Equal(3, CSAComputeLib.CSA_Sum(values, 2));
            Assert.Equal(5, CSAComputeLib.CSA_Sum(values, 1, 2));
            Assert.Equal(3, CSAComputeLib.Log2(8), 12);
        }

        [Fact]
        public void Statistics_MinMaxMeanOverFirstNSamples()
        {
            double min, max, mean;
            // Only the first 3 samples count, so 10 is left out and the mean is (3 - 1 + 4)/3 = 2.
            CSAComputeLib.DISP_GetMinMaxMean(new double[] { 3, -1, 4, 10 }, out min, out max, out mean, 3);
            Assert.Equal(-1, min);
            Assert.Equal(4, max);
            Assert.Equal(2, mean);
        }

        [Fact]
        public void Histogram_AddsToCounts_AndDropsValuesOutsideBins()
        {
            // Counts already present are added to, not cleared. Bin 0 starts at 1 and gains 0.1
            // and -0.2, giving 3; 0.6 lands in bin 1 and 1.2 in bin 2.
            double[] counts = { 1, 0, 0 };
            // -0.2 truncates to bin 0; -0.6 falls to bin -1 and 5 to bin 10, both dropped.
            CSAComputeLib.CSA_Histogram(counts, new double[] { 0.1, 1.2, 0.6, -0.2, -0.6, 5 }, 0, 0.5, 3, 6);
            Assert.Equal(new double[] { 3, 1, 1 }, counts);
        }

        [Fact]
        public void SeekAndLimit()
        {
            double[] falling = { 5, 4, 2, 1 };
            // The falling data reaches 2 at index 2. The value 0 is never reached, and the result
            // is then the count, 4.
            Assert.Equal(2, CSAComputeLib.CSA_SeekXIndexFromY(falling, 4, 2));
            Assert.Equal(4, CSAComputeLib.CSA_SeekXIndexFromY(falling, 4, 0));

            double[] data = { 1, -2, 3 };
            // Values below the minimum 0 are replaced by the given 9, and the others stay.
            CSAComputeLib.CSA_LimtMinValue(data, 3, 0, 9);
            Assert.Equal(new double[] { 1, 9, 3 }, data);
        }

        [Fact]
        public void FilterCoBufInit_OddLength_ReplacesCentreByItsLimit()
        {
            double[] coef = new double[5];
            // With 5 taps and factor 2, each tap is sin(pi*(n-2)/2)/(pi*(n-2)) times a Hann
            // window. Tap 1 is (1/pi)*0.5, taps 0 and 4 are 0, and the centre takes the limit 1/2
            // instead of 0/0.
            Assert.True(CSAComputeLib.FilterCoBufInit(coef, 5, 2));
            double side = 0.5 / Math.PI;
            double[] expected = { 0, side, 0.5, side, 0 };
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(expected[i], coef[i], 12);
            }
            Assert.False(CSAComputeLib.FilterCoBufInit(null, 5, 2));
        }

        [Fact]
        public void FilterCoBufInit_EvenLength_CentresSincBetweenTaps()
        {
            double[] coef = new double[8];
            CSAComputeLib.FilterCoBufInit(coef, 8, 2);
            // Tap 3 sits half a sample before the centre 3.5: sinc sin(-pi/4)/(-pi/2) times the Hann
            // window there.
            double window = 0.5 - 0.5 * Math.Cos(3 * 2.0 * Math.PI / 7);
            Assert.Equal(Math.Sqrt(2) / Math.PI * window, coef[3], 12);
            // With an even length the centre lies between taps, so no tap divides zero by zero,
            // and the taps mirror about the centre.
            for (int i = 0; i < 8; i++)
            {
                Assert.False(double.IsNaN(coef[i]));
                Assert.Equal(coef[i], coef[7 - i], 12);
            }
        }

        [Fact]
        public void FirFilters_InPlaceMatchesSeparateOutput()
        {
            double[] input = { 1, 2, 3, 4 };
            double[] coef = { 1, 10 };
            double[] output = new double[3];
            CSAComputeLib.CSA_FIR_Filter(input, output, coef, 2, 3);
            // Each output combines a sample with the next one: 1*1 + 10*2 = 21, 1*2 + 10*3 = 32
            // and 1*3 + 10*4 = 43. Four inputs and 2 taps give 3 outputs.
            Assert.Equal(new double[] { 21, 32, 43 }, output);

            // In place, the first 3 samples take the same values, and the last one, 4, stays as it
            // was.
            CSAComputeLib.CSA_FIR_Filter2(input, coef, 2, 3);
            Assert.Equal(new double[] { 21, 32, 43, 4 }, input);
        }

        [Fact]
        public void Decimation_KeepsEverySecondSampleInFront()
        {
            double[] data = { 0, 1, 2, 3, 4, 5 };
            // Samples 0, 2 and 4 move to the front half, and the back half keeps its old values.
            CSAComputeLib.CSA_Decimation(data, 6);
            Assert.Equal(new double[] { 0, 2, 4, 3, 4, 5 }, data);
        }

        [Fact]
        public void DecimatingFir_EqualsFilterThenKeepEveryNth()
        {
            double[] x = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            double[] h = new double[3];
            CSAComputeLib.FilterCoBufInit(h, 3, 3);
            double[] filtered = new double[7];
            CSAComputeLib.CSA_FIR_Filter(x, filtered, h, 3, 7);

            double[] decimated = new double[2];
            // With 3 taps and factor 3, it keeps every third filtered sample (outputs 0 and 3)
            // from 6 input samples.
            CSAComputeLib.DSPF_sp_deci_fir_gen(x, h, decimated, 3, 6, 3);
            Assert.Equal(new double[] { filtered[0], filtered[3] }, decimated);
        }

        /// <summary>
        /// Coefficients for two stages. The biquad calls below take a stage's B values from offset
        /// 0 or 4 and its A values from offset 0 or 2.
        /// </summary>
        private static readonly double[] IirB = { 0.5, 0.2, 0.1, 0, 1, -0.5, 0.25, 0 };
        private static readonly double[] IirA = { -0.3, 0.1, 0.2, -0.1 };

        private static double[] TestSignal(int length)
        {
            double[] signal = new double[length];
            for (int i = 0; i < length; i++)
            {
                signal[i] = Math.Sin(0.7 * i) + 0.3 * Math.Cos(2.1 * i);
            }
            return signal;
        }

        [Fact]
        public void IirFilter_TwoStagesEqualTwoBiquadsInSeries()
        {
            double[] x = TestSignal(16);
            double[] stage1 = new double[16];
            double[] expected = new double[16];
            CSAComputeLib.DSPF_sp_mybiquad(x, IirB, IirA, new double[2], stage1, 16, 0, 0, 0);
            CSAComputeLib.DSPF_sp_mybiquad(stage1, IirB, IirA, new double[2], expected, 16, 4, 2, 0);

            // Two stages with a 4-element delay, 2 elements per stage, must give exactly what the
            // two single biquads give in series.
            double[] result = CSAComputeLib.Octave_IirFilter((double[])x.Clone(), IirB, IirA, new double[4], new double[16], 16, 2);
            Assert.Equal(expected, result);
        }

        [Fact]
        public void IirFilter_BlocksWithCarriedDelayEqualOnePass()
        {
            double[] x = TestSignal(16);
            double[] whole = CSAComputeLib.Octave_IirFilter((double[])x.Clone(), IirB, IirA, new double[4], new double[16], 16, 2);

            // Both calls share the delay array, so the second block starts from the state the
            // first left, and the result matches the single pass exactly.
            double[] delay = new double[4];
            double[] first = CSAComputeLib.Octave_IirFilter(x[..8], IirB, IirA, delay, new double[8], 8, 2);
            double[] second = CSAComputeLib.Octave_IirFilter(x[8..], IirB, IirA, delay, new double[8], 8, 2);
            Assert.Equal(whole[..8], first);
            Assert.Equal(whole[8..], second);
        }

        [Fact]
        public void Srs_TracksPeaksOfTwoPoleRecursion()
        {
            // y0 = 1; y1 = -y0 = -1; y2 = -y1 + 0.5*y0 = 1.5.
            double[] coef = { 0.5, -1, 0, 1 };
            double[] output = new double[3];
            CSAComputeLib.CSA_SRS(new double[] { 1, 0, 0 }, 3, coef, output);
            // The outputs hold the largest positive response, the largest negative one as a
            // magnitude, and the largest absolute value: 1.5, 1 and 1.5.
            Assert.Equal(new double[] { 1.5, 1, 1.5 }, output);
        }

        [Fact]
        public void SrsLargeSize_OverlappingBlocksEqualOnePass()
        {
            double[] coef = { -0.8, 1.6, 0.1, 0.2 };
            double[] signal = TestSignal(20);
            double[] expected = new double[3];
            CSAComputeLib.CSA_SRS(signal, 20, coef, expected);

            // Seeds the peaks and the two-value history with the first response value
            // coef[3]*signal[0], the state the block routine is given before its first call.
            double first = coef[3] * signal[0];
            double[] output = { Math.Max(first, 0), Math.Max(-first, 0), Math.Abs(first) };
            double[] history = { first, 0 };
            CSAComputeLib.CSA_SRS_LargeSize(signal[..10], 10, coef, output, history);
            // The second block restarts one sample back, at sample 9. With the history carried
            // over, the two blocks give the one-pass peaks.
            CSAComputeLib.CSA_SRS_LargeSize(signal[9..], 11, coef, output, history);
            Assert.Equal(expected, output);
        }
    }
}
