/*
 * Tests three parts outside the map window: the genetic algorithm, the Triangulator.Delauney
 * triangulation and the update-check form. The assembly attribute makes xunit run every test of
 * this assembly one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Window, serial and TCP tests share one Mono WinForms driver, ports and pseudo-terminals: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SidePartsTests
    {
        [Fact]
        public void GeneticAlgorithmEvolvesBeyondTheFirstGeneration()
        {
            // Rates 0, 10, …, 90 and an equal flow of 30 for each of ten entries.
            double[] rates = Enumerable.Range(0, 10).Select(i => i * 10.0).ToArray();
            double[] flows = Enumerable.Repeat(30.0, 10).ToArray();
            int[] offsets = GeneticAlgorithm.GATest.CalculateBankOffsets(rates, flows, true);
            Assert.Equal(0, offsets[0]);
            // Every offset is a multiple of 10 from 0 to 90, and the first is 0.
            Assert.All(offsets, o => Assert.True(o % 10 == 0 && o >= 0 && o <= 90));

            // The first generation is the first 100 genomes scored.
            int calls = 0;
            double firstBest = double.MinValue;
            var ga = new GeneticAlgorithm.GA(0.8, 0.08, 100, 30, 10);
            // Wraps the fitness function to record the highest score among its first 100 calls.
            ga.FitnessFunction = values =>
            {
                double f = GeneticAlgorithm.GATest.FitnessFunction(values);
                if (calls++ < 100) firstBest = Math.Max(firstBest, f);
                return f;
            };
            ga.Elitism = true;
            ga.Go();
            double[] best;
            double fitness;
            ga.GetBest(out best, out fitness);
            Assert.Equal(10, best.Length);
            Assert.All(best, v => Assert.InRange(v, 0, 0.9999999));
            // The reported fitness must equal a fresh score of the returned values.
            Assert.Equal(GeneticAlgorithm.GATest.FitnessFunction(best), fitness);
            Assert.True(fitness >= firstBest);

            // Continue runs on from the current state, and the best fitness must not fall after
            // it.
            ga.Continue();
            double after;
            ga.GetBest(out best, out after);
            Assert.True(after >= fitness);
        }

        [Fact]
        public void DelauneyTriangulatesASquareWithItsCentre()
        {
            var points = new List<Triangulator.Geometry.Point>
            {
                new Triangulator.Geometry.Point(0, 0), new Triangulator.Geometry.Point(10, 0),
                new Triangulator.Geometry.Point(10, 10), new Triangulator.Geometry.Point(0, 10),
                new Triangulator.Geometry.Point(5, 5),
            };
            // Four corners and the centre give four triangles, one per side of the square.
            var triangles = Triangulator.Delauney.Triangulate(points);
            Assert.Equal(4, triangles.Count);
            // The input list keeps its five points after triangulation.
            Assert.Equal(5, points.Count);
            // Every triangle uses the centre point.
            Assert.All(triangles, t => Assert.Contains(4, new[] { t.p1, t.p2, t.p3 }));
            // Two points are too few and must be rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => Triangulator.Delauney.Triangulate(points.Take(2).ToList()));
        }

        [Fact]
        public void CheckForUpdateButtonStartsTheCheck()
        {
            string caption = null;
            Exception error = null;
            // The form runs on its own STA thread with its own message loop, and any exception is
            // carried back in error.
            var ui = new Thread(() =>
            {
                try
                {
                    var form = new CheckForUpdateTest.Form1();
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    // Every 100 ms the timer closes each other modal window with No and records
                    // its caption; once one was seen and none is left, it stops and closes the
                    // form, ending Application.Run.
                    timer.Tick += (s, e) =>
                    {
                        // The worker asks through a message box; answer No, then close the window.
                        var others = Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList();
                        foreach (Form open in others)
                        {
                            caption = open.Text;
                            open.DialogResult = DialogResult.No;
                            open.Close();
                        }
                        if (others.Count == 0 && caption != null)
                        {
                            timer.Stop();
                            form.Close();
                        }
                    };
                    form.Shown += (s, e) =>
                    {
                        // Clicks the form's only button once it is shown, then starts polling.
                        form.Controls.OfType<Button>().Single().PerformClick();
                        timer.Start();
                    };
                    Application.Run(form);
                }
                catch (Exception ex) { error = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // A 30 s bound, so a stuck window fails the test instead of hanging it.
            Assert.True(ui.Join(30000), "the window did not close");
            Assert.Null(error);
            Assert.Equal("Check for update", caption);
        }
    }
}
