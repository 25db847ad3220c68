/*
 * Evolves a population of random-gene genomes toward higher FitnessFunction scores. Go fills the
 * population and calls Continue, which scores and sorts it, then for each generation builds a
 * replacement by roulette selection, crossover and mutation and ranks that. Selection walks the
 * sorted list and GetBest reads its last, best entry. FitnessFunction must be set first, and
 * GetBest needs a population.
 */
using System;
using System.Collections.Generic;

namespace GeneticAlgorithm
{
    /// <summary>
    /// Larger results are fitter; selection counts a negative result as zero.
    /// </summary>
    public delegate double GAFunction(double[] values);

    /// <summary>
    /// A genetic algorithm over genomes of doubles in [0,1) that maximises FitnessFunction.
    /// Selection is fitness-proportional; with Elitism the best genome passes unchanged to the next generation.
    /// </summary>
    public class GA
    {
        private double crossoverRate;
        private double mutationRate;
        private int populationSize;
        private int generationSize;
        private int genomeSize;
        private List<Genome> population = new List<Genome>();
        private static Random random = new Random();

        public GA(double crossoverRate, double mutationRate, int populationSize, int generationSize, int genomeSize)
        {
            this.crossoverRate = crossoverRate;
            this.mutationRate = mutationRate;
            this.populationSize = populationSize;
            this.generationSize = generationSize;
            this.genomeSize = genomeSize;
        }

        public GAFunction FitnessFunction { get; set; }

        public bool Elitism { get; set; }

        /// <summary>
        /// Creates a random population and evolves it for generationSize generations.
        /// </summary>
        public void Go()
        {
            population.Clear();
            for (int i = 0; i < populationSize; i++)
                population.Add(new Genome(genomeSize, random));
            Continue();
        }

        /// <summary>
        /// Ranks the existing population against the current fitness function, then evolves it for
        /// generationSize more generations.
        /// </summary>
        public void Continue()
        {
            if (FitnessFunction == null)
                throw new InvalidOperationException("No fitness function");
            // Go builds a population and calls back into Continue, so returning here avoids
            // evolving twice.
            if (population.Count == 0)
            {
                Go();
                return;
            }
            // Scores are refreshed first because the fitness function may have changed since the
            // last run.
            RankPopulation();
            for (int g = 0; g < generationSize; g++)
            {
                CreateNextGeneration();
                RankPopulation();
            }
        }

        public void GetBest(out double[] values, out double fitness)
        {
            Genome best = population[population.Count - 1];
            // A copy, so the caller's changes don't reach the genome.
            values = (double[])best.Genes.Clone();
            fitness = best.Fitness;
        }

        private void RankPopulation()
        {
            foreach (Genome genome in population)
                genome.Fitness = FitnessFunction(genome.Genes);
            // The best genome sorts last.
            population.Sort(new GenomeComparer());
        }

        private Genome Select(double totalFitness)
        {
            // Roulette wheel: with fitnesses 1 and 3, total 4, pick 2.5 leaves 1.5 after the first
            // and -1.5 after the second, which is chosen. With total 0 the first genome is taken.
            double pick = random.NextDouble() * totalFitness;
            foreach (Genome genome in population)
            {
                pick -= Math.Max(genome.Fitness, 0);
                if (pick <= 0)
                    return genome;
            }
            // Reached when rounding leaves pick just above zero; falls back on the best genome.
            return population[population.Count - 1];
        }

        private void CreateNextGeneration()
        {
            double totalFitness = 0;
            foreach (Genome genome in population)
                totalFitness += Math.Max(genome.Fitness, 0);

            List<Genome> next = new List<Genome>();
            if (Elitism)
                next.Add(new Genome((double[])population[population.Count - 1].Genes.Clone()));

            while (next.Count < populationSize)
            {
                Genome parent1 = Select(totalFitness);
                Genome parent2 = Select(totalFitness);
                Genome child1, child2;
                if (genomeSize > 1 && random.NextDouble() < crossoverRate)
                    parent1.Crossover(parent2, random, out child1, out child2);
                else
                {
                    // Copies, so mutation leaves the parents intact; they may be chosen again.
                    child1 = new Genome((double[])parent1.Genes.Clone());
                    child2 = new Genome((double[])parent2.Genes.Clone());
                }
                child1.Mutate(mutationRate, random);
                child2.Mutate(mutationRate, random);
                next.Add(child1);
                // With an odd populationSize the last pair's second child is dropped.
                if (next.Count < populationSize)
                    next.Add(child2);
            }
            population = next;
        }
    }
}
