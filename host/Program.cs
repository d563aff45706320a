// The host example: boots the engine stand-in, runs the commands of the file named by the first argument
// (standard input without one), one a line, then quits.
using System;
using System.IO;

Host.Commands.Boot();
using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
    for (string line; (line = input.ReadLine()) != null;)
        Host.Commands.Execute(line);
UnityEngine.Engine.Quit();
