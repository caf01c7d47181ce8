// The host's part, as iikoFront plays it: the in-memory host loaded from the JSON state file named on the
// command line, the plug-in constructed with the working directory as its folder, run until Enter or end
// of input, then disposed.
using System;
using System.IO;
using Plugin.App;
using Resto.Front.Api.Host;

if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: Host <state file>");
    return 2;
}

var host = InMemoryOperationService.Load(args[0]);
using (new EvoKitchenPlugin(host, Directory.GetCurrentDirectory()))
{
    Console.WriteLine("Plug-in started; Enter stops it");
    Console.ReadLine();
}
Console.WriteLine("Plug-in stopped");
return 0;
