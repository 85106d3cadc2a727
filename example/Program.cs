/*
 * Builds one answer of each kind with ResponseJsonParser and prints it as UTF-8 JSON. Each add
 * call returns new bytes built from the ones passed in, so every result is reassigned before the
 * next call.
 */
using System;
using System.Text;

class Program {
    static void Main()
    {
        var parser = new ResponseJsonParser.ResponseJsonParser();

        var findings = parser.GenerateProofreadResultString("1.0");
        // Arguments run: start line and pos, end line and pos, reason, detail, how many candidates
        // to keep, the candidates, level, then the ignore key.
        findings = parser.addProofreadResultString(findings, 1, 0, 1, 3, "表記ゆれ", "「出来る」は「できる」と書きます。", 1, new[] { "できる" }, 1, 0);
        findings = parser.addProofreadResultString(findings, 2, 5, 2, 9, "重複", "", 0, new string[] { }, 2, 42);
        Print(parser.addStatus(findings, 0, "success", ""));

        Print(parser.GenerateVersionResultString("1.0", "client-1"));

        var presets = parser.GeneratePresetResultString("1.0");
        presets = parser.addPreset(presets, 1, "標準");
        Print(parser.addPreset(presets, 2, "公用文"));

        var preset = parser.GeneratePresetByIDResultString(1, "標準", "1.0");
        Print(parser.addSection(preset, "表記", 3));

        Print(parser.GenerateErrorResultBytes(400, "error", "unknown preset", "1.0"));
    }

    static void Print(byte[] bytes)
    {
        Console.WriteLine(Encoding.UTF8.GetString(bytes));
    }
}
