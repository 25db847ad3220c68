using System;

namespace GeneticAlgorithm
{
    /// <summary>
    /// One member of the population: its genes, each in [0,1), and the fitness the GA gave them.
    /// </summary>
    public class Genome
    {
        private double[] genes;

        public Genome(int length, Random random)
        {
            genes = new double[length];
            for (int i = 0; i < length; i++)
                genes[i] = random.NextDouble();
        }

        public Genome(double[] genes)
        {
            this.genes = genes;
        }

        public double Fitness { get; set; }

        public double[] Genes
        {
            get { return genes; }
        }

        public int Length
        {
            get { return genes.Length; }
        }

        /// <summary>
        /// Single-point crossover: the children swap the tails of the parents after a random point.
        /// </summary>
        public void Crossover(Genome other, Random random, out Genome child1, out Genome child2)
        {
            int point = random.Next(1, genes.Length);
            double[] a = new double[genes.Length];
            double[] b = new double[genes.Length];
            for (int i = 0; i < genes.Length; i++)
            {
                a[i] = i < point ? genes[i] : other.genes[i];
                b[i] = i < point ? other.genes[i] : genes[i];
            }
            child1 = new Genome(a);
            child2 = new Genome(b);
        }

        /// <summary>
        /// Each gene is replaced by a new random value with the given probability.
        /// </summary>
        public void Mutate(double mutationRate, Random random)
        {
            for (int i = 0; i < genes.Length; i++)
            {
                if (random.NextDouble() < mutationRate)
                    genes[i] = random.NextDouble();
            }
        }
    }
}
