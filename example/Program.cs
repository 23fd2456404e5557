// The start. Settings (environment): MARKER_SERVER, the marker server's address (default
// http://127.0.0.1:5081, where the start brings up the replacement in stubs/MarkerServer);
// ARCORE_STATUS, what ARCore's availability check answers (default SupportedInstalled);
// PERSISTENT_DATA_PATH, the app's data folder; SIMULATE=1 for ConstantValue.simulate.
// Commands come one a line on standard input; README.md lists them.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

string server = Environment.GetEnvironmentVariable("MARKER_SERVER") ?? "http://127.0.0.1:5081";
var markerServer = MarkerApp.Build(new[] { "--urls", server });
markerServer.Start();
Host.Configure(server, Environment.GetEnvironmentVariable("ARCORE_STATUS"),
    Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH"), Environment.GetEnvironmentVariable("SIMULATE") == "1");
Host.Build();
string line;
while ((line = Console.ReadLine()) != null && Host.Execute(line))
{
}
markerServer.StopAsync().Wait();
