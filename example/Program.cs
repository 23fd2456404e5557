// The start. Settings (environment): MARKER_SERVER, the marker server's address (unset: the start
// brings up the replacement in stubs/MarkerServer at http://127.0.0.1:5081);
// ARCORE_STATUS, what ARCore's availability check answers (default SupportedInstalled);
// PERSISTENT_DATA_PATH, the app's data folder; SIMULATE=1 for ConstantValue.simulate.
// Commands come one a line on standard input; README.md lists them.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

string server = Environment.GetEnvironmentVariable("MARKER_SERVER");
var markerServer = server == null ? MarkerApp.Build(new[] { "--urls", server = "http://127.0.0.1:5081" }) : null;
markerServer?.Start();
Host.Configure(server, Environment.GetEnvironmentVariable("ARCORE_STATUS"),
    Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), Environment.GetEnvironmentVariable("SIMULATE") == "1");
Host.Build();
string line;
while ((line = Console.ReadLine()) != null && Host.Execute(line))
{
}
markerServer?.StopAsync().Wait();
