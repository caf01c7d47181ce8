// Small working replacement of the EvoKitchen "Kitchen Performance Table" server.
// Usage: EvoKitchenServer http://127.0.0.1:5080/ [--update-menu]
using EvoKitchenServer;

if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: EvoKitchenServer <url, e.g. http://127.0.0.1:5080/> [--update-menu]");
    return 2;
}

using var server = new StandInServer(args[0], args.Contains("--update-menu"), Console.Out);
Console.WriteLine($"EvoKitchen server stand-in listening on {args[0]}, update menu: {args.Contains("--update-menu")}");
Thread.Sleep(Timeout.Infinite);
return 0;
