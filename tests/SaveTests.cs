/*
 * Runs the built game as a separate dotnet process whose persistent data path is set through an
 * environment variable, feeds it console commands and collects its output. The test then copies
 * the save file that process wrote into the test's own save directory and checks that the latest
 * played level is read back from it.
 */
using System.Diagnostics;
using System.IO;
using Example;
using LantaRa;
using Xunit;

namespace Tests
{
    public class SaveTests : GameTest
    {
        /// <summary>
        /// Runs the start as its own process, with its saves in a folder.
        /// </summary>
        private static string RunProgram(string sSaveFolder, string sInput)
        {
            ProcessStartInfo oStart = new ProcessStartInfo("dotnet", "Example.dll")
            {
                WorkingDirectory = Path.GetDirectoryName(typeof(Scenes).Assembly.Location),
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            oStart.Environment["GAME_PERSISTENT_DATA_PATH"] = sSaveFolder;
            using (Process oProcess = Process.Start(oStart))
            {
                // Stdin is closed after the commands so the program sees end of input, and stdout
                // is read to the end before WaitForExit so a full output pipe cannot leave both
                // processes waiting on each other.
                oProcess.StandardInput.Write(sInput);
                oProcess.StandardInput.Close();
                string sOutput = oProcess.StandardOutput.ReadToEnd();
                oProcess.WaitForExit();
                return sOutput;
            }
        }

        [Fact]
        public void ProgressSavedByTheProgramIsReadBackAfterARestart()
        {
            string sProgramSaves = SaveFolder + "-program";
            string sOutput = RunProgram(sProgramSaves, "frames 10\nquit\n");
            Assert.Contains("scene=" + Scenes.MainMenu, sOutput);

            Directory.CreateDirectory(SaveLoad.sDirectoryPath);
            // The program writes under a "Saves" subfolder of the path it was given, so the file
            // is copied from there.
            File.Copy(Path.Combine(sProgramSaves, "Saves", SaveLoad.sFileName), SaveLoad.sDirectoryPath + SaveLoad.sFileName, true);
            ForgetSave();

            // The program recorded FirstLevel as the latest played level during its ten frames,
            // and this read must come from the copied file.
            Assert.Equal(Scenes.FirstLevel, SaveLoad.GetString(Savenames.LatestPlayedLevel, string.Empty));
            Directory.Delete(sProgramSaves, true);
        }
    }
}
