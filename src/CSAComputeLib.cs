/*
 * Static numeric routines over plain double arrays: running averages and peak holds, power and
 * cross spectra, element-wise arithmetic, statistics, histograms, FIR and biquad filtering,
 * decimation, a windowed-sinc coefficient builder and a peak tracker for a second-order recursion.
 * Every method works on caller-owned buffers, writing either in place or into a given output
 * array, and none checks lengths, so buffers must fit the counts passed. Complex data is stored as
 * interleaved pairs, real part at the even index and imaginary part after it. The stateful filters
 * keep their state in arrays the caller passes back on each call.
 */
using System;
namespace ZALMEZO.AnalysisCommon
{
    public static class CSAComputeLib
    {
        /// <summary>
        /// Thirty-three fixed values, mirror-symmetric about index 16. As a public static array it
        /// is one shared instance, so a change to an entry is seen by every user.
        /// </summary>
        public static double[] SRSCoef = new double[33]{
            0, -2.038742000e-04, -1.148441000e-09, 2.063266000e-03, 7.593826000e-09,-6.430291000e-03, -1.600819000e-08,1.423393000e-02, 2.593005000e-08,-2.717209000e-02,-3.584877000e-08,4.951534000e-02, 4.426534000e-08,-9.716248000e-02,-4.988627000e-08,3.152518000e-01, 5.000000000e-01,3.152518000e-01,-4.988627000e-08,-9.716248000e-02, 4.426534000e-08,4.951534000e-02,-3.584877000e-08,-2.717209000e-02, 2.593005000e-08,1.423393000e-02,-1.600819000e-08,-6.430291000e-03, 7.593826000e-09,2.063266000e-03,-1.148441000e-09,-2.038742000e-04, 0
        };




        /// <summary>
        /// Per position, resultBuffer keeps the larger of the stored and new value. For complex
        /// data size counts doubles, not pairs. Pairs are compared by squared magnitude, which
        /// ranks the same as magnitude without a square root, and the whole pair is copied.
        /// Example: stored (3,4) gives 25 and new (0,6) gives 36, so (0,6) replaces it; on a tie
        /// the stored pair stays.
        /// </summary>
        public static void CSA_PeakHoldAverage(double[] resultBuffer, double[] newDataBuffer, int size, bool isComplexData)
        {
            int i;
            if (!isComplexData)
            {
                for (i = 0; i < size; i++)
                {
                    if (newDataBuffer[i] > resultBuffer[i])
                    {
                        resultBuffer[i] = newDataBuffer[i];
                    }
                }
            }
            else
            {
                double acResult, acNewData;

                for (i = 0; i < size; i = i + 2)
                {
                    acResult = (resultBuffer[i] * resultBuffer[i] + resultBuffer[i + 1] * resultBuffer[i + 1]);
                    acNewData = (newDataBuffer[i] * newDataBuffer[i] + newDataBuffer[i + 1] * newDataBuffer[i + 1]);
                    if (acNewData > acResult)
                    {
                        resultBuffer[i] = newDataBuffer[i];
                        resultBuffer[i + 1] = newDataBuffer[i + 1];
                    }
                }
            }
        }

        /// <summary>
        /// Exponential averaging in place. Example: gain 0.25, stored 8 and new 4 give 8*0.75 +
        /// 4*0.25 = 7. A gain of 1 copies the new data, and a gain of 0 leaves the result
        /// unchanged.
        /// </summary>
        public static void CSA_NormalAverage(double[] resultBuffer, double[] newDataBuffer, int size, double gainForNewData)
        {
            double gainForResult = 1.0 - gainForNewData;
            for (int i = 0; i < size; i++)
            {
                resultBuffer[i] = resultBuffer[i] * gainForResult + newDataBuffer[i] * gainForNewData;
            }
        }

        public static double CSA_SquareSum(double[] buffer, int size)
        {
            double sum = 0;
            for (int i = 0; i < size; i++)
            {
                sum += buffer[i] * buffer[i];
            }
            return sum;
        }

