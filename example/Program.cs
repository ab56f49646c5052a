// Plays the host's part: loads CustomCursors.dll from its folder as the mod loader does, then
// wakes the game's cursor and Video options, and with a second argument picks a cursor there.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Atomicrops.Core.CameraSystem;
using BepInEx;
using UnityEngine;

string pluginFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "src/CustomCursors/bin/Debug/net10.0");
Assembly plugin = Assembly.LoadFrom(Path.Combine(pluginFolder, "CustomCursors.dll"));
new GameObject("BepInEx").AddComponent(plugin.GetTypes().First(t => t.IsDefined(typeof(BepInPlugin))));

new GameObject("PixelCursor").AddComponent<PixelCursor>();
PrintCursor();

new GameObject("OptionsMenuVideo").AddComponent<OptionsMenuVideo>();
UiEleHorizontalSelect row = UnityEngine.Object.FindObjectsOfType<GameObject>()
    .First(g => g.name == "Resolution(Clone)").GetComponent<UiEleHorizontalSelect>();
Console.WriteLine($"Cursor row: {string.Join(" | ", row.Options)} at {row.GetIdx()}");

if (args.Length > 1)
{
    row.SetIdx(int.Parse(args[1]));
    row.Deselect();
    PrintCursor();
}
Console.WriteLine("CursorSaveData.txt: " + File.ReadAllText(Path.Combine(pluginFolder, "CursorSaveData.txt")));

static void PrintCursor()
{
    Texture2D sprite = PixelCursor.I.CursorTrans.GetComponent<SpriteRenderer>().sprite.texture;
    Console.WriteLine($"Cursor: {Cursor.texture.width}x{Cursor.texture.height} at ({Cursor.hotspot.x}, {Cursor.hotspot.y}); sprite {sprite.width}x{sprite.height}");
}
