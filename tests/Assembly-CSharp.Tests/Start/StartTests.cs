using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using Xunit;

namespace Assembly_CSharp.Tests.Start
{
    public class StartTests
    {
        /// <summary>
        /// The program as the README starts it, in a process of its own (the model, the view model
        /// and the engine loop keep their state per process), against stand-in servers of this
        /// test on free ports.
        /// </summary>
        [Fact]
        public void TheStartPassesEachLoadingStageAndReachesTheSectorSceneSignedIn()
        {
            using (var servers = new StandInServers())
            {
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };
                start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
                start.ArgumentList.Add("--auth-url");
                start.ArgumentList.Add(servers.Auth.Url);
                start.ArgumentList.Add("--until-sector");
                start.ArgumentList.Add("--frames");
                start.ArgumentList.Add("900");

                string output;
                using (var program = Process.Start(start))
                {
                    // Its error output (the traces of exceptions it logs) is drained and dropped.
                    program.ErrorDataReceived += (s, e) => { };
                    program.BeginErrorReadLine();
                    output = program.StandardOutput.ReadToEnd();
                    program.WaitForExit();
                    Assert.True(program.ExitCode == 0, output);
                }

                var stages = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Loading stage: ")).Select(l => l.Substring("Loading stage: ".Length));
                Assert.Equal(new[] { "Reset", "CheckCredentials", "Authenticating", "Authenticated", "BundlesLoading", "SingIn", "ModelStarting", "ModelStarted", "MainSceneLoading" }, stages);

                var signedIn = Regex.Match(output, @"Sector scene reached, signed in as user (\d+)");
                Assert.True(signedIn.Success, output);
                var account = servers.Accounts.BySocialId("pm" + signedIn.Groups[1].Value);
                Assert.NotNull(account);
                Assert.NotNull(account.SessionId);
                Assert.Equal(account.Id, account.User.Id);
            }
        }
    }
}
