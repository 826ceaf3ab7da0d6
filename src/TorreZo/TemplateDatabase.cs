using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using App.Rendering;

namespace TorreZo
{
    /// <summary>
    /// The templates of document recognition (ADR). Each sample image is reduced to a fingerprint of
    /// its layout: a 16 x 16 greyscale thumbnail, each cell the mean brightness (0..1) of its part of
    /// the page. A template's fingerprint is the mean of its samples'. Identify scores every
    /// template against an image (100 = the same fingerprint, 0 = black against white everywhere)
    /// and keeps the scores for GetScore/GetBestScore.
    /// </summary>
    internal class TemplateDatabase
    {
        private const int Grid = 16;
        private const string FileHeader = "TorreZo ADR templates 1";

        private class Template
        {
            public int Id;
            public string Label = "";
            public List<double[]> Samples = new List<double[]>();

            public double[] Mean()
            {
                var mean = new double[Grid * Grid];
                foreach (double[] sample in Samples)
                {
                    for (int i = 0; i < mean.Length; i++)
                    {
                        mean[i] += sample[i] / Samples.Count;
                    }
                }
                return mean;
            }
        }

        private readonly List<Template> templates = new List<Template>();
        private readonly Dictionary<int, double> lastScores = new Dictionary<int, double>();
        private double bestScore;
        private int nextId = 1;

        private Template Find(int templateId)
        {
            return templates.Find(t => t.Id == templateId);
        }

        /// <summary>Creates an empty template and returns its id (ids start at 1 and are never reused).</summary>
        public int AddTemplate()
        {
            var template = new Template { Id = nextId++ };
            templates.Add(template);
            return template.Id;
        }

        public TorreZoStatus AddSample(int templateId, int imageId)
        {
            Template template = Find(templateId);
            if (template == null)
            {
                return TorreZoStatus.InvalidParameter;
            }
            double[] fingerprint = Fingerprint(imageId);
            if (fingerprint == null)
            {
                return TorreZoStatus.GenericError;
            }
            template.Samples.Add(fingerprint);
            return TorreZoStatus.OK;
        }

        public bool RemoveTemplate(int templateId)
        {
            lastScores.Remove(templateId);
            return templates.RemoveAll(t => t.Id == templateId) > 0;
        }

        public bool SetLabel(int templateId, string label)
        {
            Template template = Find(templateId);
            if (template == null)
            {
                return false;
            }
            template.Label = label ?? "";
            return true;
        }

        public string GetLabel(int templateId)
        {
            Template template = Find(templateId);
            return template == null ? "" : template.Label;
        }

        public int GetSampleCount(int templateId)
        {
            Template template = Find(templateId);
            return template == null ? 0 : template.Samples.Count;
        }

        public int GetTemplateCount()
        {
            return templates.Count;
        }

        /// <summary>The id of the templateNo-th template (1 to GetTemplateCount()), 0 when out of range.</summary>
        public int GetIdAt(int templateNo)
        {
            return templateNo >= 1 && templateNo <= templates.Count ? templates[templateNo - 1].Id : 0;
        }

        public void Reset()
        {
            templates.Clear();
            lastScores.Clear();
            bestScore = 0;
            nextId = 1;
        }

        /// <summary>The id of the template closest to the image, 0 when there is none or the image can't be read.</summary>
        public int Identify(int imageId)
        {
            lastScores.Clear();
            bestScore = 0;
            int bestId = 0;
            double[] fingerprint = Fingerprint(imageId);
            if (fingerprint == null)
            {
                return 0;
            }
            foreach (Template template in templates)
            {
                if (template.Samples.Count == 0)
                {
                    continue;
                }
                double[] mean = template.Mean();
                double distance = 0;
                for (int i = 0; i < mean.Length; i++)
                {
                    distance += Math.Abs(mean[i] - fingerprint[i]);
                }
                double score = 100.0 * (1.0 - distance / mean.Length);
                lastScores[template.Id] = score;
                if (bestId == 0 || score > bestScore)
                {
                    bestId = template.Id;
                    bestScore = score;
                }
            }
            return bestId;
        }

