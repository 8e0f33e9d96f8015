/*
 * Counts the 3x3 neighbourhoods around each move in SGF game records of one board size, and writes
 * those counts out as text. AddDirectoryRecursive passes every .sgf file under a folder to
 * AddGame. AddGame replays the moves on the shared board, records each move's pattern from the
 * mover's view, and removes captured groups with Group. The counts build up across games until
 * Save writes them.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PatternLibrary;

public class PatternMatcher(string dbFilename, int boardSize) {
    Dictionary<string, int> patterns = new();
    // Stones of the game: B, W, '\0' if empty
    char[] board;

    public bool AddDirectoryRecursive(string directory) {
        if (!Directory.Exists(directory)) {
            Trace.WriteLine("Error: Directory not found: " + directory);
            return false;
        }
        foreach (string file in Directory.GetFiles(directory, "*.sgf", SearchOption.AllDirectories)) {
            AddGame(File.ReadAllText(file));
        }
        return true;
    }

    void AddGame(string sgf) {
        // Skip other board sizes (19 without SZ)
        string size = Regex.Match(sgf, @"SZ\[(\d+)\]").Groups[1].Value;
        // A record without SZ counts as 19, so with boardSize 9, "SZ[9]" is kept and an untagged
        // game is skipped.
        if ((size == "" ? 19 : int.Parse(size)) != boardSize) {
            return;
        }
        // The board is reset for each game, while the counts carry over between games.
        board = new char[boardSize * boardSize];
        foreach (Match move in Regex.Matches(sgf, @";\s*[BW]\[[a-z]{2}\]")) {
            // For a match such as ";B[pd]", [^5] is 'B', and x = 'p' - 'a' = 15, y = 'd' - 'a' =
            // 3.
            char color = move.Value[^5];
            int x = move.Value[^3] - 'a', y = move.Value[^2] - 'a';
            // Skip passes such as tt
            if (x >= boardSize || y >= boardSize) {
                continue;
            }
            // Count the 3x3 pattern, row by row
            string pattern = "";
            for (int j = y - 1; j <= y + 1; j++) {
                for (int i = x - 1; i <= x + 1; i++) {
                    char stone = At(i, j);
                    // The nine characters run left to right, top row first: X is the mover's
                    // stone, O the opponent's, '.' empty and '#' off the board.
                    pattern += stone == '#' ? '#' : stone == '\0' ? '.' : stone == color ? 'X' : 'O';
                }
            }
            patterns[pattern] = patterns.GetValueOrDefault(pattern) + 1;
            // Play it, taking opponent groups with no liberty
            board[y * boardSize + x] = color;
            foreach ((int i, int j) in new[] { (x - 1, y), (x + 1, y), (x, y - 1), (x, y + 1) }) {
                HashSet<int> group = new();
                // Group returns false only when the opponent group has no liberty. Any other
                // colour leaves the set empty, so nothing is removed.
                if (!Group(i, j, color == 'B' ? 'W' : 'B', group)) {
                    foreach (int point in group) {
                        board[point] = '\0';
                    }
                }
            }
        }
    }

    // Collects the group at (x, y); true if it has a liberty
    bool Group(int x, int y, char color, HashSet<int> group) {
        char stone = At(x, y);
        // A stone already in the set returns false, which stops the recursion from looping back.
        if (stone != color || !group.Add(y * boardSize + x)) {
            return stone == '\0';
        }
        // The non-short-circuit | keeps searching after a liberty is found, so the set always ends
        // up holding the whole group.
        return Group(x - 1, y, color, group) | Group(x + 1, y, color, group) | Group(x, y - 1, color, group) | Group(x, y + 1, color, group);
    }

    // The stone at (x, y), '#' off the board
    char At(int x, int y) {
        return x < 0 || y < 0 || x >= boardSize || y >= boardSize ? '#' : board[y * boardSize + x];
    }

    public void Save() {
        // Each line holds a pattern, a space, then its count.
        File.WriteAllLines(dbFilename ?? "Patterns.db", patterns.Select(pattern => pattern.Key + " " + pattern.Value));
    }
}
