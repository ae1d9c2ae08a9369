using System;

namespace Example
{
    /// <summary>
    /// The player: <c>dotnet run --project example [-- FirstScene] [--development] [--data DIR]</c>,
    /// then input lines from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args) => Start.Run(args, Console.In);
    }
}
