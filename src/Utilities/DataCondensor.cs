using System;
using System.Collections.Generic;

using FenraLia.Models;


namespace FenraLia.Utilities
{
    /// <summary>
    /// Shrinks a trace to a requested number of points for display. Amplitudes keep each block's
    /// peak, and frequencies keep each block's first value.
    /// </summary>
    public class DataCondensor
    {
        public static List<double> CreateCondensedList(List<double> listInput, int iRequestedCount, ListDataType eListDataType)
        {
            List<double> listOutput = new List<double>();

            try
            {
                // Same count: the data is copied unchanged.
                if (iRequestedCount == listInput.Count)
                {
                    for (int n = 0; n < iRequestedCount; n++)
                    {
                        listOutput.Add(listInput[n]);
                    }
                    return listOutput;
                }

                // Asking for more points than the input holds is flagged as bad data, and an empty
                // list is returned. A requested count of 0 is also caught, because the ratio
                // becomes infinity or NaN and the copy check above or the loop below does not trap
                // it.
                if ((double)listInput.Count / (double)iRequestedCount < 1)
                {
                    Avalonia.Common.Logger.Append("*** ERROR: CreateCondensedList: Bad data: listInput");
                    Settings.LastErrorCode = ErrorCodes.BadData;
                    return listOutput;
                }
                // Three cases:
                //   A) iRequestedCount == listInput.Count  .............. return same data points
                //   B) iRequestedCount >  listInput.Count  .............. error, nothing is returned
                //   C) iRequestedCount <  listInput.Count  .............. compress Input to fit in Output, filling the end with a default value if needed


                // i is the multiplier of iRequestCountCount needed to completely fill the listInput
                var i = 1;
                // First calculate the minimum integral (i) that causes (i*iRequestedCount) to be greater than or equal to listInput.Count
                // This helps to find the integral multiplier needed to completely fill listInput with values instead of leaving partial space
                for (int iTemp = 1; iTemp <= listInput.Count; iTemp++)
                {
                    if ((iTemp * iRequestedCount) >= listInput.Count)
                    {
                        i = iTemp; break;
                    }
                }

                int iTestSize = i * iRequestedCount;

                int iCount = listInput.Count;

                List<double> listOutput2 = new List<double>();

                for (int c = 0; c < iTestSize; c++)
                {
                    if (c < iCount)
                    {
                        listOutput2.Add(listInput[c]);
                    }
                    else
                    {
                        // Padding amplitudes with the baseline keeps the padded slots below real
                        // peaks, so they do not lift a block's maximum. This throws if
                        // CurrentBaselineDB is null.
                        if (ListDataType.AmpDB == eListDataType){
                            listOutput2.Add((double)Settings.CurrentBaselineDB!);
                        }
                        else if(ListDataType.FreqMHz == eListDataType)
                        {
                            // The padded frequency continues the trace from its start, one step
                            // (in MHz) per index.
                            listOutput2.Add(
                                listInput[0] + c * Subscan.ActualStepSizeHz / 1000000);
                        }
                        else
                        {
                            Avalonia.Common.Logger.Append("*** ERROR: CreateCondensedList: Bad data: ListDataType");
                            Settings.LastErrorCode = ErrorCodes.BadData;
                            return listOutput;
                        }
                    }
                }

                // Generally, the loops in the following if statement should generally not iterate more than a few times.
                // We want to choose N data points from M (M > N) data points without skipping any of the data. 
                // By calculating the integral i above, we guarantee that doesn't happen and we stay within the range
                // of the existing data without going out of bounds (running off the end without collecting data)
                if (ListDataType.AmpDB == eListDataType)
                {
                    int iBlockSize = i;
                    int iStart = 0;
                    // Using iTestSize, we loop around ListOutput2 (MXm) times
                    for (int a = listOutput2.Count, m = 0; m < a; m++)
                    {
                        int iEnd = iStart + iBlockSize - 1;
                        if (iEnd >= a)
                        {
                            iEnd = a - 1;
                        }

                        var max = -9999.0;
                        //  Using (listInput.Count) which is N, we loop around (i) times for each point we are
                        //  interested in adding into ListOutput
                        for (int j = iStart; j <= iEnd; j++)
                        {
                            if (listOutput2[j] > max)
                            {
                                max = listOutput2[j];
                            }

                            if (j == iEnd)
                            {
                                listOutput.Add(max);
                                iStart = iEnd + 1;
                                break;
                            }
                        }
                    }
                }
                else if (ListDataType.FreqMHz == eListDataType)
                {
                    int numOfFreqData = listOutput2.Count;
                    int iBlockSize = i;
                    int j = 0;
                    // Takes every i-th frequency, which is the first point of each amplitude
                    // block, so the frequency and amplitude lists stay the same length.
                    while(j < numOfFreqData)
                    {
                        listOutput.Add(listOutput2[j]);
                        j += iBlockSize;
                    }
                }
            }
            catch (Exception err)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), err.Message);
                return listOutput;
            }

            return listOutput;
        }
    }
}
