/*
 * Feeds commands to a Runner one line at a time, from the file argument or standard input, until
 * input ends or Execute returns false, then always sends "quit"; --prefs FILE overrides the
 * profile prefs path.
 */
using System;
using System.IO;

//dotnet run --project player [--prefs FILE] [COMMAND-FILE]
public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obveviaboss.prefs");
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
			{
				prefs = args[++i];
			}
			else
			{
				input = new StreamReader(args[i]);
			}
		}
		Runner runner = new Runner(prefs);
		string line;
		while ((line = input.ReadLine()) != null && runner.Execute(line))
		{
		}
		runner.Execute("quit");
	}
}
