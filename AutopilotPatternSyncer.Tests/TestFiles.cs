using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Xunit;

namespace AutopilotPatternSyncer.Tests
{
    /// <summary>
    /// Temporary folders, test pictures and a way to run the workers to completion.
    /// </summary>
    static class TestFiles
    {
        public static string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "aps-test-" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A 16x16 picture, white but for a black half: the right one, or the top one.</summary>
        public static Bitmap HalfBlack(bool top)
        {
            var bmp = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, top ? 0 : 8, 0, top ? 16 : 8, top ? 8 : 16);
            }
            return bmp;
        }

        /// <summary>Checks a grey-plus-alpha PNG: opaque where isBlack says so, clear elsewhere.</summary>
        public static void AssertAlphaFollowsDarkness(string pngPath, Func<int, int, bool> isBlack)
        {
            Assert.Equal(4, File.ReadAllBytes(pngPath)[25]);
            using (var png = new Bitmap(pngPath))
            {
                for (int y = 0; y < png.Height; y++)
                    for (int x = 0; x < png.Width; x++)
                    {
                        var c = png.GetPixel(x, y);
                        Assert.Equal(0, c.R);
                        Assert.True(isBlack(x, y) ? c.A > 245 : c.A < 10, $"alpha {c.A} at {x},{y}");
                    }
            }
        }

        /// <summary>Starts the worker and waits for RunWorkerCompleted; returns its error.</summary>
        public static Exception Run(BackgroundWorker worker, object argument)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
                worker.RunWorkerAsync(argument);
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "worker did not finish");
            }
            return error;
        }
    }
}
