/*
 * Entry point that only runs GATest.Test.
 */
namespace GeneticAlgorithm
{
    internal static class Program
    {
        private static void Main()
        {
            GATest.Test();
        }
    }
}
