/*
 * Orders Genome objects by ascending Fitness, so a sort with this comparer puts the lowest fitness
 * first.
 */
using System.Collections.Generic;

namespace GeneticAlgorithm
{
    public sealed class GenomeComparer : IComparer<Genome>
    {
        #region IComparer<Genome> Members

        public int Compare(Genome x, Genome y)
        {
            if (x.Fitness > y.Fitness)
                return 1;

            if (x.Fitness == y.Fitness)
                return 0;

            else
                return -1; 
        }

        #endregion
    }

}
