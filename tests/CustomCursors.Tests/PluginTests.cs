/*
 * Drives the plug-in the way its host does and checks what the game then shows and saves. The
 * static constructor adds Plugin once for the whole run, and the instance constructor runs before
 * each test to empty the scene, remove the numbered cursor images and the save file, and reset the
 * postfix's lists and index. Each test then copies images or writes a save file into the mod
 * folder and wakes PixelCursor or OptionsMenuVideo. Finally it reads back Cursor, the shown
 * sprite, the select row and the save file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Atomicrops.Core.CameraSystem;
using UnityEngine;
using Xunit;

namespace CustomCursors.Tests
{
    /// <summary>
    /// Drives the plug-in as the host joins it: Plugin is added once per run, then the game's
    /// objects are woken. Each test starts from an empty scene, mod folder and postfix state.
    /// </summary>
    public class PluginTests
    {
        private static readonly string ModDirectory = PixelCursorAwakePatch.ModDirectory;
        private static readonly string SavePath = Path.Combine(ModDirectory, "CursorSaveData.txt");
        private static readonly string Images = Path.Combine(AppContext.BaseDirectory, "Images");

        static PluginTests()
        {
            // A static constructor runs once per test run, so the plug-in is only ever added once.
            new GameObject("BepInEx").AddComponent<Plugin>();
        }

        public PluginTests()
        {
            foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            // Only files starting with Cursor or Hand are removed, which are the numbered sets
            // that tests copy in; other PNG files in the folder stay.
            foreach (string file in Directory.GetFiles(ModDirectory, "*.png").Where(f => Path.GetFileName(f).StartsWith("Cursor") || Path.GetFileName(f).StartsWith("Hand")))
            {
                File.Delete(file);
            }
            // File.Delete does not throw when the file is absent, so this is safe on a first run.
            File.Delete(SavePath);
            // The postfix keeps its lists and index in static fields, so they would carry over
            // between tests without this reset.
            PixelCursorAwakePatch.cursorSprites.Clear();
            PixelCursorAwakePatch.handTextures.Clear();
            PixelCursorAwakePatch.currentIndex = null;
        }

        private static void AddImages(params string[] names)
        {
            foreach (string name in names)
            {
                File.Copy(Path.Combine(Images, name), Path.Combine(ModDirectory, name));
            }
        }

        private static Sprite ShownSprite()
        {
            return PixelCursor.I.CursorTrans.GetComponent<SpriteRenderer>().sprite;
        }

        private static UiEleHorizontalSelect OpenVideoOptions()
        {
            new GameObject("OptionsMenuVideo").AddComponent<OptionsMenuVideo>();
            // Single throws if zero or several Resolution(Clone) objects exist, so this also
            // checks that the postfix adds exactly one row.
            return UnityEngine.Object.FindObjectsOfType<GameObject>()
                .Single(g => g.name == "Resolution(Clone)").GetComponent<UiEleHorizontalSelect>();
        }

        private static string CaptureConsole(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally keeps a throwing action from leaving Console redirected for
                // later tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void Start_PatchedPixelCursorShowsDefaultPairAndSavesZero()
        {
            new GameObject("PixelCursor").AddComponent<PixelCursor>();

            Assert.Same(PixelCursorAwakePatch.handTextures[0], Cursor.texture);
            Assert.Same(PixelCursorAwakePatch.cursorSprites[0], ShownSprite());
            Assert.Equal("0", File.ReadAllText(SavePath));
        }

        [Fact]
        public void CursorAtStart_ShowsSavedNumberedPair()
        {
            AddImages("Cursor1.png", "Hand1.png", "Cursor2.png", "Hand2.png");
            // With two numbered sets, index 3 maps to Cursor Set 2, after Default Cursor (0), No
            // Cursor (1) and Cursor Set 1 (2).
            File.WriteAllText(SavePath, "3");

            new GameObject("PixelCursor").AddComponent<PixelCursor>();

            Assert.Equal(48, Cursor.texture.width);
            Assert.Equal((8f, 8f), (Cursor.hotspot.x, Cursor.hotspot.y));
            Assert.Equal(24, ShownSprite().texture.width);
        }

        [Fact]
        public void VideoOptions_ListsSetsAndAppliesAndSavesPickOnDeselect()
        {
            AddImages("Cursor1.png", "Hand1.png", "Cursor2.png", "Hand2.png");
            File.WriteAllText(SavePath, "3");
            new GameObject("PixelCursor").AddComponent<PixelCursor>();

            UiEleHorizontalSelect row = OpenVideoOptions();
            Assert.Equal(new[] { "Default Cursor", "No Cursor", "Cursor Set 1", "Cursor Set 2" }, row.Options);
            Assert.Equal(3, row.GetIdx());

            // Index 1 is No Cursor, so the deselect should apply the second pair and save "1".
            row.SetIdx(1);
            row.Deselect();

            Assert.Same(PixelCursorAwakePatch.handTextures[1], Cursor.texture);
            Assert.Same(PixelCursorAwakePatch.cursorSprites[1], ShownSprite());
            Assert.Equal("1", File.ReadAllText(SavePath));
        }

        [Theory]
        [InlineData("3")]
        [InlineData("two")]
        public void SavedIndexOutOfRangeOrNotANumber_FallsBackToZero(string saved)
        {
            // With no numbered sets only indexes 0 and 1 exist, so "3" is out of range and "two"
            // does not parse.
            File.WriteAllText(SavePath, saved);

            new GameObject("PixelCursor").AddComponent<PixelCursor>();

            Assert.Equal(0, PixelCursorAwakePatch.currentIndex);
            Assert.Same(PixelCursorAwakePatch.handTextures[0], Cursor.texture);
            Assert.Equal("0", File.ReadAllText(SavePath));
        }

        [Fact]
        public void Scan_StopsAtGapInNumberingAndAtFileThatDoesNotDecode()
        {
            // Set 2 fails to decode and set 3 stays valid, so a count of 3 shows the scan stopped
            // at set 2 and never reached set 3.
            AddImages("Cursor1.png", "Hand1.png", "Hand2.png");
            File.WriteAllText(Path.Combine(ModDirectory, "Cursor2.png"), "not an image");
            File.Copy(Path.Combine(Images, "Cursor2.png"), Path.Combine(ModDirectory, "Cursor3.png"));
            File.Copy(Path.Combine(Images, "Hand2.png"), Path.Combine(ModDirectory, "Hand3.png"));

            new GameObject("PixelCursor").AddComponent<PixelCursor>();
            Assert.Equal(3, PixelCursorAwakePatch.cursorSprites.Count);
            Assert.Equal(3, PixelCursorAwakePatch.handTextures.Count);

            // The lists are emptied so the second scan's count stands alone rather than adding to
            // the first.
            PixelCursorAwakePatch.cursorSprites.Clear();
            PixelCursorAwakePatch.handTextures.Clear();
            // With set 2 gone, the gap in numbering must again stop the scan before set 3, leaving
            // the two built-in entries plus set 1.
            File.Delete(Path.Combine(ModDirectory, "Cursor2.png"));
            File.Delete(Path.Combine(ModDirectory, "Hand2.png"));

            new GameObject("PixelCursor").AddComponent<PixelCursor>();
            Assert.Equal(3, PixelCursorAwakePatch.cursorSprites.Count);
        }

        [Fact]
        public void VideoOptions_WithoutResolutionRow_LogsErrorAndDoesNotThrow()
        {
            MethodInfo postfix = typeof(OptionsMenuVideoAwakePatch).GetMethod("Postfix", BindingFlags.NonPublic | BindingFlags.Static);

            // Invoking with a null instance means no Resolution child exists. Reflection would
            // wrap any exception the postfix threw, so the test passes only if it logs and
            // returns.
            string output = CaptureConsole(() => postfix.Invoke(null, new object[] { null }));

            Assert.Contains("Could not find the Resolution GameObject", output);
        }

        [Fact]
        public void VideoOptions_IndexOutOfRangeOnDeselect_ChangesAndSavesNothing()
        {
            new GameObject("PixelCursor").AddComponent<PixelCursor>();
            UiEleHorizontalSelect row = OpenVideoOptions();

            // Without numbered sets only indexes 0 and 1 are valid, so 2 must be rejected and
            // leave the cursor, index and save untouched.
            row.SetIdx(2);
            string output = CaptureConsole(row.Deselect);

            Assert.Contains("Invalid cursor index selected.", output);
            Assert.Same(PixelCursorAwakePatch.handTextures[0], Cursor.texture);
            Assert.Equal(0, PixelCursorAwakePatch.currentIndex);
            Assert.Equal("0", File.ReadAllText(SavePath));
        }
    }
}
