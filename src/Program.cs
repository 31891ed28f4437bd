/*
 * A command-line tool that reads a testcase XML named by the first argument and looks for a stored
 * copy under Testcases, named by the testcase's ToString(). If none is stored, the input is saved
 * there. If one is stored but its steps differ, it reports a mismatch. Otherwise it merges the
 * input into the stored copy, runs Compare, and saves the result twice. The exit code is a
 * Returncodes value.
 */
using System;
using System.IO;
using System.Reflection;
using ImageComparisonLib;
using ImageComparisonLib.Helpers;

namespace IcCmd
{
    class Program
    {
        /// <summary>
        /// The placeholder gets Testcase.ToString(); for "A" this yields "Testcases/A.xml",
        /// resolved relative to the executable's folder.
        /// </summary>
        private const string PATH_TESTCASES = "Testcases/{0}.xml";

        static int Main(string[] args)
        {
            var appInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
            // Makes relative paths such as PATH_TESTCASES resolve beside the executable instead of
            // the caller's working directory.
            Directory.SetCurrentDirectory(appInfo.DirectoryName);

            try
            {
                if (args.Length == 0)
                {
                    Console.WriteLine("Missing argument");
                    return (int) Returncodes.MissingArgument;
                }
                var inputFilename = args[0];

                var serializer = new Serializer<Testcase>();

                var inputTest = Testcase.ParseInputXml(inputFilename);
                if (inputTest == null)
                {
                    Console.WriteLine("Could not load input XML file: " + Environment.NewLine + inputFilename);
                    return (int) Returncodes.ErrorLoadingInputXml;
                }

                // A null result takes the first-run path below.
                var knownTest = serializer.Load(String.Format(PATH_TESTCASES, inputTest.ToString()));

                if (knownTest == null)
                {
                    inputTest.SetupSteps();
                    serializer.Save(String.Format(PATH_TESTCASES, inputTest.ToString()), inputTest);
                    return (int) Returncodes.Success;
                }

                knownTest.SetupSteps();

                if (inputTest.Equals(knownTest))
                {
                    // Repeating an already recorded run path stops before any comparison or save.
                    if (inputTest.PathCurrentRun == knownTest.PathCurrentRun)
                    {
                        Console.WriteLine("Same path");
                        return (int) Returncodes.SamePath;
                    }
                    // The stored testcase absorbs the input and becomes the one compared and
                    // saved.
                    knownTest.UpdateWith(inputTest);
                    inputTest = knownTest;
                }
                else
                {
                    Console.WriteLine("Step mismatch");
                    return (int) Returncodes.StepMismatch;
                }

                inputTest.Compare();
                serializer.Save(String.Format(PATH_TESTCASES, inputTest.ToString()), inputTest);
                // A second copy goes into the current run's folder.
                serializer.Save(String.Format("{0}/{1}", inputTest.PathCurrentRun, inputTest.ToString()), inputTest);

                // Pauses only under a debugger so the console window stays open.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    Console.WriteLine("Press any key to continue");
                    Console.ReadKey();
                }
                return (int) Returncodes.Success;
            }
            catch (Exception e)
            {
                // Any exception becomes the UnknownError exit code.
                Console.WriteLine("Unknown error: " + e.Message);
                return (int) Returncodes.UnknownError;
            }
        }
    }

    public enum Returncodes
    {
        MissingArgument = -1,
        Success = 0,
        UnknownError = 1,
        StepMismatch = 2,
        SamePath = 3,
        ErrorLoadingInputXml = 4
    }
}