        public static void CSA_Square2(double[] buffer, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buffer[i] *= buffer[i];
            }
        }

        /// <summary>
        /// Writes complexNumCount real values, |z|² times gain, from twice that many input
        /// doubles.
        /// </summary>
        public static void FFT_PSDv2(double[] resultBuffer, double[] inputComplexBuffer, int complexNumCount, double gain)
        {
            int outIndex = 0;
            int index = 0;
            // The input index advances two per output, so the input must hold 2*complexNumCount
            // doubles. Example: the pair (3,4) with gain 0.5 gives 25*0.5 = 12.5.
            for (outIndex = 0; outIndex < complexNumCount; outIndex++)
            {
                resultBuffer[outIndex] = (inputComplexBuffer[index] * inputComplexBuffer[index] + inputComplexBuffer[index + 1] * inputComplexBuffer[index + 1]) * gain;
                index += 2;
            }
        }

        /// <summary>
        /// Multiplies the conjugate of each pair in the first buffer by the matching pair in the
        /// second, then scales by gain. With z1 = (a,b) and z2 = (c,d) the result is (ac + bd, ad -
        /// bc), so (1,2) and (3,4) give (11, -2). Passing the same buffer twice gives (a² + b², 0).
        /// </summary>
        public static void CSA_PSD(double[] resultComplexBuffer, double[] inputComplexBuffer1,
            double[] inputComplexBuffer2, int complexNumCount, double gain)
        {
            int outIndex = 0;
            int index = 0;
            for (outIndex = 0; outIndex < complexNumCount; outIndex++)
            {
                resultComplexBuffer[index] =
                    (inputComplexBuffer1[index] * inputComplexBuffer2[index] + inputComplexBuffer1[index + 1] * inputComplexBuffer2[index + 1]) * gain;
                // The result array must differ from both inputs, because the real part is already
                // stored when this line reads index again.
                resultComplexBuffer[index + 1] =
                    (inputComplexBuffer1[index] * inputComplexBuffer2[index + 1] - inputComplexBuffer1[index + 1] * inputComplexBuffer2[index]) * gain;
                index += 2;
            }

        }

        /// <summary>
        /// Divides each complex pair of the first input by the real value at the same pair index in
        /// the second. Example: (6,8) over 2 gives (3,4).
        /// </summary>
        public static void CSA_Divv3(double[] resultBuffer, double[] inputComplexBuffer1,
                                     double[] inputBuffer2, int complexNumCount)
        {
            int inputIndex1 = 0;
            int resultIndex = 0;
            int inputIndex2 = 0;

            for (inputIndex2 = 0; inputIndex2 < complexNumCount; inputIndex2++)
            {
                // Only a NaN reciprocal becomes 0. A divisor of 0 gives an infinite reciprocal
                // under IEEE arithmetic, and that passes through into the pair.
                double fTemp = 1.0 / inputBuffer2[inputIndex2];
                if (double.IsNaN(fTemp))
                {
                    fTemp = 0;
                }
                resultBuffer[resultIndex] = inputComplexBuffer1[inputIndex1] * fTemp;
                resultBuffer[resultIndex + 1] = inputComplexBuffer1[inputIndex1 + 1] * fTemp;
                inputIndex1 += 2;
                resultIndex += 2;
            }
        }

        /// <summary>
        /// In-place element-wise division, with the same NaN-to-zero and infinity rules as
        /// CSA_Divv3.
        /// </summary>
        public static void CSA_Divv2(double[] resultBuffer, double[] inputBuffer, int size)
        {
            double fTemp;
            for (int i = 0; i < size; i++)
            {
                fTemp = 1.0 / inputBuffer[i];
                if (double.IsNaN(fTemp))
                {
                    fTemp = 0;
                }
                resultBuffer[i] = resultBuffer[i] * fTemp;
            }
        }

        /// <summary>
        /// resultBuffer may be one of the inputs, since each index is read before it is written.
        /// </summary>
        public static void CSA_Multiply(double[] resultBuffer, double[] inputBuffer1, double[] inputBuffer2, int size)
        {
            for (int i = 0; i < size; i++)
            {
                resultBuffer[i] = inputBuffer1[i] * inputBuffer2[i];
            }
        }

