using System.IO;
using System.Reflection;
using System.Text;
using MysteryMatch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The renderer's stand-in: writes what a player would see as plain text — the visible texts
    /// and buttons (and objects that take the mouse) of the active objects (screens, popups,
    /// floating texts) and, while a level is on, the board as a grid.
    /// </summary>
    public static class ScreenPrinter
    {
        public static void Print(TextWriter output)
        {
            output.WriteLine("=== " + SceneManager.GetActiveScene().name + " at " + Time.time.ToString("F1") + "s ===");
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                Walk(root, output);
            }
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (LevelBoard board in root.GetComponentsInChildren<LevelBoard>())
                {
                    PrintBoard(board, output);
                }
            }
            output.WriteLine("===");
            output.Flush();
        }

        private static void Walk(GameObject go, TextWriter output)
        {
            // Inactive or scaled to nothing: not on screen.
            Vector3 scale = go.transform.localScale;
            if (!go.activeSelf || scale.x == 0f || scale.y == 0f)
                return;
            foreach (Text text in go.GetComponents<Text>())
            {
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                    output.WriteLine(go.name + ": " + text.text.Replace("\n", " / "));
            }
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text))
                output.WriteLine(go.name + ": " + mesh.text);
            VideoPlayer video = go.GetComponent<VideoPlayer>();
            if (video != null && video.isPlaying && video.clip != null)
                output.WriteLine("Video: " + video.clip.name);
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled)
                output.WriteLine("[" + go.name + "]" + (button.interactable ? string.Empty : " (off)"));
            else if (TakesMouse(go))
                output.WriteLine("[" + go.name + "]");
            for (int i = 0; i < go.transform.childCount; i++)
                Walk(go.transform.GetChild(i).gameObject, output);
        }

        /// <summary>
        /// An enabled collider whose behaviours answer OnMouse… messages; board tiles show in the
        /// board's grid instead.
        /// </summary>
        private static bool TakesMouse(GameObject go)
        {
            Collider2D collider = go.GetComponent<Collider2D>();
            if (collider == null || !collider.enabled || go.GetComponent<BoardTile>() != null)
                return false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name.StartsWith("OnMouse"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One cell a gem: its colour letter (bonus pieces by a sign), then the tile mark and the
        /// blocker layers; the top row first.
        /// </summary>
        private static void PrintBoard(LevelBoard board, TextWriter output)
        {
            output.WriteLine("Board " + board.Width + "x" + board.Height + " (gem, mark f/l/b, blocker 1/2):");
            for (int y = board.Height - 1; y >= 0; y--)
            {
                var row = new StringBuilder(y.ToString().PadLeft(2) + " ");
                for (int x = 0; x < board.Width; x++)
                {
                    row.Append(Cell(board.GetPieceAt(x, y))).Append(' ');
                }
                output.WriteLine(row.ToString().TrimEnd());
            }
            var footer = new StringBuilder("   ");
            for (int x = 0; x < board.Width; x++)
                footer.Append(x.ToString().PadRight(4));
            output.WriteLine(footer.ToString().TrimEnd());
        }

        private const string GemLetters = "YBVGRCP?-|*+#@%";

        private static string Cell(GamePiece piece)
        {
            if (piece == null)
                return " . ";
            int value = (int)piece.MatchValue;
            char gem = value >= 0 && value < GemLetters.Length ? GemLetters[value] : '?';
            char mark = ' ';
            if (piece.CurrentMark != null)
                mark = piece.CurrentMark.MarkType == TileMarkType.MARK_FIREFLY ? 'f' : piece.CurrentMark.MarkType == TileMarkType.MARK_LIZARD ? 'l' : 'b';
            BlockerTileType blocker = piece.GetBlockerSwitcher().BlockerType;
            char layers = blocker == BlockerTileType.BlockerTwo ? '2' : blocker == BlockerTileType.BlockerOne ? '1' : ' ';
            return new string(new[] { gem, mark, layers });
        }
    }
}