        /// <summary>The template's score in the last Identify (0 when it was not scored).</summary>
        public double GetScore(int templateId)
        {
            double score;
            return lastScores.TryGetValue(templateId, out score) ? score : 0;
        }

        public double GetBestScore()
        {
            return bestScore;
        }

        /// <summary>Writes the templates, their labels and sample fingerprints as plain text.</summary>
        public bool SaveToFile(string path)
        {
            try
            {
                using (var writer = new StreamWriter(path))
                {
                    writer.WriteLine(FileHeader);
                    writer.WriteLine("next " + nextId.ToString(CultureInfo.InvariantCulture));
                    foreach (Template template in templates)
                    {
                        writer.WriteLine("template " + template.Id.ToString(CultureInfo.InvariantCulture) + " " + Uri.EscapeDataString(template.Label));
                        foreach (double[] sample in template.Samples)
                        {
                            writer.WriteLine("sample " + string.Join(" ", Array.ConvertAll(sample, v => v.ToString("R", CultureInfo.InvariantCulture))));
                        }
                    }
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Replaces the templates with those of a file written by SaveToFile; false leaves them as they were.</summary>
        public bool LoadFromFile(string path)
        {
            var loaded = new List<Template>();
            int loadedNext = 1;
            try
            {
                string[] lines = File.ReadAllLines(path);
                if (lines.Length == 0 || lines[0] != FileHeader)
                {
                    return false;
                }
                for (int n = 1; n < lines.Length; n++)
                {
                    string[] parts = lines[n].Split(' ');
                    switch (parts[0])
                    {
                        case "next":
                            loadedNext = int.Parse(parts[1], CultureInfo.InvariantCulture);
                            break;
                        case "template":
                            loaded.Add(new Template { Id = int.Parse(parts[1], CultureInfo.InvariantCulture), Label = parts.Length > 2 ? Uri.UnescapeDataString(parts[2]) : "" });
                            break;
                        case "sample":
                            if (loaded.Count == 0 || parts.Length != Grid * Grid + 1)
                            {
                                return false;
                            }
                            var sample = new double[Grid * Grid];
                            for (int i = 0; i < sample.Length; i++)
                            {
                                sample[i] = double.Parse(parts[i + 1], CultureInfo.InvariantCulture);
                            }
                            loaded[loaded.Count - 1].Samples.Add(sample);
                            break;
                        default:
                            return false;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is FormatException || ex is IndexOutOfRangeException)
            {
                return false;
            }
            templates.Clear();
            templates.AddRange(loaded);
            lastScores.Clear();
            bestScore = 0;
            nextId = loadedNext;
            return true;
        }

        /// <summary>The 16 x 16 mean-brightness thumbnail of an image in the cache, null when there is none.</summary>
        private static double[] Fingerprint(int imageId)
        {
            Bitmap source = imageId == 0 ? null : FrameCacheModule.GetEntryBitmap(imageId);
            if (source == null || source.Width < 1 || source.Height < 1)
            {
                return null;
            }
            int width = source.Width;
            int height = source.Height;
            using (var copy = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(copy))
                {
                    g.Clear(Color.White);
                    g.DrawImage(source, 0, 0, width, height);
                }
                BitmapData data = copy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var row = new byte[data.Stride];
                var sums = new double[Grid * Grid];
                var counts = new int[Grid * Grid];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    int cellRow = y * Grid / height * Grid;
                    for (int x = 0; x < width; x++)
                    {
                        int cell = cellRow + x * Grid / width;
                        sums[cell] += (row[x * 3] + row[x * 3 + 1] + row[x * 3 + 2]) / 765.0;
                        counts[cell]++;
                    }
                }
                copy.UnlockBits(data);
                for (int i = 0; i < sums.Length; i++)
                {
                    // An image smaller than the grid leaves cells empty: they count as white.
                    sums[i] = counts[i] == 0 ? 1.0 : sums[i] / counts[i];
                }
                return sums;
            }
        }
    }
}
