/*
 * Builds a pattern database from a directory of SGF files named on the command line and saves it.
 * The arguments give the directory, board size and database filename, which configure a
 * PatternMatcher. Its recursive directory add runs first, and Save is called only if that add
 * returns true.
 */
using System;
using PatternLibrary;
using System.Diagnostics;

namespace CreateDatabase {
    class Program {
        static void Main(string[] args) {
            // Init trace listener
            TextWriterTraceListener listener = new TextWriterTraceListener(Console.Out);
            Trace.Listeners.Add(listener);

            // Variables for command-line arguments
            string directory = null;
            // Used when only a directory is given; dbFilename then stays null and is passed to
            // PatternMatcher as is.
            int boardSize = 19;
            string dbFilename = null;

            // Evaluate command-line arguments
            if (args.Length == 0) {
                Console.WriteLine("Usage: CreateDatabase.exe directory [boardsize] [database filename]");
                Console.WriteLine("Ex: CreateDatabase.exe \"C:\\some directory\\sgfs\" 19 Patterns.db");
                Console.WriteLine("If the path of filename have spaces in them, remember to put them in quotes as in the example.");
                Environment.Exit(0);
            } else if (args.Length == 1) {
                directory = args[0];
            } else if (args.Length == 3) {
                directory = args[0];
                // int.Parse throws a FormatException on a non-numeric board size.
                boardSize = int.Parse(args[1]);
                dbFilename = args[2];
            } else {
                // This branch handles two arguments, or more than three.
                Console.WriteLine("Error: Wrong number of arguments.");
                Environment.Exit(0);
            }

            // Create pattern matcher
            PatternMatcher pm = new PatternMatcher(dbFilename, boardSize);

            // Save time
            DateTime start = DateTime.Now;

            // Parse directory of SGF files
            Console.WriteLine("Adding files...");
            if (pm.AddDirectoryRecursive(directory)) {
                // Integer division truncates, so 25,000,000 ticks prints 2 seconds.
                Console.WriteLine("Done. Time elapsed: {0} seconds.", (DateTime.Now.Ticks - start.Ticks) / TimeSpan.TicksPerSecond);

                Console.WriteLine("Saving database...");
                pm.Save();
                // This uses the same start time, so it reports the total for adding plus saving.
                Console.WriteLine("Done. Time elapsed: {0} seconds.", (DateTime.Now.Ticks - start.Ticks) / TimeSpan.TicksPerSecond);
            }
        }
    }
}