        /// <summary>
        /// gain weighs inputBuffer1 and 1 - gain weighs inputBuffer2. Example: gain 0.25 with 8 and
        /// 4 gives 2 + 3 = 5. Both weights come from a float, so gains float cannot hold exactly
        /// carry that rounding.
        /// </summary>
        public static void CSA_Average(double[] resultBuffer,
                                       double[] inputBuffer1, double[] inputBuffer2, int size, float gain)
        {
            float remain = 1 - gain;
            for (int i = 0; i < size; i++)
            {
                resultBuffer[i] = inputBuffer1[i] * gain + inputBuffer2[i] * remain;
            }
        }

        /// <summary>
        /// Folds the whole buffer into one running value, smoothing once per sample, and result
        /// carries the state in and out. Example: gain 0.5, result 0 and inputs 4 then 8 give 2,
        /// then 5. With size 0 the result is unchanged.
        /// </summary>
        public static void CSA_Averagev3(double[] inputBuffer,
                                        int size, ref double result, double gain)
        {
            double remain = 1 - gain;
            for (int i = 0; i < size; i++)
            {
                result = inputBuffer[i] * gain + result * remain;
            }
        }

        /// <summary>
        /// Values equal to min stay, and so does NaN, since any comparison with NaN is false.
        /// </summary>
        public static void CSA_LimtMinValue(double[] inputBuffer, int size, double min, double substitute)
        {
            int j;
            for (j = 0; j < size; j++)
            {
                if (inputBuffer[j] < min)
                {
                    inputBuffer[j] = substitute;
                }
            }
        }

        public static double CSA_Sum(double[] inputBuffer, int size)
        {
            double res = 0;
            for (int i = 0; i < size; i++)
            {
                res += inputBuffer[i];
            }
            return res;
        }

        /// <summary>
        /// Sums indices offset through offset + size - 1.
        /// </summary>
        public static double CSA_Sum(double[] inputBuffer, int offset, int size)
        {
            double res = 0;
            for (int i = 0; i < size; i++)
            {
                res += inputBuffer[i + offset];
            }
            return res;
        }

        public static void CSA_Multiply2(double[] resultBuffer, double[] inputBuffer, int size)
        {
            for (int i = 0; i < size; i++)
            {
                resultBuffer[i] = resultBuffer[i] * inputBuffer[i];
            }
        }

        /// <summary>
        /// Min and max are seeded from pInput[0], so the array must not be empty. With nNum 0 both
        /// report pInput[0] and the mean is 0/0, which is NaN. Example: {2, 5, -1} gives -1, 5 and
        /// 2.
        /// </summary>
        public static void DISP_GetMinMaxMean(double[] pInput, out double pMinVal, out double pMaxVal, out double pMeanVal, int nNum)
        {
            double fMin, fMax, fSum;
            fMin = fMax = pInput[0];
            fSum = 0;
            for (int i = 0; i < nNum; i++)
            {
                fSum = fSum + pInput[i];

                if (pInput[i] > fMax)
                    fMax = pInput[i];

                if (pInput[i] < fMin)
                    fMin = pInput[i];
            }

            pMinVal = fMin;
            pMaxVal = fMax;
            pMeanVal = fSum / nNum;
        }

