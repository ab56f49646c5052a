/*
 * Replaces the game's mouse cursor with image pairs read from the plugin's folder and adds a
 * picker for them to the video options menu. Plugin.Awake applies the Harmony patches in the
 * assembly. The PixelCursor postfix loads the images once into two static lists, where one shared
 * index pairs a hand texture for the hardware cursor with a sprite for the in-game cursor. It then
 * restores the chosen index from CursorSaveData.txt and applies it. The options-menu postfix
 * clones the Resolution selector and fills it from the same lists, so options beyond the first two
 * appear only if the cursor postfix has already filled them; deselecting the selector applies and
 * saves the new index.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Atomicrops.Core.CameraSystem;
using System.Reflection;


namespace CustomCursors
{
    [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake so the static patch classes can log through the plugin's logger.
        /// </summary>
        public static ManualLogSource Log;

        private void Awake()
        {
            Log = Logger;

            Logger.LogInfo($"Plugin {MyPluginInfo.PLUGIN_GUID} is loaded!");

            var harmony = new Harmony(MyPluginInfo.PLUGIN_GUID);
            // PatchAll scans this assembly for HarmonyPatch attributes, which activates both patch
            // classes below.
            harmony.PatchAll();
        }
    }

    [HarmonyPatch(typeof(PixelCursor), "Awake")]
    public class PixelCursorAwakePatch
    {
        /// <summary>
        /// Index 0 holds the default pair, 1 the blank pair, and index i+1 holds Cursor{i}.png with
        /// Hand{i}.png; both lists are kept the same length so one index selects a matching pair.
        /// </summary>
        public static List<Sprite> cursorSprites = new List<Sprite>();
        public static List<Texture2D> handTextures = new List<Texture2D>();
        /// <summary>
        /// Null until the first postfix reads the save file; afterwards it holds the applied index
        /// and is updated by the options menu.
        /// </summary>
        public static int? currentIndex = null;

        // Get the mod's directory from this DLL's path
        public static string ModDirectory
        {
            get
            {
                // Resolves to the folder containing this plugin's DLL, so every image and the save
                // file are read from beside it.
                string pluginPath = Assembly.GetExecutingAssembly().Location;
                return Path.GetDirectoryName(pluginPath);
            }
        }

        /// <summary>
        /// Runs after each PixelCursor.Awake; because the lists are static, the images are read
        /// only while a list is empty, and later calls just reapply the current index.
        /// </summary>
        private static void Postfix(PixelCursor __instance)
        {
            // Load sprites only if not already loaded
            if (cursorSprites.Count == 0 || handTextures.Count == 0)
            {
                // Start adding files at the default cursor index
                cursorSprites.Add(LoadSpriteFromFile("DefaultCursor.png"));
                // These four files are read outside any try block, so a missing one throws out of
                // the postfix before the later steps run.
                cursorSprites.Add(LoadSpriteFromFile("BlankCursor.png"));
                handTextures.Add(LoadTexture2DFromFile("DefaultHand.png"));
                handTextures.Add(LoadTexture2DFromFile("BlankHand.png"));

                // Dynamically load any additional textures in the future
                int i = 1;
                // Numbered pairs are read from 1 upward until one is missing or fails to decode;
                // e.g. with Cursor1, Cursor2, Hand1 and Hand2 present, the loop adds two pairs and
                // stops at i = 3.
                while (true)
                {
                    try
                    {
                        // These are already full paths; Path.Combine in the loaders returns a
                        // rooted second argument unchanged, so combining again leaves them as they
                        // are.
                        string handFileName = Path.Combine(ModDirectory, $"Hand{i}.png");
                        string cursorFileName = Path.Combine(ModDirectory, $"Cursor{i}.png");
                        Sprite cursorSprite = LoadSpriteFromFile(cursorFileName);
                        // The cursor is read first, so if Cursor{i}.png exists but Hand{i}.png
                        // does not, the exception skips both Adds and the lists stay paired.
                        Texture2D handTexture = LoadTexture2DFromFile(handFileName);

                        // A decode failure returns null rather than throwing; either null ends the
                        // scan without adding the half that did load.
                        if (cursorSprite == null || handTexture == null)
                        {
                            break;
                        }

                        cursorSprites.Add(cursorSprite);
                        handTextures.Add(handTexture);
                        i++;
                    }
                    catch (FileNotFoundException)
                    {
                        break;
                    }
                }

                // Synchronize both lists to ensure they have the same number of elements
                int minCount = Math.Min(cursorSprites.Count, handTextures.Count);

                // Trims the longer list; e.g. counts of 5 and 4 leave both at 4.
                if (cursorSprites.Count != minCount)
                {
                    cursorSprites = cursorSprites.GetRange(0, minCount);
                }

                if (handTextures.Count != minCount)
                {
                    handTextures = handTextures.GetRange(0, minCount);
                }
            }

            // Check if currentIndex is null, if so, load the saved index from the file
            if (currentIndex == null)
            {
                // The save file holds a single integer index as text.
                string saveDataPath = Path.Combine(ModDirectory, "CursorSaveData.txt");
                try
                {
                    if (File.Exists(saveDataPath))
                    {
                        string savedIndexString = File.ReadAllText(saveDataPath);

                        // Accepts the saved value only if it parses and fits both lists; e.g. "5"
                        // with four loaded pairs fails, and the file is reset to "0".
                        if (int.TryParse(savedIndexString, out int savedIndex) &&
                            savedIndex >= 0 && savedIndex < cursorSprites.Count && savedIndex < handTextures.Count)
                        {
                            currentIndex = savedIndex;
                        }
                        else
                        {
                            currentIndex = 0;
                            File.WriteAllText(saveDataPath, "0");
                        }
                    }
                    else
                    {
                        currentIndex = 0;
                        File.WriteAllText(saveDataPath, "0");
                    }
                }
                catch (Exception ex)
                {
                    // Any I/O failure falls back to the default pair without retrying the write.
                    Debug.LogError("Error reading or writing CursorSaveData.txt: " + ex.Message);
                    currentIndex = 0;
                }
            }

            // Now that currentIndex is guaranteed to have a value, apply the cursor settings
            if (currentIndex != null && currentIndex >= 0 && currentIndex < handTextures.Count && currentIndex < cursorSprites.Count)
            {
                // The hand texture becomes the hardware cursor, with its hotspot 8 pixels right
                // and 8 down from the top-left corner.
                Cursor.SetCursor(handTextures[currentIndex.Value], new Vector2(8, 8), CursorMode.Auto);

                // The in-game cursor sprite sits on the CursorTrans object of PixelCursor.I, which
                // receives the sprite at the same index.
                SpriteRenderer spriteRenderer = PixelCursor.I.CursorTrans.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = cursorSprites[currentIndex.Value];
                }
                else
                {
                    Debug.LogError("SpriteRenderer component not found on the CursorTrans GameObject.");
                }
            }
            else
            {
                Debug.LogError($"Invalid currentIndex: {currentIndex}");
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing, and logs and returns null when
        /// the bytes don't decode; the sprite is centred and scaled at 32 pixels per world unit.
        /// </summary>
        public static Sprite LoadSpriteFromFile(string fileName)
        {
            string imageFileName = Path.Combine(ModDirectory, fileName);

            byte[] imageData = File.ReadAllBytes(imageFileName);
            // LoadImage resizes the texture to the image's dimensions, so the 2x2 size passed here
            // is replaced.
            Texture2D newTexture = new Texture2D(2, 2);
            // Point filtering keeps pixel-art edges sharp when scaled.
            newTexture.filterMode = FilterMode.Point;

            if (newTexture.LoadImage(imageData))
            {
                Rect rect = new Rect(0, 0, newTexture.width, newTexture.height);
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                float pixelsPerUnit = 32f;

                return Sprite.Create(newTexture, rect, pivot, pixelsPerUnit);
            }
            else
            {
                Debug.LogError("Failed to load image from " + imageFileName + ".");
                return null;
            }
        }

        /// <summary>
        /// Loads the same way as LoadSpriteFromFile but returns the raw texture for
        /// Cursor.SetCursor, and logs nothing on a decode failure.
        /// </summary>
        public static Texture2D LoadTexture2DFromFile(string fileName)
        {
            string imageFileName = Path.Combine(ModDirectory, fileName);

            byte[] imageData = File.ReadAllBytes(imageFileName);
            Texture2D newTexture = new Texture2D(2, 2);
            newTexture.filterMode = FilterMode.Point;

            if (newTexture.LoadImage(imageData))
            {
                return newTexture;
            }
            else
            {
                return null;
            }
        }
    }

    [HarmonyPatch(typeof(OptionsMenuVideo), "Awake")]
    public class OptionsMenuVideoAwakePatch
    {
        /// <summary>
        /// Holds the selector cloned by the most recent options-menu Awake; valueChanged reads the
        /// chosen index from it.
        /// </summary>
        private static UiEleHorizontalSelect horizontalSelectComponent;

        private static void Postfix(OptionsMenuVideo __instance)
        {
            // Searches the active GameObjects for the first one named Resolution, the existing
            // selector used as the template for the new control.
            GameObject[] allObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
            GameObject foundObject = null;

            foreach (GameObject obj in allObjects)
            {
                if (obj.name == "Resolution")
                {
                    foundObject = obj;
                    break;
                }
            }

            if (foundObject != null)
            {
                Plugin.Log.LogInfo("Resolution GameObject found!");

                GameObject copiedGameObject = UnityEngine.Object.Instantiate(foundObject);
                // Passing false for worldPositionStays keeps the clone's local layout values under
                // the same parent as the original.
                copiedGameObject.transform.SetParent(foundObject.transform.parent, false);

                horizontalSelectComponent = copiedGameObject.GetComponent<UiEleHorizontalSelect>();

                if (horizontalSelectComponent != null)
                {
                    List<string> cursorOptions = new List<string> { "Default Cursor", "No Cursor" };

                    // Labels start at index 2 so that "Cursor Set n" matches Cursor n.png; e.g.
                    // four loaded pairs give Default Cursor, No Cursor, Cursor Set 1 and Cursor
                    // Set 2.
                    for (int i = 2; i < PixelCursorAwakePatch.cursorSprites.Count && i < PixelCursorAwakePatch.handTextures.Count; i++)
                    {
                        cursorOptions.Add($"Cursor Set {i - 1}");
                    }

                    horizontalSelectComponent.SetOptions(cursorOptions);
                    // Shows the saved choice, or the first option if the cursor postfix has not
                    // run yet.
                    horizontalSelectComponent.SetIdx(PixelCursorAwakePatch.currentIndex ?? 0);
                    // The choice is applied when the selector is deselected, not on each step
                    // through the options.
                    horizontalSelectComponent.OnDeselectCallback += valueChanged;
                }
                else
                {
                    Plugin.Log.LogError("UiEleHorizontalSelect component not found on the copied GameObject.");
                }
            }
            else
            {
                Plugin.Log.LogError("Could not find the Resolution GameObject. Check the path.");
            }
        }

        /// <summary>
        /// Applies the selector's index the same way the cursor postfix does, then records it in
        /// memory and in the save file so the next session starts with it.
        /// </summary>
        private static void valueChanged(object sender, EventArgs e)
        {
            int selectedIndex = horizontalSelectComponent.GetIdx();

            // Ensure the selected index is valid
            if (selectedIndex >= 0 && selectedIndex < PixelCursorAwakePatch.cursorSprites.Count && selectedIndex < PixelCursorAwakePatch.handTextures.Count)
            {
                // Set the new cursor texture
                Cursor.SetCursor(PixelCursorAwakePatch.handTextures[selectedIndex], new Vector2(8, 8), CursorMode.Auto);

                // Update the sprite
                SpriteRenderer spriteRenderer = PixelCursor.I.CursorTrans.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = PixelCursorAwakePatch.cursorSprites[selectedIndex];
                }
                else
                {
                    Debug.LogError("SpriteRenderer component not found on the CursorTrans GameObject.");
                }

                // Update the currentIndex in PixelCursorAwakePatch
                PixelCursorAwakePatch.currentIndex = selectedIndex;

                // Update the saved index in the file
                string saveDataPath = Path.Combine(PixelCursorAwakePatch.ModDirectory, "CursorSaveData.txt");
                try
                {
                    // Written as plain integer text, the format the cursor postfix parses at
                    // start-up.
                    File.WriteAllText(saveDataPath, selectedIndex.ToString());
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error writing to CursorSaveData.txt: " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("Invalid cursor index selected.");
            }
        }
    }
}
