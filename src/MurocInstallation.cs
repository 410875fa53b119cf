/*
 * Acts as a setup helper. With a first argument of "/I" it runs a driver installer from a Drivers
 * folder and then an SDK installer from an Apps folder, both next to the running executable. With
 * "/U" it runs the SDK installer's removal, and any other argument is only logged. BugsHandler's
 * static settings are set before getHandler is called, and every step reports failures through
 * that handler instead of throwing. Each installer goes through RunProcess, which blocks until the
 * child exits, so the steps run one after another. With no arguments nothing happens, not even
 * logging.
 */
using System;
using System.IO;
using System.Diagnostics;
namespace ZafariMobile
{
    class MurocInstallation
    {
        /// <summary>
        /// Holds only args[0]; any later arguments are ignored.
        /// </summary>
        static string instArgs;//Setup Arguments passed.
        static string rootPath;
        static BugsHandler bgHandler;

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                BugsHandler.DebugTrace = true;
                BugsHandler.EncryptLogs = false;
                BugsHandler.LogEnabled = true;

                // The log file is written into the folder named by the ProgramFiles environment
                // variable, not beside this executable.
                BugsHandler.LogFilePath = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles"), "CfgLog.txt");

                bgHandler = BugsHandler.getHandler();
                try
                {
                    instArgs = args[0];

                    // Taken from the running executable's own path rather than the current
                    // directory, so Drivers and Apps are found relative to where this program sits
                    // however it was launched.
                    rootPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                    bgHandler.Log("rootpath=" + rootPath + " Args=" + instArgs);
                    string instFile;
                    string wrkPath;
                    // The comparison is exact and case-sensitive, so "/i" or "/u" match neither
                    // branch and only the earlier log line is written.
                    if (instArgs == "/I")
                    {
                        wrkPath = Path.Combine(rootPath, "Drivers");
                        instFile = Path.Combine(wrkPath, "SetupWLD.exe");
                        bgHandler.Log("File to Execute For Installation=" + instFile);
                        if (File.Exists(instFile))
                        {
                            // Each installer has its own try, so an exception in the driver step
                            // is logged and the SDK step below still runs.
                            try
                            {
                                bool inst = RunProcess("/silent", "SetupWLD.exe", wrkPath);
                                if (inst) bgHandler.Log("Driver File " + instFile + " Successfully installed.");
                                else bgHandler.Log("Driver File " + instFile + " Not Installed Successfully.");
                            }
                            catch (Exception e) { bgHandler.Log(e, false); }
                        }
                        else bgHandler.Log("SetupWLD.exe File Not Found in install");

                        // Reached whether or not the driver installer was found or succeeded.
                        wrkPath = Path.Combine(rootPath, "Apps");
                        instFile = Path.Combine(wrkPath, "iproinst.exe");
                        bgHandler.Log("File to Execute For Installation=" + instFile);
                        if (File.Exists(instFile))
                        {
                            try
                            {
                                bool inst = RunProcess("SDK=TRUE /qi", "iproinst.exe", wrkPath);
                                if (inst) bgHandler.Log("SDK File " + instFile + " Successfully installed.");
                                else bgHandler.Log("SDK File " + instFile + "  Not Successfully installed.");
                            }
                            catch (Exception e) { bgHandler.Log(e, false); }
                        }
                        else bgHandler.Log("iproinst.exe File Not Found in install");
                    }
                    else if (instArgs == "/U")
                    {
                        wrkPath = Path.Combine(rootPath, "Apps");
                        instFile = Path.Combine(wrkPath, "iproinst.exe");
                        bgHandler.Log("File to Execute For Installation=" + instFile);
                        if (File.Exists(instFile))
                        {
                            try
                            {
                                bool inst = RunProcess("/qx", "iproinst.exe", wrkPath);
                                if (inst) bgHandler.Log("SDK File " + instFile + " Successfully Un-installed.");
                                else bgHandler.Log("SDK File " + instFile + " Not Successfully Un-installed.");
                            }
                            catch (Exception e) { bgHandler.Log(e, false); }
                        }
                        else bgHandler.Log("iproinst.exe File Not Found in uninstall");
                    }
                }
                catch (Exception ex) { bgHandler.Log(ex, false); }
            }
        }

        /// <summary>
        /// Starts Filename with Argument in strPath and waits for it to finish. It returns true
        /// once the process has exited, without looking at its exit code. It returns false, after
        /// logging, if starting or waiting threw.
        /// </summary>
        static Boolean RunProcess(string Argument, string Filename, string strPath)
        {
            try
            {
                using Process myProcess = new Process();
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.Arguments = Argument;
                // The bare file name is resolved through the working directory only with
                // UseShellExecute true, which .NET no longer has as its default.
                processInfo.UseShellExecute = true;
                processInfo.FileName = Filename;
                processInfo.WorkingDirectory = strPath;
                myProcess.StartInfo = processInfo;
                myProcess.Start();
                // WaitForExit has no timeout, so this blocks for as long as the installer runs.
                myProcess.WaitForExit();
                return true;
            }
            catch (Exception e) { bgHandler.Log(e, false); return false; }
        }
    }
}
