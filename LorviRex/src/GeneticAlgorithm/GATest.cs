/*
 * Feeds bank rates and flows to GA and turns the best values it returns into per-bank offsets in
 * steps of 10. FitnessFunction reads the rates and flows from static fields rather than from
 * parameters, so they are set before Go or Continue. CalculateBankOffsets keeps one GA between
 * calls and rebuilds it only on request or on the first call. FitnessFunction spreads each bank's
 * flow over slots centred at 5, 15, ..., 95 and scores how evenly those slots are filled.
 */
using System;
using System.Collections.Generic;

namespace GeneticAlgorithm
{
    internal class GATest
    {
        private static double[] bankrates;
        private static double[] bankflows;

        public static void Test()
        {
            bankrates = new double[10];
            bankflows = new double[10];

            // Sample data: rates 0, 10, ..., 90, with every flow 30.
            for (int i = 0; i < bankrates.Length; i++)
            {
                bankrates[i] = i * 10;
                bankflows[i] = 30;
            }



            GA ga = new GA(0.8, 0.05, 20, 5, 10);
            ga.FitnessFunction = new GAFunction(GATest.FitnessFunction);
            ga.Elitism = true;
            ga.Go();

            double[] values;
            double fitness;

            ga.GetBest(out values, out fitness);

            Console.WriteLine("Best ({0}):", fitness);

            for (int x = 0; x < values.Length; x++)
            {
                Console.WriteLine("{0} ", values[x]);
            }
            Console.Read();
        }
        private static GA ga;
        public static int[] CalculateBankOffsets(double[] rates,double[] flows,bool regenPopulation)
        {
            bankrates = rates;
            bankflows = flows;
            if (regenPopulation || ga == null)
            {
                ga = new GA(0.8, 0.08, 100, 30, 10);
                ga.FitnessFunction = new GAFunction(FitnessFunction);
                ga.Elitism = true;
                ga.Go();
            }
            else
            {
                ga.Continue();
            }
            


            double[] values;
            double fitness;

            ga.GetBest(out values, out fitness);
            
            Console.WriteLine("Best ({0}):", fitness);

            int[] bankOffsets = new int[10];

            for (int x = 0; x < values.Length; x++)
            {
                // This uses the same mapping as FitnessFunction: rate 30 gives maxRange 7, and
                // value 0.4 makes 2.8, which rounds to 3, so the offset is 30. values must have at
                // most 10 entries, the size of bankOffsets.
                double maxRange = Math.Floor(10 - Math.Ceiling(bankrates[x] / 10));
                bankOffsets[x] = (int)(Math.Round(values[x]*maxRange) * 10);
                if (x == 0)
                    bankOffsets[x] = 0;
            }
            return bankOffsets;
        }

        public static double FitnessFunction(double[] values)
        {
            List<double> targetFlows = new List<double>();

            int mbs = 0;
            for (double r = 5; r < 100; r += 10)
            {
                targetFlows.Add(0);
                for (int b = 0; b < bankrates.Length; b++)
                {
                    // A bank covers slot r when r lies between its offset and rate plus offset,
                    // capped at 100. Bank 0 always covers 0 to its own rate.
                    double maxRange = Math.Floor(10 - Math.Ceiling(bankrates[b] / 10));
                    double bankOffset = Math.Round(values[b] * maxRange) * 10;
                    double bankTop = bankrates[b] + bankOffset;
                    if (bankTop > 100)
                        bankTop = 100;
                    if (b == 0)
                    {
                        bankOffset = 0;
                        bankTop = bankrates[b];
                    }
                    if (r >= bankOffset && r <= bankTop)
                    {
                        targetFlows[targetFlows.Count - 1] += bankflows[b];
                    }
                    else
                        continue;
                }
                mbs++;
            }

            double avgFlow = getAverageFromDoubleArray(targetFlows.ToArray());
            double maxDif = -9e99;

            double minDif = 9e99;
            double[] varianceArray = new double[targetFlows.Count];
            int zeroFlows = 0;
            for (int x = 0; x < targetFlows.Count; x++)
            {
                // An empty slot's squared deviation is multiplied by 20, which lowers the variance
                // term.
                varianceArray[x] = (targetFlows[x] - avgFlow) * (targetFlows[x] - avgFlow);
                if (targetFlows[x] == 0)
                {
                    varianceArray[x] *= 20;
                    zeroFlows++;
                }
                if (targetFlows[x] > maxDif)
                    maxDif = targetFlows[x];

                if (targetFlows[x] < minDif)
                    minDif = targetFlows[x];

            }

            double variance = 1000 / getAverageFromDoubleArray(varianceArray);
            // This is integer division, so two empty slots give 33.
            double zeroFlowsScore = 100 / (zeroFlows + 1);
            // Equal slots make maxDif minus minDif zero, and the infinite score is capped at 1e10.
            double result = 1000 / (maxDif - minDif) + (variance * 3) + zeroFlowsScore;
            if (double.IsInfinity(result))
                result = 10000000000;
            return result;
        }
        private static double getAverageFromDoubleArray(double[] dblArray)
        {
            double sum = 0;
            foreach (double d in dblArray)
            {
                sum += d;
            }
            // An empty array yields NaN from 0/0.
            return sum / dblArray.Length;
        }
    }
}
