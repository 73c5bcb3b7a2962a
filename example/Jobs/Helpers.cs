/*
 * Calls shared helpers as their callers would and prints each call with its result through the
 * local P. It covers the byte conversions, including a record built by hand and read back at fixed
 * offsets, and the nearest-point helpers on vectors, raycast hits and components. It also covers
 * the grid helpers on a jagged array indexed [x][z][y], the ads file check, and OpenURLCaller used
 * through a button and directly. HelpersGrid and HelpersCell build the grid and the positioned
 * components these calls use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALMEZA.Portable;
using UnityEngine;
using UnityEngine.UI;
using AdsFile = CheckFile.CheckFile;

public static partial class Jobs
{
    /// <summary>helpers: calls the shared helpers (ConversionRules, GALMEZA.Portable.Extensions,
    /// CheckFile.AdsFileExist, OpenURLCaller) as their callers would, one line per call: input -> result.</summary>
    public static void Helpers(string[] args)
    {
        static void P(string call, object result) => Console.WriteLine($"{call} -> {result}");
        static string Hex(byte[] b) => BitConverter.ToString(b);
        // Uses Unity's object truth test, so both a null reference and a destroyed object print
        // "null".
        static string N(UnityEngine.Object o) => o ? o.name : "null";

        // ConversionRules
        byte[] lb = ConversionRules.LongToBytes(0x0102030405060708);
        // Hex prints the bytes hyphen-separated in array order, so the line shows the byte order
        // LongToBytes uses.
        P("LongToBytes(0x0102030405060708)", Hex(lb));
        // X16 pads to sixteen hex digits, so the round trip can be compared digit for digit with
        // the input.
        P($"BytesToLong({Hex(lb)})", "0x" + ConversionRules.BytesToLong(lb).ToString("X16"));
        // The negative values -1 and -300 check that sign survives the round trip through bytes.
        byte[] ib = ConversionRules.IntToBytes(-1);
        P("IntToBytes(-1)", Hex(ib));
        P($"BytesToInt({Hex(ib)})", ConversionRules.BytesToInt(ib));
        byte[] sb = ConversionRules.ShortToBytes(-300);
        P("ShortToBytes(-300)", Hex(sb));
        P($"BytesToShort({Hex(sb)})", ConversionRules.BytesToShort(sb));
        // "ü" takes two bytes in UTF-8, so the seven characters give eight bytes, and that length
        // goes in as the string's prefix byte.
        byte[] ub = Encoding.UTF8.GetBytes("Insel ü");
        // The layout is one byte 9 at index 0, the int at 1 to 4, the short at 5 and 6, then at 7
        // the length-prefixed strings "abc" and the UTF-8 text. The offsets 1, 5 and 7 below
        // assume four-byte ints and two-byte shorts.
        byte[] rec = new byte[] { 9 }.Concat(ConversionRules.IntToBytes(70000)).Concat(ConversionRules.ShortToBytes(-2))
            .Concat(new byte[] { 3, (byte)'a', (byte)'b', (byte)'c', (byte)ub.Length }).Concat(ub).ToArray();
        P($"GetIntFromBytes({Hex(rec)}, 1)", ConversionRules.GetIntFromBytes(rec, 1));
        P($"GetShortFromBytes(rec, 5)", ConversionRules.GetShortFromBytes(rec, 5));
        // The record is 20 bytes long. If each call moves offset past its length byte and text,
        // the reads start at 7, then 11, and the loop stops at 20.
        for (int offset = 7; offset < rec.Length;)
        {
            int from = offset;
            string s = ConversionRules.GetShortStringFromBytes(rec, ref offset);
            P($"GetShortStringFromBytes(rec, ref {from})", $"\"{s}\", offset {offset}");
        }

        // Extensions: Closest / Nearest
        var dots = new[] { new Vector3(5, 0, 0), new Vector3(1, 1, 0), new Vector3(-2, 0, 0) };
        // The distances from the origin are 5, about 1.41 and 2, so (1, 1, 0) is the expected
        // answer.
        P($"(0, 0, 0).Closest(dots {string.Join(", ", dots)})", Vector3.zero.Closest(dots));
        // The empty array shows what Closest returns when there is nothing to pick.
        P("(1, 0, 0).Closest(no dots)", Vector3.right.Closest(new Vector3[0]));
        // The distances from (-1, 0, 0) are 6, about 2.24 and 1, so (-2, 0, 0) is nearest.
        P("dots.Nearest((-1, 0, 0))", dots.Nearest(Vector3.left));
        var hits = new List<RaycastHit>();
        // The boxes are built inside Build so their colliders exist before the raycasts below.
        EngineHost.Build(() =>
        {
            foreach (var x in new[] { 0, 4 })
                new GameObject("Box" + x).AddComponent<BoxCollider>().transform.position = new Vector3(x, 0, 0);
        });
        foreach (var x in new[] { 0, 4 })
            if (Physics.Raycast(new Vector3(x, 5, 0), Vector3.down, out var hit)) hits.Add(hit);
        P($"[{string.Join(", ", hits.Select(h => h.point))}].Nearest((3, 0, 0))", hits.ToArray().Nearest(new Vector3(3, 0, 0)).transform.name);
        // N guards the collider, since an empty array has no hit to return a real collider from.
        P("[].Nearest((0, 0, 0)).collider", N(new RaycastHit[0].Nearest(Vector3.zero).collider));
        // The callers sit at x 2, 6 and 10. From 7 the distances are 5, 1 and 3, giving Caller6.
        // From 9 they are 7, 3 and 1, giving Caller10.
        var callers = new[] { 2, 6, 10 }.Select(x => HelpersCell("Caller" + x, new Vector3(x, 0, 0))).ToArray();
        P("(7, 0, 0).Closest(Caller2, Caller6, Caller10)", N(new Vector3(7, 0, 0).Closest(callers)));
        P("(9, 0, 0).Closest(list of them)", N(new Vector3(9, 0, 0).Closest(callers.ToList())));
        P("(9, 0, 0).Closest(empty list)", N(new Vector3(9, 0, 0).Closest(new List<OpenURLCaller>())));

        // Extensions: the [x][z][y] grid
        var grid = HelpersGrid(3, 2, 4);
        OpenURLCaller a = HelpersCell("A", Vector3.zero), b = HelpersCell("B", Vector3.zero);
        P("grid[3][2][4].CheckOutOfRange((2, 3, 1))", grid.CheckOutOfRange(new Vector3(2, 3, 1)));
        P("grid.CheckOutOfRange(x 0, y 4, z 0)", grid.CheckOutOfRange(0, 4, 0));
        P("grid.SetElement(A, (1, 2, 1))", grid.SetElement(a, new Vector3(1, 2, 1)));
        P("grid.SetElement(B, x 2, z 1, y 3)", grid.SetElement(b, 2, 1, 3));
        P("grid.SetElement(A, x 3, z 0, y 0)", grid.SetElement(a, 3, 0, 0));
        P("grid.GetElement((1, 2, 1))", N(grid.GetElement(new Vector3(1, 2, 1))));
        P("grid.GetElement(x 5, z 0, y 0)", N(grid.GetElement(5, 0, 0)));
        P("grid.GetElements((1, 1, 1), size (1, 1, 1))", "[" + string.Join(", ", grid.GetElements(Vector3.one, Vector3.one).Select(N)) + "]");
        P("grid.GetElements((1, 1, 1), size (1, 2, 1))", "[" + string.Join(", ", grid.GetElements(Vector3.one, new Vector3(1, 2, 1)).Select(N)) + "]");
        // After A is also set at the origin, A may sit in two cells, which FindIndexes lists.
        P("grid.SetElement(A, (0, 0, 0)); grid.FindIndexes(A)", grid.SetElement(a, Vector3.zero) + ", [" + string.Join(", ", grid.FindIndexes(a)) + "]");
        P("grid.FindIndex(B)", grid.FindIndex(b));
        // Caller2 is never put in the grid, so this shows the result for an absent element.
        P("grid.FindIndex(Caller2)", grid.FindIndex(callers[0]));

        // CheckFile
        P($"CheckFile.AdsFileExist (\"{AdsFile.ExtraAdsFileName}\" in {AdsFile.ADV_FILE_FOLDER}, {AdsFile.STORAGE_FOLDER}/*)", AdsFile.AdsFileExist);

        // OpenURLCaller: OnClick() on a button, as a screen wires it
        var opener = EngineHost.SetField(HelpersCell("Opener", Vector3.zero), "url", "https://example.org/island-game");
        var button = new GameObject("Button").AddComponent<Button>();
        button.onClick.AddListener(opener.OnClick);
        button.Press();
        // This reads the last URL the host was asked to open, so each print shows which URL the
        // call used.
        P("OpenURLCaller(url \"https://example.org/island-game\").OnClick()", Application.LastOpenedURL);
        // The string overload opens the given URL instead of the component's own url field.
        opener.OnClick("https://example.org/news");
        P("OpenURLCaller.OnClick(\"https://example.org/news\")", Application.LastOpenedURL);
    }

    /// <summary>An empty [x][z][y] grid of components, as Extensions' grid helpers index it.</summary>
    public static OpenURLCaller[][][] HelpersGrid(int x, int z, int y) =>
        Enumerable.Range(0, x).Select(_ => Enumerable.Range(0, z).Select(_ => new OpenURLCaller[y]).ToArray()).ToArray();

    /// <summary>A component on its own object at a position.</summary>
    public static OpenURLCaller HelpersCell(string name, Vector3 position)
    {
        // Each cell gets its own GameObject, so its position is independent of the others.
        var c = new GameObject(name).AddComponent<OpenURLCaller>();
        c.transform.position = position;
        return c;
    }
}