        /// <summary>
        /// Uses the ratio of base-10 logs, so Log2(8) is 3 up to rounding. As with Math.Log10, 0
        /// gives negative infinity and a negative input gives NaN.
        /// </summary>
        public static double Log2(double x)
        {
            return (Math.Log10(x) / Math.Log10(2));
        }
        /// <summary>
        /// Output j is the dot product of h with the nh samples starting at x[j*nDownSampleMul].
        /// The output count is nr / nDownSampleMul, truncated, so x needs (count -
        /// 1)*nDownSampleMul + nh values. Example: nr 8 with factor 2 gives 4 outputs, starting at
        /// x[0], x[2], x[4] and x[6]. Taps run in forward order.
        /// </summary>
        public static void DSPF_sp_deci_fir_gen(double[] x, double[] h, double[] r, int nh, int nr, int nDownSampleMul)
        {
            int j, k, m;
            double sum;
            int nResultCount;
            nResultCount = nr / nDownSampleMul;
            k = 0;
            m = 0;
            for (j = 0; j < nResultCount; j++)
            {
                sum = 0;
                for (int i = 0; i < nh; i++)
                {
                    sum = sum + (x[i + m] * h[i]);
                }
                r[k] = sum;
                k++;
                m = m + nDownSampleMul;


            }

        }

        /// <summary>
        /// Chains nStageNum biquads, ping-ponging between pInput and pOutputBuffer. Per stage the
        /// offsets advance by 4 in pCoefB (three taps are read), by 2 in pCoefA and by 2 in pDelay.
        /// Stage i writes pOutputBuffer when i is even. The return value is therefore pOutputBuffer
        /// for an odd stage count and pInput for an even one. With two or more stages the input is
        /// overwritten, and with zero stages the unfilled pOutputBuffer comes back.
        /// </summary>
        public static double[] Octave_IirFilter(double[] pInput, double[] pCoefB, double[] pCoefA, double[] pDelay, double[] pOutputBuffer, int length, int nStageNum)
        {
            double[] pInputBuf = pInput;
            double[] pOutputBuf = pOutputBuffer;
            int nOffsetA = 0;
            int nOffsetB = 0;
            int nOffsetD = 0;
            double[] pTemp;
            for (int i = 0; i < nStageNum; i++)
            {
                DSPF_sp_mybiquad(pInputBuf, pCoefB, pCoefA, pDelay, pOutputBuf, length, nOffsetB, nOffsetA, nOffsetD);
                // There is no swap after the last stage, so pOutputBuf still names the buffer that
                // stage wrote.
                if (i != nStageNum - 1)
                {
                    pTemp = pOutputBuf;
                    pOutputBuf = pInputBuf;
                    pInputBuf = pTemp;
                    nOffsetB = nOffsetB + 4;
                    nOffsetA = nOffsetA + 2;
                    nOffsetD = nOffsetD + 2;
                }
            }
            return pOutputBuf;
        }

        /// <summary>
        /// One biquad section in transposed direct form II. a holds only a1 and a2, with a0 taken
        /// as 1, and both are subtracted. The states are loaded from delay and stored back after
        /// the loop, so block-by-block calls continue one signal seamlessly. x and r may be the
        /// same array, since x[i] is read before r[i] is written.
        /// </summary>
        public static void DSPF_sp_mybiquad(double[] x, double[] b, double[] a, double[] delay, double[] r,
            int nx, int offsetB, int offsetA, int offsetD)
        {
            double a1, a2, b0, b1, b2;
            double yn;
            int i;

            a1 = a[0 + offsetA];
            a2 = a[1 + offsetA];
            b0 = b[0 + offsetB];
            b1 = b[1 + offsetB];
            b2 = b[2 + offsetB];
            double d1 = delay[0 + offsetD];
            double d2 = delay[1 + offsetD];

            for (i = 0; i < nx; i++)
            {
                double xn = x[i];
                yn = (b0 * xn) + d1;
                d1 = ((b1 * xn) - (a1 * yn)) + d2;
                d2 = (b2 * xn) - (a2 * yn);
                r[i] = yn;
            }
            delay[0 + offsetD] = d1;
            delay[1 + offsetD] = d2;
        }

        /// <summary>
        /// pdOutput is not cleared, so counts accumulate across calls. Example: fMin 0, fDelta 0.5
        /// and value 1.2 give 2.4, so bin 2. Truncation goes toward zero, so values less than one
        /// bin width below fMin also land in bin 0.
        /// </summary>
        public static void CSA_Histogram(double[] pdOutput, double[] pfInput, double fMin,
            double fDelta, int nOutputLength, int nInputLength)
        {
            int i;

            double fStep = 1 / fDelta;
            int nIndex;

            for (i = 0; i < nInputLength; i++)
            {
                nIndex = (int)((pfInput[i] - fMin) * fStep);
                if (nIndex >= 0 && nIndex < nOutputLength)
                {
                    pdOutput[nIndex]++;
                }
            }
        }

