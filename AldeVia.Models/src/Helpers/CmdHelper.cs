/*
 * Runs a command line through cmd.exe /c, waits for it to exit, and returns true only for exit
 * code 0. When createNoWindow is true, the command's standard output is captured into output;
 * otherwise output stays empty.
 */
using System.Diagnostics;

namespace AldeVia.Models.Helpers
{
    public static class CmdHelper
    {
        public static bool RunCmd(string command, out string output, bool createNoWindow = true)
        {
            var commandSuccess = false;
            output = "";
            var processStartInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            if (createNoWindow)
            {
                processStartInfo.CreateNoWindow = true;
                processStartInfo.RedirectStandardOutput = true;
            }
            processStartInfo.UseShellExecute = false;
            using (Process? process = Process.Start(processStartInfo))
            {
                if (processStartInfo.RedirectStandardOutput)
                {
                    // Standard output is drained line by line before WaitForExit, so the child
                    // cannot stall on a full pipe. Each captured line gets a trailing newline.
                    while (!process.StandardOutput.EndOfStream)
                        output += process.StandardOutput.ReadLine() + Environment.NewLine;
                }

                process?.WaitForExit();

                commandSuccess = process?.ExitCode == 0;
            }

            return commandSuccess;
        }
    }
}
