/*
 * Runs the command-line program's entry point against generated runs of 4x4 PNG images and checks
 * the return code of each outcome.
 */
using System.IO;
using ImageComparisonLib;
using ImageComparisonLib.Helpers;
using IcCmd;
using SkiaSharp;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// One temporary folder per test session; its name also serves as the testcase name.
    /// </summary>
    private static readonly string root = Directory.CreateTempSubdirectory().FullName;
    private static readonly string name = Path.GetFileName(root);

    private static Returncodes Run(params string[] args)
        => (Returncodes) typeof(Returncodes).Assembly.EntryPoint.Invoke(null, new object[] { args });

    /// <summary>
    /// Each value in changed blackens that many pixels of the top row of an otherwise white image,
    /// so a value of 4 differs from a blank image in 4 of 16 pixels.
    /// </summary>
    private static string Input(string run, params int[] changed)
    {
        var input = new Testcase { Name = name, PathCurrentRun = Directory.CreateDirectory(root + "/" + run).FullName };
        for (var i = 0; i < changed.Length; i++)
        {
            var bitmap = new SKBitmap(4, 4);
            bitmap.Erase(SKColors.White);
            bitmap.Erase(SKColors.Black, new SKRectI(0, 0, changed[i], 1));
            File.WriteAllBytes(input.PathCurrentRun + "/" + i + ".png", bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            input.Steps.Add(new Step { Name = i + ".png" });
        }
        new Serializer<Testcase>().Save(input.PathCurrentRun + ".xml", input);
        return input.PathCurrentRun + ".xml";
    }

    [Fact]
    public void ComparesRunsAndAnswersEachBranch()
    {
        Assert.Equal(Returncodes.Success, Run(Input("1", 0, 0, 0)));
        // Removing reference 2 makes the next comparison score that step 1.
        File.Delete(root + "/1/2.png");
        Assert.Equal(Returncodes.Success, Run(Input("2", 0, 4, 0)));
        Assert.Equal(new[] { 0, 0.25, 1 }, Testcase.ParseInputXml(root + "/2/" + name).Steps.ConvertAll(s => s.Difference));
        // Rerunning run 2's own XML expects SamePath.
        Assert.Equal(Returncodes.SamePath, Run(root + "/2.xml"));
        Assert.Equal(Returncodes.StepMismatch, Run(Input("3", 0)));
        Assert.Equal(Returncodes.MissingArgument, Run());
        Assert.Equal(Returncodes.ErrorLoadingInputXml, Run(root + "/none.xml"));
    }
}