        /// <summary>
        /// Returns the first index whose value is at most Y, or nLen when there is none. Example:
        /// {5, 3, 1} with Y 2 gives 2.
        /// </summary>
        public static int CSA_SeekXIndexFromY(double[] pData, int nLen, double Y)
        {
            int i;

            for (i = 0; i < nLen; i++)
            {
                if (pData[i] <= Y)
                {

                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Runs y[i] = c3·x[i] + c2·x[i-1] + c1·y[i-1] + c0·y[i-2] using only pSRSCoef[0..3].
        /// pOutput gets the largest positive output, the size of the most negative output and the
        /// largest absolute output. Earlier samples are taken as zero, so the first output is
        /// c3·x[0]. nLen must be at least 1.
        /// </summary>
        public static void CSA_SRS(double[] pData, int nLen, double[] pSRSCoef, double[] pOutput)
        {

            double fY, fYLast, fPositive, fNegative, fAbs, fYLastLast;
            int i;
            double fCoef0, fCoef1, fCoef2, fCoef3, fAbsRes;

            fPositive = 0; fNegative = 0; fAbs = 0;

            fY = pSRSCoef[3] * pData[0];
            // The first output seeds one side only. A peak stays 0 when no output has that sign.
            if (fY > 0)
            {
                fPositive = fY;
            }
            else
            {
                fNegative = fY;
            }
            fAbs = Math.Abs(fY);
            fYLastLast = 0;
            fYLast = fY;
            fCoef0 = pSRSCoef[0];
            fCoef1 = pSRSCoef[1];
            fCoef2 = pSRSCoef[2];
            fCoef3 = pSRSCoef[3];

            for (i = 1; i < nLen; i++)
            {
                fY = fCoef3 * pData[i] +
                        fCoef2 * pData[i - 1] +
                        fCoef1 * fYLast +
                        fCoef0 * fYLastLast;
                if (fY > fPositive && fY > 0)
                {
                    fPositive = fY;
                }
                if (fY < fNegative && fY < 0)
                {
                    fNegative = fY;
                }
                fAbsRes = Math.Abs(fY);
                if (fAbsRes > fAbs)
                {
                    fAbs = fAbsRes;
                }
                fYLastLast = fYLast;
                fYLast = fY;

            }
            pOutput[0] = fPositive;
            pOutput[1] = -fNegative;
            pOutput[2] = fAbs;

        }

        /// <summary>
        /// Block-wise form of CSA_SRS, with peaks in pOutput and the latest and previous outputs in
        /// pYHis[0] and pYHis[1], so repeated calls continue one recursion. pData[0] serves only as
        /// the previous input, so blocks join seamlessly when each begins with the prior block's
        /// last sample. With nLen below 2, both arrays keep their values.
        /// </summary>
        public static void CSA_SRS_LargeSize(double[] pData, int nLen, double[] pSRSCoef, double[] pOutput, double[] pYHis)
        {
            double fY, fPositive, fNegative, fAbs;
            int i;
            double fCoef0, fCoef1, fCoef2, fCoef3;

            fPositive = pOutput[0];
            fNegative = -pOutput[1];
            fAbs = pOutput[2];

            double fYLast = pYHis[0];
            double fYLastLast = pYHis[1];
            fY = fYLast;

            fCoef0 = pSRSCoef[0];
            fCoef1 = pSRSCoef[1];
            fCoef2 = pSRSCoef[2];
            fCoef3 = pSRSCoef[3];

            for (i = 1; i < nLen; i++)
            {
                fY = fCoef3 * pData[i] +
                        fCoef2 * pData[i - 1] +
                        fCoef1 * fYLast +
                        fCoef0 * fYLastLast;
                if (fY > fPositive && fY > 0)
                {
                    fPositive = fY;
                }
                if (fY < fNegative && fY < 0)
                {
                    fNegative = fY;
                }
                if (Math.Abs(fY) > fAbs)
                {
                    fAbs = Math.Abs(fY);
                }
                fYLastLast = fYLast;
                fYLast = fY;

            }
            pOutput[0] = fPositive;
            pOutput[1] = -fNegative;
            pOutput[2] = fAbs;
            pYHis[0] = fY;
            pYHis[1] = fYLastLast;
        }

        /// <summary>
        /// Output k is the dot product of pCoef with pInput[k..k + nFilterLength - 1], so pInput
        /// needs nOutputLength + nFilterLength - 1 values.
        /// </summary>
        public static void CSA_FIR_Filter(double[] pInput, double[] pOutput, double[] pCoef, int nFilterLength, int nOutputLength)
        {
            int i, k;
            double z0;
            for (k = 0; k < nOutputLength; k++)
            {
                z0 = 0;
                for (i = 0; i < nFilterLength; i++)
                {
                    z0 = z0 + pInput[i + k] * pCoef[i];
                }
                pOutput[k] = z0;
            }
        }

        /// <summary>
        /// Output k overwrites pInput[k]. This holds together because output k reads only indices k
        /// and above, which are still unwritten. Values from index nOutputLength onward are left as
        /// they were.
        /// </summary>
        public static void CSA_FIR_Filter2(double[] pInput,  double[] pCoef, int nFilterLength, int nOutputLength)
        {
            int i, k;
            double z0;
            for (k = 0; k < nOutputLength; k++)
            {
                z0 = 0;
                for (i = 0; i < nFilterLength; i++)
                {
                    z0 = z0 + pInput[i + k] * pCoef[i];
                }
                pInput[k] = z0;
            }
        }

        /// <summary>
        /// pOutput[i] takes pOutput[2i]. Working forward is consistent because 2i is never below i.
        /// Example: length 5 keeps x0 and x2, drops x4, and leaves the upper half untouched.
        /// </summary>
        public static void CSA_Decimation(double[] pOutput, int length)
        {
            int i = 0;
            int lengthmid = length / 2;
            int lengthmul = 2;
            for (i = 0; i < lengthmid; i++)
            {
                pOutput[i] = pOutput[lengthmul * i];
            }
        }

        /// <summary>
        /// Builds a Hann window 0.5 - 0.5·cos(2πi/(FltLength - 1)), then multiplies it by sin(ω(i -
        /// c))/(π(i - c)), with ω = π/nDownSampleMul and c the centre position. It returns false
        /// only for a null array. FltLength must be at least 2.
        /// </summary>
        public static bool FilterCoBufInit(double[] pCoef, int FltLength, int nDownSampleMul)
        {
            int i;
            double a = 0.5;
            double b = 0.5;
            if (pCoef == null)
            {
                return false;
            }
            double delta = 2.0 * Math.PI / (FltLength - 1);
            for (i = 0; i < FltLength; i++)
            {
                pCoef[i] =
                    (a - b * Math.Cos(i * delta));
            }
            int centreIndex = (FltLength - 1) / 2;
            double centre = (FltLength - 1) / 2.0;
            double om = Math.PI / nDownSampleMul;
            // Saved here because the loop below overwrites it. For odd lengths it is the window
            // peak, 1.
            double windowPeak = pCoef[centreIndex];
            for (i = 0; i < FltLength; i++)
            {
                pCoef[i] = Math.Sin(om * (i - centre)) / (Math.PI * (i - centre)) * pCoef[i];

            }
            // For odd lengths the centre tap has i - c = 0, so the formula gives 0/0, which is
            // NaN. It is replaced by the limit ω/π times the window peak, so factor 2 gives 0.5.
            // Even lengths never divide by zero.
            if ((FltLength & 1) == 1)
            {
                pCoef[centreIndex] = om / Math.PI * windowPeak;
            }
            return true;
        }
    }
}
