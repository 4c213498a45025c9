using System;
using UnityEngine;

/// <summary>
/// Starts the program: `dotnet run --project host -- [SCENE] [--mode MODE] [--user FILE] [--seed N] [--map HOST=ADDR]`,
/// then reads one command a line from standard input (README lists them).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        HostApp.Start(HostApp.Parse(args));
        Console.Write(HostApp.Show());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(HostApp.Execute(line));
        }
        return 0;
    }
}
