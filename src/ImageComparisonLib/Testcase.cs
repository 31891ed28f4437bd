/*
 * Holds a named list of image steps read from XML and scores how much each step's current image
 * differs from its reference image. SetupSteps points every reference at the current run folder;
 * once UpdateWith switches to a newer run folder, Compare stores each step's share of differing
 * pixels. Equality rests on the name and the ordered step names.
 */
using ImageComparisonLib.Helpers;
using SkiaSharp;

namespace ImageComparisonLib
{
    public class Testcase
    {
        public string Name { get; set; }
        public string PathCurrentRun { get; set; }
        public List<Step> Steps { get; set; } = new List<Step>();

        public static Testcase ParseInputXml(string filename) => new Serializer<Testcase>().Load(filename);

        public void SetupSteps()
        {
            foreach (var step in Steps)
            {
                step.PathReference = Path.Combine(PathCurrentRun, step.Name);
            }
        }

        public void UpdateWith(Testcase testcase) => PathCurrentRun = testcase.PathCurrentRun;

        public void Compare()
        {
            foreach (var step in Steps)
            {
                using (var reference = SKBitmap.Decode(step.PathReference))
                using (var current = SKBitmap.Decode(Path.Combine(PathCurrentRun, step.Name)))
                {
                    var pixels = current?.Pixels;
                    // A missing or undecodable image, or a size mismatch, scores 1; otherwise 4
                    // differing pixels out of 16 give 0.25.
                    step.Difference = reference == null || pixels == null || reference.Info.Size != current.Info.Size ? 1
                        : (double) reference.Pixels.Where((p, i) => p != pixels[i]).Count() / pixels.Length;
                }
            }
        }

        public override bool Equals(object obj) => obj is Testcase other && Name == other.Name
            && Steps.Select(s => s.Name).SequenceEqual(other.Steps.Select(s => s.Name));

        /// <summary>
        /// Hashes only Name, which equal testcases always share.
        /// </summary>
        public override int GetHashCode() => (Name ?? "").GetHashCode();

        public override string ToString() => Name;
    }

    public class Step
    {
        public string Name { get; set; }
        public string PathReference { get; set; }
        public double Difference { get; set; }
    }
}
